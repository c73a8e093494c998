using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Brarivik.Protocols.Dhcp.Server;
using Brarivik.ServiceTool;
using Xunit;

namespace ServiceTool.Tests
{
    /// <summary>
    /// The DHCP server (F6) and the DHCP device of the stand-in.
    /// </summary>
    public class DhcpTests
    {
        private const string Mac = "02:3C:00:00:00:08";

        [Fact]
        public void DhcpServerGivesTheDeviceTheAddressAssignedWithChange()
        {
            UiHost.ResetSettings();
            using (var host = new UiHost())
            {
                var mark = FeatureDialogs.StandInMark();
                try
                {
                    host.Key(Keys.F6);
                    var form = (DhcpForm)host.WaitForForm(f => f is DhcpForm);
                    Assert.Contains("10.10.0.1", host.Get(ui => form.ComboBox_Adapter.Text));
                    host.Do(ui => form.TextBox_LeaseTime.Text = "8");
                    host.Do(ui => form.Button_WriteToDevice.PerformClick());
                    UiHost.WaitUntil(() => host.Row(Mac) != null, 10000, "the DHCP device is not listed");

                    host.Select(Mac);
                    host.Key(Keys.F2);
                    var edit = Dialogs.Answer<EditForm>(host);
                    host.Do(ui =>
                    {
                        edit.TextBox_Ip.Text = "10.10.0.81";
                        edit.TextBox_SubnetMask.Text = "255.255.255.0";
                        edit.TextBox_Gateway.Text = "10.10.0.1";
                        edit.Button_Write.PerformClick();
                    });
                    UiHost.WaitUntil(() => UiHost.StandInLines().Skip(mark).Any(l => l.Contains(Mac) && l.Contains("ACK 10.10.0.81")), 10000, "the device took no address");
                    UiHost.WaitUntil(() => host.Row(Mac)[3] == "10.10.0.81", 5000, "the row does not show the address");

                    // The same button stops the server and starts it again.
                    host.Click("Button_DHCP");
                    UiHost.WaitUntil(() => !host.Field<DhcpServer>("_dhcpServer").IsDhcpServerRunning, 5000, "the server did not stop");
                    host.Click("Button_DHCP");
                    form = (DhcpForm)host.WaitForForm(f => f is DhcpForm);
                    host.Do(ui => form.Button_WriteToDevice.PerformClick());
                    UiHost.WaitUntil(() => host.Field<DhcpServer>("_dhcpServer").IsDhcpServerRunning, 5000, "the server did not start");

                    // Hidden feature mode: an assignment list, then a broken one.
                    host.Key(Keys.F | Keys.Control | Keys.Alt);
                    host.AnswerMessageBox(DialogResult.OK);
                    Import(host, Mac + ";10.10.0.82;255.255.255.0;10.10.0.1");
                    UiHost.WaitUntil(() => UiHost.StandInLines().Skip(mark).Any(l => l.Contains(Mac) && l.Contains("ACK 10.10.0.82")), 20000, "the device took no address from the list");
                    Import(host, "no MAC;10.10.0.83");
                    Assert.Contains("Failed to import", host.AnswerMessageBox(DialogResult.OK));
                    Assert.False(host.Field<DhcpServer>("_dhcpServer").IsDhcpServerRunning);
                }
                finally
                {
                    host.Do(ui => host.Field<DhcpServer>("_dhcpServer").Stop());
                    // Without the server the device's lease ends: it has no address, as in devices.txt.
                    UiHost.WaitUntil(() => !(UiHost.StandInLines().Skip(mark).LastOrDefault(l => l.Contains(Mac + " ")) ?? "").Contains("took ip"), 15000, "the lease did not end");
                }
            }
        }

        /// <summary>
        /// Imports an assignment list with this row through the Features menu and the file dialog.
        /// </summary>
        private static void Import(UiHost host, string row)
        {
            var path = Path.Combine(Path.GetTempPath(), "he-dhcp-list.csv");
            File.WriteAllText(path, "MAC;IP;Mask;Gateway\n" + row + "\n");
            // Mono's file dialog opens in the folder it used last, which may be gone by now.
            host.Field<OpenFileDialog>("openFileDialog_DhcpServerListImport").InitialDirectory = Path.GetTempPath();
            host.Click("toolStripMenuItem_DhcpServerListImport");
            var dialog = host.WaitForForm(f => f.GetType().FullName == "System.Windows.Forms.CommonDialog+DialogForm");
            host.Do(ui => All(dialog).First(c => c.GetType() == typeof(ComboBox) && !c.Text.Contains("*")).Text = path);
            host.Start(ui => All(dialog).OfType<Button>().First(b => b.Text == "Open").PerformClick());
            Thread.Sleep(500);
        }

        private static IEnumerable<Control> All(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }
    }
}
