/*
 * Data contracts that map the JSON returned by the web service onto typed objects for
 * DataContractJsonSerializer, which DoHttpGet in What3Words uses to read each reply. Each
 * DataMember name must match the JSON key exactly; the C# property name is free. The root Response
 * holds the word address, its centre point and its bounding square, plus coordinate reference,
 * language, map, status, rate and thanks fields. Keys absent from a reply leave their property at
 * its default (null or zero), which is why callers check for null.
 */
using System.Runtime.Serialization;

namespace What3WordsAddin
{
    // data returned from the api service
    [DataContract]
    public class Response
    {
        /// <summary>
        /// Crs nests a Properties class in this namespace, not the settings Properties namespace
        /// used elsewhere.
        /// </summary>
        [DataMember(Name = "crs")]
        public Crs Crs { get; set; }

        [DataMember(Name = "words")]
        public string Words { get; set; }

        /// <summary>
        /// The JSON key "square" feeds the Bounds property; WordsToGeometry reads its two corners
        /// after checking only that Words is non-empty.
        /// </summary>
        [DataMember(Name = "square")]
        public Bounds Bounds { get; set; }

        /// <summary>
        /// The JSON key "coordinates" holds the centre point of the address; WordsToWgs84Point
        /// returns null when it is absent.
        /// </summary>
        [DataMember(Name = "coordinates")]
        public Geometry Geometry { get; set; }

        [DataMember(Name = "language")]
        public string Language { get; set; }

        [DataMember(Name = "map")]
        public string Map { get; set; }

        [DataMember(Name = "status")]
        public Status Status { get; set; }

        [DataMember(Name = "rate")]
        public Rate Rate { get; set; }

        [DataMember(Name = "thanks")]
        public string Thanks { get; set; }
    }

    [DataContract]
    public class Crs
    {
        [DataMember(Name = "type")]
        public string Type { get; set; }

        [DataMember(Name = "properties")]
        public Properties Properties { get; set; }
    }

    [DataContract]
    public class Properties
    {
        [DataMember(Name = "href")]
        public string Href { get; set; }

        [DataMember(Name = "type")]
        public string Type { get; set; }
    }

    [DataContract]
    public class Bounds
    {
        /// <summary>
        /// Two corners fully describe the axis-aligned square: southwest is the minimum latitude
        /// and longitude, northeast the maximum.
        /// </summary>
        [DataMember(Name = "southwest")]
        public Southwest Southwest { get; set; }

        [DataMember(Name = "northeast")]
        public Northeast Northeast { get; set; }
    }

    [DataContract]
    public class Southwest
    {
        [DataMember(Name = "lng")]
        public double Lng { get; set; }

        [DataMember(Name = "lat")]
        public double Lat { get; set; }
    }

    [DataContract]
    public class Northeast
    {
        [DataMember(Name = "lng")]
        public double Lng { get; set; }

        [DataMember(Name = "lat")]
        public double Lat { get; set; }
    }

    [DataContract]
    public class Geometry
    {
        [DataMember(Name = "lng")]
        public double Lng { get; set; }

        [DataMember(Name = "lat")]
        public double Lat { get; set; }
    }

    [DataContract]
    public class Status
    {
        /// <summary>
        /// An HTTP status other than OK makes DoHttpGet return null before this is read, so these
        /// fields only come from a reply that was itself OK.
        /// </summary>
        [DataMember(Name = "code")]
        public int Code { get; set; }

        [DataMember(Name = "message")]
        public string Message { get; set; }
    }

    [DataContract]
    public class Rate
    {
        [DataMember(Name = "limit")] 
        public int Limit { get; set; }

        [DataMember(Name = "remaining")]
        public int Remaining { get; set; }

        [DataMember(Name = "reset")] 
        public int Reset { get; set; }
    }
}
