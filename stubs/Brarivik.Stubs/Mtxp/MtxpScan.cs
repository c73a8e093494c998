// Stand-in for the maker's MTXP library: a unicast query that asks a device for its type.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;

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
            throw new NotImplementedException();
        }
    }

    public class MtxpScanManager
    {
        public MtxpScanManager(NetworkInterface[] networkInterfaces)
        {
            throw new NotImplementedException();
        }

        public Dictionary<IPAddress, MtxpScan> MtxpScans { get; } = new Dictionary<IPAddress, MtxpScan>();
    }

    /// <summary>
    /// Runs the queued MTXP queries one after another on its own thread.
    /// </summary>
    public class MtxpScanScheduler
    {
        public event EventHandler<MtxpDeviceEventArgs> FoundNewMtxpDeviceEventHandler;

        public void AddJob(MtxpScan mtxpScan, PhysicalAddress mac, IPAddress ip)
        {
            throw new NotImplementedException();
        }

        public void StopProcessing()
        {
            throw new NotImplementedException();
        }
    }
}
