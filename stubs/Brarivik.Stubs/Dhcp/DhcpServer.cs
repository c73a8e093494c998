// Stand-in for the maker's DHCP server library: a small DHCP server (RFC 2131) on ports 67/68.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;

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
        private static readonly Brarivik.Common.Logging.ILog Log = Brarivik.Common.Logging.LogManager.GetLogger(typeof(DhcpServer));

        private readonly Dictionary<PhysicalAddress, DhcpDevice> _assignments = new Dictionary<PhysicalAddress, DhcpDevice>();
        private Socket _socket;
        private IPAddress _networkAdapterIp;
        private uint _leaseTime;

        public event FoundNewDhcpDeviceEventDelegate FoundNewDhcpDeviceEventHandler;

        public bool IsDhcpServerRunning { get; private set; }

        /// <summary>
        /// The address that the client with this MAC is offered from now on.
        /// </summary>
        public void AssignIpData(PhysicalAddress mac, IPAddress ip, IPAddress subnetMask, IPAddress gateway)
        {
            lock (_assignments)
            {
                _assignments[mac] = new DhcpDevice { MacAddress = mac, IpAddress = ip, SubNetMask = subnetMask, Gateway = gateway };
            }
        }

        /// <summary>
        /// Serves on the adapter; leaseTime in seconds, uint.MaxValue for infinite. False when
        /// port 67 or 68 cannot be opened.
        /// </summary>
        public bool Start(string networkAdapterIp, uint leaseTime)
        {
            var adapterIp = IPAddress.Parse(networkAdapterIp);
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            try
            {
                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                socket.EnableBroadcast = true;
                socket.Bind(new IPEndPoint(IPAddress.Any, DhcpMessage.ServerPort));
            }
            catch (SocketException e)
            {
                Log.Error($"DHCP server cannot open port {DhcpMessage.ServerPort}: {e.Message}");
                socket.Close();
                return false;
            }
            var old = _socket;
            _socket = socket;
            old?.Close();
            _networkAdapterIp = adapterIp;
            _leaseTime = leaseTime;
            new Thread(() => Serve(socket)) { IsBackground = true, Name = "DHCP server" }.Start();
            IsDhcpServerRunning = true;
            Log.Info($"DHCP server started on {adapterIp}, lease time {leaseTime} s");
            return true;
        }

        public void Stop()
        {
            var socket = _socket;
            _socket = null;
            socket?.Close();
            lock (_assignments)
            {
                _assignments.Clear();
            }
            IsDhcpServerRunning = false;
        }

        /// <summary>
        /// Sends a DHCPDISCOVER and waits for an offer from another server.
        /// </summary>
        public bool IsAnotherDhcpServerPresent(IPAddress networkAdapterIp)
        {
            var random = new Random();
            var mac = new byte[6];
            random.NextBytes(mac);
            mac[0] = (byte)((mac[0] & 0xFE) | 0x02);
            var discover = new DhcpMessage { Xid = (uint)random.Next(), Flags = 0x8000, Mac = new PhysicalAddress(mac), MessageType = DhcpMessage.Discover };
            try
            {
                using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                {
                    socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                    socket.EnableBroadcast = true;
                    socket.Bind(new IPEndPoint(IPAddress.Any, DhcpMessage.ClientPort));
                    socket.SendTo(discover.ToBytes(), new IPEndPoint(IPAddress.Broadcast, DhcpMessage.ServerPort));
                    var buffer = new byte[1500];
                    var end = DateTime.Now.AddMilliseconds(1500);
                    while (DateTime.Now < end)
                    {
                        if (!socket.Poll(50000, SelectMode.SelectRead))
                        {
                            continue;
                        }
                        var answer = DhcpMessage.Parse(Received(buffer, socket.Receive(buffer)));
                        if (answer != null && answer.Op == DhcpMessage.BootReply && answer.Xid == discover.Xid && answer.MessageType == DhcpMessage.Offer)
                        {
                            Log.Info($"Another DHCP server ({answer.ServerId}) answered on {networkAdapterIp}");
                            return true;
                        }
                    }
                }
            }
            catch (SocketException e)
            {
                Log.Error($"Looking for another DHCP server on {networkAdapterIp} failed: {e.Message}");
            }
            return false;
        }

        public void Dispose()
        {
            Stop();
        }

        private void Serve(Socket socket)
        {
            var buffer = new byte[1500];
            while (true)
            {
                int length;
                try
                {
                    length = socket.Receive(buffer);
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
                {
                    if (socket != _socket)
                    {
                        return;
                    }
                    continue;
                }
                var message = DhcpMessage.Parse(Received(buffer, length));
                if (message != null && message.Op == DhcpMessage.BootRequest)
                {
                    Handle(socket, message);
                }
            }
        }

        /// <summary>
        /// Lists the client, then answers it when an address is assigned to its MAC.
        /// </summary>
        private void Handle(Socket socket, DhcpMessage message)
        {
            // DHCPDECLINE, DHCPRELEASE and DHCPINFORM are dropped without effect, whereas RFC 2131
            // has a server mark declined addresses, free released ones and answer INFORM with an
            // ACK; no lease is ever recorded or expired either.
            if (message.MessageType != DhcpMessage.Discover && message.MessageType != DhcpMessage.Request)
            {
                return;
            }
            // A REQUEST that names another server is that server's business (RFC 2131 4.3.2).
            if (message.MessageType == DhcpMessage.Request && message.ServerId != null && !message.ServerId.Equals(_networkAdapterIp))
            {
                return;
            }
            Log.Debug($"DHCP {DhcpMessage.TypeName(message.MessageType)} from {message.Mac}");
            var assigned = Assigned(message.Mac);
            FoundNewDhcpDeviceEventHandler?.Invoke(this, new DhcpDeviceEventArgs(new DhcpDevice
            {
                MacAddress = message.Mac,
                IpAddress = assigned?.IpAddress ?? IPAddress.Any,
                SubNetMask = assigned?.SubNetMask ?? IPAddress.Any,
                Gateway = assigned?.Gateway ?? IPAddress.Any,
                NetworkAdapterIp = _networkAdapterIp
            }));
            // Looked up again: the event handler may just have assigned an address.
            assigned = Assigned(message.Mac);
            if (assigned == null)
            {
                return;
            }
            var type = DhcpMessage.Offer;
            if (message.MessageType == DhcpMessage.Request)
            {
                type = assigned.IpAddress.Equals(message.RequestedIp ?? message.ClientIp) ? DhcpMessage.Ack : DhcpMessage.Nak;
            }
            var reply = new DhcpMessage { Op = DhcpMessage.BootReply, Xid = message.Xid, Flags = message.Flags, Mac = message.Mac, MessageType = type, ServerId = _networkAdapterIp };
            if (type != DhcpMessage.Nak)
            {
                reply.ClientIp = message.ClientIp;
                reply.YourIp = assigned.IpAddress;
                reply.ServerIp = _networkAdapterIp;
                reply.SubnetMask = assigned.SubNetMask;
                reply.Router = assigned.Gateway.Equals(IPAddress.Any) ? null : assigned.Gateway;
                reply.LeaseTime = _leaseTime;
            }
            try
            {
                // Every OFFER, ACK and NAK is broadcast to port 68, and the reply never carries
                // the request's giaddr. RFC 2131 instead sends the reply through a relay when
                // giaddr is set, and otherwise unicasts to ciaddr or, without the broadcast flag,
                // to yiaddr.
                socket.SendTo(reply.ToBytes(), new IPEndPoint(IPAddress.Broadcast, DhcpMessage.ClientPort));
                Log.Debug($"DHCP {DhcpMessage.TypeName(type)} {assigned.IpAddress} to {message.Mac}");
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                Log.Error($"DHCP {DhcpMessage.TypeName(type)} to {message.Mac} failed: {e.Message}");
            }
        }

        private DhcpDevice Assigned(PhysicalAddress mac)
        {
            lock (_assignments)
            {
                return _assignments.TryGetValue(mac, out var device) ? device : null;
            }
        }

        private static byte[] Received(byte[] buffer, int length)
        {
            var data = new byte[length];
            Array.Copy(buffer, data, length);
            return data;
        }
    }
}
