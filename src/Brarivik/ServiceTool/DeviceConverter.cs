using Brarivik.Argee;
using Brarivik.Features.BEEP.Communication;
using Brarivik.Protocols.Dcp.Entities;
using Brarivik.Protocols.Dhcp.Server;
using Brarivik.Protocols.Ibtp;
using Brarivik.Protocols.Mtxp.Scan;

namespace Brarivik.ServiceTool
{
    /// <summary>
    /// Turns what each protocol reports about a device into one IpatDevice record. The MAC is the
    /// identifier, so the device manager merges all records of one device.
    /// </summary>
    internal class DeviceConverter
    {
        /// <summary>
        /// Profinet vendor id of the manufacturer's own devices.
        /// </summary>
        public const ushort BrarivikVendorId = 0x7A7A;

        public IpatDevice ConvertIbtpDeviceToDevice(IbtpDevice device)
        {
            return new IpatDevice
            {
                Identifier = device.MacAddress,
                MacAddress = device.MacAddress,
                NetworkAdapterIp = device.NetworkAdapterIp,
                IpAddress = device.IpAddress,
                SubNetMask = device.SubNetMask,
                Gateway = device.Gateway,
                Modus = device.AddressMode,
                Type = device.Type ?? "",
                Version = device.Version,
                IsIbtpDevice = true,
                IsBrarivikDevice = true,
                SupportsWink = device.SupportsWink,
                SupportsPowerReset = device.SupportsPowerReset,
                SupportsFactoryReset = device.SupportsFactoryReset,
                SupportsLegacyFactoryReset = device.SupportsLegacyFactoryReset,
                SupportsNetworkReset = device.SupportsNetworkReset,
                SupportsIpConfigurationChange = device.SupportsIpConfigurationChange,
                SupportsGomRead = device.SupportsGomRead,
                SupportsGomWrite = device.SupportsGomWrite,
                IsProgrammableFromGatewayId = device.IsProgrammableFromGatewayId,
                ProtocolFromGatewayId = device.ProtocolFromGatewayId,
                HasActiveProtocols = device.HasActiveProtocols,
                ActiveProtocols = device.ActiveProtocols,
                ReceivedDateTime = device.ReceivedDateTime
            };
        }

        public IpatDevice ConvertDcpDeviceToDevice(DcpDevice device)
        {
            return new IpatDevice
            {
                Identifier = device.MacAddress,
                MacAddress = device.MacAddress,
                NetworkAdapterIp = device.NetworkAdapterIp,
                IpAddress = device.IpAddress,
                SubNetMask = device.SubNetMask,
                Gateway = device.Gateway,
                Name = device.Name ?? "",
                Type = device.Type ?? "",
                VendorId = device.VendorId,
                IsDcpDevice = true,
                IsBrarivikDevice = device.VendorId == BrarivikVendorId,
                SupportsWink = true,
                SupportsLegacyFactoryReset = true,
                SupportsIpConfigurationChange = true,
                SupportsNameChange = true
            };
        }

        public IpatDevice ConvertDhcpDeviceToDevice(DhcpDevice device)
        {
            return new IpatDevice
            {
                Identifier = device.MacAddress,
                MacAddress = device.MacAddress,
                NetworkAdapterIp = device.NetworkAdapterIp,
                IpAddress = device.IpAddress,
                SubNetMask = device.SubNetMask,
                Gateway = device.Gateway,
                Modus = IpatDeviceManager.AddressModeDhcp,
                IsDhcpDevice = true,
                SupportsIpConfigurationChange = true
            };
        }

        public IpatDevice ConvertMtxpDeviceToDevice(MtxpDevice device)
        {
            return new IpatDevice
            {
                Identifier = device.MacAddress,
                MacAddress = device.MacAddress,
                NetworkAdapterIp = device.NetworkAdapterIp,
                IpAddress = device.IpAddress,
                Type = device.Device ?? "",
                Version = device.Version,
                IsMtxpDevice = true
            };
        }

        public IpatDevice ConvertArgeeDeviceToDevice(ArgeeDevice device)
        {
            return new IpatDevice
            {
                Identifier = device.MacAddress,
                MacAddress = device.MacAddress,
                NetworkAdapterIp = device.NetworkAdapterIp,
                IpAddress = device.IpAddress,
                IsArgeeDevice = true,
                IsArgeeCapable = true,
                IsArgeeRunning = device.IsRunning,
                IsArgeeLocked = device.IsLocked,
                ArgeeProgramTitle = device.ProjectTitle ?? "",
                ArgeeProgramVersion = device.ProgramVersion ?? 0,
                ArgeeKernelVersion = device.KernelVersion
            };
        }

        public IpatDevice ConvertBeepDeviceToDevice(BeepDevice device)
        {
            return new IpatDevice
            {
                Identifier = device.MacAddress,
                MacAddress = device.MacAddress,
                NetworkAdapterIp = device.NetworkAdapterIp,
                IpAddress = device.IpAddress,
                IsBeepDevice = true,
                IsBeepMaster = device.IsMaster,
                IsBeepSlave = device.IsSlave,
                BeepMasterMacAddress = device.MasterMacAddress,
                BeepSlaveId = device.SlaveOrderId
            };
        }
    }
}
