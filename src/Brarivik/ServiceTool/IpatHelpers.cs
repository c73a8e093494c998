using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Brarivik.ServiceTool
{
    /// <summary>
    /// Helper methods shared by the forms: translations, address modes, IP byte arithmetic,
    /// input checks and the CSV import.
    /// </summary>
    public class IpatHelpers
    {
        private const string TranslationFileName = "Translations.txt";

        public static IpatHelpers HelpersInstance { get; } = new IpatHelpers();

        /// <summary>
        /// LanguageIds.German selects German, any other value English.
        /// </summary>
        public int _languageId = (int)LanguageIds.English;

        private readonly Dictionary<string, string> _germanTexts = new Dictionary<string, string>();

        private IpatHelpers()
        {
            // One entry per line: English TAB German, "\n" stands for a line break, # starts a comment.
            string fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, TranslationFileName);
            if (!File.Exists(fileName))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(fileName, Encoding.UTF8))
            {
                int tab = line.IndexOf('\t');
                if (line.StartsWith("#") || tab < 0)
                {
                    continue;
                }
                string english = line.Substring(0, tab).Replace("\\n", Environment.NewLine);
                string german = line.Substring(tab + 1).Replace("\\n", Environment.NewLine);
                _germanTexts[english] = german;
            }
        }

        public string GetTranslation(string text)
        {
            return GetTranslation(text, _languageId);
        }

        /// <summary>
        /// Returns the German text when languageId is German, else the English text. A text
        /// without an entry is returned unchanged.
        /// </summary>
        public string GetTranslation(string text, int languageId)
        {
            string german;
            if (languageId == (int)LanguageIds.German && text != null && _germanTexts.TryGetValue(text, out german))
            {
                return german;
            }
            return text;
        }

        /// <summary>
        /// Names the address mode codes of IpatDeviceManager; 1 to 254 is a rotary switch address.
        /// </summary>
        public string AddrModeString(int? modus)
        {
            switch (modus)
            {
                case IpatDeviceManager.AddressModeRestore:
                    return "RESTORE";
                case IpatDeviceManager.AddressModeBootp:
                    return "BOOTP";
                case IpatDeviceManager.AddressModeDhcp:
                    return "DHCP";
                case IpatDeviceManager.AddressModePgm:
                    return "PGM";
                case IpatDeviceManager.AddressModeEipPgmDhcp:
                    return "PGM-DHCP";
                case IpatDeviceManager.AddressModeProfinet:
                    return "PROFINET";
            }
            if (modus >= 1 && modus <= 254)
            {
                return "ROTARY";
            }
            return "";
        }

        public byte[] SwapIpByteArray(byte[] bytes)
        {
            return bytes.Reverse().ToArray();
        }

        public uint ByteArrayToUInt32(byte[] bytes)
        {
            return BitConverter.ToUInt32(bytes, 0);
        }

        public byte[] UInt32ToByteArray(uint value)
        {
            return BitConverter.GetBytes(value);
        }

        /// <summary>
        /// Checks IP address, netmask and gateway. On the first failure errorMessage gets a
        /// translated message and the result is false. The range of several devices is checked
        /// by the caller, so numberOfDevices is not used.
        /// </summary>
        public bool IsNetworkConfigurationOk(string ip, string subnetMask, string gateway, int numberOfDevices, ref string errorMessage)
        {
            uint ipValue, maskValue, gatewayValue;
            string error = null;
            if (!TryParseIp(ip, out ipValue) || ipValue == 0 || ipValue == uint.MaxValue)
            {
                error = "Invalid IP address.";
            }
            else if (!TryParseIp(subnetMask, out maskValue) || maskValue == 0 || (~maskValue & (~maskValue + 1)) != 0)
            {
                // The inverted mask of a contiguous netmask is 2^n - 1, so adding 1 leaves no common bit.
                error = "Invalid netmask.";
            }
            else if (!TryParseIp(gateway, out gatewayValue))
            {
                error = "Invalid gateway address.";
            }
            else if (gatewayValue != 0 && (gatewayValue & maskValue) != (ipValue & maskValue))
            {
                error = "The gateway is not in the subnet of the IP address.";
            }
            else if (ipValue == (ipValue & maskValue))
            {
                error = "The IP address must not be the network address of the subnet.";
            }
            else if (ipValue == (ipValue | ~maskValue))
            {
                error = "The IP address must not be the broadcast address of the subnet.";
            }
            if (error != null)
            {
                errorMessage = GetTranslation(error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Parses a dotted IPv4 address of exactly four numbers 0 to 255 into a value in host order.
        /// </summary>
        private static bool TryParseIp(string text, out uint value)
        {
            value = 0;
            string[] parts = (text ?? "").Split('.');
            if (parts.Length != 4)
            {
                return false;
            }
            foreach (string part in parts)
            {
                if (!Regex.IsMatch(part, "^[0-9]{1,3}$") || int.Parse(part) > 255)
                {
                    return false;
                }
                value = (value << 8) | uint.Parse(part);
            }
            return true;
        }

        /// <summary>
        /// Checks a Profinet station name. Every broken rule adds one translated message.
        /// </summary>
        public bool DcpNameCheck(string name, out List<string> statusMessages)
        {
            statusMessages = new List<string>();
            string[] labels = name.Split('.');
            if (name.Length < 1 || name.Length > 240)
            {
                statusMessages.Add(GetTranslation("The name must be 1 to 240 characters long."));
            }
            if (labels.Any(label => label.Length < 1 || label.Length > 63))
            {
                statusMessages.Add(GetTranslation("Each part of the name between dots must be 1 to 63 characters long."));
            }
            if (!Regex.IsMatch(name, "^[a-z0-9.-]*$"))
            {
                statusMessages.Add(GetTranslation("Only lowercase letters a-z, digits 0-9, '-' and '.' are allowed."));
            }
            if (labels.Any(label => label.StartsWith("-") || label.EndsWith("-")))
            {
                statusMessages.Add(GetTranslation("A part of the name must not start or end with '-'."));
            }
            if (Regex.IsMatch(name, "^port-[0-9]{3}(-[0-9]{5})?(\\.|$)"))
            {
                statusMessages.Add(GetTranslation("The name must not start with \"port-xyz\" or \"port-xyz-abcde\" (x, y, z, a to e: digits)."));
            }
            if (Regex.IsMatch(name, "^[0-9]+\\.[0-9]+\\.[0-9]+\\.[0-9]+$"))
            {
                statusMessages.Add(GetTranslation("The name must not have the form of an IP address (n.n.n.n)."));
            }
            return statusMessages.Count == 0;
        }

        /// <summary>
        /// Reads a CSV file with a header row. The separator is ';' when the header contains one,
        /// else ','. Values are trimmed and surrounding quotes removed.
        /// </summary>
        public DataTable GetDataTableFromCsvFile(string fileName)
        {
            string[] lines = File.ReadAllLines(fileName);
            char separator = lines[0].Contains(";") ? ';' : ',';
            var table = new DataTable();
            foreach (string header in SplitCsvLine(lines[0], separator))
            {
                table.Columns.Add(header);
            }
            foreach (string line in lines.Skip(1).Where(l => l.Trim() != ""))
            {
                table.Rows.Add(SplitCsvLine(line, separator));
            }
            return table;
        }

        private static object[] SplitCsvLine(string line, char separator)
        {
            return line.Split(separator).Select(value => value.Trim().Trim('"')).ToArray<object>();
        }
    }
}
