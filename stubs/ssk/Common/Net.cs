// Stands in for the outside `ssk` library (not in this tree, not on NuGet): only what the parts call.
using System.Linq;
using System.Net.NetworkInformation;

namespace ssk.Common
{
    public static class Net
    {
        /// <summary>
        /// The MAC address of the first Ethernet or wireless card, as "AA-BB-CC-DD-EE-FF"
        /// (the form 016's Authrization.GetMacAddress gives); "" when there is none.
        /// </summary>
        public static string GetPhysicsNetworkMac()
        {
            var nic = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n =>
                (n.NetworkInterfaceType == NetworkInterfaceType.Ethernet || n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                && n.GetPhysicalAddress().GetAddressBytes().Length == 6);
            return nic == null ? "" : string.Join("-", nic.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2")));
        }
    }
}
