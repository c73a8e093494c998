/*
 * A property bag for one device found on the network. It holds the device's addressing, name and
 * type, which protocols it answers to, and which actions it supports (resets, wink, name, IP or
 * clock changes), each paired with a warning text. The only logic is in CsvRow and CsvHeader. They
 * produce the same eleven tab-separated columns in the same order, so a header line followed by
 * rows forms one table.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using Brarivik.Common.Types;

namespace Brarivik.ServiceTool
{
    public class IpatDevice
    {
        /// <summary>
        /// Typed as object, so CsvRow uses its ToString output.
        /// </summary>
        public object Identifier { get; set; }

        /// <summary>
        /// The local adapter address this device is associated with.
        /// </summary>
        public IPAddress NetworkAdapterIp { get; set; }
        public PhysicalAddress MacAddress { get; set; }

        public IPAddress IpAddress { get; set; }
        public IPAddress SubNetMask { get; set; }
        public IPAddress Gateway { get; set; }
        /// <summary>
        /// Nullable, so an unset value shows as "null" in CsvRow.
        /// </summary>
        public int? Modus { get; set; }

        /// <summary>
        /// Defaults to empty, so CsvRow prints "null" only if the property is explicitly set to
        /// null.
        /// </summary>
        public string Name { get; set; } = "";
        public IPAddress Version { get; set; }


        /// <summary>
        /// Indicates whether the device supports the IBTP protocol
        /// </summary>
        public bool IsIbtpDevice { get; set; }

        /// <summary>
        /// Indicates whether the device supports the DCP protocol
        /// </summary>
        public bool IsDcpDevice { get; set; }

        /// <summary>
        /// Indicates whether the device supports the DHCP protocol
        /// </summary>
        public bool IsDhcpDevice { get; set; }

        /// <summary>
        /// Indicates whether the device supports the MTXP protocol
        /// </summary>
        public bool IsMtxpDevice { get; set; }

        /// <summary>
        /// Indicates whether the device supports the ARGEE protocol
        /// </summary>
        public bool IsArgeeDevice { get; set; }

        /// <summary>
        /// Indicates whether the device supports the BEEP protocol
        /// </summary>
        public bool IsBeepDevice { get; set; }

        /// <summary>
        /// These nullable flags stay null until they are set.
        /// </summary>
        public bool? IsBeepMaster { get; set; }
        public bool? IsBeepSlave { get; set; }
        public PhysicalAddress BeepMasterMacAddress { get; set; }
        public int? BeepSlaveId { get; set; }

        /// <summary>
        /// Defaults to empty, like Name, and goes into CsvRow the same way.
        /// </summary>
        public string Type { get; set; } = "";

        /// <summary>
        /// Indicates whether the device is one of the manufacturer's own devices
        /// </summary>
        public bool IsBrarivikDevice { get; set; }

        public ushort VendorId { get; set; }
        public bool? IsArgeeCapable { get; set; }
        public bool? IsArgeeRunning { get; set; }
        public bool? IsArgeeLocked { get; set; }
        public int ArgeeProgramVersion { get; set; }
        public Version ArgeeKernelVersion { get; set; }
        public bool SupportsPowerReset { get; set; }

        /// <summary>
        /// The warning and title strings default to empty rather than null.
        /// </summary>
        public string ArgeeProgramTitle { get; set; } = "";
        public string PowerResetWarning { get; set; } = "";

        public bool SupportsLegacyFactoryReset { get; set; }
        public string LegacyFactoryResetWarning { get; set; } = "";

        public bool SupportsFactoryReset { get; set; }
        public string FactoryResetWarning { get; set; } = "";
        public bool SupportsNetworkReset { get; set; }
        public string NetworkResetWarning { get; set; } = "";

        public bool SupportsWink { get; set; }
        public string WinkWarning { get; set; } = "";

        public bool SupportsGomRead { get; set; }
        public bool SupportsGomWrite { get; set; }

        public bool? HasActiveProtocols { get; set; }
        /// <summary>
        /// Typed with the shared CommonEnums.ActiveProtocolsType.
        /// </summary>
        public CommonEnums.ActiveProtocolsType ActiveProtocols { get; set; }

        public bool? SupportsIpConfigurationChange { get; set; }
        public string IpConfigurationChangeWarning { get; set; } = "";

        public bool? SupportsNameChange { get; set; }
        public string NameChangeWarning { get; set; } = "";

        public bool? SupportsEthernetIpConfiguration { get; set; }
        public string EthernetIpConfigurationWarning { get; set; } = "";

        public string SetClockWarning { get; set; } = "";


        public bool IsProgrammableFromGatewayId { get; set; }
        /// <summary>
        /// Typed with the shared CommonEnums.ProtocolsEnum, alongside the
        /// IsProgrammableFromGatewayId flag.
        /// </summary>
        public CommonEnums.ProtocolsEnum ProtocolFromGatewayId { get; set; }


        /// <summary>
        /// Has no initializer, so it stays at DateTime's default until set.
        /// </summary>
        public DateTime ReceivedDateTime { get; set; }

        /// <summary>
        /// Builds one tab-separated line. Null references become the text "null", and booleans are
        /// written with bool.ToString. Name and Type are added as they are. Only the first eleven
        /// properties are included.
        /// </summary>
        public string CsvRow
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                sb.Append(Identifier?.ToString() ?? "null");
                sb.Append("\t");
                sb.Append(NetworkAdapterIp?.ToString() ?? "null");
                sb.Append("\t");
                sb.Append(MacAddress?.ToString() ?? "null");
                sb.Append("\t");
                sb.Append(IpAddress?.ToString() ?? "null");
                sb.Append("\t");
                sb.Append(SubNetMask?.ToString() ?? "null");
                sb.Append("\t");
                sb.Append(Gateway?.ToString() ?? "null");
                sb.Append("\t");
                sb.Append(Modus?.ToString() ?? "null");
                sb.Append("\t");
                sb.Append(Name ?? "null");
                sb.Append("\t");
                sb.Append(Type ?? "null");
                sb.Append("\t");
                sb.Append(IsIbtpDevice.ToString());
                sb.Append("\t");
                sb.Append(IsDcpDevice.ToString());

                return sb.ToString();
            }
        }

        /// <summary>
        /// The column names must stay in the same order as the values in CsvRow, because the two
        /// are matched only by position.
        /// </summary>
        public string CsvHeader
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                sb.Append("Identifier");
                sb.Append("\t");
                sb.Append("NetworkAdapterIp");
                sb.Append("\t");
                sb.Append("MacAddress");
                sb.Append("\t");
                sb.Append("IpAddress");
                sb.Append("\t");
                sb.Append("SubNetMask");
                sb.Append("\t");
                sb.Append("Gateway");
                sb.Append("\t");
                sb.Append("Modus");
                sb.Append("\t");
                sb.Append("Name");
                sb.Append("\t");
                sb.Append("Type");
                sb.Append("\t");
                sb.Append("IsIbtpDevice");
                sb.Append("\t");
                sb.Append("IsDcpDevice");

                return sb.ToString();
            }
        }
    }
}
