/*
 * Checks JsonHelper's DataContract serialization, which writes dates as readable text and reads
 * them back. It also checks conversion between a JSON array and a DataTable and its handling of
 * nulls, empties and bad input. The remaining checks cover ObjectToJson and JsonToObject, and
 * ThriftCommon's JSON.parse reading a "/Date(ms+zone)/" value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;
using ThriftCommon;
using Xunit;

namespace CommonFunc.Tests
{
    [DataContract]
    public class Shift
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public DateTime Start { get; set; }
    }

    public class JsonHelperTests
    {
        [Fact]
        public void DataContractJsonHasReadableDatesAndReadsBack()
        {
            // A Local kind lets the value read back compare equal to this one.
            Shift shift = new Shift { Name = "night", Start = new DateTime(2024, 3, 5, 22, 30, 15, DateTimeKind.Local) };

            string json = JsonHelper.JsonSerializer(shift);
            Shift back = JsonHelper.JsonDeserialize<Shift>(json);

            // Dates are written as "yyyy-MM-dd HH:mm:ss" text instead of DataContract's usual
            // "/Date(...)/" form.
            Assert.Equal("{\"Name\":\"night\",\"Start\":\"2024-03-05 22:30:15\"}", json);
            Assert.Equal("night", back.Name);
            Assert.Equal(shift.Start, back.Start);
            // The second argument wraps the object in an outer object under that name.
            Assert.Equal("{\"shift\":{\"Name\":\"night\",\"Start\":\"2024-03-05 22:30:15\"}}", JsonHelper.JsonSerializer(shift, "shift"));
            // This is milliseconds since the Unix epoch in UTC, and JSON.parse must turn
            // "/Date(ms+0000)/" back into the same local time.
            long ms = (long)(shift.Start.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalMilliseconds;
            Assert.Equal(shift.Start, JSON.parse<Shift>("{\"Name\":\"n\",\"Start\":\"\\/Date(" + ms + "+0000)\\/\"}").Start);
        }

        [Fact]
        public void JsonArrayBecomesDataTableAndBack()
        {
            // Four objects give only two rows; the empty object and the one after it are not
            // loaded.
            DataTable dt = JsonHelper.ToDataTable("[{\"Code\":\"A1\",\"Qty\":3},{\"Code\":\"B2\",\"Qty\":5},{},{\"Code\":\"C3\",\"Qty\":7}]");

            Assert.Equal(2, dt.Rows.Count);
            // The Qty column takes int from the JSON number.
            Assert.Equal(typeof(int), dt.Columns["Qty"].DataType);
            Assert.Equal(5, dt.Rows[1]["Qty"]);
            // DataTableToJson writes every value as a string, so 3 becomes "3".
            Assert.Equal("[{\"Code\":\"A1\",\"Qty\":\"3\"},{\"Code\":\"B2\",\"Qty\":\"5\"}]", JsonHelper.DataTableToJson(dt));
            // A table with no rows becomes the JSON string "".
            Assert.Equal("\"\"", JsonHelper.DataTableToJson(new DataTable()));
            DataTable withNulls = JsonHelper.ToDataTable("[{\"Code\":null,\"Qty\":3},{\"Code\":\"B2\",\"Qty\":null}]");
            // JSON null becomes DBNull.Value in both string and number columns.
            Assert.Equal(new object[] { DBNull.Value, "B2" }, new[] { withNulls.Rows[0]["Code"], withNulls.Rows[1]["Code"] });
            Assert.Equal(DBNull.Value, withNulls.Rows[1]["Qty"]);
            Assert.Throws<ArgumentException>(() => JsonHelper.ToDataTable("not json"));
            // A value that does not fit the type taken from an earlier row throws
            // ArgumentException, as does text that is not JSON.
            Assert.Throws<ArgumentException>(() => JsonHelper.ToDataTable("[{\"Qty\":3},{\"Qty\":\"many\"}]"));
        }

        [Fact]
        public void ObjectBecomesJsonAndBack()
        {
            string json = JsonHelper.ObjectToJson(new UserInfo { UserId = "7", UserName = "Zhang" });

            Assert.Contains("\"UserId\":\"7\"", json);
            Assert.Equal("Zhang", JsonHelper.JsonToObject<UserInfo>(json).UserName);
            // Without a type argument the result is a Dictionary of property names to values.
            Assert.Equal("7", ((Dictionary<string, object>)JsonHelper.JsonToObject(json))["UserId"]);
            // Null input gives an empty string, and empty or null JSON gives null.
            Assert.Equal(string.Empty, JsonHelper.ObjectToJson(null));
            Assert.Null(JsonHelper.JsonToObject(""));
            Assert.Null(JsonHelper.JsonToObject<UserInfo>(null));
        }
    }
}
