// Stand-in for the maker's Profinet DCP library. DCP frames travel in UDP datagrams here, not
// in raw Ethernet frames through WinPcap.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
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
            throw new NotImplementedException();
        }

        public bool WinPcapAvailable { get; private set; }

        /// <summary>
        /// True: this replacement needs no capture driver.
        /// </summary>
        public bool IsWinPcapInstalledCmd => true;

        public void OpenAllNetworkCards()
        {
            throw new NotImplementedException();
        }

        public void CloseAllNetworkCards()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Sends the identify request on every open adapter and reports each answer through
        /// FoundNewDevice for ScanTime ms, on the caller's thread.
        /// </summary>
        public void ScanForDevices()
        {
            throw new NotImplementedException();
        }

        public void StopScanForDevices()
        {
            throw new NotImplementedException();
        }

        public bool SetIpConfiguration(IPAddress networkAdapterIp, PhysicalAddress mac, IPAddress ip, IPAddress subnetMask, IPAddress gateway, bool permanent)
        {
            throw new NotImplementedException();
        }

        public bool SetName(IPAddress networkAdapterIp, PhysicalAddress mac, string newName, bool permanent)
        {
            throw new NotImplementedException();
        }

        public bool Wink(IPAddress networkAdapterIp, PhysicalAddress mac)
        {
            throw new NotImplementedException();
        }

        public bool FactoryReset(IPAddress networkAdapterIp, PhysicalAddress mac)
        {
            throw new NotImplementedException();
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
