// Stand-in for the maker's BEEP library: BEEP network state through GOM reads and writes of the
// adapter's IBTP communication.
using System;
using System.Collections.Generic;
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
            throw new NotImplementedException();
        }

        public Dictionary<IPAddress, BeepCommunication> BeepCommunications { get; } = new Dictionary<IPAddress, BeepCommunication>();

        public void UpdateBeepCommunicationList(Dictionary<IPAddress, IbtpCommunication> ibtpCommunications)
        {
            throw new NotImplementedException();
        }
    }

    public class BeepCommunication
    {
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
        public event EventHandler<ErrorMessagesEventArgs> ErrorMessagesEventHandler;

        public bool IsBeepAvalible(PhysicalAddress mac, IPAddress ip)
        {
            throw new NotImplementedException();
        }

        public bool TryGetBeepOperationMode(PhysicalAddress mac, IPAddress ip, out TryGetBeepOperationModeResult result)
        {
            throw new NotImplementedException();
        }

        public bool TryGetSlaves(PhysicalAddress mac, IPAddress ip, out List<BeepSlave> slaves)
        {
            throw new NotImplementedException();
        }

        public bool TrySetMaster(PhysicalAddress mac, IPAddress ip, MasterMode masterMode)
        {
            throw new NotImplementedException();
        }

        public bool TryDiscoverSlaves(PhysicalAddress mac, IPAddress ip)
        {
            throw new NotImplementedException();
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
