using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using MapInfo.MiPro.Samples.Properties;
using What3WordsApi;
using Xunit;

namespace What3WordsAddin.Tests
{
    /// <summary>
    /// The conversions through What3Words against the API stand-in. They share the stored key and
    /// the static EndPoint, so they stay in this one class, whose tests run one at a time.
    /// </summary>
    public class What3WordsTests : IDisposable
    {
        private const double Lat = 51.520847, Lng = -0.195521;
        private readonly ApiServer _server;

        public What3WordsTests()
        {
            // Binding port 0 lets the system choose a free loopback port; the listener is stopped
            // at once so that ApiServer can bind that port itself.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _server = ApiServer.Start(port);
            What3Words.EndPoint = "http://127.0.0.1:" + port;
            // Settings.Default outlives each test, and some tests clear the key, so every test
            // starts with the key stored here again.
            Settings.Default.what3wordsapikey = "test-key";
        }

        public void Dispose()
        {
            _server.Stop();
        }

        [Fact]
        public void TheConversionAsksForAKeyOnlyWhenNoneIsStoredOrGiven()
        {
            // The key goes back to its settings default, so the parameterless client has no key
            // and returns the prompt text, while the client given a key still converts.
            Settings.Default.what3wordsapikey = (string)Settings.Default.Properties["what3wordsapikey"].DefaultValue;
            Assert.Equal("Add API Key to Settings", new What3Words().LatLonToWords(Lat, Lng, "en"));
            Assert.Matches(@"^\w+\.\w+\.\w+$", new What3Words("test-key").LatLonToWords(Lat, Lng, "en"));
        }

        [Fact]
        public void AKeyStoredAfterTheClientWasBuiltReachesWordsToWgs84Point()
        {
            // The key is empty when the client is built and stored only afterwards, so the lookup
            // succeeds only if the stored key is read when the call is made.
            Settings.Default.what3wordsapikey = "";
            var w3W = new What3Words();
            Settings.Default.what3wordsapikey = "test-key";
            Assert.NotNull(w3W.WordsToWgs84Point(w3W.LatLonToWords(Lat, Lng, "en"), "en"));
        }

        [Fact]
        public void TheAddressOfAPointLeadsBackToItsSquare()
        {
            var w3W = new What3Words();
            string words = w3W.LatLonToWords(Lat, Lng, "en");
            Assert.Matches(@"^\w+\.\w+\.\w+$", words);
            Assert.Equal(words, w3W.Wgs84PointToWords(new Wgs84Point(Lat, Lng), "en"));

            Wgs84Point center = new Wgs84Point(), southWest = new Wgs84Point(), northEast = new Wgs84Point();
            Assert.True(w3W.WordsToGeometry(words, "en", ref center, ref southWest, ref northEast));
            Assert.InRange(Lat, southWest.Latitude, northEast.Latitude);
            Assert.InRange(Lng, southWest.Longitude, northEast.Longitude);

            // The point for an address is expected at the middle of its square, within 1e-5
            // degrees on each axis.
            Wgs84Point point = w3W.WordsToWgs84Point(words, "en");
            Assert.Equal((southWest.Latitude + northEast.Latitude) / 2, point.Latitude, 1e-5);
            Assert.Equal((southWest.Longitude + northEast.Longitude) / 2, point.Longitude, 1e-5);
        }

        [Fact]
        public void APointGivesTheSameAddressUnderACommaDecimalCulture()
        {
            var w3W = new What3Words();
            string words = w3W.LatLonToWords(Lat, Lng, "en");
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // Under de-DE the latitude prints as 51,520847, yet the address must equal the one
            // found under the starting culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(words, w3W.LatLonToWords(Lat, Lng, "en"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void AnAddressTheServiceDoesNotKnowGivesNoPlace()
        {
            var w3W = new What3Words();
            Wgs84Point center = new Wgs84Point(), southWest = new Wgs84Point(), northEast = new Wgs84Point();
            // An unknown address gives false from WordsToGeometry and null from WordsToWgs84Point,
            // not an exception.
            Assert.False(w3W.WordsToGeometry("not.an.address", "en", ref center, ref southWest, ref northEast));
            Assert.Null(w3W.WordsToWgs84Point("not.an.address", "en"));
        }
    }
}
