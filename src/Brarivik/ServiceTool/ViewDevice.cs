/*
 * Holds only settable values with no behaviour: text fields that start as empty strings, one
 * version object and boolean flags that start as false, all filled in by callers.
 */
using System;

namespace Brarivik.ServiceTool
{
    /// <summary>
    /// One row of the device list: the merged view of every record stored for one device.
    /// </summary>
    internal class ViewDevice
    {
        public string MacAddress { get; set; } = "";
        public string Name { get; set; } = "";
        public string IpAddress { get; set; } = "";
        public string SubNetMask { get; set; } = "";
        public string Gateway { get; set; } = "";
        public string Modus { get; set; } = "";
        public string Type { get; set; } = "";
        public string Version { get; set; } = "";
        public string NetworkAdapterIp { get; set; } = "";
        public string Protocol { get; set; } = "";
        public string Argee { get; set; } = "";
        public string ArgeeProgramVersion { get; set; } = "";
        /// <summary>
        /// Unlike the text fields this has no initial value, so it stays null until a caller sets
        /// it, and code that reads it must allow for that.
        /// </summary>
        public Version ArgeeKernelVersion { get; set; }
        public string Beep { get; set; } = "";

        /// <summary>
        /// These flags and the conflict flags below are independent plain values; nothing here
        /// derives them from the text fields or keeps them consistent with one another.
        /// </summary>
        public bool IsArgeeDevice { get; set; }
        public bool IsBeepDevice { get; set; }
        public bool IsDcpDevice { get; set; }
        public bool IsIbtpDevice { get; set; }
        public bool IsDhcpDevice { get; set; }
        public bool IsBrarivikDevice { get; set; }

        public bool HasInvalidIpAddress { get; set; }
        public bool HasIpConflict { get; set; }
        public bool HasMacConflict { get; set; }
    }
}
