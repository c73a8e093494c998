// Stand-in for the field devices: the DHCP client (RFC 2131) of the devices that speak dhcp,
// all on one socket on port 68.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Brarivik.Protocols.Dhcp.Server;

namespace DeviceStandIn
{
    internal class DhcpClient
    {
        private enum State
        {
            Init,
            Selecting,
            Requesting,
            Bound,
            Renewing
        }

        private static readonly Random Random = new Random();

        private readonly Device _device;
        private State _state = State.Init;
        private uint _xid;
        private DateTime _next = DateTime.Now;
        private DateTime _leaseEnd = DateTime.MaxValue;

        private DhcpClient(Device device)
        {
            _device = device;
        }

        public static void Start(List<Device> devices)
        {
            var clients = devices.Where(d => d.Speaks("dhcp")).Select(d => new DhcpClient(d)).ToList();
            if (clients.Count == 0)
            {
                return;
            }
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            socket.EnableBroadcast = true;
            socket.Bind(new IPEndPoint(IPAddress.Any, DhcpMessage.ClientPort));
            new Thread(() => Run(socket, clients)) { IsBackground = true }.Start();
        }

        private static void Run(Socket socket, List<DhcpClient> clients)
        {
            var buffer = new byte[1500];
            while (true)
            {
                foreach (var client in clients.Where(c => DateTime.Now >= c._next))
                {
                    client.OnTimer(socket);
                }
                if (!socket.Poll(100000, SelectMode.SelectRead))
                {
                    continue;
                }
                var length = socket.Receive(buffer);
                var data = new byte[length];
                Array.Copy(buffer, data, length);
                var message = DhcpMessage.Parse(data);
                var owner = message == null || message.Op != DhcpMessage.BootReply ? null : clients.FirstOrDefault(c => c._device.Mac.Equals(message.Mac) && c._xid == message.Xid);
                owner?.OnReply(socket, message);
            }
        }

        /// <summary>
        /// Sends what the state asks for when its time has come.
        /// </summary>
        private void OnTimer(Socket socket)
        {
            switch (_state)
            {
                case State.Bound:
                    // Half the lease is over: ask the server to extend it.
                    _state = State.Renewing;
                    _xid = (uint)Random.Next();
                    Send(socket, new DhcpMessage { MessageType = DhcpMessage.Request, ClientIp = _device.Ip });
                    _next = DateTime.Now.AddSeconds(2);
                    break;
                // Unlike RFC 2131, this stub broadcasts its renewal REQUEST every 2 seconds until
                // the lease ends, and it has no REBINDING state; the standard sends the renewal
                // unicast to the leasing server and broadcasts only after T2.
                case State.Renewing when DateTime.Now < _leaseEnd:
                    Send(socket, new DhcpMessage { MessageType = DhcpMessage.Request, ClientIp = _device.Ip });
                    _next = DateTime.Now.AddSeconds(2) < _leaseEnd ? DateTime.Now.AddSeconds(2) : _leaseEnd;
                    break;
                case State.Renewing:
                    _device.Print("DHCP", "lease ended");
                    Restart(socket);
                    break;
                case State.Selecting:
                    // No offer yet: ask again.
                    Send(socket, new DhcpMessage { MessageType = DhcpMessage.Discover });
                    _next = DateTime.Now.AddSeconds(2);
                    break;
                // Unlike RFC 2131, this stub does not resend an unanswered REQUEST with randomized
                // exponential backoff; after one fixed 2-second wait it falls straight back to a
                // new DISCOVER.
                default:
                    // Init, or a request that got no answer: start over.
                    Restart(socket);
                    break;
            }
        }

        private void OnReply(Socket socket, DhcpMessage message)
        {
            var text = $"{DhcpMessage.TypeName(message.MessageType)} {message.YourIp} from {message.ServerId}";
            if (message.MessageType == DhcpMessage.Offer && _state == State.Selecting)
            {
                _state = State.Requesting;
                Send(socket, new DhcpMessage { MessageType = DhcpMessage.Request, RequestedIp = message.YourIp, ServerId = message.ServerId });
                _next = DateTime.Now.AddSeconds(2);
                text += ": requesting it";
            }
            else if (message.MessageType == DhcpMessage.Ack && (_state == State.Requesting || _state == State.Renewing))
            {
                var lease = message.LeaseTime ?? DhcpMessage.Infinite;
                _device.Ip = message.YourIp;
                _device.Mask = message.SubnetMask ?? IPAddress.Any;
                _device.Gateway = message.Router ?? IPAddress.Any;
                _state = State.Bound;
                _leaseEnd = lease == DhcpMessage.Infinite ? DateTime.MaxValue : DateTime.Now.AddSeconds(lease);
                _next = lease == DhcpMessage.Infinite ? DateTime.MaxValue : DateTime.Now.AddSeconds(lease / 2.0);
                text += $": took ip {_device.Ip} mask {_device.Mask} gw {_device.Gateway} lease " + (lease == DhcpMessage.Infinite ? "infinite" : lease + " s");
            }
            else if (message.MessageType == DhcpMessage.Nak && (_state == State.Requesting || _state == State.Renewing))
            {
                Restart(socket);
                text += ": address given up, starting over";
            }
            else
            {
                text += ": ignored";
            }
            _device.Print("DHCP", text);
        }

        /// <summary>
        /// Gives up the address and sends a new DISCOVER.
        /// </summary>
        private void Restart(Socket socket)
        {
            _device["ip"] = _device["mask"] = _device["gw"] = "";
            _leaseEnd = DateTime.MaxValue;
            _state = State.Selecting;
            _xid = (uint)Random.Next();
            Send(socket, new DhcpMessage { MessageType = DhcpMessage.Discover });
            _next = DateTime.Now.AddSeconds(2);
        }

        private void Send(Socket socket, DhcpMessage message)
        {
            message.Xid = _xid;
            message.Mac = _device.Mac;
            message.Flags = 0x8000;
            socket.SendTo(message.ToBytes(), new IPEndPoint(IPAddress.Broadcast, DhcpMessage.ServerPort));
        }
    }
}
