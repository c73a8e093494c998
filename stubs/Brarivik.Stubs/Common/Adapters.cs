// Stand-in for the maker's common network helpers: the PC's adapters that the protocols use.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Brarivik.Common.Types
{
    internal static class Adapters
    {
        /// <summary>
        /// The IPv4 addresses of the Up, non-loopback adapters.
        /// </summary>
        public static List<IPAddress> GetIpv4Addresses(NetworkInterface[] networkInterfaces)
        {
            return networkInterfaces
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork)
                .Select(a => a.Address)
                .ToList();
        }

        /// <summary>
        /// The subnet mask of the adapter that holds this address; null when none does.
        /// </summary>
        public static IPAddress GetSubnetMask(IPAddress adapterIp)
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Where(a => a.Address.Equals(adapterIp))
                .Select(a => a.IPv4Mask)
                .FirstOrDefault();
        }

        /// <summary>
        /// True when ip lies in the subnet of the adapter address with this mask.
        /// </summary>
        public static bool IsInSubnet(IPAddress ip, IPAddress adapterIp, IPAddress mask)
        {
            if (ip == null || mask == null || ip.AddressFamily != AddressFamily.InterNetwork)
            {
                return false;
            }
            var a = ip.GetAddressBytes();
            var b = adapterIp.GetAddressBytes();
            var m = mask.GetAddressBytes();
            for (var i = 0; i < 4; i++)
            {
                if ((a[i] & m[i]) != (b[i] & m[i]))
                {
                    return false;
                }
            }
            return !ip.Equals(IPAddress.Broadcast);
        }
    }
}
