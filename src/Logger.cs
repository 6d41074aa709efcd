/*
 * Thin wrapper over the NLog logger named loggerFile: Log writes at Info level and Error at Error
 * level. Close and Dispose release nothing.
 */
using System;

namespace CommonFunc
{
    public class Logger : IDisposable
    {
        private NLog.Logger logger = NLog.LogManager.GetLogger("loggerFile");
        public Logger()
        {

        }

        public void Log(String msg)
        {
            logger.Info(msg);
        }
        public void Error(String msg)
        {
            logger.Error(msg);
        }

        public void Close()
        {
           
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if(disposing==false)
            {

            }
        }
    }
}
