/*
 * Checks that DatabaseConfig reads ConnectionConfig.Config from a config folder and that
 * SqlDataObject exposes the decrypted connection strings built from it. The second test repeats
 * the read inside an ASP.NET application hosted in a temporary site folder. In that application,
 * DatabaseConfig.UpdateCache and GetSettings store and reuse the settings in the HttpRuntime
 * cache. DataCache set and get are checked on their own.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Hosting;
using CommonFunc;
using Xunit;

namespace CommonFunc.Tests
{
    public class ConfigTests
    {
        [Fact]
        public void ConnectionSettingsAreReadFromConfigFolderAndDecrypted()
        {
            // With no argument the default folder is read; the raw SqlConnectionString lacks "Data
            // Source", so it is held in encrypted form.
            ConnectionConfig config = DatabaseConfig.GetSettingsDirectory();

            Assert.DoesNotContain("Data Source", config.SqlConnectionString);
            // The decrypted SQL Server string also supplies the port that SqlServerStandInFixture
            // starts its server on.
            Assert.Equal("Data Source=127.0.0.1,14330;Initial Catalog=CommonFunc;User ID=sa;Password=StandIn;Connect Timeout=5", SqlDataObject.GetSqlConnectionString);
            Assert.Equal(SqlDataObject.GetSqlConnectionString, SqlDataObject.GetSqlConnection().ConnectionString);
            Assert.StartsWith("Server=127.0.0.1;Port=3306;", SqlDataObject.GetMySqlConnectionString);
            Assert.Contains("Initial Catalog=MES;", SqlDataObject.GetMESSqlConnectionString);
            Assert.Contains("Initial Catalog=Cloud;", SqlDataObject.GetCloudSqlConnectionString);
            Assert.Contains("Initial Catalog=MESClient;", SqlDataObject.GetMESClientSqlConnectionString);
            Assert.Contains("Initial Catalog=MESNetClient;", SqlDataObject.GetMESNetClientSqlConnectionString);
            // An unknown folder name throws an IOException or a subtype of it.
            Assert.ThrowsAny<IOException>(() => DatabaseConfig.GetSettingsDirectory("missing"));
        }

        /// <summary>
        /// Runs requests of an ASP.NET application hosted in the test process.
        /// </summary>
        public class WebHost : MarshalByRefObject
        {
            public string Get(string page)
            {
                StringWriter writer = new StringWriter();
                // SimpleWorkerRequest runs the page through the hosted runtime, and the response
                // text is collected in writer.
                HttpRuntime.ProcessRequest(new SimpleWorkerRequest(page, "", writer));
                return writer.ToString();
            }
        }

        [Fact]
        public void WebApplicationCachesTheDecryptedSettings()
        {
            // A fresh folder name keeps runs from sharing a site.
            string site = Path.Combine(Path.GetTempPath(), "CommonFuncSite" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(site, "bin"));
            Directory.CreateDirectory(Path.Combine(site, "config"));
            // Copying every dll from the test folder into bin lets the handler compile against
            // CommonFunc.
            foreach (string dll in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
            {
                File.Copy(dll, Path.Combine(site, "bin", Path.GetFileName(dll)));
            }
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config", "ConnectionConfig.Config"), Path.Combine(site, "config", "ConnectionConfig.Config"));
            // The handler checks that UpdateCache filled the "ConnectionConfig" cache entry and
            // then removes it. It then calls GetSettings twice and expects the same reference both
            // times, showing the second call was served from the cache. The two flags and the
            // connection string are joined with '|'.
            File.WriteAllText(Path.Combine(site, "settings.ashx"), @"<%@ WebHandler Language=""C#"" Class=""SettingsHandler"" %>
using System.Web;
using CommonFunc;

public class SettingsHandler : IHttpHandler
{
    public bool IsReusable { get { return false; } }

    public void ProcessRequest(HttpContext context)
    {
        DatabaseConfig.UpdateCache(""config"");
        bool updated = context.Cache[""ConnectionConfig""] != null;
        context.Cache.Remove(""ConnectionConfig"");
        ConnectionConfig settings = DatabaseConfig.GetSettings(""config"");
        bool cached = object.ReferenceEquals(settings, DatabaseConfig.GetSettings(""config""));
        context.Response.Write(updated + ""|"" + cached + ""|"" + SqlDataObject.GetSqlConnection(""config"").ConnectionString);
    }
}
");
            try
            {
                // The WebHost is created in a new application domain rooted at site, and calls
                // reach it through MarshalByRefObject.
                WebHost host = (WebHost)ApplicationHost.CreateApplicationHost(typeof(WebHost), "/", site);

                Assert.Equal("True|True|" + SqlDataObject.GetSqlConnectionString, host.Get("settings.ashx"));
            }
            finally
            {
                // The recursive delete removes the copied dlls and the config file as well.
                Directory.Delete(site, true);
            }
        }

        [Fact]
        public void DataCacheKeepsWhatIsSet()
        {
            // The value set here is read back by the same key, and an unknown key gives null.
            DataCache.SetCache("DataCacheTest", 42);

            Assert.Equal(42, DataCache.GetCache("DataCacheTest"));
            Assert.Null(DataCache.GetCache("DataCacheMissing"));
        }
    }
}
