using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace Alachisoft.NCache.Common.Licensing
{
    /// <summary>
    /// The switches that change how this machine is described, and the machine data that goes
    /// with an activation.
    /// </summary>
    public static class MachineInfo
    {
        /// <summary>
        /// Set by -i: activate even on a virtual machine.
        /// </summary>
        public static bool IgnoreVM { get; set; }

        /// <summary>
        /// Set by -log: write the activation data as text instead of activating.
        /// </summary>
        public static bool CreateLog { get; set; }

        /// <summary>
        /// Set by -mac: the address used in place of the one read from the network interfaces.
        /// </summary>
        public static string StaticMac { get; set; }

        public static string MachineName
        {
            get { return Environment.MachineName; }
        }

        public static string OperatingSystem
        {
            get { return Environment.OSVersion.VersionString; }
        }

        public static int Cores
        {
            get { return Environment.ProcessorCount; }
        }

        /// <summary>
        /// StaticMac when set, else the address of the first interface that is not a loopback.
        /// </summary>
        public static string MacAddress
        {
            get
            {
                if (!string.IsNullOrEmpty(StaticMac))
                {
                    return StaticMac;
                }
                NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.GetPhysicalAddress().GetAddressBytes().Length > 0)
                    .OrderByDescending(n => n.OperationalStatus == OperationalStatus.Up)
                    .FirstOrDefault();
                return nic == null ? string.Empty : nic.GetPhysicalAddress().ToString().ToLower();
            }
        }
    }
}
