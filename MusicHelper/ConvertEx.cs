/*
 * Converts between objects and text: BinaryFormatter plus Base64 for whole object graphs, and
 * Json.NET for DataTables. Base64ToObject expects the Base64 of a BinaryFormatter stream, in the
 * form ObjectToBase64 writes, so the two are used as a pair.
 */
using System;
using System.Data;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Newtonsoft.Json;

namespace MusicHelper
{
    public static class ConvertEx
    {
        /// <summary>
        /// 对象二进制序列化后转Base64
        /// </summary>
        public static string ObjectToBase64(object obj)
        {
            using (var stream = new MemoryStream())
            {
                // BinaryFormatter needs the object's type and every object it references to be
                // marked Serializable, otherwise it throws SerializationException.
                new BinaryFormatter().Serialize(stream, obj);
                return Convert.ToBase64String(stream.ToArray());
            }
        }
        /// <summary>
        /// Base64转回对象
        /// </summary>
        public static object Base64ToObject(string code)
        {
            // Text that is not valid Base64 makes Convert.FromBase64String throw FormatException
            // before any deserializing starts.
            using (var stream = new MemoryStream(Convert.FromBase64String(code)))
            {
                return new BinaryFormatter().Deserialize(stream);
            }
        }
        /// <summary>
        /// DataTable转Json数组，每行一个对象
        /// </summary>
        public static string DataTableToJson(DataTable dt)
        {
            return JsonConvert.SerializeObject(dt);
        }
        /// <summary>
        /// Json数组转DataTable，列类型取自第一行
        /// </summary>
        public static DataTable JsonToDataTable(string json)
        {
            return JsonConvert.DeserializeObject<DataTable>(json);
        }
    }
}
