/*
 * Turns LRC lyric text into timed lines sorted by time. Each input line may start with several
 * [minutes:seconds] tags; the text after them is copied once per tag, and a line with no numeric
 * tag adds nothing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace MusicHelper
{
    /// <summary>
    /// 歌词：按时间排列的歌词行
    /// </summary>
    public class Lyric : List<LyricLine>
    {
        /// <summary>
        /// Anchored at the start, with group 1 as minutes and group 2 as seconds with an optional
        /// fraction; a metadata tag such as [ti:Rain] does not match because "ti" is not digits.
        /// </summary>
        private static readonly Regex TimeTag = new Regex(@"^\[(\d+):(\d+(?:\.\d+)?)\]");

        /// <summary>
        /// 解析LRC文本，一行可带多个时间标签，[ti:…]之类的标签行不是歌词行
        /// </summary>
        public static Lyric Parse(string lrc)
        {
            var lines = new List<LyricLine>();
            // Null input gives an empty lyric; Trim below also removes the '\r' left over from
            // CRLF line endings.
            foreach (var raw in (lrc ?? "").Split('\n'))
            {
                var text = raw.Trim();
                var times = new List<TimeSpan>();
                // The regex is matched again after each tag is cut off, so
                // "[00:01.00][01:10.00]first" gives two times with the same text "first".
                for (var m = TimeTag.Match(text); m.Success; m = TimeTag.Match(text))
                {
                    // The invariant culture makes "05.50" parse with a dot in any current culture;
                    // [01:10.00] gives 1 * 60 + 10.00 = 70 seconds.
                    double seconds = int.Parse(m.Groups[1].Value) * 60 + double.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture);
                    times.Add(TimeSpan.FromSeconds(seconds));
                    text = text.Substring(m.Length);
                }
                lines.AddRange(times.Select(t => new LyricLine { Time = t, Text = text }));
            }
            var lyric = new Lyric();
            // OrderBy is a stable sort, so lines with equal times keep their order in the text.
            lyric.AddRange(lines.OrderBy(l => l.Time));
            return lyric;
        }
    }

    public class LyricLine
    {
        public TimeSpan Time { get; set; }
        public string Text { get; set; }

        public override string ToString()
        {
            // 70 seconds prints as [01:10.00]; the format has no hours, and mm shows only the
            // minutes part of the TimeSpan.
            return $"[{Time:mm\\:ss\\.ff}]{Text}";
        }
    }
}
