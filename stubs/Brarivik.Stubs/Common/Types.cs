// Stand-in for the maker's common types.
using System;
using System.Collections.Generic;

namespace Brarivik.Common.Types
{
    public class CommonEnums
    {
        /// <summary>
        /// Industrial protocols through which a PLC holds a connection to the device.
        /// </summary>
        [Flags]
        public enum ActiveProtocolsType
        {
            None = 0,
            ProfinetIo = 1,
            EtherNetIp = 2,
            ModbusTcp = 4
        }

        /// <summary>
        /// Protocol family that the gateway id of a device names.
        /// </summary>
        public enum ProtocolsEnum
        {
            Unknown,
            Multiprotokoll,
            ProfinetIo,
            EtherNetIp,
            ModbusTcp
        }
    }

    public class ErrorMessagesEventArgs : EventArgs
    {
        public ErrorMessagesEventArgs(List<string> errorMessages)
        {
            ErrorMessages = errorMessages;
        }

        public List<string> ErrorMessages { get; }
    }
}
