/*
 * Converts between one spreadsheet file and a DataTable using NPOI. ExcelToDataTable loads a
 * workbook of either format through WorkbookFactory, picks one sheet and copies its cells into a
 * new table as text. DataTableToExcel recreates the file and writes a table's column names and
 * values as string cells into a new workbook, whose type is chosen from the file extension. Before
 * opening its own stream, each method closes any stream left by the previous call. Failures inside
 * either method's try are logged through Logger and reported as null or -1.
 */
using System;
using System.Windows;
using NPOI.HSSF.UserModel;
using System.IO;
using NPOI.XSSF.UserModel;
using NPOI.SS.UserModel;
using System.Data;
using NPOI.HSSF.Util;
using NPOI.HSSF.Extractor;
using NPOI.SS.Formula;
using NPOI.HPSF;
using NPOI.POIFS.FileSystem;
using NPOI.Util;

namespace CommonFunc
{
    /// <summary>
    /// Reads or writes one spreadsheet file named at construction. The stream opened by either
    /// method stays in the fs field until the next call or Dispose closes it, so use each instance
    /// in a using block.
    /// </summary>
    public class ExcelHelper : IDisposable
    {
        /// <summary>
        /// Set once by Dispose(bool), so a second Dispose call does nothing.
        /// </summary>
        private bool disposed;
        private string fileName = null; //文件名
        private IWorkbook workbook = null;
        private FileStream fs = null;

        public ExcelHelper(string fileName)
        {
            this.fileName = fileName;
            disposed = false;
        }

        /// <summary>
        /// Returns null if anything in the try throws. Examples are a missing file, an unreadable
        /// workbook, a workbook with no sheets, a sheet with no rows (firstRow is then null), or
        /// two header cells with the same text, since DataTable column names must be unique.
        /// </summary>
        public DataTable ExcelToDataTable(string sheetName, bool isFirstRowColumn)
        {
            ISheet sheet = null;
            DataTable data = new DataTable();
            int startRow = 0;

            try
            {
                if (fs != null)
                    fs.Close();
                fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                // WorkbookFactory inspects the stream content, so both .xls and .xlsx files load
                // whatever their extension.
                workbook = WorkbookFactory.Create(fs);
                if (sheetName != null)
                {
                    sheet = workbook.GetSheet(sheetName);
                    if (sheet == null) //如果没有找到指定的sheetName对应的sheet，则尝试获取第一个sheet
                    {
                        sheet = workbook.GetSheetAt(0);
                    }
                }
                else
                {
                    sheet = workbook.GetSheetAt(0);
                }
                if (sheet != null)
                {
                    IRow firstRow = sheet.GetRow(sheet.FirstRowNum);
                    // LastCellNum is one past the last cell index, so a first row with cells in
                    // columns 0 to 2 gives 3. Cells of later rows beyond this width are never
                    // read.
                    int cellCount = firstRow.LastCellNum; //一行最后一个cell的编号 即总的列数

                    if (isFirstRowColumn)
                    {
                        for (int i = 0; i < cellCount; ++i)
                        {
                            ICell cell = firstRow.GetCell(i);
                            if (cell != null)
                            {
                                // Forcing string type lets a numeric or date header be read as
                                // text; this alters only the in-memory workbook, which is never
                                // written back.
                                cell.SetCellType(CellType.String);
                                string cellValue = cell.StringCellValue.ToString();
                                if (cellValue != null)
                                {
                                    // A blank header text is given a default column name by the
                                    // DataTable.
                                    DataColumn column = new DataColumn(cellValue);
                                    data.Columns.Add(column);
                                }
                            }
                            else
                            {
                                // A header cell that is missing still takes an unnamed column.
                                data.Columns.Add(new DataColumn());
                            }
                        }
                        // Example: with FirstRowNum 2 the header is row 2 and data starts at row
                        // 3.
                        startRow = sheet.FirstRowNum + 1;
                    }
                    else
                    {
                        // Without a header row the columns are unnamed, one for each cell of the
                        // first row.
                        for (int i = 0; i < cellCount; ++i)
                        {
                            data.Columns.Add(new DataColumn());
                        }
                        startRow = sheet.FirstRowNum;
                    }

                    //最后一行的标号
                    int rowCount = sheet.LastRowNum;
                    // rowCount is the last row's index, so the bound is inclusive.
                    for (int i = startRow; i <= rowCount; ++i)
                    {
                        IRow row = sheet.GetRow(i);
                        if (row == null) continue; //没有数据的行默认是null
                        DataRow dataRow = data.NewRow();
                        // A value is placed by its sheet column index j, so it lands under the
                        // header taken from the same column. A row without cells has FirstCellNum
                        // -1, so j starts at 0 at least.
                        for (int j = Math.Max(0, (int)row.FirstCellNum); j < cellCount; ++j)
                        {
                            // Each present cell is stored as its ToString text; absent cells leave
                            // DBNull in that column.
                            if (row.GetCell(j) != null) //同理，没有数据的单元格都默认是null
                                dataRow[j] = row.GetCell(j).ToString();
                        }
                        // A row that exists but holds no cells still adds an all-DBNull row; only
                        // rows NPOI returns as null are skipped.
                        data.Rows.Add(dataRow);
                    }
                }

                return data;
            }
            catch (Exception ex)
            {
                Logger log = new CommonFunc.Logger();
                log.Error("Exception: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 将DataTable数据导入到excel中
        /// </summary>
        /// <param name="data">要导入的数据</param>
        /// <param name="isColumnWritten">DataTable的列名是否要导入</param>
        /// <param name="sheetName">要导入的excel的sheet的名称</param>
        /// <returns>导入数据行数(包含列名那一行)</returns>
        public int DataTableToExcel(System.Data.DataTable data, string sheetName, bool isColumnWritten)
        {
            // Returns the number of sheet rows written, header included: 3 table rows with
            // isColumnWritten true give 4. Returns -1 when the extension matches neither test, or
            // when building or writing the workbook throws.
            int i = 0;
            int j = 0;
            int count = 0;
            ISheet sheet = null;

            // Opening the file is outside the try, so a path that can't be created throws to the
            // caller instead of returning -1.
            if (fs != null)
                fs.Close();
            // Create empties an existing file, so no bytes of an older, longer workbook remain.
            fs = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite);
            // .xlsx is tested first because ".xls" also occurs inside ".xlsx". IndexOf is
            // case-sensitive and needs at least one character before the match, e.g. "book.xls".
            // The file is already emptied at this point, so an unmatched name leaves an empty file
            // behind.
            if (fileName.IndexOf(".xlsx") > 0) // 2007版本
                workbook = new XSSFWorkbook();
            else if (fileName.IndexOf(".xls") > 0) // 2003版本
                workbook = new HSSFWorkbook();

            try
            {
                if (workbook != null)
                {
                    sheet = workbook.CreateSheet(sheetName);
                }
                else
                {
                    return -1;
                }

                if (isColumnWritten == true) //写入DataTable的列名
                {
                    IRow row = sheet.CreateRow(0);
                    for (j = 0; j < data.Columns.Count; ++j)
                    {
                        row.CreateCell(j).SetCellValue(data.Columns[j].ColumnName);
                    }
                    count = 1;
                }
                else
                {
                    count = 0;
                }

                // count carries on after the header, so table row i lands on sheet row i + 1 with
                // a header, or on row i without one.
                for (i = 0; i < data.Rows.Count; ++i)
                {
                    IRow row = sheet.CreateRow(count);
                    for (j = 0; j < data.Columns.Count; ++j)
                    {
                        // Every value becomes a string cell via ToString, so numbers and dates
                        // lose their type and DBNull becomes an empty string.
                        row.CreateCell(j).SetCellValue(data.Rows[i][j].ToString());
                    }
                    ++count;
                }
                // The whole workbook is serialised into fs in this one step; nothing reaches the
                // file before it.
                workbook.Write(fs); //写入到excel
                return count;
            }
            catch (Exception ex)
            {
                Logger log = new CommonFunc.Logger();
                log.Error("Exception: " + ex.Message);
                return -1;
            }
        }

        // 实现IDisposable中的Dispose方法
        public void Dispose()
        {
            // 必须为true
            Dispose(true);
            // 通知垃圾回收机制不再调用终结器（析构器）
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the stream is released; the workbook reference stays in its field. Dispose(false)
        /// skips closing but still clears fs and marks the object disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // 清理托管资源
                    if (fs != null)
                        fs.Close();
                }

                fs = null;

                //让类型知道自己已经被释放
                disposed = true;
            }
        }
    }
}
