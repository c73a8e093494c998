// Stand-in for the maker's IBTP library: IBTP over UDP through one adapter.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using Brarivik.Common.Logging;
using Brarivik.Common.Types;

namespace Brarivik.Protocols.Ibtp
{
    /// <summary>
    /// One UDP client per Up, non-loopback IPv4 adapter, keyed by the adapter IP.
    /// </summary>
    public class UdpClientManager
    {
        public UdpClientManager(NetworkInterface[] networkInterfaces)
        {
            UpdateUdpClientList(networkInterfaces);
        }

        public Dictionary<IPAddress, UdpClient> UdpClients { get; } = new Dictionary<IPAddress, UdpClient>();

        /// <summary>
        /// Adds clients for new adapters, closes those of vanished ones and keeps the rest.
        /// </summary>
        public void UpdateUdpClientList(NetworkInterface[] networkInterfaces)
        {
            var adapterIps = Adapters.GetIpv4Addresses(networkInterfaces);
            foreach (var ip in UdpClients.Keys.Where(ip => !adapterIps.Contains(ip)).ToList())
            {
                UdpClients[ip].Close();
                UdpClients.Remove(ip);
            }
            foreach (var ip in adapterIps.Where(ip => !UdpClients.ContainsKey(ip)))
            {
                UdpClients[ip] = new UdpClient(new IPEndPoint(ip, 0)) { EnableBroadcast = true };
            }
        }
    }

    public class IbtpCommunicationManager
    {
        public IbtpCommunicationManager(Dictionary<IPAddress, UdpClient> udpClients)
        {
            UpdateIbtpCommunicationList(udpClients);
        }

        public Dictionary<IPAddress, IbtpCommunication> IbtpCommunications { get; } = new Dictionary<IPAddress, IbtpCommunication>();

        public int NumberOfIbtpCommunications => IbtpCommunications.Count;

        /// <summary>
        /// Keeps the communication of every adapter whose UDP client is unchanged.
        /// </summary>
        public void UpdateIbtpCommunicationList(Dictionary<IPAddress, UdpClient> udpClients)
        {
            foreach (var ip in IbtpCommunications.Keys.Where(ip => !udpClients.ContainsKey(ip) || udpClients[ip] != IbtpCommunications[ip].UdpClient).ToList())
            {
                IbtpCommunications.Remove(ip);
            }
            foreach (var pair in udpClients.Where(p => !IbtpCommunications.ContainsKey(p.Key)))
            {
                IbtpCommunications[pair.Key] = new IbtpCommunication(pair.Key, pair.Value);
            }
        }
    }

    public class IbtpCommunication
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(IbtpCommunication));
        private const int AnswerTimeoutMs = 1000;
        private readonly IbtpFrameConverter _converter = new IbtpFrameConverter();
        private readonly IPAddress _subnetMask;
        private readonly List<PendingRequest> _pendingRequests = new List<PendingRequest>();

        /// <summary>
        /// Starts the background thread that receives every answer on this adapter's client.
        /// </summary>
        public IbtpCommunication(IPAddress networkAdapterIp, UdpClient udpClient)
        {
            NetworkAdapterIp = networkAdapterIp;
            UdpClient = udpClient;
            _subnetMask = Adapters.GetSubnetMask(networkAdapterIp);
            new Thread(Receive) { IsBackground = true, Name = "IBTP " + networkAdapterIp }.Start();
        }

        public event EventHandler<IbtpDeviceEventArgs> FoundNewIbtpDeviceEventHandler;
        public event EventHandler<ErrorMessagesEventArgs> ErrorMessagesEventHandler;

        public IPAddress NetworkAdapterIp { get; }

        internal UdpClient UdpClient { get; }

        public bool LogTimeCriticalParts { get; set; }

        /// <summary>
        /// "de" or "en": the language of the error messages.
        /// </summary>
        public string Language { get; set; } = "en";

        /// <summary>
        /// Broadcasts the scan request that every device answers.
        /// </summary>
        public void SendRequest()
        {
            Send(new IbtpFrame { Cmd = IbtpCommands.ScanRequest }, IPAddress.Broadcast);
        }

        /// <summary>
        /// Asks the one device with this MAC to answer like a scan.
        /// </summary>
        public void SendRequestOne(PhysicalAddress mac, IPAddress ip)
        {
            Send(new IbtpFrame { Cmd = IbtpCommands.RequestOne, Mac = mac.GetAddressBytes() }, ip);
        }

        public bool SetIpConfiguration(PhysicalAddress mac, IPAddress currentIp, IPAddress newIp, IPAddress newSubnetMask, IPAddress newGateway)
        {
            var data = newIp.GetAddressBytes().Concat(newSubnetMask.GetAddressBytes()).Concat(newGateway.GetAddressBytes()).ToArray();
            return Command(mac, currentIp, IbtpCommands.SetIpConfiguration, data);
        }

        public bool FactoryReset(PhysicalAddress mac, IPAddress ip)
        {
            return Command(mac, ip, IbtpCommands.FactoryReset, new byte[0]);
        }

        public bool NetworkReset(PhysicalAddress mac, IPAddress ip)
        {
            return Command(mac, ip, IbtpCommands.NetworkReset, new byte[0]);
        }

        public bool LegacyFactoryReset(PhysicalAddress mac, IPAddress ip)
        {
            return Command(mac, ip, IbtpCommands.LegacyFactoryReset, new byte[0]);
        }

        public bool PowerReset(PhysicalAddress mac, IPAddress ip)
        {
            return Command(mac, ip, IbtpCommands.PowerReset, new byte[0]);
        }

        /// <summary>
        /// Sends the time as UTF-8 text "yyyy-MM-ddTHH:mm:ss".
        /// </summary>
        public bool SetClock(PhysicalAddress mac, IPAddress ip, DateTime dateTime)
        {
            return Command(mac, ip, IbtpCommands.SetClock, System.Text.Encoding.UTF8.GetBytes(dateTime.ToString("s")));
        }

        public bool Wink(PhysicalAddress mac, IPAddress ip)
        {
            return Command(mac, ip, IbtpCommands.Wink, new byte[0]);
        }

        public void SendDataViaUdp(byte[] data, IPAddress ip)
        {
            try
            {
                UdpClient.Send(data, data.Length, new IPEndPoint(ip, IbtpCommands.Port));
            }
            catch (Exception ex)
            {
                ReportSendError(ip, ex);
            }
        }

        /// <summary>
        /// GOM-reads the active protocols; the answer raises FoundNewIbtpDeviceEventHandler with
        /// HasActiveProtocols set. True when the device answered.
        /// </summary>
        public bool ReadActiveProtocols(PhysicalAddress mac, IPAddress ip)
        {
            var answer = Request(mac, ip, IbtpCommands.GomRead, GomObjects.ActiveProtocols, new byte[0]);
            if (answer == null || answer.Data.Length == 0 || answer.Data[0] != IbtpStatus.Ok)
            {
                return false;
            }
            RaiseFoundDevice(IbtpDescription.Decode(mac, answer.Data, 1));
            return true;
        }

        /// <summary>
        /// Sends one frame to the device and waits for its answer (same MAC, Cmd | Answer and
        /// GomUid); null after about a second without one.
        /// </summary>
        internal IbtpFrame Request(PhysicalAddress mac, IPAddress ip, byte cmd, uint gomUid, byte[] data)
        {
            var frame = new IbtpFrame { Mac = mac.GetAddressBytes(), GomUid = GomObjects.ToBytes(gomUid), Cmd = cmd, Data = data };
            var pending = new PendingRequest(frame);
            lock (_pendingRequests)
            {
                _pendingRequests.Add(pending);
            }
            try
            {
                if (!Send(frame, ip))
                {
                    return null;
                }
                pending.Answered.Wait(AnswerTimeoutMs);
                return pending.Answer;
            }
            finally
            {
                lock (_pendingRequests)
                {
                    _pendingRequests.Remove(pending);
                }
                pending.Answered.Dispose();
            }
        }

        private bool Command(PhysicalAddress mac, IPAddress ip, byte cmd, byte[] data)
        {
            var answer = Request(mac, ip, cmd, 0, data);
            return answer != null && answer.Data.Length > 0 && answer.Data[0] == IbtpStatus.Ok;
        }

        /// <summary>
        /// Sends to ip:Port, or to the broadcast address when ip is not in this adapter's subnet
        /// (the MAC in the frame picks the device).
        /// </summary>
        private bool Send(IbtpFrame frame, IPAddress ip)
        {
            var target = Adapters.IsInSubnet(ip, NetworkAdapterIp, _subnetMask) ? ip : IPAddress.Broadcast;
            var bytes = _converter.ConvertIbtpFrameToByteArray(frame);
            if (LogTimeCriticalParts)
            {
                Log.Debug($"IBTP send to {target}: {BitConverter.ToString(bytes)}");
            }
            try
            {
                UdpClient.Send(bytes, bytes.Length, new IPEndPoint(target, IbtpCommands.Port));
                return true;
            }
            catch (Exception ex)
            {
                ReportSendError(target, ex);
                return false;
            }
        }

        private void ReportSendError(IPAddress ip, Exception ex)
        {
            var message = $"Failed to send an IBTP frame from {NetworkAdapterIp} to {ip}: {ex.Message}";
            Log.Error(message);
            ErrorMessagesEventHandler?.Invoke(this, new ErrorMessagesEventArgs(new List<string> { message }));
        }

        private void Receive()
        {
            var remote = new IPEndPoint(IPAddress.Any, 0);
            while (true)
            {
                byte[] bytes;
                try
                {
                    bytes = UdpClient.Receive(ref remote);
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (SocketException)
                {
                    if (UdpClient.Client == null)
                    {
                        return;
                    }
                    continue;
                }
                var receivedDateTime = DateTime.Now;
                if (LogTimeCriticalParts)
                {
                    Log.Debug($"IBTP received from {remote}: {BitConverter.ToString(bytes)}");
                }
                var frame = _converter.ConvertByteArrayToIbtpFrame(bytes);
                if (frame == null || (frame.Cmd & IbtpCommands.Answer) == 0)
                {
                    continue;
                }
                var cmd = (byte)(frame.Cmd & ~IbtpCommands.Answer);
                if (cmd == IbtpCommands.ScanRequest || cmd == IbtpCommands.RequestOne)
                {
                    var device = IbtpDescription.Decode(new PhysicalAddress(frame.Mac), frame.Data, 0);
                    device.ReceivedDateTime = receivedDateTime;
                    // Raised on a thread of its own: a handler that waits for the UI thread must not
                    // hold up the answers that the UI thread itself may be waiting for, as it would
                    // on this thread or on a thread pool whose threads all wait that way.
                    new Thread(() => RaiseFoundDevice(device)) { IsBackground = true }.Start();
                    continue;
                }
                lock (_pendingRequests)
                {
                    foreach (var pending in _pendingRequests.Where(p => p.Matches(frame)))
                    {
                        pending.Answer = frame;
                        pending.Answered.Set();
                    }
                }
            }
        }

        private void RaiseFoundDevice(IbtpDevice device)
        {
            device.NetworkAdapterIp = NetworkAdapterIp;
            if (device.ReceivedDateTime == default(DateTime))
            {
                device.ReceivedDateTime = DateTime.Now;
            }
            FoundNewIbtpDeviceEventHandler?.Invoke(this, new IbtpDeviceEventArgs(device));
        }

        private class PendingRequest
        {
            private readonly IbtpFrame _request;

            public PendingRequest(IbtpFrame request)
            {
                _request = request;
            }

            public ManualResetEventSlim Answered { get; } = new ManualResetEventSlim();

            public IbtpFrame Answer { get; set; }

            public bool Matches(IbtpFrame answer)
            {
                return answer.Cmd == (_request.Cmd | IbtpCommands.Answer) && answer.Mac.SequenceEqual(_request.Mac) && answer.GomUid.SequenceEqual(_request.GomUid);
            }
        }
    }

    /// <summary>
    /// Reads the active protocols of found devices one job at a time, so a scan that finds many
    /// devices does not flood the network.
    /// </summary>
    public class IbtpScanScheduler
    {
        private readonly JobQueue _jobs = new JobQueue(50);

        public void AddJob(IbtpCommunication ibtpCommunication, PhysicalAddress mac, IPAddress ip)
        {
            _jobs.Add(() => ibtpCommunication.ReadActiveProtocols(mac, ip));
        }

        public void StopProcessing()
        {
            _jobs.Stop();
        }
    }
}
