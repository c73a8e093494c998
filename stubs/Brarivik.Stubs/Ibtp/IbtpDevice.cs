// Stand-in for the maker's IBTP library: a device as an IBTP answer describes it.
using System;
using System.Net;
using System.Net.NetworkInformation;
using Brarivik.Common.Types;

namespace Brarivik.Protocols.Ibtp
{
    public class IbtpDevice
    {
        public PhysicalAddress MacAddress { get; set; }
        public IPAddress IpAddress { get; set; }
        public IPAddress SubNetMask { get; set; }
        public IPAddress Gateway { get; set; }
        public IPAddress NetworkAdapterIp { get; set; }

        /// <summary>
        /// Address mode: 0 restore, 1-254 rotary switch value, 300 BOOTP, 400 DHCP, 500 PGM,
        /// 600 PGM-DHCP, 700 Profinet.
        /// </summary>
        public int? AddressMode { get; set; }

        public string Type { get; set; } = "";

        /// <summary>
        /// Firmware version in the dotted four-part form the devices report.
        /// </summary>
        public IPAddress Version { get; set; }

        public bool SupportsWink { get; set; }
        public bool SupportsPowerReset { get; set; }
        public bool SupportsFactoryReset { get; set; }
        public bool SupportsLegacyFactoryReset { get; set; }
        public bool SupportsNetworkReset { get; set; }
        public bool SupportsIpConfigurationChange { get; set; }
        public bool SupportsGomRead { get; set; }
        public bool SupportsGomWrite { get; set; }
        public bool IsProgrammableFromGatewayId { get; set; }
        public CommonEnums.ProtocolsEnum ProtocolFromGatewayId { get; set; }

        /// <summary>
        /// Null until the active protocols were read from the device.
        /// </summary>
        public bool? HasActiveProtocols { get; set; }
        public CommonEnums.ActiveProtocolsType ActiveProtocols { get; set; }

        public DateTime ReceivedDateTime { get; set; }
    }

    public class IbtpDeviceEventArgs : EventArgs
    {
        public IbtpDeviceEventArgs(IbtpDevice ibtpDevice)
        {
            IbtpDevice = ibtpDevice;
        }

        public IbtpDevice IbtpDevice { get; }
    }
}
