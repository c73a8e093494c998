using System;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using Brarivik.Argee;
using Brarivik.Protocols.Ibtp;
using Brarivik.ServiceTool;
using Xunit;

namespace ServiceTool.Tests
{
    /// <summary>
    /// Answers to the dialogs of the EtherNet/IP, ARGEE, BEEP and hidden feature jobs, and reads
    /// of what the window and the stand-in show.
    /// </summary>
    internal static class FeatureDialogs
    {
        public const int TypeColumn = 7;
        public const int ArgeeColumn = 10;
        public const int BeepColumn = 13;

        /// <summary>
        /// Ctrl+Alt+F with its warning confirmed.
        /// </summary>
        public static void HiddenFeatureMode(this UiHost host)
        {
            host.Key(Keys.F | Keys.Control | Keys.Alt);
            Assert.Contains("internal test mode", host.AnswerMessageBox(DialogResult.OK));
        }

        /// <summary>
        /// Proceeds at the question about the active PLC connection.
        /// </summary>
        public static void ProceedDespitePlc(this UiHost host)
        {
            host.ClickButton(host.WaitForForm(f => f is ActivePlcConnectionForm), "button_Yes");
        }

        /// <summary>
        /// Answers Interaction.InputBox, which Mono shows as a plain Form with one TextBox.
        /// </summary>
        public static void AnswerPassword(this UiHost host, string password)
        {
            var box = host.WaitForForm(f => f.GetType() == typeof(Form) && f.Controls.OfType<TextBox>().Any());
            host.Do(ui =>
            {
                box.Controls.OfType<TextBox>().Single().Text = password;
                box.AcceptButton.PerformClick();
            });
        }

        public static void ClickButton(this UiHost host, Form form, string name)
        {
            host.Do(ui => ((Button)form.Controls[name]).PerformClick());
        }

        public static void SetCombo(this UiHost host, string name, int index)
        {
            var combo = (ToolStripComboBox)host.Item(name);
            host.Do(ui => combo.SelectedIndex = index);
        }

        public static void WaitForCell(this UiHost host, string mac, int column, string text)
        {
            UiHost.WaitUntil(() => host.Row(mac)?[column] == text, 15000, $"{mac} shows \"{text}\"");
        }

        public static bool Property(this UiHost host, string name)
        {
            return host.Get(ui => (bool)typeof(ServiceToolUi).GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ui));
        }

        /// <summary>
        /// The number of complete stand-in lines so far; pass it to StandInSince.
        /// </summary>
        public static int StandInMark()
        {
            return UiHost.StandInLines().Length - 1;
        }

        public static string[] StandInSince(int mark, string text)
        {
            return UiHost.StandInLines().Skip(mark).Where(l => l.Contains(text)).ToArray();
        }

        public static void WaitForStandIn(int mark, string text)
        {
            UiHost.WaitUntil(() => StandInSince(mark, text).Length > 0, 10000, "the stand-in printing " + text);
        }

        /// <summary>
        /// The ARGEE communication of the program's only adapter, for putting a device back.
        /// </summary>
        public static ArgeeCommunication Argee(this UiHost host)
        {
            return host.Field<ArgeeCommunicationManager>("_argeeCommunicationManager").ArgeeCommunications[IPAddress.Parse("10.10.0.1")];
        }

        public static System.Net.NetworkInformation.PhysicalAddress Mac(string mac)
        {
            return System.Net.NetworkInformation.PhysicalAddress.Parse(mac.Replace(':', '-'));
        }

        /// <summary>
        /// Lists an IBTP device that is not in devices.txt and whose version is unknown. Its
        /// answer is dated ahead, so it passes each presence check, and nothing else answers.
        /// </summary>
        public static void AddSilentDevice(this UiHost host, string mac, string ip, int mode)
        {
            host.Do(ui => ui.FoundNewIbtpDevice(null, new IbtpDeviceEventArgs(new IbtpDevice { MacAddress = Mac(mac), IpAddress = IPAddress.Parse(ip), NetworkAdapterIp = IPAddress.Parse("10.10.0.1"), AddressMode = mode, SupportsIpConfigurationChange = true, ReceivedDateTime = DateTime.MaxValue })));
            UiHost.WaitUntil(() => host.Row(mac) != null, 5000, mac + " listed");
        }
    }
}
