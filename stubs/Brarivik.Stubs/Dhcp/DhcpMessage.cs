// Stand-in for the maker's DHCP server library: a DHCP message (RFC 2131, BOOTP layout with the
// magic cookie and the options of RFC 2132 that this replacement and the device stand-in use).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;

namespace Brarivik.Protocols.Dhcp.Server
{
    public class DhcpMessage
    {
        public const int ServerPort = 67;
        public const int ClientPort = 68;

        public const byte BootRequest = 1;
        public const byte BootReply = 2;

        // Values of option 53 (DHCP message type).
        public const byte Discover = 1;
        public const byte Offer = 2;
        public const byte Request = 3;
        public const byte Ack = 5;
        public const byte Nak = 6;

        /// <summary>
        /// Lease time meaning infinite.
        /// </summary>
        public const uint Infinite = uint.MaxValue;

        private static readonly byte[] MagicCookie = { 99, 130, 83, 99 };

        public byte Op { get; set; } = BootRequest;
        public uint Xid { get; set; }

        /// <summary>
        /// 0x8000: the client asks for broadcast answers.
        /// </summary>
        public ushort Flags { get; set; }
        public IPAddress ClientIp { get; set; } = IPAddress.Any;
        public IPAddress YourIp { get; set; } = IPAddress.Any;
        public IPAddress ServerIp { get; set; } = IPAddress.Any;
        public PhysicalAddress Mac { get; set; } = new PhysicalAddress(new byte[6]);

        public byte MessageType { get; set; }
        public IPAddress SubnetMask { get; set; }
        public IPAddress Router { get; set; }
        public uint? LeaseTime { get; set; }
        public IPAddress ServerId { get; set; }
        public IPAddress RequestedIp { get; set; }

        public static string TypeName(byte messageType)
        {
            switch (messageType)
            {
                case Discover: return "DISCOVER";
                case Offer: return "OFFER";
                case Request: return "REQUEST";
                case Ack: return "ACK";
                case Nak: return "NAK";
                default: return "type " + messageType;
            }
        }

        public byte[] ToBytes()
        {
            var bytes = new byte[240];
            bytes[0] = Op;
            bytes[1] = 1; // htype Ethernet
            bytes[2] = 6; // hlen
            Put(bytes, 4, new[] { (byte)(Xid >> 24), (byte)(Xid >> 16), (byte)(Xid >> 8), (byte)Xid });
            Put(bytes, 10, new[] { (byte)(Flags >> 8), (byte)Flags });
            Put(bytes, 12, ClientIp.GetAddressBytes());
            Put(bytes, 16, YourIp.GetAddressBytes());
            Put(bytes, 20, ServerIp.GetAddressBytes());
            Put(bytes, 28, Mac.GetAddressBytes());
            Put(bytes, 236, MagicCookie);
            var options = new List<byte> { 53, 1, MessageType };
            AddOption(options, 1, SubnetMask?.GetAddressBytes());
            AddOption(options, 3, Router?.GetAddressBytes());
            AddOption(options, 51, LeaseTime == null ? null : new[] { (byte)(LeaseTime >> 24), (byte)(LeaseTime >> 16), (byte)(LeaseTime >> 8), (byte)LeaseTime });
            AddOption(options, 54, ServerId?.GetAddressBytes());
            AddOption(options, 50, RequestedIp?.GetAddressBytes());
            options.Add(255);
            // Padded to the BOOTP minimum of 300 bytes.
            while (240 + options.Count < 300)
            {
                options.Add(0);
            }
            var message = new byte[240 + options.Count];
            Array.Copy(bytes, message, 240);
            options.CopyTo(message, 240);
            return message;
        }

        /// <summary>
        /// Null when the datagram is no DHCP message (too short, wrong cookie, no message type).
        /// </summary>
        public static DhcpMessage Parse(byte[] data)
        {
            // Only Ethernet messages with 6-byte addresses are accepted, although RFC 2131 also
            // allows other hardware types; the hops, secs and giaddr fields and the sname and file
            // areas are never read, and option overload is not honoured.
            if (data.Length < 241 || data[1] != 1 || data[2] != 6 || data[236] != MagicCookie[0] || data[237] != MagicCookie[1] || data[238] != MagicCookie[2] || data[239] != MagicCookie[3])
            {
                return null;
            }
            var message = new DhcpMessage
            {
                Op = data[0],
                Xid = (uint)(data[4] << 24 | data[5] << 16 | data[6] << 8 | data[7]),
                Flags = (ushort)(data[10] << 8 | data[11]),
                ClientIp = Ip(data, 12),
                YourIp = Ip(data, 16),
                ServerIp = Ip(data, 20),
                Mac = new PhysicalAddress(new[] { data[28], data[29], data[30], data[31], data[32], data[33] })
            };
            var i = 240;
            while (i < data.Length && data[i] != 255)
            {
                if (data[i] == 0)
                {
                    i++;
                    continue;
                }
                if (i + 1 >= data.Length || i + 2 + data[i + 1] > data.Length)
                {
                    return null;
                }
                var code = data[i];
                var length = data[i + 1];
                var start = i + 2;
                // Only options 1, 3, 50, 51, 53 and 54 are kept. Any other option is skipped, and
                // so is option 53 with a length other than 1 or any of the others shorter than 4
                // bytes. A message whose option 53 is missing or skipped therefore parses as null.
                if (code == 53 && length == 1)
                {
                    message.MessageType = data[start];
                }
                else if (length >= 4)
                {
                    switch (code)
                    {
                        case 1: message.SubnetMask = Ip(data, start); break;
                        case 3: message.Router = Ip(data, start); break;
                        case 51: message.LeaseTime = (uint)(data[start] << 24 | data[start + 1] << 16 | data[start + 2] << 8 | data[start + 3]); break;
                        case 54: message.ServerId = Ip(data, start); break;
                        case 50: message.RequestedIp = Ip(data, start); break;
                    }
                }
                i = start + length;
            }
            return message.MessageType == 0 ? null : message;
        }

        private static void AddOption(List<byte> options, byte code, byte[] value)
        {
            if (value != null)
            {
                options.Add(code);
                options.Add((byte)value.Length);
                options.AddRange(value);
            }
        }

        private static void Put(byte[] bytes, int offset, byte[] value) => Array.Copy(value, 0, bytes, offset, value.Length);

        private static IPAddress Ip(byte[] data, int offset) => new IPAddress(new[] { data[offset], data[offset + 1], data[offset + 2], data[offset + 3] });
    }
}
