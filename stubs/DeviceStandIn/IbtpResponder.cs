// Stand-in for the field devices: answers IBTP (scan, commands, and the GOM objects of ARGEE,
// BEEP and the active protocols) for the devices that speak "ibtp".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Brarivik.Argee;
using Brarivik.Protocols.Ibtp;

namespace DeviceStandIn
{
    internal static class IbtpResponder
    {
        private static readonly IbtpFrameConverter Converter = new IbtpFrameConverter();

        public static void Start(List<Device> devices)
        {
            var client = new UdpClient(new IPEndPoint(IPAddress.Any, IbtpCommands.Port)) { EnableBroadcast = true };
            new Thread(() => Run(client, devices)) { IsBackground = true }.Start();
        }

        private static void Run(UdpClient client, List<Device> devices)
        {
            while (true)
            {
                var remote = new IPEndPoint(IPAddress.Any, 0);
                var frame = Converter.ConvertByteArrayToIbtpFrame(client.Receive(ref remote));
                if (frame == null || (frame.Cmd & IbtpCommands.Answer) != 0)
                {
                    continue;
                }
                var mac = new PhysicalAddress(frame.Mac);
                var everyDevice = frame.Cmd == IbtpCommands.ScanRequest && frame.Mac.All(b => b == 0);
                foreach (var device in devices.Where(d => d.Speaks("ibtp") && (everyDevice || d.Mac.Equals(mac))))
                {
                    var answer = new IbtpFrame
                    {
                        Ver = frame.Ver,
                        Mac = device.Mac.GetAddressBytes(),
                        GomUid = frame.GomUid,
                        Cmd = (byte)(frame.Cmd | IbtpCommands.Answer),
                        Data = Handle(device, frame, devices)
                    };
                    var bytes = Converter.ConvertIbtpFrameToByteArray(answer);
                    client.Send(bytes, bytes.Length, remote);
                }
            }
        }

        /// <summary>
        /// Applies the request to the device and returns the answer's data.
        /// </summary>
        private static byte[] Handle(Device device, IbtpFrame frame, List<Device> devices)
        {
            var feature = Feature(frame.Cmd);
            if (feature != null && !device["features"].Split(',').Contains(feature))
            {
                device.Print("IBTP", $"command {frame.Cmd} refused: no {feature}");
                return Status(IbtpStatus.Error);
            }
            switch (frame.Cmd)
            {
                case IbtpCommands.ScanRequest:
                    device.Print("IBTP", "scan");
                    return Description(device, false);
                case IbtpCommands.RequestOne:
                    device.Print("IBTP", "request one");
                    return Description(device, false);
                case IbtpCommands.Wink:
                    device.Print("IBTP", "wink");
                    return Status(IbtpStatus.Ok);
                case IbtpCommands.SetIpConfiguration:
                    var d = frame.Data;
                    var oldIp = device.Ip;
                    device.Ip = new IPAddress(d.Take(4).ToArray());
                    device.Mask = new IPAddress(d.Skip(4).Take(4).ToArray());
                    device.Gateway = new IPAddress(d.Skip(8).Take(4).ToArray());
                    ClearTemporaryAddress(device);
                    device.Print("IBTP", $"set IP configuration (was {oldIp}): mask {device.Mask}, gateway {device.Gateway}");
                    return Status(IbtpStatus.Ok);
                case IbtpCommands.NetworkReset:
                    ResetNetwork(device);
                    device.Print("IBTP", "network reset");
                    return Status(IbtpStatus.Ok);
                case IbtpCommands.FactoryReset:
                    ResetNetwork(device);
                    if (!device.Has("locked"))
                    {
                        DeleteProgram(device);
                    }
                    device.Print("IBTP", "factory reset" + (device.Has("locked") ? ", ARGEE program kept (write-protected)" : ""));
                    return Status(IbtpStatus.Ok);
                case IbtpCommands.LegacyFactoryReset:
                    ResetNetwork(device);
                    DeleteProgram(device);
                    device.Print("IBTP", "legacy factory reset");
                    return Status(IbtpStatus.Ok);
                case IbtpCommands.PowerReset:
                    device.Print("IBTP", "reboot");
                    if (device["pip"] != "")
                    {
                        device["ip"] = device["pip"];
                        device["mask"] = device["pmask"];
                        device["gw"] = device["pgw"];
                        ClearTemporaryAddress(device);
                        device.Print("IBTP", "permanent address restored");
                    }
                    return Status(IbtpStatus.Ok);
                case IbtpCommands.SetClock:
                    device["clock"] = Encoding.UTF8.GetString(frame.Data);
                    device.Print("IBTP", "set clock " + device["clock"]);
                    return Status(IbtpStatus.Ok);
                case IbtpCommands.GomRead:
                    return GomRead(device, GomObjects.FromBytes(frame.GomUid), frame.Data, devices);
                case IbtpCommands.GomWrite:
                    return GomWrite(device, GomObjects.FromBytes(frame.GomUid), frame.Data, devices);
                default:
                    device.Print("IBTP", $"unknown command {frame.Cmd}");
                    return Status(IbtpStatus.Error);
            }
        }

        private static byte[] GomRead(Device device, uint gom, byte[] data, List<Device> devices)
        {
            device.Print("IBTP", "GOM read " + GomName(gom));
            if (gom == GomObjects.ActiveProtocols)
            {
                return Status(IbtpStatus.Ok).Concat(Description(device, true)).ToArray();
            }
            if (IsArgee(gom) && device["argee"] == "" || IsBeep(gom) && device["beep"] == "")
            {
                return Status(IbtpStatus.Error);
            }
            switch (gom)
            {
                case GomObjects.ArgeeLockState:
                    return Value(device.Has("locked") ? 1 : 0);
                case GomObjects.ArgeeProgramState:
                    return Value(device["argee"] == "running" ? 2 : device["argee"] == "stopped" ? 1 : 0);
                case GomObjects.ArgeeProjectTitle:
                    return Text(device["title"]);
                case GomObjects.ArgeeProgramVersion:
                    return Text(device["progversion"]);
                case GomObjects.ArgeeKernelVersion:
                case GomObjects.ArgeeKernelVersionNew:
                    return Text(device["kernel"]);
                case GomObjects.ArgeeLoginValid:
                    ArgeeData.SplitSession(data, out var session);
                    return Value(session != "" && session == device["session"] ? 1 : 0);
                case GomObjects.BeepAvailable:
                    return Status(IbtpStatus.Ok);
                case GomObjects.BeepOperationMode:
                    return Value(device["beep"] == "master" ? 1 : device["beep"] == "slave" ? 2 : 0);
                case GomObjects.BeepSlaves:
                    return Status(IbtpStatus.Ok).Concat(Slaves(device, devices).Where(s => s["beep"] == "slave").SelectMany(s => s.Mac.GetAddressBytes())).ToArray();
                default:
                    return Status(IbtpStatus.Error);
            }
        }

        private static byte[] GomWrite(Device device, uint gom, byte[] data, List<Device> devices)
        {
            if (IsArgee(gom))
            {
                return ArgeeWrite(device, gom, data);
            }
            if (IsBeep(gom) && device["beep"] != "")
            {
                return BeepWrite(device, gom, data, devices);
            }
            device.Print("IBTP", "GOM write " + GomName(gom) + " refused: unknown object");
            return Status(IbtpStatus.Error);
        }

        private static byte[] ArgeeWrite(Device device, uint gom, byte[] data)
        {
            var value = ArgeeData.SplitSession(data, out var session);
            if (device["argee"] == "")
            {
                device.Print("IBTP", GomName(gom) + " refused: no ARGEE");
                return Status(IbtpStatus.Error);
            }
            if (gom == GomObjects.ArgeeLogin)
            {
                var password = Encoding.UTF8.GetString(value);
                if (device["password"] == "" || password == device["password"])
                {
                    device["session"] = session;
                    device.Print("IBTP", $"ARGEE login of session {session}");
                    return Status(IbtpStatus.Ok);
                }
                if (password == "")
                {
                    device["session"] = "";
                    device.Print("IBTP", $"ARGEE login of session {session} without password: session ended, password needed");
                    return Status(IbtpStatus.PasswordNeeded);
                }
                device.Print("IBTP", $"ARGEE login of session {session}: wrong password");
                return Status(IbtpStatus.WrongPassword);
            }
            if (device["password"] != "" && (session == "" || session != device["session"]))
            {
                device.Print("IBTP", GomName(gom) + $" refused: session {session} not logged in");
                return Status(IbtpStatus.NotLoggedIn);
            }
            switch (gom)
            {
                case GomObjects.ArgeeSetLock:
                    device["locked"] = value.Length > 0 && value[0] == 1 ? "1" : "0";
                    device.Print("IBTP", device.Has("locked") ? "ARGEE program locked" : "ARGEE program unlocked");
                    return Status(IbtpStatus.Ok);
                case GomObjects.ArgeeSetProgramState:
                    if (device["argee"] == "empty")
                    {
                        device.Print("IBTP", "ARGEE program state refused: no program");
                        return Status(IbtpStatus.Refused);
                    }
                    device["argee"] = value.Length > 0 && value[0] == 1 ? "running" : "stopped";
                    device.Print("IBTP", "ARGEE program " + device["argee"]);
                    return Status(IbtpStatus.Ok);
                case GomObjects.ArgeeProgramWrite:
                    if (device.Has("locked"))
                    {
                        device.Print("IBTP", "ARGEE program write refused: write-protected");
                        return Status(IbtpStatus.Refused);
                    }
                    if (value.Length == 0)
                    {
                        DeleteProgram(device);
                        device.Print("IBTP", "ARGEE program deleted");
                        return Status(IbtpStatus.Ok);
                    }
                    device["argee"] = "running";
                    device["title"] = Encoding.UTF8.GetString(value).Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l != "") ?? "";
                    device.Print("IBTP", $"ARGEE program written ({value.Length} bytes), title {device["title"]}");
                    return Status(IbtpStatus.Ok);
                default:
                    device.Print("IBTP", GomName(gom) + " refused: unknown object");
                    return Status(IbtpStatus.Error);
            }
        }

        private static byte[] BeepWrite(Device device, uint gom, byte[] data, List<Device> devices)
        {
            switch (gom)
            {
                case GomObjects.BeepMasterMode when data.Length > 0 && data[0] == 1:
                    device["beep"] = "master";
                    device.Print("IBTP", "BEEP master mode enabled");
                    return Status(IbtpStatus.Ok);
                case GomObjects.BeepMasterMode:
                    if (device["beep"] == "master")
                    {
                        foreach (var slave in Slaves(device, devices).Where(s => s["beep"] == "slave"))
                        {
                            slave["beep"] = "off";
                        }
                    }
                    device["beep"] = "off";
                    device.Print("IBTP", "BEEP master mode disabled");
                    return Status(IbtpStatus.Ok);
                case GomObjects.BeepDiscover when device["beep"] == "master":
                    foreach (var slave in Slaves(device, devices))
                    {
                        slave["beep"] = "slave";
                    }
                    device.Print("IBTP", $"BEEP discover: {Slaves(device, devices).Count} slaves");
                    return Status(IbtpStatus.Ok);
                case GomObjects.BeepNetworkWink when device["beep"] == "master":
                    device.Print("IBTP", $"BEEP network wink ({Slaves(device, devices).Count(s => s["beep"] == "slave")} slaves)");
                    return Status(IbtpStatus.Ok);
                default:
                    device.Print("IBTP", GomName(gom) + " refused");
                    return Status(IbtpStatus.Error);
            }
        }

        /// <summary>
        /// The feature a command needs (devices.txt key "features"); null when it needs none.
        /// </summary>
        private static string Feature(byte cmd)
        {
            switch (cmd)
            {
                case IbtpCommands.Wink: return "wink";
                case IbtpCommands.SetIpConfiguration: return "ipchange";
                case IbtpCommands.FactoryReset: return "factory";
                case IbtpCommands.NetworkReset: return "netreset";
                case IbtpCommands.LegacyFactoryReset: return "legacy";
                case IbtpCommands.PowerReset: return "reboot";
                case IbtpCommands.GomRead:
                case IbtpCommands.GomWrite: return "gom";
                default: return null;
            }
        }

        private static string GomName(uint gom)
        {
            var field = typeof(GomObjects).GetFields().FirstOrDefault(f => f.IsLiteral && (uint)f.GetRawConstantValue() == gom);
            return field?.Name ?? $"0x{gom:X8}";
        }

        private static bool IsArgee(uint gom) => gom >> 16 == GomObjects.ArgeeLockState >> 16;

        private static bool IsBeep(uint gom) => gom >> 16 == GomObjects.BeepAvailable >> 16;

        /// <summary>
        /// The slaves listed in the master's "slaves" field, whether in the network now or not.
        /// </summary>
        private static List<Device> Slaves(Device master, List<Device> devices)
        {
            return master["slaves"].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(m => PhysicalAddress.Parse(m.Trim().Replace(":", "-").ToUpperInvariant()))
                .Select(m => devices.FirstOrDefault(d => d.Mac.Equals(m) && d["beep"] != ""))
                .Where(d => d != null)
                .ToList();
        }

        /// <summary>
        /// 192.168.1.254/24 without gateway, or 192.168.1.(rotary value) in rotary mode.
        /// </summary>
        private static void ResetNetwork(Device device)
        {
            var rotary = int.TryParse(device["mode"], out var mode) && mode >= 1 && mode <= 254;
            device["ip"] = "192.168.1." + (rotary ? mode : 254);
            device["mask"] = "255.255.255.0";
            device["gw"] = "0.0.0.0";
            ClearTemporaryAddress(device);
        }

        private static void ClearTemporaryAddress(Device device)
        {
            device["pip"] = "";
            device["pmask"] = "";
            device["pgw"] = "";
        }

        private static void DeleteProgram(Device device)
        {
            if (device["argee"] != "")
            {
                device["argee"] = "empty";
                device["title"] = "";
                device["progversion"] = "";
            }
        }

        private static byte[] Description(Device device, bool withActive)
        {
            var fields = IbtpDescription.Keys.Select(k => new KeyValuePair<string, string>(k, device[k])).ToList();
            if (withActive)
            {
                fields.Add(new KeyValuePair<string, string>(IbtpDescription.ActiveKey, device["active"]));
            }
            return IbtpDescription.Encode(fields);
        }

        private static byte[] Status(byte status) => new[] { status };

        private static byte[] Value(int value) => new[] { IbtpStatus.Ok, (byte)value };

        private static byte[] Text(string text) => Status(IbtpStatus.Ok).Concat(Encoding.UTF8.GetBytes(text)).ToArray();
    }
}
