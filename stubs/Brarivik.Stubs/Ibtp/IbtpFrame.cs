// Stand-in for the maker's IBTP library: the wire format that this replacement and the device
// stand-in share. One frame per UDP datagram: Ver, Mac[6], GomUid[4], Cmd, Data.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using Brarivik.Common.Types;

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
        /// <summary>
        /// Ver, Mac, GomUid and Cmd before the data.
        /// </summary>
        public const int HeaderLength = 12;

        public byte[] ConvertIbtpFrameToByteArray(IbtpFrame frame)
        {
            var bytes = new byte[HeaderLength + frame.Data.Length];
            bytes[0] = frame.Ver;
            Array.Copy(frame.Mac, 0, bytes, 1, 6);
            Array.Copy(frame.GomUid, 0, bytes, 7, 4);
            bytes[11] = frame.Cmd;
            Array.Copy(frame.Data, 0, bytes, HeaderLength, frame.Data.Length);
            return bytes;
        }

        /// <summary>
        /// Null when the datagram is too short to hold a frame.
        /// </summary>
        public IbtpFrame ConvertByteArrayToIbtpFrame(byte[] data)
        {
            if (data.Length < HeaderLength)
            {
                return null;
            }
            var frame = new IbtpFrame
            {
                Ver = data[0],
                Cmd = data[11],
                Data = new byte[data.Length - HeaderLength]
            };
            Array.Copy(data, 1, frame.Mac, 0, 6);
            Array.Copy(data, 7, frame.GomUid, 0, 4);
            Array.Copy(data, HeaderLength, frame.Data, 0, frame.Data.Length);
            return frame;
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

    /// <summary>
    /// Data[0] of every answer except the scan answers (RequestOne too), which carry the
    /// device description.
    /// </summary>
    public static class IbtpStatus
    {
        public const byte Ok = 0;
        /// <summary>Unknown command or object, or a function the device does not have.</summary>
        public const byte Error = 1;
        public const byte PasswordNeeded = 2;
        public const byte WrongPassword = 3;
        /// <summary>The device has a password and the request's session is not logged in.</summary>
        public const byte NotLoggedIn = 4;
        /// <summary>The device's state forbids it (write-protected program, no program).</summary>
        public const byte Refused = 5;
    }

    /// <summary>
    /// GOM objects (IbtpFrame.GomUid, big-endian) of GomRead and GomWrite. A GomRead answer is
    /// [status][value]; a GomWrite answer is [status]. ARGEE requests carry a session id in front
    /// of their value (see Brarivik.Argee.ArgeeData).
    /// </summary>
    public static class GomObjects
    {
        /// <summary>Read: [status] + the device description with "active" (flag names).</summary>
        public const uint ActiveProtocols = 0x00200001;

        /// <summary>Read: [status][1 locked / 0].</summary>
        public const uint ArgeeLockState = 0x00500001;
        /// <summary>Read: [status][0 no program / 1 stopped / 2 running].</summary>
        public const uint ArgeeProgramState = 0x00500002;
        /// <summary>Read: [status] + UTF-8 text.</summary>
        public const uint ArgeeProjectTitle = 0x00500003;
        /// <summary>Read: [status] + UTF-8 text.</summary>
        public const uint ArgeeProgramVersion = 0x00500004;
        /// <summary>Read: [status] + UTF-8 text "major.minor.build" (older request).</summary>
        public const uint ArgeeKernelVersion = 0x00500005;
        /// <summary>Read: [status] + UTF-8 text "major.minor.build".</summary>
        public const uint ArgeeKernelVersionNew = 0x00500006;
        /// <summary>Write: session + UTF-8 password (empty: none).</summary>
        public const uint ArgeeLogin = 0x00500007;
        /// <summary>Read with session as request data: [status][1 the device's current session / 0].</summary>
        public const uint ArgeeLoginValid = 0x00500008;
        /// <summary>Write: session + [1 lock / 0 unlock].</summary>
        public const uint ArgeeSetLock = 0x00500009;
        /// <summary>Write: session + [1 run / 0 stop].</summary>
        public const uint ArgeeSetProgramState = 0x0050000A;
        /// <summary>Write: session + program text (empty deletes the program).</summary>
        public const uint ArgeeProgramWrite = 0x0050000B;

        /// <summary>Read: [status] when the device can be a BEEP network member.</summary>
        public const uint BeepAvailable = 0x005A0001;
        /// <summary>Read: [status][0 none / 1 master / 2 slave].</summary>
        public const uint BeepOperationMode = 0x005A0002;
        /// <summary>Read: [status] + 6 bytes per slave MAC in order.</summary>
        public const uint BeepSlaves = 0x005A0003;
        /// <summary>Write: [1 enable / 0 disable].</summary>
        public const uint BeepMasterMode = 0x005A0004;
        /// <summary>Write: no data.</summary>
        public const uint BeepDiscover = 0x005A0005;
        /// <summary>Write: no data; the master winks its whole network.</summary>
        public const uint BeepNetworkWink = 0x005A0016;

        public static byte[] ToBytes(uint gomUid)
        {
            return new[] { (byte)(gomUid >> 24), (byte)(gomUid >> 16), (byte)(gomUid >> 8), (byte)gomUid };
        }

        public static uint FromBytes(byte[] gomUid)
        {
            return (uint)(gomUid[0] << 24 | gomUid[1] << 16 | gomUid[2] << 8 | gomUid[3]);
        }
    }

    /// <summary>
    /// The device description of a scan answer: UTF-8 "key=value;..." with the keys of the device
    /// stand-in's devices.txt.
    /// </summary>
    public static class IbtpDescription
    {
        /// <summary>
        /// ip, mask, gw: addresses; mode: address mode number (empty: none); type; version (four
        /// parts); features: comma list of wink, reboot, factory, legacy, netreset, ipchange, gom;
        /// gateway: a CommonEnums.ProtocolsEnum name; programmable: 1 or 0.
        /// </summary>
        public static readonly string[] Keys = { "ip", "mask", "gw", "mode", "type", "version", "features", "gateway", "programmable" };

        /// <summary>
        /// Only in the answer to the active-protocols read: CommonEnums.ActiveProtocolsType names,
        /// comma separated (empty: none).
        /// </summary>
        public const string ActiveKey = "active";

        public static byte[] Encode(IEnumerable<KeyValuePair<string, string>> fields)
        {
            return Encoding.UTF8.GetBytes(KeyValueText.Encode(fields));
        }

        /// <summary>
        /// The device that the description starting at data[offset] describes.
        /// </summary>
        public static IbtpDevice Decode(PhysicalAddress mac, byte[] data, int offset)
        {
            var fields = KeyValueText.Decode(Encoding.UTF8.GetString(data, offset, data.Length - offset));
            string Field(string key) => fields.TryGetValue(key, out var value) ? value : "";
            IPAddress Address(string key) => IPAddress.TryParse(Field(key), out var ip) ? ip : IPAddress.Any;
            var features = Field("features").Split(',');
            var device = new IbtpDevice
            {
                MacAddress = mac,
                IpAddress = Address("ip"),
                SubNetMask = Address("mask"),
                Gateway = Address("gw"),
                AddressMode = int.TryParse(Field("mode"), out var mode) ? mode : (int?)null,
                Type = Field("type"),
                Version = Address("version"),
                SupportsWink = features.Contains("wink"),
                SupportsPowerReset = features.Contains("reboot"),
                SupportsFactoryReset = features.Contains("factory"),
                SupportsLegacyFactoryReset = features.Contains("legacy"),
                SupportsNetworkReset = features.Contains("netreset"),
                SupportsIpConfigurationChange = features.Contains("ipchange"),
                SupportsGomRead = features.Contains("gom"),
                SupportsGomWrite = features.Contains("gom"),
                IsProgrammableFromGatewayId = Field("programmable") == "1",
                ProtocolFromGatewayId = Enum.TryParse(Field("gateway"), out CommonEnums.ProtocolsEnum protocol) ? protocol : CommonEnums.ProtocolsEnum.Unknown
            };
            if (fields.ContainsKey(ActiveKey))
            {
                Enum.TryParse(Field(ActiveKey) == "" ? "None" : Field(ActiveKey), out CommonEnums.ActiveProtocolsType active);
                device.ActiveProtocols = active;
                device.HasActiveProtocols = active != CommonEnums.ActiveProtocolsType.None;
            }
            return device;
        }
    }
}
