/*
 * Exercises the static Common helpers against the machine the tests run on. It covers plate
 * parsing from a fixed-width PLC string, an HTTP download served by a local HttpListener, host MAC
 * and IP lookups checked against NetworkInterface, and adapter selection driven by registry
 * entries. It also covers the XML and INI files in the application folder, entity-to-dictionary
 * conversion and MD5 hashing. Several tests touch process-wide state: the static Common.Variables,
 * System.ini, the registry and loopback ports. For that reason the assembly attribute turns off
 * parallel test runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using CommonFunc;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CommonFunc.Tests
{
    public class CommonTests
    {
        [Fact]
        public void PlateNumberComesFromOffsets12_15And18OfAn80CharacterValue()
        {
            // The value is 12 zeros, "A00B00C" and 61 zeros, 80 characters in all, so 'A' sits at
            // index 12, 'B' at 15 and 'C' at 18.
            string point = new string('0', 12) + "A00B00C" + new string('0', 61);

            Assert.Equal("ABC", Common.getCarNoByPlcPoint(point));
            // A 79-character value and a null value both give an empty string rather than an
            // exception.
            Assert.Equal("", Common.getCarNoByPlcPoint(point.Substring(1)));
            Assert.Equal("", Common.getCarNoByPlcPoint(null));
        }

        [Fact]
        public void HttpFileIsSavedLocallyAndEmptyUrlGivesFalse()
        {
            // Binding to port 0 lets the system pick a free loopback port, and stopping the probe
            // at once frees that port for the HttpListener.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            HttpListener server = new HttpListener();
            server.Prefixes.Add("http://127.0.0.1:" + port + "/");
            server.Start();
            // The thread serves exactly one request and echoes its path, so the test can tell
            // which URL was fetched.
            Thread serving = new Thread(() =>
            {
                try
                {
                    HttpListenerContext context = server.GetContext();
                    byte[] body = System.Text.Encoding.UTF8.GetBytes("served " + context.Request.Url.AbsolutePath);
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
                catch (Exception)
                {
                    // the listener was closed with no request
                }
            });
            serving.Start();
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            try
            {
                // The body fetched over HTTP is written to path, and true is returned on success.
                Assert.True(Common.GetHttpFileSaveLocal("http://127.0.0.1:" + port + "/file.txt", path));
                Assert.Equal("served /file.txt", File.ReadAllText(path));
                // An empty URL returns false without throwing; no request reaches the server,
                // whose one request is already used.
                Assert.False(Common.GetHttpFileSaveLocal("", path));
            }
            finally
            {
                // Join waits at most five seconds so a thread still blocked in GetContext cannot
                // hang the test, and closing the server afterwards ends that call, which the catch
                // block absorbs.
                serving.Join(5000);
                server.Close();
                File.Delete(path);
            }
        }

        /// <summary>
        /// First throws when no adapter is up, non-loopback and carrying an IPv4 unicast address,
        /// which fails the test that calls this.
        /// </summary>
        private static NetworkInterface FirstAdapterUp()
        {
            return NetworkInterface.GetAllNetworkInterfaces().First(ni => ni.OperationalStatus == OperationalStatus.Up
                && ni.NetworkInterfaceType != NetworkInterfaceType.Loopback
                && ni.GetIPProperties().UnicastAddresses.Any(a => a.Address.AddressFamily == AddressFamily.InterNetwork));
        }

        [Fact]
        public void HostMacAndAddressComeFromWmi()
        {
            string mac = Common.GetLocationHostMac();
            string address = Common.GetLocationHostAddress();

            // Each adapter's physical address is formatted as colon-separated uppercase hex pairs,
            // the form the returned MAC must match.
            string[] macs = NetworkInterface.GetAllNetworkInterfaces()
                .Select(ni => string.Join(":", ni.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2")))).ToArray();
            Assert.Matches("^([0-9A-F]{2}:){5}[0-9A-F]{2}$", mac);
            Assert.Contains(mac, macs);
            // The address only has to belong to some adapter that is up; it is not tied to the
            // adapter whose MAC was returned.
            Assert.Contains(address, NetworkInterface.GetAllNetworkInterfaces().Where(ni => ni.OperationalStatus == OperationalStatus.Up)
                .SelectMany(ni => ni.GetIPProperties().UnicastAddresses).Select(a => a.Address.ToString()));
        }

        [Fact]
        public void IPAddressIsTheIPv4OfTheFirstPciAdapterThatIsUp()
        {
            NetworkInterface adapter = FirstAdapterUp();
            // The adapter's entry under this class key is found by the adapter's Id.
            string classKey = @"SYSTEM\CurrentControlSet\Control\Network\{4D36E972-E325-11CE-BFC1-08002BE10318}\" + adapter.Id;
            // The test expects "" while no Connection entry with a PCI PnpInstanceID exists for
            // the chosen adapter.
            Assert.Equal("", Common.IPAddress());
            using (RegistryKey connection = Registry.LocalMachine.CreateSubKey(classKey + @"\Connection"))
            {
                // A PnpInstanceID beginning with "PCI" is what marks this adapter as the one
                // IPAddress should report.
                connection.SetValue("PnpInstanceID", @"PCI\VEN_8086&DEV_100E&SUBSYS_001E8086&REV_02\3&267A616A&0&18");
            }
            try
            {
                // The expected result is the adapter's last IPv4 unicast address.
                string expected = adapter.GetIPProperties().UnicastAddresses
                    .Last(a => a.Address.AddressFamily == AddressFamily.InterNetwork).Address.ToString();
                Assert.Equal(expected, Common.IPAddress());
            }
            finally
            {
                // Deleting the whole key tree restores the registry even when the assertion fails.
                Registry.LocalMachine.DeleteSubKeyTree(classKey);
            }
        }

        [Fact]
        public void XmlFileOfTheApplicationFolderIsReadAndOneNodeTaken()
        {
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ReadXmlTest.xml"), "<root><server><port>9090</port></server></root>");

            // The path is joined to the base directory as it is; a test domain's base directory has
            // no closing separator, an application's has one.
            string separator = AppDomain.CurrentDomain.BaseDirectory.EndsWith("/") ? "" : "/";
            // The name is appended to the base directory by plain concatenation, hence the leading
            // separator computed above.
            string xml = Common.ReadConfigXmlString(separator + "ReadXmlTest.xml");

            // The XPath selects the port text, and a path matching no node yields "".
            Assert.Equal("9090", Common.ReadNodeText(xml, "/root/server/port"));
            Assert.Equal("", Common.ReadNodeText(xml, "/root/missing"));
        }

        [Fact]
        public void EntityBecomesNameValueDictionaryWithNullsAsEmpty()
        {
            // Only two properties are set, and the rest stay null.
            UserInfo user = new UserInfo { UserId = "7", UserName = "Zhang" };

            var dic = Common.EntityToDictionary(user);

            Assert.Equal("7", dic["UserId"]);
            Assert.Equal("Zhang", dic["UserName"]);
            // A null property becomes an empty string rather than being left out, so all 12
            // entries are present.
            Assert.Equal("", dic["LineName"]);
            Assert.Equal(12, dic.Count);
        }

        [Fact]
        public void SystemIniFillsTheSharedVariables()
        {
            // ReadConfig loads System.ini from the application folder into Common.Variables.
            Common.ReadConfig();

            Assert.Equal("30", Common.GetValue("BoardRefresh"));
            Assert.Equal("COM1", Common.GetString("PortName"));
            // Section headers such as "[System]" are not stored as keys.
            Assert.False(Common.Variables.ContainsKey("[System]"));
            // For an absent key GetValue gives "" while GetString gives null.
            Assert.Equal("", Common.GetValue("NoSuchKey"));
            Assert.Null(Common.GetString("NoSuchKey"));
            // SetValue changes the in-memory value that GetString reads.
            Common.SetValue("LineCode", "L02");
            Assert.Equal("L02", Common.GetString("LineCode"));
        }

        [Fact]
        public void IniValueIsWrittenAndReadBack()
        {
            Common.ReadConfig();
            string ini = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "System.ini");
            // The original bytes are kept so the finally block can restore System.ini for the
            // other tests that read it.
            byte[] original = File.ReadAllBytes(ini);
            try
            {
                // One write creates a new section and the other overwrites a key in an existing
                // section.
                Common.IniWriteValue("Test", "Station", "S1");
                Common.IniWriteValue("System", "PortName", "COM3");

                Assert.Equal("S1", Common.IniReadValue("Test", "Station"));
                Assert.Equal("COM3", Common.IniReadValue("System", "PortName"));
                // A key beside the overwritten one keeps its value.
                Assert.Equal("30", Common.IniReadValue("System", "BoardRefresh"));
                Assert.Equal("", Common.IniReadValue("Test", "Missing"));
            }
            finally
            {
                File.WriteAllBytes(ini, original);
            }
        }

        [Fact]
        public void Md5IsLowercaseHexAndEmptyForNoInput()
        {
            // The hash of "abc" comes back as lowercase hex, and null input gives "".
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5Provider.Hash("abc"));
            Assert.Equal("", MD5Provider.Hash(null));
        }
    }
}
