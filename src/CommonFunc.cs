/*
 * Gathers shared helpers and process-wide settings. Static fields on Common hold host identity,
 * ports and flags. ReadConfig loads System.ini from the application base directory into the
 * Variables dictionary, which GetValue, SetValue and GetString read and write. The INI helpers
 * call the Windows profile API against s_config, so ReadConfig must run first to set that path.
 * ConnectionConfig is the XML-serialized shape of ConnectionConfig.Config. DatabaseConfig reads
 * that file either from a folder relative to the current directory or, inside an ASP.NET request,
 * through Server.MapPath with a file-dependent cache entry. SqlDataObject passes the chosen string
 * through DESProvider.DecryptString before use.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Management;
using System.Net.NetworkInformation;
using System.Text;
using System.Web;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

using ThriftCommon;
using System.Reflection;
using PELDEREL.Models;
using Microsoft.Win32;

namespace CommonFunc
{
    /// <summary>
    /// 功能：为了过度从Thrift调用所以把共同方法抽离出来降低耦合性
    /// 插入位置放这里最好，因为这里可以被所有程序引用到
    /// </summary>
    public class Common
    {
        public static int BoardRefresh { get; set; }
        public static int TakeOffRefresh { get; set; }
        public static int EmptyRefresh { get; set; }
        public static string ThriftConfigIp = "";
        public static string ThriftConfigPort = "";
        public static string thriftBoxPort = "";
        public static string FormBoardThriftPort = "";
        public static string LocatHostMac = "";
        public static string HostIp = "";
        public static string mySqlConnectStr = "";
        public static string PortName = "";
        public static string ApplicationDicStr = "";
        public static int noticeserch = 0;
        public static int downloadPDF = 0;
        public static int stoplineset = 0;
        public static string DefaultPosition = "";
        public static string DefaultPositionName = "";
        public static string CSPosition = "";
        public static string CSPositionCodes = string.Empty;
        public static string PostType = string.Empty;
        public static string LineCode = string.Empty;
        /// <summary>
        /// One Logger instance shared by every caller of Common.
        /// </summary>
        public static Logger Log = new Logger();
        public static string LocalIPAddress = "";
        /// <summary>
        /// currUser starts as an empty model rather than null, so its properties can be read before
        /// any user has been assigned.
        /// </summary>
        public static common_auth_userModel currUser = new common_auth_userModel();
        public static string LineId = string.Empty;
        #region NEW
        /// <summary>
        /// Parses a delimited string of hexadecimal tokens into bytes: "0A-FF" split on '-' gives
        /// {10, 255}. An empty string gives an empty array, and a token that is not a valid hex
        /// byte makes Convert.ToByte throw.
        /// </summary>
        private static Byte[] GetBytesFromString(string str, Char splitChar)
        {
            if (str == "") return new Byte[0];
            string[] bytesStr = str.Split(splitChar);
            Byte[] bytes = new Byte[bytesStr.Length];
            for (int i = 0; i < bytesStr.Length; i++)
                bytes[i] = Convert.ToByte(bytesStr[i], 16);
            return bytes;
        }
        /// <summary>
        /// 获取PLC点位中车牌号码信息
        /// </summary>
        /// <param name="carnopoint">PLC点位值</param>
        /// <returns></returns>
        public static string getCarNoByPlcPoint(object carnopoint)
        {
            // Only a value whose text is exactly 80 characters is read; anything else, including
            // null, gives an empty string. The result joins the single characters at offsets 12,
            // 15 and 18, so text holding 'A', 'B' and 'C' at those positions yields "ABC".
            string sResult = "";
            if (carnopoint != null && carnopoint.ToString().Length == 80)
            {
                string sr = carnopoint.ToString();
                sResult = sr.Substring(12, 1) + sr.Substring(15, 1) + sr.Substring(18, 1);
            }
            return sResult;
        }
        #endregion

        /// <summary>
        /// Win32 profile API used by IniWriteValue and IniReadValue; both pass s_config as the file
        /// path.
        /// </summary>
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath); //声明INI文件的写操作函数 
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath); //声明INI文件的读操作函数

        /// <summary>
        /// Performs a blocking WebClient download of url into path. Returns false for a null, empty
        /// or whitespace url and for any exception during the download, such as a bad address, a
        /// network error or an unwritable path. Returns true only after DownloadFile completes.
        /// </summary>
        public static bool GetHttpFileSaveLocal(string url,string path) {
            if (string.IsNullOrWhiteSpace(url)) return false;
            try
            {
                System.Net.WebClient webClient = new System.Net.WebClient();
                webClient.DownloadFile(url, path);
                return true;
            }
            catch (Exception) {
                return false;
            }

        }

        public static string GetLocationHostMac()
        {
            // Asks WMI for adapter configurations and returns the MAC of the first one with
            // IPEnabled true, in WMI enumeration order. Returns an empty string when no adapter
            // qualifies or when any WMI or cast error occurs.
            try
            {  //获取本机的Mac地址
                string Mac = "";
                ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection moc = mc.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    if ((bool)mo["IPEnabled"] == true)
                    {
                        Mac = mo["MacAddress"].ToString();
                        break;
                    }
                }
                moc = null;
                mc = null;
                return Mac;
            }
            catch
            {
                return "";
            }
        }


        //读取本机地址
        public static string GetLocationHostAddress()
        {
            // Uses the same adapter selection as GetLocationHostMac and returns the first entry of
            // that adapter's address list, or an empty string on no match or any error.
            try
            {
                string Address = "";
                ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection moc = mc.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    if ((bool)mo["IPEnabled"] == true)
                    {
                        // The IpAddress array can hold both IPv4 and IPv6 entries. Only element 0
                        // is taken, so the address family returned depends on the order of the
                        // adapter's list.
                        System.Array ar = (System.Array)mo.Properties["IpAddress"].Value;
                        Address = ar.GetValue(0).ToString();
                        break;
                    }
                }
                moc = null;
                mc = null;

                return Address;
            }
            catch
            {
                return "";
            }
        }

        //读取xml
        public static string ReadConfigXmlString(string xmlFilePath)
        {
            // xmlFilePath is appended directly to the base directory, which normally already ends
            // with a separator, so a relative path with no leading slash is expected. The whole
            // file is returned as text, and a missing file throws to the caller.
            FileStream fs = new FileStream(AppDomain.CurrentDomain.BaseDirectory + xmlFilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            StreamReader sr = new System.IO.StreamReader(fs);
            string strRet = sr.ReadToEnd();
            sr.Close();
            fs.Close();

            return strRet;
        }

        /// <summary>
        /// Parses xml and returns the inner text of the first node matching the XPath nodeurl:
        /// "config/port" on "&lt;config&gt;&lt;port&gt;9090&lt;/port&gt;&lt;/config&gt;" gives
        /// "9090". No match gives an empty string; malformed xml or an invalid XPath throws.
        /// </summary>
        public static string ReadNodeText(string xml, string nodeurl)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            XmlNode root = doc.SelectSingleNode(nodeurl);

            if (root != null)
            {
                return root.InnerText;//显示子节点点文本
            }
            return "";
        }

        #region 获取本机IP地址
        public static string IPAddress()
        {
            // Walks every network interface and reads its connection key from the registry under
            // the network class GUID. The first interface that is up and whose PnpInstanceID
            // starts with "PCI" ends the search. sIP keeps the last IPv4 unicast address of that
            // interface, because each later match overwrites it; if none qualifies, sIP stays
            // empty.
            string sIP = "";
            NetworkInterface[] networks = NetworkInterface.GetAllNetworkInterfaces();

            foreach (NetworkInterface ni in networks)
            {
                string RegistryLocation = @"SYSTEM\CurrentControlSet\Control\Network\{4D36E972-E325-11CE-BFC1-08002BE10318}\" + ni.Id + @"\Connection";
                RegistryKey myRegKey = Registry.LocalMachine.OpenSubKey(RegistryLocation, false);

                if (myRegKey != null)
                {
                    string pnpInstanceId = myRegKey.GetValue("PnpInstanceID", "").ToString();
                    int mediaSubType = Convert.ToInt32(myRegKey.GetValue("MediaSubType", 0));
                    myRegKey.Close();
                    // The Length > 3 test guards Substring(0, 3); an id of exactly "PCI" is also
                    // skipped.
                    if (pnpInstanceId.Length > 3 && pnpInstanceId.Substring(0, 3) == "PCI" && ni.OperationalStatus == OperationalStatus.Up)
                    {
                        IPInterfaceProperties adapterProperties = ni.GetIPProperties();
                        UnicastIPAddressInformationCollection unicastIPAddressInformationCollection = adapterProperties.UnicastAddresses;
                        foreach (UnicastIPAddressInformation uai in unicastIPAddressInformationCollection)
                        {
                            if (uai.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                                sIP = uai.Address.ToString();
                        }
                        // The loop stops at the first qualifying interface even if it had no IPv4
                        // address, in which case the result is empty.
                        break;
                    }
                }
            }

            return sIP;
        }
        #endregion

        /// <summary>
        /// Maps each public instance property of the static type T to the ToString() of its value,
        /// with null values stored as empty strings. Properties come from typeof(T), not the
        /// runtime type, so extra properties of a derived object are left out. A null obj throws.
        /// </summary>
        public static Dictionary<string, string> EntityToDictionary<T>(T obj) where T : class
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();

            PropertyInfo[] props = (typeof(T)).GetProperties();
            foreach (var prop in props)
            {
                PropertyInfo p = (obj.GetType()).GetProperty(prop.Name);
                object vObject = prop.GetValue(obj, prop.GetIndexParameters());
                dic.Add(prop.Name, vObject == null ? "" : vObject.ToString());
            }

            return dic;
        }


        #region(读取配置文件)

        public static void ReadConfig()
        {
            try
            {
                //本机配置文件存放目录
                var path = AppDomain.CurrentDomain.BaseDirectory;
                // s_config is set before parsing, so IniReadValue and IniWriteValue point at this
                // file even if reading the lines fails afterwards.
                s_config = path + "\\System.ini";

                SetConfigToContexts(s_config);
            }
            catch (Exception e)
            {
                // Any failure, such as a missing System.ini, is logged and swallowed, and
                // Variables keeps whatever entries were already set.
                LogHelper.instance.log.Error(" ReadConfig() 异常(配置文件格式不正确)：" + e.Message);
            }
        }

        // 共享的变量字典:存储从System.ini读出来的配置项
        public static Dictionary<String, Object> Variables = new Dictionary<string, object>();
        /// <summary>
        /// Full path of System.ini, set by ReadConfig. Variables, just above, is the shared
        /// key-to-value store it fills.
        /// </summary>
        public static string s_config;
        /// <summary>
        /// 写INI文件
        /// </summary>
        public static void IniWriteValue(string Section, string Key, string Value)
        {
            try
            {
                // The API's return value is not checked, so only exceptions raised by the call
                // itself reach the log.
                WritePrivateProfileString(Section, Key, Value, s_config);
            }
            catch (Exception e)
            {
                LogHelper.instance.log.Error("==========>变量赋值出错：" + e.Message);
            }
        }
        /// <summary>
        /// 读取INI文件
        /// </summary>
        public static string IniReadValue(string Section, string Key)
        {
            try
            {
                // Values longer than 499 characters are cut to fit the 500-character buffer, and a
                // missing section or key yields the empty default.
                StringBuilder temp = new StringBuilder(500);
                GetPrivateProfileString(Section, Key, "", temp, 500, s_config);
                return temp.ToString();
            }
            catch (Exception e)
            {
                LogHelper.instance.log.Error("==========>变量读取出错：" + e.Message);
                return "";
            }
        }
        /// <summary>
        /// 读取配置文件内容存入变量字典
        /// </summary>
        /// <param name="path">配置文件路径</param>
        private static void SetConfigToContexts(string path)
        {
            //读取System.ini的全部内容放入字符串数组
            string[] configLines = System.IO.File.ReadAllLines(path);
            
            //将System.ini中每行首次出现：=号及其前面的字符串trim()后存入变量ConfigKey中（将等号后面的字符串存入变量ConfigValue中）
            foreach (var configLine in configLines)
            {
                // The line is split on every '='. The stored value is taken from the raw line
                // after the first '=', so later '=' signs stay in it. For "Conn = a=b" the key is
                // "Conn" and the value " a=b", untrimmed.
                var parts = configLine.Split(new char[] { '=' });
                if (parts.Length < 2) { continue; }
                // Lines with no '=' are dropped, such as [Section] headers; comment lines get no
                // special handling. An empty key skips the line. A blank text between the first
                // and second '=' also skips it, as in "Key= =x", even though the full value is not
                // blank.
                if (parts[0].Trim() == "" || parts[1].Trim()=="") { continue; }
                // GetValue logs an error and returns "" for an absent key, so each first-time key
                // also writes an error-log entry. A repeated key is logged again here, and its
                // later value replaces the earlier one.
                if (GetValue(parts[0].Trim()).ToString() != "")
                {
                    LogHelper.instance.log.Error("在" + path + "中已经存在相同的配置项：" + parts[0].Trim());
                }
                //去掉第一次出现等号及前面的字符串
                SetValue(parts[0].Trim(), configLine.Substring(parts[0].Length + 1));
            }          
        }
        /// <summary>
        /// 变量赋值方法
        /// </summary>
        /// <param name="strVarName">变量</param>
        /// <param name="objVarValue">变量值</param>
        public static void SetValue(string strVarName, object objVarValue)
        {
            try
            {
                // The indexer adds or overwrites, so a repeated name replaces its value; a null
                // name throws and is logged.
                Variables[strVarName] = objVarValue;
            }
            catch (Exception e)
            {
                LogHelper.instance.log.Error("==========>变量赋值出错：" + e.Message + " [" + strVarName + "]");
            }
        }

        /// <summary>
        /// 变量取值
        /// </summary>
        /// <param name="strVarName">变量</param>
        /// <returns>变量值</returns>
        public static object GetValue(string strVarName)
        {
            try
            {
                // An unknown name is logged and gives an empty string rather than null, which lets
                // SetConfigToContexts call ToString on the result.
                return Variables[strVarName];
            }
            catch (Exception e)
            {
                LogHelper.instance.log.Error("==========>变量取值出错：" + e.Message + "   [" + strVarName + "]");
                return "";
            }
        }

        /// <summary>
        /// 变量取值AS String
        /// </summary>
        /// <param name="strVarName">变量</param>
        /// <returns>变量值AS String</returns>
        public static string GetString(string strVarName)
        {
            try
            {
                // Unlike GetValue, this returns null on failure, whether the name is missing or
                // its stored value is null.
                return Variables[strVarName].ToString();
            }
            catch (Exception e)
            {
                LogHelper.instance.log.Error("==========>变量取值出错：" + e.Message + "    [" + strVarName + "]");
                return null;
            }
        }
        #endregion
    }
    /// <summary> 
    /// 数据库连接配置 
    /// </summary> 
    public class ConnectionConfig
    {
        /// <summary>
        /// The backing field names differ from the element names for the client strings:
        /// MESClientConnectionString is stored in clientConnectionString and
        /// MESNetClientConnectionString in clientRemotelyConnectionString.
        /// </summary>
        private string sqlConnectionString;
        private string oracleConnectionString;
        private string adoConnectionString;
        private string mysqlConnectionString;
        private string mesConnectionString;
        private string cloudConnectionString;
        private string clientConnectionString;
        private string clientRemotelyConnectionString;

        /// <summary>
        /// Each property is read and written as a child element named after the property; an
        /// element missing from the file leaves its field null.
        /// </summary>
        [System.Xml.Serialization.XmlElement]
        public string SqlConnectionString
        {
            get { return sqlConnectionString; }
            set
            {
                sqlConnectionString = value;
            }
        }

        [System.Xml.Serialization.XmlElement]
        public string OracleConnectionString
        {
            get { return oracleConnectionString; }
            set
            {
                oracleConnectionString = value;
            }
        }

        [System.Xml.Serialization.XmlElement]
        public string AdoConnectionString
        {
            get { return adoConnectionString; }
            set
            {
                adoConnectionString = value;
            }
        }

        [System.Xml.Serialization.XmlElement]
        public string MySqlConnectionString
        {
            get { return mysqlConnectionString; }
            set
            {
                mysqlConnectionString = value;
            }
        }

        [System.Xml.Serialization.XmlElement]
        public string MESConnectionString
        {
            get { return mesConnectionString; }
            set
            {
                mesConnectionString = value;
            }
        }

        [System.Xml.Serialization.XmlElement]
        public string CloudConnectionString
        {
            get { return cloudConnectionString; }
            set
            {
                cloudConnectionString = value;
            }
        }

        [System.Xml.Serialization.XmlElement]
        public string MESClientConnectionString
        {
            get { return clientConnectionString; }
            set
            {
                clientConnectionString = value;
            }
        }

        [System.Xml.Serialization.XmlElement]
        public string MESNetClientConnectionString
        {
            get { return clientRemotelyConnectionString; }
            set
            {
                clientRemotelyConnectionString = value;
            }
        }
    }

    #region 数据库配置文件帮助类
    /// <summary>
    /// Loads ConnectionConfig from ConnectionConfig.Config; the no-argument overloads use the
    /// folder name "config".
    /// </summary>
    public class DatabaseConfig
    {
        /// <summary> 
        /// 获取连接配置 
        /// </summary> 
        /// <returns></returns> 
        public static ConnectionConfig GetSettings()
        {
            return GetSettings("config");
        }

        public static ConnectionConfig GetSettingsDirectory()
        {
            return GetSettingsDirectory("config");
        }

        public static ConnectionConfig GetSettingsDirectory(string subName)
        {
            // The path is subName joined with "\ConnectionConfig.Config" and is resolved against
            // the process's current directory, not the application base directory.
            ConnectionConfig conn = new ConnectionConfig();
            try
            {
                XmlSerializer formatter =
                new XmlSerializer(typeof(ConnectionConfig));
                using (FileStream fs =
                new FileStream(subName + "\\ConnectionConfig.Config",
                System.IO.FileMode.Open,
                System.IO.FileAccess.Read,
                FileShare.Read))
                {
                    conn = (ConnectionConfig)formatter.Deserialize(fs);
                }
            }
            catch (Exception)
            {
                // On any exception the identical read is tried once more; if that also fails, the
                // exception reaches the caller.
                XmlSerializer formatter =
               new XmlSerializer(typeof(ConnectionConfig));
                using (FileStream fs =
               new FileStream(subName + "\\ConnectionConfig.Config",
               System.IO.FileMode.Open,
               System.IO.FileAccess.Read,
               FileShare.Read))
                {
                    conn = (ConnectionConfig)formatter.Deserialize(fs);
                }
            }
            return conn;
        }

        /// <summary> 
        /// 获取连接配置 
        /// </summary> 
        /// <returns></returns> 
        public static ConnectionConfig GetSettings(string relativePath)
        {
            // Needs an active HTTP request, because HttpContext.Current is null outside one and
            // the cache lookup would then throw.
            System.Web.HttpContext context = System.Web.HttpContext.Current;
            ConnectionConfig s = (ConnectionConfig)context.Cache["ConnectionConfig"];
            if (s == null)
            {
                XmlSerializer formatter =
               new XmlSerializer(typeof(ConnectionConfig));
                try
                {
                    string path = context.Server.MapPath(relativePath + "/ConnectionConfig.Config");
                    using (FileStream fs =
                    new FileStream(path,
                    System.IO.FileMode.Open,
                    System.IO.FileAccess.Read,
                    FileShare.Read))
                    {
                        s = (ConnectionConfig)formatter.Deserialize(fs);
                    }

                    // The cache entry depends on the file, so editing ConnectionConfig.Config
                    // evicts it and the next call reads the file again.
                    context.Cache.Insert("ConnectionConfig", s, new System.Web.Caching.CacheDependency(path));
                }
                catch (FileNotFoundException)
                {
                    // Only a missing file falls back to an empty config. That config is not
                    // cached, so each later call tries the file again. Other errors, such as
                    // malformed XML, propagate.
                    s = new ConnectionConfig();
                }
            }
            return s;
        }

        /// <summary> 
        /// 重写配置文件缓存 
        /// </summary>
        public static void UpdateCache()
        {
            UpdateCache("config");
        }

        /// <summary> 
        /// 重写配置文件缓存 
        /// </summary> 
        public static void UpdateCache(string subName)
        {
            System.Web.HttpContext context = System.Web.HttpContext.Current;
            XmlSerializer formatter =
                new XmlSerializer(typeof(ConnectionConfig));
            try
            {
                // Resolves subName through MapPath. If no ConnectionConfig.Config is found there,
                // it tries up to eleven more levels by prefixing "../": "config", then
                // "../config", then "../../config".
                string path = context.Server.MapPath(subName);
                // A trailing separator is added only when MapPath did not return one.
                if (path.Substring(path.Length - 1, 1) != "\\") path = path + "\\";
                path = path + "ConnectionConfig.Config";
                int i = 0;
                while (!File.Exists(path) && i <= 10)
                {
                    subName = "../" + subName;
                    path = context.Server.MapPath(subName);
                    if (path.Substring(path.Length - 1, 1) != "\\") path = path + "\\";
                    path = path + "ConnectionConfig.Config";
                    i++;
                }
                ConnectionConfig s;
                using (FileStream fs =
                    new FileStream(path,
                    System.IO.FileMode.Open,
                    System.IO.FileAccess.Read,
                    FileShare.Read))
                {
                    s = (ConnectionConfig)formatter.Deserialize(fs);
                }
                // The last path tried is opened even when it does not exist. Any failure,
                // including a missing file or a MapPath above the application root, is swallowed,
                // and the cache is left unchanged.
                context.Cache.Insert("ConnectionConfig", s, new System.Web.Caching.CacheDependency(path));
            }
            catch (Exception)
            {
            }
        }
    }
    #endregion
    #region DataCache
    //缓存获取与设置类
    public class DataCache
    {
        /// <summary>
        /// 获取数据缓存
        /// </summary>
        /// <param name="CacheKey">键</param>
        public static object GetCache(string CacheKey)
        {
            System.Web.Caching.Cache objCache = HttpRuntime.Cache;
            // Returns null when the key is absent or its entry has been evicted.
            return objCache[CacheKey];
        }

        /// <summary>
        /// 设置数据缓存
        /// </summary> 
        public static void SetCache(string CacheKey, object objObject)
        {
            System.Web.Caching.Cache objCache = HttpRuntime.Cache;
            // Insert replaces any entry under the key and sets no expiry or file dependency, so
            // the entry stays until it is set again or the cache scavenges it.
            objCache.Insert(CacheKey, objObject);
        }
    }
    #endregion


    #region 数据表格访问入口
    /// <summary> 
    /// 数据层 
    /// </summary> 
    public class SqlDataObject
    {
        /// <summary> 
        /// 获取SQL连接 
        /// </summary>
        /// <param name="path">配置该文件的相对路径：ConnectionConfig。Config</param>
        /// <returns></returns> 
        public static SqlConnection GetSqlConnection(string path)
        {
            // Goes through the request-cached GetSettings, so it needs an HttpContext. The stored
            // string is decrypted before the connection is built, and the connection is returned
            // unopened for the caller to open and dispose.
            ConnectionConfig c = DatabaseConfig.GetSettings(path);
            return new SqlConnection(DESProvider.DecryptString(c.SqlConnectionString));
        }

        //获取默认的SQL连接
        public static SqlConnection GetSqlConnection()
        {
            // Reads and deserializes the file in the config folder under the current directory on
            // every call, with no caching.
            ConnectionConfig c = DatabaseConfig.GetSettingsDirectory();
            return new SqlConnection(DESProvider.DecryptString(c.SqlConnectionString));
        }
        //从ConnectionConfig获取连接字符串
        public static string GetSqlConnectionString
        {
            get
            {
                // Each of these properties re-reads the file on every access and decrypts only the
                // field it returns.
                ConnectionConfig c = DatabaseConfig.GetSettingsDirectory();
                return DESProvider.DecryptString(c.SqlConnectionString);
            }
        }
        //从ConnectionConfig获取MYSQL连接字符串
        public static string GetMySqlConnectionString
        {
            get
            {
                ConnectionConfig c = DatabaseConfig.GetSettingsDirectory();
                return DESProvider.DecryptString(c.MySqlConnectionString);
            }
        }
        //从ConnectionConfig获取MES连接字符串
        public static string GetMESSqlConnectionString
        {
            get
            {
                ConnectionConfig c = DatabaseConfig.GetSettingsDirectory();
                return DESProvider.DecryptString(c.MESConnectionString);
            }
        }

        //从ConnectionConfig获取Cloud连接字符串
        public static string GetCloudSqlConnectionString
        {
            get
            {
                ConnectionConfig c = DatabaseConfig.GetSettingsDirectory();
                return DESProvider.DecryptString(c.CloudConnectionString);
            }
        }
        //从ConnectionConfig获取MES连接字符串(异地)
        public static string GetMESNetClientSqlConnectionString
        {
            get
            {
                ConnectionConfig c = DatabaseConfig.GetSettingsDirectory();
                // Reads the element MESNetClientConnectionString, backed by
                // clientRemotelyConnectionString.
                return DESProvider.DecryptString(c.MESNetClientConnectionString);
            }
        }

        //从ConnectionConfig获取MESClient连接字符串
        public static string GetMESClientSqlConnectionString
        {
            get
            {
                ConnectionConfig c = DatabaseConfig.GetSettingsDirectory();
                // Reads the element MESClientConnectionString, backed by clientConnectionString.
                return DESProvider.DecryptString(c.MESClientConnectionString);
            }
        }
    }
    #endregion
}
