using System;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Globalization;

namespace What3WordsAddin
{
    public class What3Words
    {
        public static string EndPoint { get; set; } = "https://api.what3words.com/v3";
        /// <summary>
        /// ApiKey holds a key given to a constructor; while it is null the calls read the stored
        /// key each time. The other initializers read the stored settings once, when the instance
        /// is built.
        /// </summary>
        public string ApiKey;
        public string Language = MapInfo.MiPro.Samples.Properties.Settings.Default.language;
        public int MapZoomDistance = MapInfo.MiPro.Samples.Properties.Settings.Default.mapzoomdistance;

        /// <summary>
        /// Create a new instance of the Geocoder object. 
        /// </summary>
        public What3Words() { }

        public What3Words(string apiKey)
        {
            ApiKey = apiKey;
        }

        /// <summary>
        /// Create a new instance of the Geocoder object. 
        /// </summary>
        /// <param name="apiKey">The what3words API key.</param>
        public What3Words(string apiKey, string language)
        {
            ApiKey = apiKey;
            Language = language;
        }

        /// <summary>
        /// Convert a latitude and longitude to 3 word address.
        /// </summary>
        /// <param name="lat">Latitude.</param>
        /// <param name="lon">Longitude.</param>
        /// <returns>A what3words 3 word address.</returns>
        public string LatLonToWords(double lat, double lon, string language)
        {
            string apiKey = ApiKey ?? MapInfo.MiPro.Samples.Properties.Settings.Default.what3wordsapikey;
            // Only an empty key yields the message text below, returned in place of an address. A
            // null key still goes to the service.
            if (apiKey != "")
            {
                CultureInfo cultureInfo = new CultureInfo("en-US");
                // The en-US format keeps '.' as the decimal point, since a comma already separates
                // latitude from longitude, e.g. "51.5,-0.12".
                string latStr = System.Convert.ToString(lat, cultureInfo);
                string lonStr = System.Convert.ToString(lon, cultureInfo);
                Response result = DoHttpGet(string.Format(
                "{0}/convert-to-3wa?coordinates={1},{2}" +
                    "&format=json&key={3}&language={4}",
                    EndPoint, latStr, lonStr, apiKey, language));
                // Null means the request or its parsing failed.
                if (result == null)
                {
                    return null;
                }

                // Can be null when the reply held no words field.
                return result.Words;
            }
            return "Add API Key to Settings";
        }

        /// <summary>
        /// Convert a latitude and longitude to 3 word address.
        /// </summary>
        /// <param name="lat">Latitude.</param>
        /// <param name="lon">Longitude.</param>
        /// <returns>A what3words 3 word address.</returns>
        public string LatLonToWords(double lat, double lon)
        {
            return LatLonToWords(lat, lon, Language);
        }

        /// <summary>
        /// Convert a Wgs84 point to a what3words address.
        /// </summary>
        /// <param name="pnt">WGS84 point.</param>
        /// <returns>What3words 3 word address.</returns>
        public string Wgs84PointToWords(Wgs84Point pnt, string language)
        {
            return LatLonToWords(pnt.Latitude, pnt.Longitude, language);
        }

        /// <summary>
        /// Convert a Wgs84 point to a what3words address.
        /// </summary>
        /// <param name="pnt">WGS84 point.</param>
        /// <returns>What3words 3 word address.</returns>
        public string Wgs84PointToWords(Wgs84Point pnt)
        {
            return LatLonToWords(pnt.Latitude, pnt.Longitude);
        }

        /// <summary>
        /// Convert a 3 word address to a WGS-84 latitude and longitude.
        /// </summary>
        /// <param name="words">3 word address.</param>
        /// <returns>WGS84 coordinates.</returns>
        public Wgs84Point WordsToWgs84Point(string words, string language)
        {
            Wgs84Point pnt = null;
            // Like the other two calls, this takes the given key, else the stored key of the moment.
            string apiKey = ApiKey ?? MapInfo.MiPro.Samples.Properties.Settings.Default.what3wordsapikey;
            Response result = DoHttpGet(string.Format(
            "{0}/convert-to-coordinates?words={1}&format=json&key={2}&lang={3}",
                EndPoint, words, apiKey, language));

            // The point stays null when the request failed or the reply had no coordinates.
            if (result != null && result.Geometry != null)
            {
                pnt = new Wgs84Point(result.Geometry.Lat, result.Geometry.Lng);
            }

            return pnt;
        }

        /// <summary>
        /// Convert a 3 word address to a WGS-84 latitude and longitude.
        /// </summary>
        /// <param name="words">3 word address.</param>
        /// <returns>WGS84 coordinates.</returns>
        public Wgs84Point WordsToWgs84Point(string words)
        {
            return WordsToWgs84Point(words, Language);
        }

        /// <summary>
        /// Convert a what3words address to a bounding box.
        /// </summary>
        /// <param name="words">The what3words address.</param>
        /// <param name="center">The center point of the corresponding bounding box.</param>
        /// <param name="southWest">The south west point of the corresponding bounding box.</param>
        /// <param name="northEast">The north east point of the corresponding bounding box.</param>
        /// <returns>True if successful otherwise false.</returns>
        public bool WordsToGeometry(string words, string language, ref Wgs84Point center, ref Wgs84Point southWest, ref Wgs84Point northEast)
        {
            string apiKey = ApiKey ?? MapInfo.MiPro.Samples.Properties.Settings.Default.what3wordsapikey;

            Response result = DoHttpGet(string.Format("{0}/convert-to-coordinates?words={1}&format=json&key={2}&lang={3}",
                    EndPoint, words, apiKey, language));

            // A non-empty words field is taken to mean that coordinates and square are present
            // too, and they are read with no null checks. The three ref points must already exist,
            // since only their properties are set.
            if (result != null && !String.IsNullOrEmpty(result.Words))
            {
                center.Latitude = result.Geometry.Lat;
                center.Longitude = result.Geometry.Lng;
                southWest.Latitude = result.Bounds.Southwest.Lat;
                southWest.Longitude = result.Bounds.Southwest.Lng;
                northEast.Latitude = result.Bounds.Northeast.Lat;
                northEast.Longitude = result.Bounds.Northeast.Lng;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Perform a HTTP GET on a given URL and return the deserialized
        /// response, or null.
        /// </summary>
        /// <param name="url">What3words request URL.</param>
        /// <returns>The deserialized Geocoder response or null.</returns>
        public static Response DoHttpGet(string url)
        {
            // Every failure ends in the catch and returns null: a bad URL, a network error, an
            // error status or unreadable JSON. Callers only ever see null.
            try
            {
                var req = WebRequest.Create(url) as HttpWebRequest;
                req.Headers.Add("X-W3W-Plugin", "what3words-Mapinfo/1.3.0 ()");
                if (req != null)
                {
                    Response result = null;
                    // Error statuses make GetResponse throw a WebException, which lands in the
                    // catch. The status check below only sees other codes that are not OK.
                    using (var resp = req.GetResponse() as HttpWebResponse)
                    {
                        if (resp != null && resp.StatusCode != HttpStatusCode.OK)
                        {
                            string message = String.Format(
                                "Server error (HTTP {0}: {1}).",
                                resp.StatusCode,
                                resp.StatusDescription);
                            throw new Exception(message);
                        }
                        // The stream is read inside the using block, before the response is
                        // disposed.
                        var ser = new DataContractJsonSerializer(typeof(Response));
                        if (resp != null)
                        {
                            var strm = resp.GetResponseStream();
                            if (strm != null) result = ser.ReadObject(strm) as Response;
                        }
                    }
                    return result;
                }
            }
            catch (Exception)
            {
                return null;
            }

            return null;
        }
    }
}
