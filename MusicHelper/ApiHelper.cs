/*
 * Builds HTTP requests to a music service whose host comes from the Address app setting, then
 * turns the JSON replies into Music objects or MusicSource lists. GetData and ReSearch take only
 * the first row of the reply, while Search keeps every row. GetSources deserializes its reply
 * directly with Json.NET. MusicSource holds one source's display name, value and flags.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Configuration;
using System.Globalization;
using System.Net;

namespace MusicHelper
{
    public static class ApiHelper
    {
        public static string Ip
        {
            get
            {
                // This is read from configuration on every access, so each URL below uses the
                // current Address value as its host.
                return ConfigurationManager.AppSettings["Address"];
            }
        }

        /// <summary>
        /// 获取歌曲真实链接和歌词，一般用于改变音质或重新请求数据
        /// </summary>
        public static bool GetData(Music m)
        {
            // Name, artist and album are URL-encoded; source, id and picid are inserted as they
            // are.
            string url = $"http://{Ip}/getdata.aspx?source={m.Source}&id={m.Id}&name={WebUtility.UrlEncode(m.Name)}&artist={WebUtility.UrlEncode(m.Artist)}&album={WebUtility.UrlEncode(m.Album)}&picid={m.PicId}";
            var json = HttpHelper.Get(url, false);
            // Indexing [0] throws ArgumentOutOfRangeException when the reply parses to no rows.
            var data = Music.JsonToList(json)[0];
            m.Url = data.Url;
            m.Lrc = data.Lrc;
            // The passed Music is updated in place even when the check fails, so callers see the
            // new Url and Lrc either way.
            return HttpHelper.CheckUri(m.Url);
        }
        /// <summary>
        /// 搜索
        /// </summary>
        public static List<Music> Search(string source, string word, int page, int num)
        {
            List<Music> list = new List<Music>();
            string url = $"http://{Ip}/search.aspx?source={source}&word={WebUtility.UrlEncode(word)}&page={page}&num={num}";
            string json = HttpHelper.Get(url,true).Trim();
            list.AddRange(Music.JsonToList(json));
            return list;
        }
        /// <summary>
        /// 执行二次搜索，匹配歌手和歌曲，找一个最相似的唯一结果
        /// </summary>
        public static Music ReSearch(Music m, double similar)
        {
            // Invariant culture keeps a dot as the decimal separator, so 0.8 is sent as 0.8 rather
            // than 0,8.
            var url = $"http://{Ip}/research.aspx?name={WebUtility.UrlEncode(m.Name)}&artist={WebUtility.UrlEncode(m.Artist)}&similar={similar.ToString(CultureInfo.InvariantCulture)}";
            var json = HttpHelper.Get(url, false);
            // Reassigning m only replaces the local reference, so the caller's object is left
            // unchanged and the result must be taken from the return value.
            m = Music.JsonToList(json)[0];
            if (HttpHelper.CheckUri(m.Url) == false)
            {
                throw new Exception("对不起,未能找到你想要的歌曲资源");
            }
            return m;
        }
        /// <summary>
        /// 获取音乐源
        /// </summary>
        public static List<MusicSource> GetSources()
        {
            var url = $"http://{Ip}/musicsources.aspx";
            var json = HttpHelper.Get(url, false);
            return JsonConvert.DeserializeObject<List<MusicSource>>(json);
        }
    }

    [Serializable]
    public class MusicSource
    {
        public string DisplayName { get; set; }
        public string Value { get; set; }
        public bool Enabled { get; set; }
        public bool SupportLocal { get; set; }
        public bool SuppwotWeb { get; set; }
        public bool NeedInternet { get; set; }

        public MusicSource()
        {
        }

        public MusicSource(string name, string value, bool en, bool local, bool web, bool need)
        {
            DisplayName = name;
            Value = value;
            Enabled = en;
            SupportLocal = local;
            SuppwotWeb = web;
            NeedInternet = need;
        }

        /// <summary>
        /// Returns only DisplayName, so list controls that call ToString show the source's name.
        /// </summary>
        public override string ToString()
        {
            return DisplayName;
        }
    }
}
