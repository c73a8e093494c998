// Stand-in for the field devices: answers MTXP queries for the devices that speak "mtxp".
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Brarivik.Protocols.Mtxp.Scan;

namespace DeviceStandIn
{
    internal static class MtxpResponder
    {
        public static void Start(List<Device> devices)
        {
            var client = new UdpClient(new IPEndPoint(IPAddress.Any, MtxpScan.Port));
            new Thread(() => Run(client, devices)) { IsBackground = true }.Start();
        }

        /// <summary>
        /// The device with the queried IP and MAC answers its type, online id and version.
        /// </summary>
        private static void Run(UdpClient client, List<Device> devices)
        {
            while (true)
            {
                var remote = new IPEndPoint(IPAddress.Any, 0);
                if (!MtxpMessage.TryParseQuery(client.Receive(ref remote), out var mac, out var ip))
                {
                    continue;
                }
                var device = devices.FirstOrDefault(d => d.Speaks("mtxp") && d.Mac.Equals(mac) && d.Ip.Equals(ip));
                if (device == null)
                {
                    continue;
                }
                device.Print("MTXP", "query");
                var answer = MtxpMessage.BuildAnswer(device.Mac, device["mtxptype"], device["onlineid"], device["version"]);
                client.Send(answer, answer.Length, remote);
            }
        }
    }
}
