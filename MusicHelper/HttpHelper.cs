/*
 * Blocking HTTP helpers over HttpWebRequest. Get downloads a response body as text, and CheckUri
 * requests a link and turns any failure into false instead of an exception.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace MusicHelper
{
    public static class HttpHelper
    {
        /// <summary>
        /// GET请求，返回文本；gzip为true时请求压缩的应答并解压
        /// </summary>
        public static string Get(string url, bool gzip)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            if (gzip)
            {
                // With this set, the request sends Accept-Encoding: gzip and the response stream
                // is inflated transparently, so the reader below sees plain text.
                request.AutomaticDecompression = DecompressionMethods.GZip;
            }
            // GetResponse throws WebException for error statuses and network failures, and Get
            // lets it reach the caller.
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
        /// <summary>
        /// 链接是否可用：空链接、格式错误、错误状态或无应答时为false
        /// </summary>
        public static bool CheckUri(string url)
        {
            // Null, relative or malformed text is rejected here without a network call; "not a
            // link" gives false.
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
            {
                return false;
            }
            try
            {
                using (var response = (HttpWebResponse)WebRequest.Create(uri).GetResponse())
                {
                    // HttpWebRequest follows redirects by default, so this sees the final status,
                    // and only a 2xx status gives true.
                    return (int)response.StatusCode < 300;
                }
            }
            catch (WebException)
            {
                return false;
            }
        }
    }
}
