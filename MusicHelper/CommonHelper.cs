/*
 * Two string utilities: a similarity score from 0 to 1 built on edit distance, and a filename
 * cleaner that deletes characters a file name may not contain.
 */
using System;
using System.Text.RegularExpressions;

namespace MusicHelper
{
    public static class CommonHelper
    {
        /// <summary>
        /// 相似度0到1：1减去编辑距离与较长文本长度之比，相同文本为1
        /// </summary>
        public static double GetSimilarityWith(string source, string target)
        {
            int max = Math.Max(source.Length, target.Length);
            // Two empty strings count as identical, and returning here keeps the division at the
            // end from dividing by zero; a null argument already throws at the Length access
            // above.
            if (max == 0)
            {
                return 1;
            }
            // Levenshtein table: d[i, j] is the fewest single-character insertions, deletions or
            // substitutions that turn the first i characters of source into the first j of target,
            // and row and column 0 hold the distance from an empty prefix.
            var d = new int[source.Length + 1, target.Length + 1];
            for (int i = 0; i <= source.Length; i++) d[i, 0] = i;
            for (int j = 0; j <= target.Length; j++) d[0, j] = j;
            for (int i = 1; i <= source.Length; i++)
            {
                for (int j = 1; j <= target.Length; j++)
                {
                    int cost = source[i - 1] == target[j - 1] ? 0 : 1;
                    // Takes the cheapest of deleting, inserting, or substituting (free when the
                    // characters match, which is a case-sensitive comparison).
                    d[i, j] = Math.Min(Math.Min(d[i - 1, j] + 1, d[i, j - 1] + 1), d[i - 1, j - 1] + cost);
                }
            }
            // The distance never exceeds the longer length, so the result stays in 0..1; for
            // "kitten" and "sitting" the distance is 3 and max is 7, giving 1 - 3/7 ≈ 0.571.
            return 1 - (double)d[source.Length, target.Length] / max;
        }
        /// <summary>
        /// 去掉文件名不能包含的字符
        /// </summary>
        public static string RemoveInvalidFile(string name)
        {
            // Deletes backslash, slash, colon, asterisk, question mark, double quote, angle
            // brackets, pipe and control characters 0x00 to 0x1f.
            return name == null ? null : Regex.Replace(name, "[\\\\/:*?\"<>|\\x00-\\x1f]", "");
        }
    }
}
