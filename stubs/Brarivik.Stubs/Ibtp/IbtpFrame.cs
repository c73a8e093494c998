// Stand-in for the maker's IBTP library: the wire format that this replacement and the device
// stand-in share. One frame per UDP datagram: Ver, Mac[6], GomUid[4], Cmd, Data.
using System;

namespace Brarivik.Protocols.Ibtp
{
    public class IbtpFrame
    {
        public byte Ver { get; set; } = 4;
        public byte[] Mac { get; set; } = new byte[6];
        public byte[] GomUid { get; set; } = new byte[4];
        public byte Cmd { get; set; }
        public byte[] Data { get; set; } = new byte[0];
    }

    public class IbtpFrameConverter
    {
        public byte[] ConvertIbtpFrameToByteArray(IbtpFrame frame)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Null when the datagram is too short to hold a frame.
        /// </summary>
        public IbtpFrame ConvertByteArrayToIbtpFrame(byte[] data)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Command codes of IbtpFrame.Cmd. An answer carries the request's code plus Answer.
    /// </summary>
    public static class IbtpCommands
    {
        public const int Port = 50000;
        public const byte Answer = 0x80;
        public const byte ScanRequest = 1;
        public const byte RequestOne = 2;
        public const byte Wink = 3;
        public const byte SetIpConfiguration = 4;
        public const byte FactoryReset = 5;
        public const byte NetworkReset = 6;
        public const byte LegacyFactoryReset = 7;
        public const byte PowerReset = 8;
        public const byte SetClock = 9;
        public const byte GomRead = 12;
        public const byte GomWrite = 13;
    }
}
