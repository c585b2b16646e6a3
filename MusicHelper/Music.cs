/*
 * Represents one song as a serializable record and converts it between DataRow, DataTable, JSON
 * and Base64 forms through ModelConvertHelper and ConvertEx. JSON always passes through a
 * DataTable, so ListToJson and JsonToList mirror each other. Equality is defined by SimilarWith,
 * which compares normalized names first and artists second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Text.RegularExpressions;

namespace MusicHelper
{
    [Serializable]
    public class Music
    {
        /// <summary>
        /// 唯一ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 歌曲名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 艺术家
        /// </summary>
        public string Artist { get; set; }
        /// <summary>
        /// 唱片集
        /// </summary>
        public string Album { get; set; }
        /// <summary>
        /// 专辑图片在网易的ID
        /// </summary>
        public string PicId { get; set; }
        /// <summary>
        /// 专辑图片链接
        /// </summary>
        public string PicUrl { get; set; }
        /// <summary>
        /// 歌词资源
        /// </summary>
        public string Lrc { get; set; }
        /// <summary>
        /// 歌曲URL，可是视频
        /// </summary>
        public string Url { get; set; }
        /// <summary>
        /// 歌曲来源
        /// </summary>
        public string Source { get; set; }
        /// <summary>
        /// 附加数据
        /// </summary>
        public object Tag { get; set; }
        /// <summary>
        /// 获取并解析歌词文件
        /// </summary>
        /// <returns></returns>
        public Lyric GetLrc()
        {
            // Parsing happens on each call, because the Lrc text is not cached as a parsed Lyric.
            return Lyric.Parse(Lrc);
        }
        /// <summary>
        /// Url是否是视频
        /// </summary>
        /// <returns></returns>
        public bool IsVideo()
        {
            // Matches the substrings anywhere in Url, not only in the extension, and needs Url to
            // be non-null.
            return Url.Contains("mp4") || Url.Contains("swf");
        }

        public bool Love { get;set; }
        public Music()
        {
        }

        public string ToBase64()
        {
            return ConvertEx.ObjectToBase64(this);
        }

        public static Music FromBase64(string code)
        {
            // The as cast yields null when the decoded object is not a Music.
            return ConvertEx.Base64ToObject(code) as Music;
        }

        #region 转换
        /// <summary>
        /// 从DataRow转成实体
        /// </summary>
        public static Music FromRow(DataRow row)
        {
            ModelConvertHelper<Music> modelConvertHelper = new ModelConvertHelper<Music>();
            return modelConvertHelper.Row2Model<Music>(row);
        }

        /// <summary>
        /// 实体转成DataTable
        /// </summary>
        public static DataTable ModelToTable(List<Music> list)
        {
            ModelConvertHelper<Music> modelConvertHelper = new ModelConvertHelper<Music>();
            return modelConvertHelper.ListToDataTable<Music>(list);
        }
        /// <summary>
        /// DataTable转成实体
        /// </summary>
        public static List<Music> TableToModel(DataTable dt)
        {
            return ModelConvertHelper<Music>.DataTableToList(dt);
        }
        /// <summary>
        /// 列表转Json对象
        /// </summary>
        public static string ListToJson(List<Music> list)
        {
            // Goes from list to DataTable to JSON; JsonToList below runs the same steps in
            // reverse.
            return ConvertEx.DataTableToJson(ModelToTable(list));
        }
        /// <summary>
        /// Json对象转列表
        /// </summary>
        public static List<Music> JsonToList(string json)
        {
            return TableToModel(ConvertEx.JsonToDataTable(json));
        }
        /// <summary>
        /// 相似度为1时视为同一歌曲
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (obj != null)
            {
                // Only an exact score of 1 counts as equal, reached either by the exact
                // name-and-artist branch or by an artist similarity of 1.
                return SimilarWith(obj as Music) == 1;
            }
            return false;
        }

        /// <summary>
        /// 计算相似度
        /// 去掉-《***》及其之后的内容
        /// name与artrist都相同时为1；name相似度小于0.9时为0；否则为artrist相似度
        /// 当name相差甚远时，artrist完全相同也可能是不同的歌
        /// </summary>
        public double SimilarWith(Music s)
        {
            // Lowercases, strips spaces, then drops '-《' and everything after it; for example
            // 'Hello World-《Movie》' becomes 'helloworld'.
            string tname = Regex.Replace(Name.ToLower().Replace(" ", ""), "-《.*", "");
            string sname = Regex.Replace(s.Name.ToLower().Replace(" ", ""), "-《.*", "");
            string tartrist = Artist.ToLower().Replace(" ", "");
            string sartrist = s.Artist.ToLower().Replace(" ", "");
            if (tname == sname && tartrist == sartrist)
            {
                return 1;
            }
            else if (CommonHelper.GetSimilarityWith(tname, sname) < 0.9)//当name相差甚远时，artrist完全相同也可能是不同的歌
            {
                return 0;
            }
            // Reached only when name similarity is at least 0.9, so the result here is whatever
            // CommonHelper.GetSimilarityWith returns for the artists; for example, matching names
            // with artists 'adele' and 'adele&x' land here.
            return CommonHelper.GetSimilarityWith(tartrist, sartrist);
        }
        #endregion

        public override string ToString()
        {
            // Produces 'Artist - Name', with each part first passed through
            // CommonHelper.RemoveInvalidFile.
            return $"{CommonHelper.RemoveInvalidFile(Artist)} - {CommonHelper.RemoveInvalidFile(Name)}";
        }
    }
}
