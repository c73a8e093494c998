// Stand-in for the field devices: starts one responder per protocol for the devices of
// devices.txt and runs until it is killed.
using System;
using System.IO;
using System.Threading;

namespace DeviceStandIn
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            var path = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "devices.txt");
            var devices = Device.Load(path);
            Console.WriteLine($"Device stand-in: {devices.Count} devices from {path}");
            foreach (var device in devices)
            {
                device.Print("-", "ready: " + device["type"] + device["mtxptype"]);
            }
            // Responders are started here, one per protocol.
            IbtpResponder.Start(devices);
            MtxpResponder.Start(devices);
            EipResponder.Start(devices);
            DcpResponder.Start(devices);
            DhcpClient.Start(devices);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
