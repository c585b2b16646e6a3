/*
 * xUnit tests for the Music model's conversions and helpers. Conversions are checked by comparing
 * Json.NET text of the expected and actual lists, so any property lost through JSON, a DataTable
 * or Base64 shows up as a string mismatch. The other tests pin down SimilarWith and Equals, the
 * file-safe ToString, IsVideo, and lyric parsing through GetLrc.
 */
using System.Collections.Generic;
using System.Linq;
using MusicHelper;
using Newtonsoft.Json;
using Xunit;

namespace MusicSpy.Tests
{
    public class MusicTests
    {
        /// <summary>
        /// The two songs fill different properties: the first has a link, a source and the Love
        /// flag, and the second has PicId and lyrics with the rest left null, so null values must
        /// also survive each conversion.
        /// </summary>
        private static readonly List<Music> Songs = new List<Music>
        {
            new Music { Id = "1", Name = "夜空", Artist = "林一", Album = "星河", Url = "http://host/1.mp3", Source = "netease", Love = true },
            new Music { Id = "2", Name = "Rain", Artist = "Ann", PicId = "7", Lrc = "[00:01.00]rain" },
        };

        private static void Same(IEnumerable<Music> expected, IEnumerable<Music> actual)
        {
            // Comparing serialized text gives a field-by-field check that does not rely on
            // Music.Equals, which the similarity test shows ignores letter case.
            Assert.Equal(JsonConvert.SerializeObject(expected), JsonConvert.SerializeObject(actual));
        }

        [Fact]
        public void SongsComeBackFromJsonAndDataTable()
        {
            Same(Songs, Music.JsonToList(Music.ListToJson(Songs)));
            var table = Music.ModelToTable(Songs);
            Same(Songs, Music.TableToModel(table));
            // Row 1 is the second song, so FromRow is checked on a single row that holds null
            // columns.
            Same(Songs.Skip(1), new[] { Music.FromRow(table.Rows[1]) });
        }

        [Fact]
        public void SongComesBackFromBase64()
        {
            Same(Songs.Take(1), new[] { Music.FromBase64(Songs[0].ToBase64()) });
        }

        [Fact]
        public void SimilarWithFollowsItsRules()
        {
            var song = new Music { Name = "Rainy Road", Artist = "The Walkers" };
            // Asserts that case, spaces and a trailing " -《…》" suffix in the name are ignored,
            // giving a similarity of exactly 1.
            Assert.Equal(1, song.SimilarWith(new Music { Name = "rainyroad -《Roads》", Artist = "THE WALKERS" }));
            Assert.True(song.Equals(new Music { Name = "RAINY ROAD", Artist = "the walkers" }));
            // A different name gives 0 even though the artist matches.
            Assert.Equal(0, song.SimilarWith(new Music { Name = "Sunny Day", Artist = "The Walkers" }));
            // An artist one letter short gives 0.9, compared to six decimals, and the next line
            // asserts that Equals is false for this pair.
            Assert.Equal(0.9, song.SimilarWith(new Music { Name = "Rainy Road", Artist = "The Walker" }), 6);
            Assert.False(song.Equals(new Music { Name = "Rainy Road", Artist = "The Walker" }));
        }

        [Fact]
        public void ToStringIsAFileSafeArtistAndName()
        {
            // Asserts that the slash, question mark, colon and quotes are dropped, as
            // RemoveInvalidFile would do, and that the text reads artist, " - ", then name.
            Assert.Equal("ACDC - Who Me Yes", new Music { Artist = "AC/DC", Name = "Who? Me: \"Yes\"" }.ToString());
        }

        [Fact]
        public void IsVideoForAnMp4Link()
        {
            Assert.True(new Music { Url = "http://host/1.mp4" }.IsVideo());
            Assert.False(new Music { Url = "http://host/1.mp3" }.IsVideo());
        }

        [Fact]
        public void GetLrcGivesTheLyricLinesInTimeOrder()
        {
            var lyric = new Music { Lrc = "[ti:Rain]\n[00:05.50]second\n[00:01.00][01:10.00]first" }.GetLrc();
            // The [ti:Rain] line adds nothing, the line with two tags adds entries at 1 s and 70
            // s, and everything comes back sorted by time.
            Assert.Equal(new[] { (1.0, "first"), (5.5, "second"), (70.0, "first") }, lyric.Select(l => (l.Time.TotalSeconds, l.Text)));
            // A song with no lyric text gives an empty list, not an exception.
            Assert.Empty(new Music().GetLrc());
        }
    }
}
