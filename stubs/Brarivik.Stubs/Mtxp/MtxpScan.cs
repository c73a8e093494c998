// Stand-in for the maker's MTXP library: a unicast query that asks a device for its type.
using System;
using System.Collections.Generic;
using System.Net;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using Brarivik.Common.Logging;
using Brarivik.Common.Types;

namespace Brarivik.Protocols.Mtxp.Scan
{
    public class MtxpDevice
    {
        public PhysicalAddress MacAddress { get; set; }
        public IPAddress IpAddress { get; set; }
        public IPAddress NetworkAdapterIp { get; set; }

        /// <summary>
        /// The device type.
        /// </summary>
        public string Device { get; set; }
        public string OnlineIdString { get; set; }
        public IPAddress Version { get; set; }
    }

    public class MtxpDeviceEventArgs : EventArgs
    {
        public MtxpDeviceEventArgs(MtxpDevice mtxpDevice)
        {
            MtxpDevice = mtxpDevice;
        }

        public MtxpDevice MtxpDevice { get; }
    }

    /// <summary>
    /// The MTXP query of one adapter.
    /// </summary>
    public class MtxpScan
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(MtxpScan));

        public const int Port = 50100;

        public MtxpScan(IPAddress networkAdapterIp)
        {
            NetworkAdapterIp = networkAdapterIp;
        }

        public IPAddress NetworkAdapterIp { get; }

        /// <summary>
        /// Asks the device at ip for its type; null when it does not answer.
        /// </summary>
        public MtxpDevice Query(PhysicalAddress mac, IPAddress ip)
        {
            try
            {
                using (var client = new UdpClient(new IPEndPoint(NetworkAdapterIp, 0)))
                {
                    client.Client.ReceiveTimeout = 1000;
                    var query = MtxpMessage.BuildQuery(mac, ip);
                    client.Send(query, query.Length, new IPEndPoint(ip, Port));
                    var remote = new IPEndPoint(IPAddress.Any, 0);
                    var device = MtxpMessage.ParseAnswer(client.Receive(ref remote));
                    if (device == null || !device.MacAddress.Equals(mac))
                    {
                        return null;
                    }
                    device.IpAddress = ip;
                    device.NetworkAdapterIp = NetworkAdapterIp;
                    return device;
                }
            }
            catch (SocketException ex)
            {
                Log.Debug($"MTXP query to {ip} got no answer: {ex.Message}");
                return null;
            }
        }
    }

    public class MtxpScanManager
    {
        public MtxpScanManager(NetworkInterface[] networkInterfaces)
        {
            foreach (var ip in Adapters.GetIpv4Addresses(networkInterfaces))
            {
                MtxpScans[ip] = new MtxpScan(ip);
            }
        }

        public Dictionary<IPAddress, MtxpScan> MtxpScans { get; } = new Dictionary<IPAddress, MtxpScan>();
    }

    /// <summary>
    /// Runs the queued MTXP queries one after another on its own thread.
    /// </summary>
    public class MtxpScanScheduler
    {
        private readonly JobQueue _jobs = new JobQueue(50);

        public event EventHandler<MtxpDeviceEventArgs> FoundNewMtxpDeviceEventHandler;

        public void AddJob(MtxpScan mtxpScan, PhysicalAddress mac, IPAddress ip)
        {
            _jobs.Add(() =>
            {
                var device = mtxpScan.Query(mac, ip);
                if (device != null)
                {
                    FoundNewMtxpDeviceEventHandler?.Invoke(this, new MtxpDeviceEventArgs(device));
                }
            });
        }

        /// <summary>
        /// Drops the queued queries; the worker ends after the one it runs.
        /// </summary>
        public void StopProcessing()
        {
            _jobs.Stop();
        }
    }

    /// <summary>
    /// The MTXP datagrams: a query [Q][target IP 4][MAC 6]; an answer [A][MAC 6] followed by UTF-8
    /// "type=...;onlineid=...;version=..." (version in four parts).
    /// </summary>
    public static class MtxpMessage
    {
        public const byte Query = (byte)'Q';
        public const byte Answer = (byte)'A';

        public static byte[] BuildQuery(PhysicalAddress mac, IPAddress ip)
        {
            return new[] { Query }.Concat(ip.GetAddressBytes()).Concat(mac.GetAddressBytes()).ToArray();
        }

        /// <summary>
        /// False when the datagram is no query.
        /// </summary>
        public static bool TryParseQuery(byte[] data, out PhysicalAddress mac, out IPAddress ip)
        {
            mac = null;
            ip = null;
            if (data.Length != 11 || data[0] != Query)
            {
                return false;
            }
            ip = new IPAddress(data.Skip(1).Take(4).ToArray());
            mac = new PhysicalAddress(data.Skip(5).Take(6).ToArray());
            return true;
        }

        public static byte[] BuildAnswer(PhysicalAddress mac, string type, string onlineId, string version)
        {
            var text = KeyValueText.Encode(new Dictionary<string, string> { ["type"] = type, ["onlineid"] = onlineId, ["version"] = version });
            return new[] { Answer }.Concat(mac.GetAddressBytes()).Concat(Encoding.UTF8.GetBytes(text)).ToArray();
        }

        /// <summary>
        /// The device the answer describes (without IP and adapter); null when it is no answer.
        /// </summary>
        public static MtxpDevice ParseAnswer(byte[] data)
        {
            if (data.Length < 7 || data[0] != Answer)
            {
                return null;
            }
            var fields = KeyValueText.Decode(Encoding.UTF8.GetString(data, 7, data.Length - 7));
            return new MtxpDevice
            {
                MacAddress = new PhysicalAddress(data.Skip(1).Take(6).ToArray()),
                Device = fields.TryGetValue("type", out var type) ? type : "",
                OnlineIdString = fields.TryGetValue("onlineid", out var onlineId) && onlineId != "" ? onlineId : null,
                Version = fields.TryGetValue("version", out var version) && IPAddress.TryParse(version, out var v) ? v : null
            };
        }
    }
}
