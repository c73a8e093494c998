// Stand-in for the field devices: answers Profinet DCP (frames in UDP datagrams, see DcpFrame)
// for the devices that speak dcp.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Brarivik.Protocols.Dcp;

namespace DeviceStandIn
{
    internal static class DcpResponder
    {
        public static void Start(List<Device> devices)
        {
            var dcpDevices = devices.Where(d => d.Speaks("dcp")).ToList();
            if (dcpDevices.Count == 0)
            {
                return;
            }
            var client = new UdpClient();
            client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            client.Client.Bind(new IPEndPoint(IPAddress.Any, DcpCommunication.Port));
            new Thread(() => Run(client, dcpDevices)) { IsBackground = true }.Start();
        }

        private static void Run(UdpClient client, List<Device> devices)
        {
            while (true)
            {
                var remote = new IPEndPoint(IPAddress.Any, 0);
                var request = DcpFrame.Parse(client.Receive(ref remote));
                if (request == null || request.ServiceType != DcpFrame.Request)
                {
                    continue;
                }
                var identifyAll = request.ServiceId == DcpFrame.Identify && request.Mac.GetAddressBytes().All(b => b == 0);
                foreach (var device in devices.Where(d => identifyAll || d.Mac.Equals(request.Mac)))
                {
                    var answer = new DcpFrame { ServiceId = request.ServiceId, ServiceType = DcpFrame.Success, Xid = request.Xid, Mac = device.Mac };
                    if (request.ServiceId == DcpFrame.Identify)
                    {
                        device.Print("DCP", "identify");
                        answer.Blocks[DcpFrame.IpParameter] = DcpFrame.IpBytes(device.Ip, device.Mask, device.Gateway);
                        answer.Blocks[DcpFrame.NameOfStation] = DcpFrame.Text(device["name"]);
                        answer.Blocks[DcpFrame.TypeOfStation] = DcpFrame.Text(device["type"]);
                        var vendor = ushort.Parse(device["vendor"] == "" ? "0" : device["vendor"], NumberStyles.HexNumber);
                        var mac = device.Mac.GetAddressBytes();
                        answer.Blocks[DcpFrame.DeviceId] = new[] { (byte)(vendor >> 8), (byte)vendor, mac[4], mac[5] };
                    }
                    else if (request.ServiceId != DcpFrame.Set || !Set(device, request))
                    {
                        answer.ServiceType = DcpFrame.NotSupported;
                    }
                    var bytes = answer.ToBytes();
                    client.Send(bytes, bytes.Length, remote);
                }
            }
        }

        /// <summary>
        /// Applies the blocks of a Set request; false when one is not supported.
        /// </summary>
        private static bool Set(Device device, DcpFrame request)
        {
            foreach (var block in request.Blocks)
            {
                var permanent = block.Value.Length >= 2 && block.Value[1] == 1;
                if (block.Key.Equals(DcpFrame.IpParameter) && block.Value.Length == 14)
                {
                    var ip = DcpFrame.Ip(block.Value, 2);
                    var mask = DcpFrame.Ip(block.Value, 6);
                    var gateway = DcpFrame.Ip(block.Value, 10);
                    device.Print("DCP", $"set ip {ip} mask {mask} gw {gateway} " + (permanent ? "permanent" : "temporary"));
                    if (permanent)
                    {
                        // The permanent values are these now: nothing to restore at a reboot.
                        device["pip"] = device["pmask"] = device["pgw"] = "";
                    }
                    else if (device["pip"] == "")
                    {
                        device["pip"] = device.Ip.ToString();
                        device["pmask"] = device.Mask.ToString();
                        device["pgw"] = device.Gateway.ToString();
                    }
                    device.Ip = ip;
                    device.Mask = mask;
                    device.Gateway = gateway;
                }
                else if (block.Key.Equals(DcpFrame.NameOfStation) && block.Value.Length >= 2)
                {
                    device.Print("DCP", $"set name \"{DcpFrame.Text(block.Value, 2)}\" " + (permanent ? "permanent" : "temporary"));
                    device["name"] = DcpFrame.Text(block.Value, 2);
                }
                else if (block.Key.Equals(DcpFrame.Signal))
                {
                    device.Print("DCP", "wink: flashing");
                }
                else if (block.Key.Equals(DcpFrame.ResetToFactory))
                {
                    device.Print("DCP", "reset to factory: ip 0.0.0.0, name \"\"");
                    device.Ip = device.Mask = device.Gateway = IPAddress.Any;
                    device["name"] = "";
                    device["pip"] = device["pmask"] = device["pgw"] = "";
                }
                else
                {
                    device.Print("DCP", $"set {block.Key.Option}/{block.Key.Suboption}: not supported");
                    return false;
                }
            }
            return true;
        }
    }
}
