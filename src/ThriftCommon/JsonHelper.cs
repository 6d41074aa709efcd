/*
 * Converts between JSON text and objects, tables and dates using two serializers.
 * DataContractJsonSerializer backs the generic JsonSerializer overloads, JsonDeserialize and
 * JSON.parse; JavaScriptSerializer backs the DataTable and plain-object helpers. The DataContract
 * paths in JsonHelper rewrite dates through two MatchEvaluator methods. After serializing, each
 * escaped Date(milliseconds+offset) token becomes a local "yyyy-MM-dd HH:mm:ss" string. Before
 * deserializing, each such string becomes a Date token again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using System.Xml;
using Newtonsoft.Json;

namespace ThriftCommon
{
    /// <summary>
    /// Json序列化与反序列化帮助类
    /// </summary>
    public class JsonHelper
    {
        /// <summary>  
        ///  将Json序列化的时间由/Date(1294499956278+0800)转为字符串
        /// </summary>  
        public static string JsonSerializer<T>(T t)
        {
            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(T));
            MemoryStream ms = new MemoryStream();
            ser.WriteObject(ms, t);
            string jsonString = Encoding.UTF8.GetString(ms.ToArray());
            ms.Close();
            // The pattern needs a '+' offset, so a token with a '-' offset or with no offset is
            // left in its raw form.
            string p = @"\\/Date\((\d+)\+\d+\)\\/";
            MatchEvaluator matchEvaluator = new MatchEvaluator(ConvertJsonDateToDateString);
            Regex reg = new Regex(p);
            jsonString = reg.Replace(jsonString, matchEvaluator);
            return jsonString;
        }
        //嵌套改造
        public static string JsonSerializer<T>(T t, string RootName)
        {
            // RootName names the serializer's element, and the object is written inside an extra
            // outer object. The output therefore nests one level deeper, for example
            // {"Item":{...}} for RootName "Item".
            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(T), RootName);
            MemoryStream ms = new MemoryStream();
            XmlDictionaryWriter writer = JsonReaderWriterFactory.CreateJsonWriter(ms);
            writer.WriteStartElement("root");
            writer.WriteAttributeString("type", "object");
            ser.WriteObject(writer, t);
            writer.WriteEndElement();
            // Flushing before reading ms makes sure the buffered output is in the stream.
            writer.Flush();
            string jsonString = Encoding.UTF8.GetString(ms.ToArray());
            ms.Dispose();
            string p = @"\\/Date\((\d+)\+\d+\)\\/";
            MatchEvaluator matchEvaluator = new MatchEvaluator(ConvertJsonDateToDateString);
            Regex reg = new Regex(p);
            jsonString = reg.Replace(jsonString, matchEvaluator);
            return jsonString;
        }


        /// <summary>  
        /// 将时间字符串转为Json时间
        /// </summary>  
        public static T JsonDeserialize<T>(string jsonString)
        {
            // Every match anywhere in the text is rewritten, including a string field that merely
            // contains such a date.
            string p = @"\d{4}-\d{2}-\d{2}\s\d{2}:\d{2}:\d{2}";
            MatchEvaluator matchEvaluator = new MatchEvaluator(ConvertDateStringToJsonDate);
            Regex reg = new Regex(p);
            jsonString = reg.Replace(jsonString, matchEvaluator);
            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(T));
            MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(jsonString));
            T obj = (T)ser.ReadObject(ms);
            return obj;
        }
        /// <summary>  
        /// 将Json序列化的时间由/Date(1294499956278+0800)转为字符串
        /// </summary>  
        private static string ConvertJsonDateToDateString(Match m)
        {
            string result = string.Empty;
            DateTime dt = new DateTime(1970, 1, 1);
            // The captured milliseconds are counted from the epoch taken as UTC and then shown in
            // local time, and the offset in the token is ignored. A value of 3600000 gives one
            // hour past the epoch, displayed eight hours later on a UTC+8 machine.
            dt = dt.AddMilliseconds(long.Parse(m.Groups[1].Value));
            dt = dt.ToLocalTime();
            result = dt.ToString("yyyy-MM-dd HH:mm:ss");
            return result;
        }
        /// <summary>  
        /// 将时间字符串转为Json时间
        /// </summary>  
        private static string ConvertDateStringToJsonDate(Match m)
        {
            string result = string.Empty;
            // The text is parsed as local time, converted to UTC and measured from the epoch, so
            // it round-trips with ConvertJsonDateToDateString on the same machine. The written
            // offset is always +0800, whatever the local zone.
            DateTime dt = DateTime.Parse(m.Groups[0].Value);
            dt = dt.ToUniversalTime();
            TimeSpan ts = dt - DateTime.Parse("1970-01-01");
            result = string.Format("\\/Date({0}+0800)\\/", ts.TotalMilliseconds);
            return result;
        }

        /// <summary>
        /// json转换为DataTable
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public static DataTable ToDataTable(string json)
        {
            DataTable dt = new DataTable();
            JavaScriptSerializer ser = new JavaScriptSerializer();
            ser.MaxJsonLength = int.MaxValue;
            // Input must be a JSON array of objects; any other shape, or a parse error, is
            // thrown to the caller.
            ArrayList rows = ser.Deserialize<ArrayList>(json);
            if (rows.Count > 0)
            {
                // Each element must be a JSON object; an element of any other kind fails the cast
                // in foreach.
                foreach (Dictionary<string, object> drow in rows)
                {
                    // An object with no keys ends the loop and returns only the rows gathered
                    // before it.
                    if (drow.Keys.Count() == 0) return dt;
                    foreach (string key in drow.Keys)
                    {
                        if (!dt.Columns.Contains(key))
                        {
                            // Column type comes from the first row holding that key, and is
                            // object when the value there is null. A later value that does
                            // not convert to that type throws to the caller.
                            dt.Columns.Add(key, drow[key] == null ? typeof(object) : drow[key].GetType());
                        }
                    }
                    // Columns are added before the row is created, so the row has every column
                    // seen so far; keys absent from this object stay DBNull.
                    DataRow dr = dt.NewRow();
                    foreach (string key in drow.Keys)
                    {
                        // A null value is stored as DBNull, as DataRow requires.
                        dr[key] = drow[key] ?? DBNull.Value;
                    }
                    dt.Rows.Add(dr);
                }
            }
            return dt;
        }
      
        //DataTable转 json字符串
        public static string DataTableToJson(DataTable dt)
        {
            // A null or row-less table gives the two-character text "" (an empty JSON string), not
            // an empty array.
            if (dt == null || dt.Rows.Count == 0)
                return "\"\"";

            // 创建ASP.NET的JavaScript序列化器
            JavaScriptSerializer javaScriptSerializer = new JavaScriptSerializer();

            // 创建数据行集合
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();

            // 序列化表数据
            foreach (DataRow row in dt.Rows)
            {
                Dictionary<string, object> dictionary = new Dictionary<string, object>();

                // 序列化单行数据
                foreach (DataColumn dataColumn in dt.Columns)
                {
                    // Each cell is sent as its ToString() text, so numbers and dates become
                    // strings and DBNull becomes an empty string.
                    dictionary.Add(dataColumn.ColumnName, row[dataColumn]?.ToString());
                }

                rows.Add(dictionary);
            }
            return javaScriptSerializer.Serialize(rows);
        }

        #region 将对象转成json字符串
        /// <summary> 
        /// 产生json字符串 
        /// </summary> 
        /// <param name="obj">Object对象</param> 
        /// <returns>Json字符串</returns> 
        public static string ObjectToJson(object obj)
        {
            // Null gives an empty string rather than the JSON literal null.
            if (obj == null)
            {
                return string.Empty;
            }
            JavaScriptSerializer javaScriptSerializer = new JavaScriptSerializer();
            return javaScriptSerializer.Serialize(obj);
        }
        #endregion

        #region 将json字符串转成Object对象
        /// <summary> 
        /// 将Json串转换成对应的Object对象 
        /// </summary> 
        /// <param name="json">The json.</param> 
        /// <returns></returns> 
        public static object JsonToObject(string json)
        {
            // Null or empty input gives null without parsing. Other input becomes dictionaries,
            // arrays or primitives under the default MaxJsonLength, so very long input throws here
            // but not in the generic overload.
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            JavaScriptSerializer javaScriptSerializer = new JavaScriptSerializer();
            return javaScriptSerializer.DeserializeObject(json);
        }
        /// <summary>
        /// 将Json串转换成对应的Object对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="json"></param>
        /// <returns></returns>
        public static T JsonToObject<T>(string json)
        {
            // Null or empty input gives default(T), for example 0 for int or null for a class,
            // without parsing.
            if (string.IsNullOrEmpty(json))
            {
                return default(T);
            }
            JavaScriptSerializer javaScriptSerializer = new JavaScriptSerializer();
            javaScriptSerializer.MaxJsonLength = int.MaxValue;
            return javaScriptSerializer.Deserialize<T>(json);
        }
        #endregion
    }


    public static class JSON
    {
        public static T parse<T>(string jsonString)
        {
            // No date rewriting happens here, so dates must already be in the serializer's own
            // Date form; null input throws from GetBytes.
            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(jsonString)))
            {
                return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(ms);
            }
        }
    }
}
