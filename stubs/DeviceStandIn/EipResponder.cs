// Stand-in for the field devices: answers the EtherNet/IP configuration question on TCP 44818
// for the devices that speak "eip", picking the device by the address the PC connected to.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Brarivik.Protocols.EthernetIp;

namespace DeviceStandIn
{
    internal static class EipResponder
    {
        public static void Start(List<Device> devices)
        {
            var listener = new TcpListener(IPAddress.Any, EipCommunication.Port);
            listener.Start();
            new Thread(() => Run(listener, devices)) { IsBackground = true }.Start();
        }

        private static void Run(TcpListener listener, List<Device> devices)
        {
            while (true)
            {
                using (var client = listener.AcceptTcpClient())
                {
                    var local = ((IPEndPoint)client.Client.LocalEndPoint).Address;
                    var device = devices.FirstOrDefault(d => d.Speaks("eip") && d.Ip.Equals(local));
                    if (device == null)
                    {
                        continue;
                    }
                    try
                    {
                        var stream = client.GetStream();
                        stream.ReadTimeout = 1000;
                        var question = new StreamReader(stream, Encoding.ASCII).ReadLine();
                        if (question + "\n" != EipCommunication.Question)
                        {
                            continue;
                        }
                        var answer = device.Has("eipconfig") ? EipCommunication.Yes : EipCommunication.No;
                        device.Print("EIP", "configuration changeable? " + answer.Trim());
                        var bytes = Encoding.ASCII.GetBytes(answer);
                        stream.Write(bytes, 0, bytes.Length);
                    }
                    catch (IOException)
                    {
                        // The PC closed the connection or asked nothing within a second.
                    }
                }
            }
        }
    }
}
