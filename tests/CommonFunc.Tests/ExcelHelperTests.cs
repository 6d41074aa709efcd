/*
 * Round-trips a DataTable through ExcelHelper for both .xls and .xlsx, with and without a header
 * row. Header detection is checked on a sheet built directly with NPOI that has a blank row and
 * gaps. Other tests check that writing over a larger file leaves only the new workbook, and the
 * failure values for a missing file and an unknown extension. Each ExcelHelper sits in its own
 * using block, so a write is finished and disposed before the file is read again.
 */
using System;
using System.Data;
using System.IO;
using CommonFunc;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;

namespace CommonFunc.Tests
{
    public class ExcelHelperTests
    {
        /// <summary>
        /// Two rows with a string Code column and an int Qty column.
        /// </summary>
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
                    // With a header, three rows are written: the header and two data rows.
                    Assert.Equal(3, excel.DataTableToExcel(Items(), "Items", true));
                }
                using (ExcelHelper excel = new ExcelHelper(path))
                {
                    DataTable read = excel.ExcelToDataTable("Items", true);
                    // The header row becomes the column names, and values come back as strings, so
                    // Qty 5 reads as "5".
                    Assert.Equal(new[] { "Code", "Qty" }, new[] { read.Columns[0].ColumnName, read.Columns[1].ColumnName });
                    Assert.Equal(2, read.Rows.Count);
                    Assert.Equal("B2", read.Rows[1]["Code"]);
                    Assert.Equal("5", read.Rows[1]["Qty"]);
                }

                using (ExcelHelper excel = new ExcelHelper(path))
                {
                    // Without a header only the two data rows are written.
                    Assert.Equal(2, excel.DataTableToExcel(Items(), "Items", false));
                }
                using (ExcelHelper excel = new ExcelHelper(path))
                {
                    // An unknown sheet name falls back to the first sheet.
                    DataTable read = excel.ExcelToDataTable("Other", false);
                    // Without a header the first row is data, and the two columns come from the
                    // cells themselves.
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
        public void HeaderBelowBlankRowAndWithGapsKeepsValuesUnderTheirHeaders()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            try
            {
                // Row 0 is blank, row 2 holds no cells; the header starts in column B and column C
                // has no header cell.
                IWorkbook workbook = new XSSFWorkbook();
                ISheet sheet = workbook.CreateSheet("Items");
                // Header cells sit in columns B and D of the second sheet row.
                IRow header = sheet.CreateRow(1);
                header.CreateCell(1).SetCellValue("Code");
                header.CreateCell(3).SetCellValue("Qty");
                sheet.CreateRow(2);
                // "note" lies in column C, which has no header cell.
                IRow values = sheet.CreateRow(3);
                values.CreateCell(1).SetCellValue("A1");
                values.CreateCell(2).SetCellValue("note");
                values.CreateCell(3).SetCellValue("3");
                using (FileStream file = File.Create(path))
                {
                    workbook.Write(file);
                }

                using (ExcelHelper excel = new ExcelHelper(path))
                {
                    // Two rows come back, the cell-less row first and the value row second, and
                    // "A1" and "3" land under Code and Qty despite column C between them.
                    DataTable read = excel.ExcelToDataTable("Items", true);
                    Assert.Equal(2, read.Rows.Count);
                    Assert.Equal("A1", read.Rows[1]["Code"]);
                    Assert.Equal("3", read.Rows[1]["Qty"]);
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void WritingOverALargerFileLeavesOnlyTheNewWorkbook()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            try
            {
                DataTable many = Items();
                // 202 rows make the first workbook clearly larger than the second.
                for (int i = 0; i < 200; ++i)
                {
                    many.Rows.Add("R" + i, i);
                }
                using (ExcelHelper excel = new ExcelHelper(path))
                {
                    excel.DataTableToExcel(many, "Items", true);
                }
                long before = new FileInfo(path).Length;
                using (ExcelHelper excel = new ExcelHelper(path))
                {
                    excel.DataTableToExcel(Items(), "Items", true);
                }

                // A smaller length shows the file was truncated rather than written over in place,
                // which would leave bytes of the old workbook at its end.
                Assert.True(new FileInfo(path).Length < before);
                using (ExcelHelper excel = new ExcelHelper(path))
                {
                    Assert.Equal(2, excel.ExcelToDataTable("Items", true).Rows.Count);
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
            // The path has no extension, and each case below appends one.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            try
            {
                using (ExcelHelper excel = new ExcelHelper(path + ".xls"))
                {
                    // Reading an .xls file that does not exist gives null, even with a null sheet
                    // name.
                    Assert.Null(excel.ExcelToDataTable(null, true));
                }
                using (ExcelHelper excel = new ExcelHelper(path + ".csv"))
                {
                    // An extension other than .xls or .xlsx makes the write return -1.
                    Assert.Equal(-1, excel.DataTableToExcel(Items(), "Items", true));
                }
            }
            finally
            {
                // Only the .csv path is deleted; the .xls file is never created here.
                File.Delete(path + ".csv");
            }
        }
    }
}
