// Stand-in for the maker's Profinet DCP library. DCP frames travel in UDP datagrams here, not
// in raw Ethernet frames through WinPcap.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using Brarivik.Protocols.Dcp.Entities;

namespace Brarivik.Protocols.Dcp
{
    public enum InitializeResult
    {
        Ok,
        WinPcapNotInstalled,
        WinPcapNotRunning,
        UnknownFailure
    }

    public enum StatusSeverity
    {
        Info,
        Warning,
        Error
    }

    public class DcpStatus
    {
        public DcpStatus(string id, string message, StatusSeverity severity)
        {
            Id = id;
            Message = message;
            Severity = severity;
        }

        public string Id { get; }
        public string Message { get; }
        public StatusSeverity Severity { get; }
    }

    public class DcpCommunication
    {
        public const int Port = 34964;

        private static readonly Brarivik.Common.Logging.ILog Log = Brarivik.Common.Logging.LogManager.GetLogger(typeof(DcpCommunication));

        private readonly Dictionary<IPAddress, UdpClient> _clients = new Dictionary<IPAddress, UdpClient>();
        private readonly Random _random = new Random();
        private volatile bool _stopScan;

        public Action<DcpDevice> FoundNewDevice { get; set; }

        public Action<List<DcpStatus>> StatusDelegate { get; set; }

        /// <summary>
        /// Time in ms that ScanForDevices waits for answers.
        /// </summary>
        public int ScanTime { get; set; } = 3000;

        /// <summary>
        /// Ok when the sockets of this replacement can be opened (no capture driver is needed).
        /// </summary>
        public InitializeResult InitializeWinPcap()
        {
            WinPcapAvailable = OpenAllNetworkCards(out var failed) || failed == 0;
            return WinPcapAvailable ? InitializeResult.Ok : InitializeResult.WinPcapNotRunning;
        }

        public bool WinPcapAvailable { get; private set; }

        /// <summary>
        /// True: this replacement needs no capture driver.
        /// </summary>
        public bool IsWinPcapInstalledCmd => true;

        /// <summary>
        /// One UDP socket per Up, non-loopback IPv4 adapter; sockets of adapters that are gone
        /// are closed.
        /// </summary>
        public void OpenAllNetworkCards()
        {
            OpenAllNetworkCards(out _);
        }

        public void CloseAllNetworkCards()
        {
            lock (_clients)
            {
                foreach (var client in _clients.Values)
                {
                    client.Close();
                }
                _clients.Clear();
            }
        }

        /// <summary>
        /// Sends the identify request on every open adapter and reports each answer through
        /// FoundNewDevice for ScanTime ms, on the caller's thread.
        /// </summary>
        public void ScanForDevices()
        {
            _stopScan = false;
            Dictionary<IPAddress, UdpClient> clients;
            lock (_clients)
            {
                clients = new Dictionary<IPAddress, UdpClient>(_clients);
            }
            var request = new DcpFrame { ServiceId = DcpFrame.Identify, ServiceType = DcpFrame.Request, Xid = NewXid() };
            var bytes = request.ToBytes();
            foreach (var client in clients)
            {
                try
                {
                    client.Value.Send(bytes, bytes.Length, new IPEndPoint(IPAddress.Broadcast, Port));
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
                {
                    Log.Warn($"DCP identify through {client.Key} failed: {e.Message}");
                }
            }
            var end = DateTime.Now.AddMilliseconds(ScanTime);
            while (!_stopScan && DateTime.Now < end)
            {
                foreach (var client in clients)
                {
                    DcpFrame answer;
                    while ((answer = Receive(client.Value, 0)) != null)
                    {
                        if (answer.ServiceId == DcpFrame.Identify && answer.ServiceType == DcpFrame.Success && answer.Xid == request.Xid)
                        {
                            FoundNewDevice?.Invoke(ToDevice(answer, client.Key));
                        }
                    }
                }
                Thread.Sleep(10);
            }
        }

        public void StopScanForDevices()
        {
            _stopScan = true;
        }

        public bool SetIpConfiguration(IPAddress networkAdapterIp, PhysicalAddress mac, IPAddress ip, IPAddress subnetMask, IPAddress gateway, bool permanent)
        {
            return SendSet(networkAdapterIp, mac, DcpFrame.IpParameter, DcpFrame.Qualified(permanent, DcpFrame.IpBytes(ip, subnetMask, gateway)));
        }

        public bool SetName(IPAddress networkAdapterIp, PhysicalAddress mac, string newName, bool permanent)
        {
            return SendSet(networkAdapterIp, mac, DcpFrame.NameOfStation, DcpFrame.Qualified(permanent, DcpFrame.Text(newName)));
        }

        public bool Wink(IPAddress networkAdapterIp, PhysicalAddress mac)
        {
            return SendSet(networkAdapterIp, mac, DcpFrame.Signal, DcpFrame.Qualified(false, new byte[] { 1, 0 }));
        }

        public bool FactoryReset(IPAddress networkAdapterIp, PhysicalAddress mac)
        {
            return SendSet(networkAdapterIp, mac, DcpFrame.ResetToFactory, DcpFrame.Qualified(true, new byte[0]));
        }

        /// <summary>
        /// True when at least one socket is open; failed counts the adapters that could not be
        /// opened (each reported through StatusDelegate).
        /// </summary>
        private bool OpenAllNetworkCards(out int failed)
        {
            var statuses = new List<DcpStatus>();
            var present = new List<IPAddress>();
            bool opened;
            lock (_clients)
            {
                foreach (var adapter in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (adapter.OperationalStatus != OperationalStatus.Up || adapter.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    {
                        continue;
                    }
                    foreach (var address in adapter.GetIPProperties().UnicastAddresses.Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork))
                    {
                        present.Add(address.Address);
                        if (_clients.ContainsKey(address.Address))
                        {
                            continue;
                        }
                        try
                        {
                            _clients[address.Address] = new UdpClient(new IPEndPoint(address.Address, 0)) { EnableBroadcast = true };
                        }
                        catch (SocketException e)
                        {
                            Log.Error($"Opening network card {adapter.Name} ({address.Address}) failed: {e.Message}");
                            statuses.Add(new DcpStatus("OpeningNetworkCardFailed", adapter.Name, StatusSeverity.Warning));
                        }
                    }
                }
                foreach (var gone in _clients.Keys.Where(k => !present.Contains(k)).ToList())
                {
                    _clients[gone].Close();
                    _clients.Remove(gone);
                }
                opened = _clients.Count > 0;
            }
            failed = statuses.Count;
            if (statuses.Count > 0)
            {
                StatusDelegate?.Invoke(statuses);
            }
            return opened;
        }

        /// <summary>
        /// Sends one Set request through the adapter; true when the device answers ok within 1 s.
        /// </summary>
        private bool SendSet(IPAddress networkAdapterIp, PhysicalAddress mac, DcpBlockId block, byte[] data)
        {
            var request = new DcpFrame { ServiceId = DcpFrame.Set, ServiceType = DcpFrame.Request, Xid = NewXid(), Mac = mac };
            request.Blocks[block] = data;
            var bytes = request.ToBytes();
            try
            {
                using (var client = new UdpClient(new IPEndPoint(networkAdapterIp, 0)) { EnableBroadcast = true })
                {
                    // The Set goes out as a UDP broadcast that names its target only by the MAC
                    // inside the frame, whereas Profinet DCP sends a Set as an Ethernet frame
                    // addressed to that MAC; the Mac check on the answer below is what ties the
                    // reply to the device.
                    client.Send(bytes, bytes.Length, new IPEndPoint(IPAddress.Broadcast, Port));
                    var end = DateTime.Now.AddMilliseconds(1000);
                    while (DateTime.Now < end)
                    {
                        var answer = Receive(client, 50);
                        if (answer != null && answer.ServiceId == DcpFrame.Set && answer.Xid == request.Xid && answer.Mac.Equals(mac))
                        {
                            Log.Debug($"DCP set {block.Option}/{block.Suboption} for {mac}: answer {answer.ServiceType}");
                            return answer.ServiceType == DcpFrame.Success;
                        }
                    }
                }
            }
            catch (SocketException e)
            {
                Log.Error($"DCP set through {networkAdapterIp} failed: {e.Message}");
                return false;
            }
            Log.Warn($"DCP set {block.Option}/{block.Suboption} for {mac}: no answer");
            return false;
        }

        /// <summary>
        /// The next frame waiting on the socket (waiting up to timeout ms), null when none is.
        /// </summary>
        private static DcpFrame Receive(UdpClient client, int timeout)
        {
            try
            {
                if (!client.Client.Poll(timeout * 1000, SelectMode.SelectRead))
                {
                    return null;
                }
                var remote = new IPEndPoint(IPAddress.Any, 0);
                return DcpFrame.Parse(client.Receive(ref remote));
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                return null;
            }
        }

        private static DcpDevice ToDevice(DcpFrame answer, IPAddress networkAdapterIp)
        {
            var device = new DcpDevice { MacAddress = answer.Mac, NetworkAdapterIp = networkAdapterIp, IpAddress = IPAddress.Any, SubNetMask = IPAddress.Any, Gateway = IPAddress.Any };
            if (answer.Blocks.TryGetValue(DcpFrame.IpParameter, out var ip) && ip.Length == 12)
            {
                device.IpAddress = DcpFrame.Ip(ip, 0);
                device.SubNetMask = DcpFrame.Ip(ip, 4);
                device.Gateway = DcpFrame.Ip(ip, 8);
            }
            if (answer.Blocks.TryGetValue(DcpFrame.NameOfStation, out var name))
            {
                device.Name = DcpFrame.Text(name, 0);
            }
            if (answer.Blocks.TryGetValue(DcpFrame.TypeOfStation, out var type))
            {
                device.Type = DcpFrame.Text(type, 0);
            }
            if (answer.Blocks.TryGetValue(DcpFrame.DeviceId, out var id) && id.Length == 4)
            {
                device.VendorId = (ushort)(id[0] << 8 | id[1]);
                device.DeviceId = (ushort)(id[2] << 8 | id[3]);
            }
            return device;
        }

        private uint NewXid()
        {
            lock (_random)
            {
                return (uint)_random.Next();
            }
        }
    }
}

namespace Brarivik.Protocols.Dcp.Entities
{
    public class DcpDevice
    {
        public PhysicalAddress MacAddress { get; set; }
        public IPAddress IpAddress { get; set; }
        public IPAddress SubNetMask { get; set; }
        public IPAddress Gateway { get; set; }
        public IPAddress NetworkAdapterIp { get; set; }

        /// <summary>
        /// The Profinet station name.
        /// </summary>
        public string Name { get; set; } = "";

        /// <summary>
        /// The device type the device reports (type of station).
        /// </summary>
        public string Type { get; set; } = "";
        public ushort VendorId { get; set; }
        public ushort DeviceId { get; set; }
    }
}
