using System.Globalization;

namespace What3WordsAddin
{
    /// <summary>
    /// Represents a Lon/Lat point in the WGS84 coordinate system.
    /// </summary>
    public class Wgs84Point
    {
        /// <summary>
        /// Longitude.
        /// </summary>
        public double Longitude { get; set; }

        /// <summary>
        /// Latitude.
        /// </summary>
        public double Latitude { get; set; }

        /// <summary>
        /// The point represented as a string in the format: WGS84Point(latitude=[Latitude], longitude=[Longitude]).
        /// </summary>
        public override string ToString()
        {
            // A fixed en-US culture keeps '.' as the decimal separator, so 51.5 prints as "51.5"
            // even where the user's culture writes "51,5".
            CultureInfo cultureInfo = new CultureInfo("en-US");
            string latStr = System.Convert.ToString(Latitude, cultureInfo);
            string lonStr = System.Convert.ToString(Longitude, cultureInfo);
            return "WGS84Point(latitude=" +
                latStr + ", longitude=" + lonStr + ")";
        }

        /// <summary>
        /// Creates a Wgs84Point
        /// </summary>
        public Wgs84Point() { }

        /// <summary>
        /// Create a Wgs84Point. 
        /// </summary>
        /// <remarks>Note that the constructor takes the Latitude coordinate first.</remarks>
        public Wgs84Point(double latitude, double longitude)
        {
            // Latitude comes first. Passing (lon, lat) swaps the axes without any error.
            this.Latitude = latitude;
            this.Longitude = longitude;
        }
    }  
}
