/*
 * Integration tests that run ApiHelper and HttpHelper against the local music server, plus a check
 * of the application's embedded images. The fixture starts the server once for ApiHelperTests at
 * ApiHelper.Ip and closes it after that class's tests. The expected names, pages, links and lyrics
 * come from the catalogue that server loads.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Reflection;
using MusicHelper;
using Xunit;

namespace MusicSpy.Tests
{
    public class MusicServerFixture : IDisposable
    {
        /// <summary>
        /// The listener must use the same host and port that ApiHelper calls, otherwise every
        /// request fails to connect; an HttpListener prefix also has to end with a slash.
        /// </summary>
        private readonly HttpListener server = MusicServer.Program.Start($"http://{ApiHelper.Ip}/");

        public void Dispose()
        {
            // Closing the listener makes the server thread's blocked GetContext throw, which ends
            // its loop.
            server.Close();
        }
    }

    public class ApiHelperTests : IClassFixture<MusicServerFixture>
    {
        [Fact]
        public void GetSourcesListsTheSources()
        {
            var sources = ApiHelper.GetSources();
            Assert.Equal(new[] { "网易云音乐", "QQ音乐", "本地音乐" }, sources.Select(s => s.ToString()));
            // The third source is disabled, so MainForm would not offer it.
            Assert.Equal(new[] { true, true, false }, sources.Select(s => s.Enabled));
        }

        [Fact]
        public void SearchPagesThroughASourcesSongs()
        {
            // With one song per page, page 1 and page 2 give different matches and page 3 is
            // empty, so exactly two songs match the word, and "ann" and "ANN" match alike.
            Assert.Equal(new[] { "Ann Lee - Morning Light" }, ApiHelper.Search("netease", "ann", 1, 1).Select(m => m.ToString()));
            Assert.Equal(new[] { "Ann Lee - Morning Run" }, ApiHelper.Search("netease", "ANN", 2, 1).Select(m => m.ToString()));
            Assert.Empty(ApiHelper.Search("netease", "ann", 3, 1));
        }

        [Fact]
        public void GetDataGivesTheSongItsLinkAndLyrics()
        {
            var song = ApiHelper.Search("netease", "Morning Light", 1, 10).Single();
            Assert.True(ApiHelper.GetData(song));
            // The link is the server's host plus the song's relative path from the catalogue.
            Assert.Equal($"http://{ApiHelper.Ip}/media/101.mp3", song.Url);
            Assert.Equal("Morning light on the window", song.GetLrc()[0].Text);
            // A catalogue song the server has no link for makes GetData return false.
            Assert.False(ApiHelper.GetData(ApiHelper.Search("netease", "Rainy", 1, 10).Single()));
        }

        [Fact]
        public void ReSearchFindsTheSongInAnotherSourceOrThrows()
        {
            Assert.Equal("tencent", ApiHelper.ReSearch(new Music { Name = "Rainy Road", Artist = "The Walkers" }, 0.8).Source);
            var culture = CultureInfo.CurrentCulture;
            // Repeats the lookup under a culture whose decimal separator is a comma, asserting the
            // 0.8 threshold still reaches the server in a form it parses with the invariant
            // culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal("tencent", ApiHelper.ReSearch(new Music { Name = "Rainy Road", Artist = "The Walkers" }, 0.8).Source);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
            // Assert.Throws needs the exact type Exception, and the message must match the text
            // exactly.
            var ex = Assert.Throws<Exception>(() => ApiHelper.ReSearch(new Music { Name = "Lost Tape", Artist = "Nobody" }, 0.8));
            Assert.Equal("对不起,未能找到你想要的歌曲资源", ex.Message);
        }

        [Fact]
        public void CheckUriIsFalseForADeadOrMalformedLink()
        {
            // A well-formed link that the server answers with 404 gives false, and malformed text
            // gives false without any request.
            Assert.False(HttpHelper.CheckUri($"http://{ApiHelper.Ip}/media/none.mp3"));
            Assert.False(HttpHelper.CheckUri("not a link"));
        }
    }

    public class ResourcesTests
    {
        [Fact]
        public void EveryResourceIsABitmap()
        {
            // The generated Resources properties are internal static, hence NonPublic; passing
            // true makes a missing type throw instead of giving null.
            var properties = Type.GetType("MusicSpy.Properties.Resources, MusicSpy", true).GetProperties(BindingFlags.Static | BindingFlags.NonPublic);
            // There must be exactly 32 image resources, and every getter must return a loaded
            // Bitmap.
            Assert.Equal(32, properties.Count(p => p.PropertyType == typeof(Bitmap)));
            Assert.All(properties.Where(p => p.PropertyType == typeof(Bitmap)), p => Assert.IsType<Bitmap>(p.GetValue(null)));
        }
    }
}
