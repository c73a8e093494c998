// Stand-in for the maker's DHCP server library: a small DHCP server (RFC 2131) on ports 67/68.
using System;
using System.Net;
using System.Net.NetworkInformation;

namespace Brarivik.Protocols.Dhcp.Server
{
    public delegate void FoundNewDhcpDeviceEventDelegate(object sender, DhcpDeviceEventArgs args);

    public class DhcpDevice
    {
        public PhysicalAddress MacAddress { get; set; }

        /// <summary>
        /// The address assigned to the client, 0.0.0.0 while none is.
        /// </summary>
        public IPAddress IpAddress { get; set; }
        public IPAddress SubNetMask { get; set; }
        public IPAddress Gateway { get; set; }
        public IPAddress NetworkAdapterIp { get; set; }
    }

    public class DhcpDeviceEventArgs : System.EventArgs
    {
        public DhcpDeviceEventArgs(DhcpDevice dhcpDevice)
        {
            DhcpDevice = dhcpDevice;
        }

        public DhcpDevice DhcpDevice { get; }
    }

    public class DhcpServer : IDisposable
    {
        public event FoundNewDhcpDeviceEventDelegate FoundNewDhcpDeviceEventHandler;

        public bool IsDhcpServerRunning { get; private set; }

        /// <summary>
        /// The address that the client with this MAC is offered from now on.
        /// </summary>
        public void AssignIpData(PhysicalAddress mac, IPAddress ip, IPAddress subnetMask, IPAddress gateway)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Serves on the adapter; leaseTime in seconds, uint.MaxValue for infinite. False when
        /// port 67 or 68 cannot be opened.
        /// </summary>
        public bool Start(string networkAdapterIp, uint leaseTime)
        {
            throw new NotImplementedException();
        }

        public void Stop()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Sends a DHCPDISCOVER and waits for an offer from another server.
        /// </summary>
        public bool IsAnotherDhcpServerPresent(IPAddress networkAdapterIp)
        {
            throw new NotImplementedException();
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
