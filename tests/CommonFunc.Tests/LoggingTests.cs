/*
 * Writes a unique message through log4net's LogHelper.instance and through NLog's Logger, then
 * looks for it in Logs/log4net.log or Logs/nlog.log under the base directory.
 */
using System;
using System.IO;
using CommonFunc;
using Xunit;

namespace CommonFunc.Tests
{
    public class LoggingTests
    {
        private static string LogText(string name)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs", name);
            // FileShare.ReadWrite allows reading while the logger still holds the file open for
            // writing.
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader reader = new StreamReader(fs))
            {
                return reader.ReadToEnd();
            }
        }

        [Fact]
        public void Log4netLineReachesTheConfiguredFile()
        {
            // The Guid makes the line unique, so text from earlier runs cannot satisfy the
            // assertion.
            string message = "log4net " + Guid.NewGuid();

            LogHelper.instance.log.Error(message);

            // The line carries the level and the logger's type name before the message.
            Assert.Contains("ERROR CommonFunc.LogHelper - " + message, LogText("log4net.log"));
        }

        [Fact]
        public void NLogLinesReachTheConfiguredFile()
        {
            string info = "nlog info " + Guid.NewGuid();
            string error = "nlog error " + Guid.NewGuid();

            Logger logger = new Logger();
            logger.Log(info);
            logger.Error(error);

            string text = LogText("nlog.log");
            // Each NLog line shows the level followed by the message.
            Assert.Contains("INFO " + info, text);
            Assert.Contains("ERROR " + error, text);
        }
    }
}
