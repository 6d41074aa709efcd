// Stand-in for WMI (System.Management) off Windows, where Mono's System.Management throws.
// Holds only the members that CommonFunc calls, and answers the class
// Win32_NetworkAdapterConfiguration from this machine's network interfaces.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace System.Management
{
    /// <summary>
    /// A WMI class; GetInstances lists its instances.
    /// </summary>
    public class ManagementClass
    {
        private readonly string className;

        public ManagementClass(string path)
        {
            className = path;
        }

        public ManagementObjectCollection GetInstances()
        {
            if (className != "Win32_NetworkAdapterConfiguration")
            {
                // Any class other than Win32_NetworkAdapterConfiguration throws ArgumentException
                // in this stub, whereas System.Management reports an invalid class with a
                // ManagementException.
                throw new ArgumentException("Invalid class " + className);
            }
            List<ManagementObject> instances = new List<ManagementObject>();
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Windows lists no configuration for the loopback interface.
                if (ni.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                {
                    continue;
                }
                string[] addresses = ni.GetIPProperties().UnicastAddresses
                    .Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork || a.Address.AddressFamily == AddressFamily.InterNetworkV6)
                    .OrderBy(a => a.Address.AddressFamily == AddressFamily.InterNetwork ? 0 : 1)
                    .Select(a => a.Address.ToString()).ToArray();
                byte[] mac = ni.GetPhysicalAddress().GetAddressBytes();
                bool enabled = ni.OperationalStatus == OperationalStatus.Up && addresses.Length > 0;

                ManagementObject mo = new ManagementObject();
                mo.Properties.Add("IPEnabled", enabled);
                // WMI writes the MAC address as six pairs of hex digits split by colons.
                mo.Properties.Add("MacAddress", mac.Length == 0 ? null : string.Join(":", mac.Select(b => b.ToString("X2"))));
                mo.Properties.Add("IpAddress", enabled ? addresses : null);
                instances.Add(mo);
            }
            return new ManagementObjectCollection(instances);
        }
    }

    /// <summary>
    /// The instances that GetInstances returns.
    /// </summary>
    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> items;

        internal ManagementObjectCollection(List<ManagementObject> items)
        {
            this.items = items;
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    /// <summary>
    /// One instance; its properties are read by name.
    /// </summary>
    public class ManagementObject
    {
        private readonly PropertyDataCollection properties = new PropertyDataCollection();

        public PropertyDataCollection Properties
        {
            get { return properties; }
        }

        public object this[string propertyName]
        {
            get { return properties[propertyName].Value; }
        }
    }

    public class PropertyDataCollection
    {
        private readonly Dictionary<string, PropertyData> items = new Dictionary<string, PropertyData>(StringComparer.OrdinalIgnoreCase);

        internal void Add(string name, object value)
        {
            items[name] = new PropertyData(value);
        }

        public PropertyData this[string propertyName]
        {
            get
            {
                PropertyData data;
                if (!items.TryGetValue(propertyName, out data))
                {
                    // A property name that was never added throws KeyNotFoundException in this
                    // stub, unlike System.Management, which throws ManagementException.
                    throw new KeyNotFoundException("Not found: " + propertyName);
                }
                return data;
            }
        }
    }

    public class PropertyData
    {
        internal PropertyData(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }
}
