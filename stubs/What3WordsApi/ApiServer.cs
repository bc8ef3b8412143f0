// Stands in for the what3words web API (v3), which no machine here reaches: a small HTTP server on
// 127.0.0.1 that serves the two calls that the add-in's What3Words makes, convert-to-3wa and
// convert-to-coordinates. It cuts the world into squares of 1/36000 degree each way (about three
// metres of latitude) and gives each square one address of three words from a vocabulary that it
// builds from syllables. One vocabulary serves every language.
using System;
using System.Globalization;
using System.Net;
using System.Text;
using System.Threading;

namespace What3WordsApi
{
    public class ApiServer
    {
        private const long PerDegree = 36000;
        private const long LatSquares = 180 * PerDegree;
        private const long LngSquares = 360 * PerDegree;
        private const string Consonants = "bdfgklmnprstvwyz";
        private const string Vowels = "aeiou";
        // A word is three syllables of a consonant and a vowel: 80 * 80 * 80 words.
        private const long Syllables = 16 * 5;
        private const long Words = Syllables * Syllables * Syllables;

        private readonly HttpListener _listener = new HttpListener();

        /// <summary>
        /// Serves on 127.0.0.1 at the port given as the first argument until the process ends.
        /// </summary>
        public static void Main(string[] args)
        {
            Start(int.Parse(args[0]));
            Console.WriteLine("what3words API stand-in on http://127.0.0.1:{0}/", args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public static ApiServer Start(int port)
        {
            var server = new ApiServer();
            server._listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            server._listener.Start();
            new Thread(server.Serve) { IsBackground = true }.Start();
            return server;
        }

        public void Stop()
        {
            _listener.Close();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    // Stop closed the listener.
                    return;
                }

                var query = context.Request.QueryString;
                string language = query["language"] ?? query["lang"] ?? "";
                string path = context.Request.Url.AbsolutePath;
                string body;
                // Any non-empty key is accepted here and its value is never checked, unlike the
                // what3words service, which rejects keys that it does not know.
                if (string.IsNullOrEmpty(query["key"]))
                {
                    body = Error(context, 401, "InvalidKey", "Authentication failed; invalid API key");
                }
                else if (path.EndsWith("/convert-to-3wa"))
                {
                    body = ToWords(context, query["coordinates"], language);
                }
                else if (path.EndsWith("/convert-to-coordinates"))
                {
                    body = ToCoordinates(context, query["words"], language);
                }
                else
                {
                    body = Error(context, 404, "NotFound", "No such call");
                }

                byte[] bytes = Encoding.UTF8.GetBytes(body);
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private static string ToWords(HttpListenerContext context, string coordinates, string language)
        {
            string[] parts = (coordinates ?? "").Split(',');
            double lat, lng;
            if (parts.Length != 2
                || !double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out lat)
                || !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out lng)
                || lat < -90 || lat > 90 || lng < -180 || lng > 180)
            {
                return Error(context, 400, "BadCoordinates", "coordinates must be lat,lng in WGS84 degrees");
            }

            // The north pole belongs to the last row of squares, and 180 degrees east is 180 west.
            long row = Math.Min((long)Math.Floor((lat + 90) * PerDegree), LatSquares - 1);
            long column = (long)Math.Floor((lng + 180) * PerDegree) % LngSquares;
            return Square(row, column, language);
        }

        private static string ToCoordinates(HttpListenerContext context, string words, string language)
        {
            string[] parts = (words ?? "").Split('.');
            long square = 0;
            foreach (string word in parts)
            {
                long index = WordIndex(word);
                if (parts.Length != 3 || index < 0)
                {
                    return Error(context, 400, "BadWords", "words must be three words of the vocabulary");
                }
                square = square * Words + index;
            }

            if (square >= LatSquares * LngSquares)
            {
                return Error(context, 400, "BadWords", "No square has this address");
            }
            return Square(square / LngSquares, square % LngSquares, language);
        }

        /// <summary>
        /// The square's address, centre and corners, as the service answers both calls.
        /// </summary>
        private static string Square(long row, long column, string language)
        {
            long square = row * LngSquares + column;
            string words = Word(square / (Words * Words)) + "." + Word(square / Words % Words) + "." + Word(square % Words);
            double south = (double)row / PerDegree - 90;
            double west = (double)column / PerDegree - 180;
            double half = 0.5 / PerDegree;
            return string.Format(
                "{{\"square\":{{\"southwest\":{{\"lng\":{0},\"lat\":{1}}},\"northeast\":{{\"lng\":{2},\"lat\":{3}}}}}," +
                "\"coordinates\":{{\"lng\":{4},\"lat\":{5}}},\"words\":\"{6}\",\"language\":\"{7}\",\"map\":\"geo:{5},{4}\"}}",
                Number(west), Number(south), Number(west + 2 * half), Number(south + 2 * half),
                Number(west + half), Number(south + half), words, Escape(language));
        }

        private static string Word(long index)
        {
            var word = new StringBuilder();
            for (long place = Syllables * Syllables; place > 0; place /= Syllables)
            {
                long syllable = index / place % Syllables;
                word.Append(Consonants[(int)(syllable / Vowels.Length)]).Append(Vowels[(int)(syllable % Vowels.Length)]);
            }
            return word.ToString();
        }

        /// <summary>
        /// The word's place in the vocabulary, or -1 when it is not one of its words.
        /// </summary>
        private static long WordIndex(string word)
        {
            if (word.Length != 6)
            {
                return -1;
            }

            long index = 0;
            for (int i = 0; i < 6; i += 2)
            {
                int consonant = Consonants.IndexOf(word[i]);
                int vowel = Vowels.IndexOf(word[i + 1]);
                if (consonant < 0 || vowel < 0)
                {
                    return -1;
                }
                index = index * Syllables + consonant * Vowels.Length + vowel;
            }
            return index;
        }

        private static string Error(HttpListenerContext context, int status, string code, string message)
        {
            context.Response.StatusCode = status;
            return string.Format("{{\"error\":{{\"code\":\"{0}\",\"message\":\"{1}\"}}}}", code, message);
        }

        private static string Number(double value)
        {
            return value.ToString("0.#########", CultureInfo.InvariantCulture);
        }

        private static string Escape(string text)
        {
            return text.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }
    }
}
