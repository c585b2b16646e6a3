// Stand-in for the music server that MusicHelper.ApiHelper talks to (the real one can't be had here).
// A small HttpListener server on loopback that answers musicsources.aspx, search.aspx, getdata.aspx and
// research.aspx from catalogue.json, and serves the catalogue's song links.
// Start: mono MusicServer.exe [prefix], prefix defaulting to http://127.0.0.1:8090/
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using MusicHelper;
using Newtonsoft.Json;

namespace MusicServer
{
    public class Catalogue
    {
        public List<MusicSource> Sources { get; set; }
        public List<Music> Songs { get; set; }
    }

    public static class Program
    {
        private static Catalogue catalogue;

        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8090/";
            Start(prefix);
            Console.WriteLine("MusicServer stand-in listening on " + prefix);
            Thread.Sleep(Timeout.Infinite);
        }

        public static HttpListener Start(string prefix)
        {
            using (var reader = new StreamReader(typeof(Program).Assembly.GetManifestResourceStream("catalogue.json")))
            {
                catalogue = JsonConvert.DeserializeObject<Catalogue>(reader.ReadToEnd());
            }
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        Handle(listener.GetContext());
                    }
                }
                catch (Exception)
                {
                    // the listener was closed
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        private static void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                var q = context.Request.QueryString;
                string host = context.Request.Url.Authority;
                string path = context.Request.Url.AbsolutePath.TrimStart('/');
                string body;
                switch (path)
                {
                    case "musicsources.aspx":
                        body = JsonConvert.SerializeObject(catalogue.Sources);
                        break;
                    case "search.aspx":
                        int page = int.Parse(q["page"]), num = int.Parse(q["num"]);
                        body = Music.ListToJson(catalogue.Songs
                            .Where(s => s.Source == q["source"] && new[] { s.Name, s.Artist, s.Album }.Any(f => f.IndexOf(q["word"], StringComparison.OrdinalIgnoreCase) >= 0))
                            .Skip((page - 1) * num).Take(num)
                            .Select(s => Answer(s, null, null)).ToList());
                        break;
                    case "getdata.aspx":
                        var song = catalogue.Songs.FirstOrDefault(s => s.Source == q["source"] && s.Id == q["id"]);
                        body = Music.ListToJson(new List<Music> { song == null ? Asked(q) : Answer(song, Link(song, host), song.Lrc) });
                        break;
                    case "research.aspx":
                        var asked = Asked(q);
                        var best = catalogue.Songs.Where(s => s.Url != "").OrderByDescending(s => s.SimilarWith(asked)).First();
                        bool found = best.SimilarWith(asked) >= double.Parse(q["similar"], CultureInfo.InvariantCulture);
                        body = Music.ListToJson(new List<Music> { found ? Answer(best, Link(best, host), best.Lrc) : asked });
                        break;
                    default:
                        var linked = catalogue.Songs.FirstOrDefault(s => s.Url != "" && s.Url == path);
                        response.StatusCode = linked == null ? 404 : 200;
                        body = linked?.Id + " " + linked?.Name;
                        break;
                }
                Write(context, Encoding.UTF8.GetBytes(body));
            }
            catch (Exception)
            {
                response.StatusCode = 500;
                response.Close();
            }
        }

        private static void Write(HttpListenerContext context, byte[] bytes)
        {
            if ((context.Request.Headers["Accept-Encoding"] ?? "").Contains("gzip"))
            {
                using (var packed = new MemoryStream())
                {
                    using (var gzip = new GZipStream(packed, CompressionMode.Compress))
                    {
                        gzip.Write(bytes, 0, bytes.Length);
                    }
                    bytes = packed.ToArray();
                }
                context.Response.AddHeader("Content-Encoding", "gzip");
            }
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static string Link(Music song, string host)
        {
            return song.Url == "" ? null : $"http://{host}/{song.Url}";
        }

        private static Music Asked(NameValueCollection q)
        {
            return new Music { Source = q["source"], Id = q["id"], Name = q["name"], Artist = q["artist"], Album = q["album"], PicId = q["picid"] };
        }

        private static Music Answer(Music s, string url, string lrc)
        {
            return new Music { Source = s.Source, Id = s.Id, Name = s.Name, Artist = s.Artist, Album = s.Album, PicId = s.PicId, Url = url, Lrc = lrc };
        }
    }
}
