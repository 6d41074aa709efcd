/*
 * Exercises CommonFunc from a console and prints each result: configuration lookups, a PLC point
 * string, host queries, an MD5 hash, the connection string, an Excel write and read-back through a
 * temporary file, and one line sent to each of two loggers.
 */
using System;
using System.Data;
using System.IO;
using CommonFunc;
using ThriftCommon;

namespace Example
{
    /// <summary>
    /// Calls CommonFunc as the desktop program does and prints what comes back. Run it from its
    /// output folder, where config\ and Config\ lie.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            Common.ReadConfig();
            Console.WriteLine("System.ini PortName: " + Common.GetString("PortName"));
            // The point string is 80 characters: twelve '0's, then "A00B00C" at indexes 12 to 18,
            // then 61 '0's.
            Console.WriteLine("Plate from PLC point: " + Common.getCarNoByPlcPoint(new string('0', 12) + "A00B00C" + new string('0', 61)));
            Console.WriteLine("Host MAC (WMI): " + Common.GetLocationHostMac());
            Console.WriteLine("Host address (WMI): " + Common.GetLocationHostAddress());
            Console.WriteLine("MD5 of \"abc\": " + MD5Provider.Hash("abc"));
            Console.WriteLine("SQL connection string: " + SqlDataObject.GetSqlConnectionString);

            DataTable items = new DataTable();
            items.Columns.Add("Code");
            items.Columns.Add("Qty", typeof(int));
            items.Rows.Add("A1", 3);
            string file = Path.Combine(Path.GetTempPath(), "CommonFuncExample.xlsx");
            // The writing ExcelHelper is disposed at the end of its using block before a second
            // one opens the same path to read the sheet back.
            using (ExcelHelper excel = new ExcelHelper(file))
            {
                Console.WriteLine("Rows written to Excel: " + excel.DataTableToExcel(items, "Items", true));
            }
            using (ExcelHelper excel = new ExcelHelper(file))
            {
                Console.WriteLine("Read back as JSON: " + JsonHelper.DataTableToJson(excel.ExcelToDataTable("Items", true)));
            }
            File.Delete(file);

            new Logger().Log("example ran");
            LogHelper.instance.log.Info("example ran");
            Console.WriteLine("Logged to Logs/nlog.log and Logs/log4net.log");
        }
    }
}
