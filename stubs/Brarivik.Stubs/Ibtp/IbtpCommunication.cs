// Stand-in for the maker's IBTP library: IBTP over UDP through one adapter.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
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
            throw new NotImplementedException();
        }

        public Dictionary<IPAddress, UdpClient> UdpClients { get; } = new Dictionary<IPAddress, UdpClient>();

        public void UpdateUdpClientList(NetworkInterface[] networkInterfaces)
        {
            throw new NotImplementedException();
        }
    }

    public class IbtpCommunicationManager
    {
        public IbtpCommunicationManager(Dictionary<IPAddress, UdpClient> udpClients)
        {
            throw new NotImplementedException();
        }

        public Dictionary<IPAddress, IbtpCommunication> IbtpCommunications { get; } = new Dictionary<IPAddress, IbtpCommunication>();

        public int NumberOfIbtpCommunications => IbtpCommunications.Count;

        public void UpdateIbtpCommunicationList(Dictionary<IPAddress, UdpClient> udpClients)
        {
            throw new NotImplementedException();
        }
    }

    public class IbtpCommunication
    {
        public event EventHandler<IbtpDeviceEventArgs> FoundNewIbtpDeviceEventHandler;
        public event EventHandler<ErrorMessagesEventArgs> ErrorMessagesEventHandler;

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
            throw new NotImplementedException();
        }

        /// <summary>
        /// Asks the one device with this MAC to answer like a scan.
        /// </summary>
        public void SendRequestOne(PhysicalAddress mac, IPAddress ip)
        {
            throw new NotImplementedException();
        }

        public bool SetIpConfiguration(PhysicalAddress mac, IPAddress currentIp, IPAddress newIp, IPAddress newSubnetMask, IPAddress newGateway)
        {
            throw new NotImplementedException();
        }

        public bool FactoryReset(PhysicalAddress mac, IPAddress ip)
        {
            throw new NotImplementedException();
        }

        public bool NetworkReset(PhysicalAddress mac, IPAddress ip)
        {
            throw new NotImplementedException();
        }

        public bool LegacyFactoryReset(PhysicalAddress mac, IPAddress ip)
        {
            throw new NotImplementedException();
        }

        public bool PowerReset(PhysicalAddress mac, IPAddress ip)
        {
            throw new NotImplementedException();
        }

        public bool SetClock(PhysicalAddress mac, IPAddress ip, DateTime dateTime)
        {
            throw new NotImplementedException();
        }

        public bool Wink(PhysicalAddress mac, IPAddress ip)
        {
            throw new NotImplementedException();
        }

        public void SendDataViaUdp(byte[] data, IPAddress ip)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Reads the active protocols of found devices one job at a time, so a scan that finds many
    /// devices does not flood the network.
    /// </summary>
    public class IbtpScanScheduler
    {
        public void AddJob(IbtpCommunication ibtpCommunication, PhysicalAddress mac, IPAddress ip)
        {
            throw new NotImplementedException();
        }

        public void StopProcessing()
        {
            throw new NotImplementedException();
        }
    }
}
