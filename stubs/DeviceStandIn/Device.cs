// Stand-in for the field devices: one simulated device, read from a line of devices.txt.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;

namespace DeviceStandIn
{
    /// <summary>
    /// A device holds its state as text fields (the keys of devices.txt); every change a command
    /// makes is written back into the fields and kept while the stand-in runs.
    /// </summary>
    internal class Device
    {
        private readonly Dictionary<string, string> _fields;

        public Device(Dictionary<string, string> fields)
        {
            _fields = fields;
            Mac = PhysicalAddress.Parse(fields["mac"].Replace(":", "-").ToUpperInvariant());
        }

        public PhysicalAddress Mac { get; }

        public string this[string key]
        {
            get { lock (_fields) { return _fields.TryGetValue(key, out var value) ? value : ""; } }
            set { lock (_fields) { _fields[key] = value ?? ""; } }
        }

        public bool Has(string key) => this[key] != "" && this[key] != "0";

        public bool Speaks(string protocol) => this["protocols"].Split(',').Contains(protocol);

        public IPAddress Ip
        {
            get => IPAddress.Parse(this["ip"] == "" ? "0.0.0.0" : this["ip"]);
            set => this["ip"] = value.ToString();
        }

        public IPAddress Mask
        {
            get => IPAddress.Parse(this["mask"] == "" ? "0.0.0.0" : this["mask"]);
            set => this["mask"] = value.ToString();
        }

        public IPAddress Gateway
        {
            get => IPAddress.Parse(this["gw"] == "" ? "0.0.0.0" : this["gw"]);
            set => this["gw"] = value.ToString();
        }

        public string MacText => string.Join(":", Mac.GetAddressBytes().Select(b => b.ToString("X2")));

        /// <summary>
        /// One line per command received, so a run shows what reached the devices.
        /// </summary>
        public void Print(string protocol, string text)
        {
            Console.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {MacText} {Ip} {protocol} {text}");
        }

        /// <summary>
        /// Reads devices.txt: one device a line, fields "key=value" separated by ';', '#' starts a
        /// comment line.
        /// </summary>
        public static List<Device> Load(string path)
        {
            var devices = new List<Device>();
            foreach (var line in File.ReadAllLines(path).Select(l => l.Trim()))
            {
                if (line == "" || line.StartsWith("#"))
                {
                    continue;
                }
                var fields = new Dictionary<string, string>();
                foreach (var part in line.Split(';').Select(p => p.Trim()).Where(p => p.Contains("=")))
                {
                    var i = part.IndexOf('=');
                    fields[part.Substring(0, i).Trim()] = part.Substring(i + 1).Trim();
                }
                devices.Add(new Device(fields));
            }
            return devices;
        }
    }
}
