/*
 * Configures log4net from Config\log4net.config, resolved against the current working directory,
 * and shares one ILog through the static instance.
 */
using System.IO;
using System.Reflection;
using log4net;
using log4net.Config;

namespace CommonFunc
{
    public class LogHelper
    {
        public ILog log = null;

        public LogHelper()
        {
            XmlConfigurator.Configure(new System.IO.FileInfo("Config\\log4net.config"));
            log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        }

        public static LogHelper instance = new LogHelper();
    }
}
