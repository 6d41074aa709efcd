using System;
using System.Data;
using System.IO;
using CommonFunc;
using Xunit;

namespace CommonFunc.Tests
{
    public class ExcelHelperTests
    {
        private static DataTable Items()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Code");
            dt.Columns.Add("Qty", typeof(int));
            dt.Rows.Add("A1", 3);
            dt.Rows.Add("B2", 5);
            return dt;
        }

        [Theory]
        [InlineData(".xls")]
        [InlineData(".xlsx")]
        public void TableIsWrittenAndReadBackWithAndWithoutHeader(string extension)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);
            try
            {
                using (ExcelHelper excel = new ExcelHelper(path))
                {
                    Assert.Equal(3, excel.DataTableToExcel(Items(), "Items", true));
                }
                using (ExcelHelper excel = new ExcelHelper(path))
                {
                    DataTable read = excel.ExcelToDataTable("Items", true);
                    Assert.Equal(new[] { "Code", "Qty" }, new[] { read.Columns[0].ColumnName, read.Columns[1].ColumnName });
                    Assert.Equal(2, read.Rows.Count);
                    Assert.Equal("B2", read.Rows[1]["Code"]);
                    Assert.Equal("5", read.Rows[1]["Qty"]);
                }

                using (ExcelHelper excel = new ExcelHelper(path))
                {
                    Assert.Equal(2, excel.DataTableToExcel(Items(), "Items", false));
                }
                using (ExcelHelper excel = new ExcelHelper(path))
                {
                    // An unknown sheet name falls back to the first sheet.
                    DataTable read = excel.ExcelToDataTable("Other", false);
                    Assert.Equal(2, read.Columns.Count);
                    Assert.Equal(2, read.Rows.Count);
                    Assert.Equal("A1", read.Rows[0][0]);
                    Assert.Equal("3", read.Rows[0][1]);
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void MissingFileGivesNullAndUnknownExtensionMinusOne()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            try
            {
                using (ExcelHelper excel = new ExcelHelper(path + ".xls"))
                {
                    Assert.Null(excel.ExcelToDataTable(null, true));
                }
                using (ExcelHelper excel = new ExcelHelper(path + ".csv"))
                {
                    Assert.Equal(-1, excel.DataTableToExcel(Items(), "Items", true));
                }
            }
            finally
            {
                File.Delete(path + ".csv");
            }
        }
    }
}
