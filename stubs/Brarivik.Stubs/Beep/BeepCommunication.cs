// Stand-in for the maker's BEEP library: BEEP network state through GOM reads and writes of the
// adapter's IBTP communication.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using Brarivik.Common.Types;
using Brarivik.Protocols.Ibtp;

namespace Brarivik.Features.BEEP.Communication
{
    public class BeepDevice
    {
        public PhysicalAddress MacAddress { get; set; }
        public IPAddress IpAddress { get; set; }
        public IPAddress NetworkAdapterIp { get; set; }
        public bool? IsMaster { get; set; }
        public bool? IsSlave { get; set; }
        public PhysicalAddress MasterMacAddress { get; set; }
        public int? SlaveOrderId { get; set; }
    }

    public class BeepDeviceEventArgs : EventArgs
    {
        public BeepDeviceEventArgs(BeepDevice beepDevice)
        {
            BeepDevice = beepDevice;
        }

        public BeepDevice BeepDevice { get; }
    }

    /// <summary>
    /// One slave in the order the master lists it.
    /// </summary>
    public class BeepSlave
    {
        public PhysicalAddress MacAddress { get; set; }
    }

    public class BeepCommunicationManager
    {
        public BeepCommunicationManager(Dictionary<IPAddress, IbtpCommunication> ibtpCommunications)
        {
            UpdateBeepCommunicationList(ibtpCommunications);
        }

        public Dictionary<IPAddress, BeepCommunication> BeepCommunications { get; } = new Dictionary<IPAddress, BeepCommunication>();

        /// <summary>
        /// Keeps the BEEP communication of every adapter whose IBTP communication is unchanged.
        /// </summary>
        public void UpdateBeepCommunicationList(Dictionary<IPAddress, IbtpCommunication> ibtpCommunications)
        {
            foreach (var ip in BeepCommunications.Keys.Where(ip => !ibtpCommunications.ContainsKey(ip) || ibtpCommunications[ip] != BeepCommunications[ip].IbtpCommunication).ToList())
            {
                BeepCommunications.Remove(ip);
            }
            foreach (var pair in ibtpCommunications.Where(p => !BeepCommunications.ContainsKey(p.Key)))
            {
                BeepCommunications[pair.Key] = new BeepCommunication(pair.Value);
            }
        }
    }

    public class BeepCommunication
    {
        public BeepCommunication(IbtpCommunication ibtpCommunication)
        {
            IbtpCommunication = ibtpCommunication;
        }

        public enum MasterMode
        {
            Enable,
            Disable
        }

        public enum TryGetBeepOperationModeResult
        {
            None,
            Master,
            Slave
        }

        public event EventHandler<BeepDeviceEventArgs> FoundNewBeepDeviceEventHandler;
        // Send errors are reported by the IbtpCommunication that carries the requests.
#pragma warning disable CS0067
        public event EventHandler<ErrorMessagesEventArgs> ErrorMessagesEventHandler;
#pragma warning restore CS0067

        internal IbtpCommunication IbtpCommunication { get; }

        /// <summary>
        /// True when the device can be a BEEP network member; raises the found-device event then.
        /// </summary>
        public bool IsBeepAvalible(PhysicalAddress mac, IPAddress ip)
        {
            if (Read(mac, ip, GomObjects.BeepAvailable) == null)
            {
                return false;
            }
            var device = new BeepDevice { MacAddress = mac, IpAddress = ip, NetworkAdapterIp = IbtpCommunication.NetworkAdapterIp };
            FoundNewBeepDeviceEventHandler?.Invoke(this, new BeepDeviceEventArgs(device));
            return true;
        }

        public bool TryGetBeepOperationMode(PhysicalAddress mac, IPAddress ip, out TryGetBeepOperationModeResult result)
        {
            var value = Read(mac, ip, GomObjects.BeepOperationMode);
            result = TryGetBeepOperationModeResult.None;
            if (value == null || value.Length == 0)
            {
                return false;
            }
            if (value[0] == 1)
            {
                result = TryGetBeepOperationModeResult.Master;
            }
            else if (value[0] == 2)
            {
                result = TryGetBeepOperationModeResult.Slave;
            }
            return true;
        }

        /// <summary>
        /// The master's slaves in their order; null when the device gave none.
        /// </summary>
        public bool TryGetSlaves(PhysicalAddress mac, IPAddress ip, out List<BeepSlave> slaves)
        {
            var value = Read(mac, ip, GomObjects.BeepSlaves);
            slaves = null;
            if (value == null)
            {
                return false;
            }
            slaves = new List<BeepSlave>();
            for (var i = 0; i + 6 <= value.Length; i += 6)
            {
                slaves.Add(new BeepSlave { MacAddress = new PhysicalAddress(value.Skip(i).Take(6).ToArray()) });
            }
            return true;
        }

        public bool TrySetMaster(PhysicalAddress mac, IPAddress ip, MasterMode masterMode)
        {
            return Write(mac, ip, GomObjects.BeepMasterMode, new[] { (byte)(masterMode == MasterMode.Enable ? 1 : 0) });
        }

        /// <summary>
        /// Asks the master to find its slaves again; true when it took the request.
        /// </summary>
        public bool TryDiscoverSlaves(PhysicalAddress mac, IPAddress ip)
        {
            return Write(mac, ip, GomObjects.BeepDiscover, new byte[0]);
        }

        /// <summary>
        /// The value of an ok answer to a GOM read; null when there is none.
        /// </summary>
        private byte[] Read(PhysicalAddress mac, IPAddress ip, uint gomUid)
        {
            var answer = IbtpCommunication.Request(mac, ip, IbtpCommands.GomRead, gomUid, new byte[0]);
            if (answer == null || answer.Data.Length == 0 || answer.Data[0] != IbtpStatus.Ok)
            {
                return null;
            }
            return answer.Data.Skip(1).ToArray();
        }

        private bool Write(PhysicalAddress mac, IPAddress ip, uint gomUid, byte[] value)
        {
            var answer = IbtpCommunication.Request(mac, ip, IbtpCommands.GomWrite, gomUid, value);
            return answer != null && answer.Data.Length > 0 && answer.Data[0] == IbtpStatus.Ok;
        }
    }

    /// <summary>
    /// Kept for the tool's scan sequence; the BEEP reads run on their own threads.
    /// </summary>
    public class BeepScanScheduler
    {
        public void StopProcessing()
        {
            // No jobs are queued here, so there is nothing to stop.
        }
    }
}
