using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows.Forms;
using Brarivik.Protocols.Dcp;
using Brarivik.Protocols.Ibtp;
using Brarivik.ServiceTool;
using Xunit;

namespace ServiceTool.Tests
{
    /// <summary>
    /// Change (F2), wink (F3), actions (F4) and the device web page, against the stand-in.
    /// </summary>
    public class DeviceJobTests
    {
        [Theory]
        [InlineData("F2", "10.10.0.12", null, false, null, "IBTP set IP configuration", "02:BA:00:00:00:01")]
        [InlineData("ButtonEdit", "10.10.0.13", null, true, null, "DCP set ip 10.10.0.13 mask 255.255.255.0 gw 10.10.0.1 temp", "02:BA:00:00:00:01")]
        [InlineData("ButtonEdit", "10.10.0.32", null, false, "plc-io-new", "DCP set name \"plc-io-new\"", "02:3C:00:00:00:05")]
        [InlineData("DoubleClick", "10.10.0.61", null, false, null, "IBTP set IP configuration", "02:BA:00:00:00:02", "02:BA:00:00:00:03", "02:BA:00:00:00:04")]
        [InlineData("F2", "10.10.0.51", "10.10.0.254", false, null, "IBTP set IP configuration", "02:BA:00:00:00:07")]
        public void ChangeSetsTheNewConfigurationInTheDevices(string entry, string ip, string gateway, bool temporary, string name, string printed, params string[] macs)
        {
            UiHost.ResetSettings();
            using (var host = new UiHost())
            {
                host.Search();
                var before = macs.Select(host.Row).ToList();
                var mark = FeatureDialogs.StandInMark();
                try
                {
                    host.Select(macs);
                    if (entry == "F2")
                    {
                        host.Key(Keys.F2);
                    }
                    else if (entry == "ButtonEdit")
                    {
                        host.Click("ButtonEdit");
                    }
                    else
                    {
                        // A click on the MAC cell, not on the IP cell, then the double-click.
                        var y = host.Get(ui => ui._listView.SelectedItems[0].Bounds.Y + 2);
                        host.Start(ui => { ui.LvMouseClick(new MouseEventArgs(MouseButtons.Left, 1, ui._listView.Columns[0].Width + 5, y, 0)); ui.ListViewDoubleClick(); });
                    }
                    var edit = Dialogs.Answer<EditForm>(host);
                    host.Do(ui =>
                    {
                        // In rotary mode the switches fix the last segment, which only the label shows.
                        edit.TextBox_Ip.Text = edit.Label_LastIpSegment.Visible ? ip.Substring(0, ip.LastIndexOf('.')) : ip;
                        edit.TextBox_Gateway.Text = gateway ?? edit.TextBox_Gateway.Text;
                        edit.CheckBox_SetIpTemporary.Checked = temporary;
                        edit.TextBox_NewName.Text = name ?? edit.TextBox_NewName.Text;
                    });
                    Assert.True(host.Get(ui => edit.Button_Write.Enabled));
                    host.Do(ui => edit.Button_Write.PerformClick());
                    // The search waits until the change has reached every device, as a user would.
                    UiHost.WaitUntil(() => FeatureDialogs.StandInSince(mark, printed).Length == macs.Length, 10000, "the change did not reach the devices");
                    Thread.Sleep(500);
                    host.Search();
                    var ips = macs.Select(m => host.Row(m)[3]).OrderBy(a => a).ToArray();
                    var first = IPAddress.Parse(ip).GetAddressBytes()[3];
                    Assert.Equal(macs.Select((m, i) => "10.10.0." + (first + i)).ToArray(), ips);
                    Assert.Equal(name ?? before[0][2], host.Row(macs[0])[2]);
                    Assert.Equal(gateway ?? before[0][5], host.Row(macs[0])[5]);
                    Assert.Equal(macs.Length, FeatureDialogs.StandInSince(mark, printed).Length);
                }
                finally
                {
                    foreach (var row in before)
                    {
                        Dialogs.Restore(host, row);
                    }
                }
            }
        }

        [Fact]
        public void WinkRepeatsUntilReleasedAndStopsForADeviceThatDoesNotAnswer()
        {
            UiHost.ResetSettings();
            using (var host = new UiHost())
            {
                host.Search();
                host.Select("02:BA:00:00:00:01");
                var mark = FeatureDialogs.StandInMark();
                Func<int> winks = () => FeatureDialogs.StandInSince(mark, "02:BA:00:00:00:01 10.10.0.11 IBTP wink").Length;
                host.Click("ButtonWink");
                Thread.Sleep(7000);
                Assert.True(winks() >= 3, "winks: " + winks());
                host.Click("ButtonWink");
                Thread.Sleep(500);
                var afterRelease = winks();
                Thread.Sleep(4000);
                Assert.Equal(afterRelease, winks());

                // A device that was found once and is gone now.
                var gone = new IbtpDevice
                {
                    MacAddress = PhysicalAddress.Parse("02-BA-00-00-00-99"),
                    IpAddress = IPAddress.Parse("10.10.0.99"),
                    NetworkAdapterIp = IPAddress.Parse("10.10.0.1"),
                    Version = IPAddress.Parse("1.0.0.0"),
                    SupportsWink = true,
                    ReceivedDateTime = DateTime.Now
                };
                host.Do(ui => ui.FoundNewIbtpDevice(null, new IbtpDeviceEventArgs(gone)));
                UiHost.WaitUntil(() => host.Row("02:BA:00:00:00:99") != null, 5000, "the device is not listed");
                host.Select("02:BA:00:00:00:99");
                host.Click("ButtonWink");
                Assert.Contains("did not answer", host.AnswerMessageBox(DialogResult.OK));
                Assert.False(host.Get(ui => ui.ButtonWink.Checked || ui.TimerWink.Enabled));
            }
        }

        [Theory]
        [InlineData("ToolStripMenuItem_PowerReset", false, "02:BA:00:00:00:01", "IBTP reboot", null, 2)]
        [InlineData("ToolStripMenuItem_NetworkReset", false, "02:BA:00:00:00:07", "IBTP network reset", "192.168.1.51", 2)]
        [InlineData("ToolStripMenuItem_CombinedFactoryReset", false, "02:BA:00:00:00:01", "IBTP factory reset", "0.0.0.0", 2)]
        [InlineData("ToolStripMenuItem_SetClock", false, "02:BA:00:00:00:02", "IBTP set clock", null, 1)]
        [InlineData("ToolStripMenuItem_CompleteFactoryReset", true, "02:BA:00:00:00:03", "IBTP factory reset", null, 0)]
        [InlineData("ToolStripMenuItem_LegacyFactoryReset", true, "02:3C:00:00:00:05", "DCP reset to factory", "0.0.0.0", 1)]
        public void ActionReachesTheSelectedDeviceAfterItsQuestions(string item, bool hidden, string mac, string printed, string resetIp, int questions)
        {
            UiHost.ResetSettings();
            using (var host = new UiHost())
            {
                host.Search();
                var before = host.Row(mac);
                var mark = FeatureDialogs.StandInMark();
                try
                {
                    if (hidden)
                    {
                        host.Key(Keys.F | Keys.Control | Keys.Alt);
                        host.AnswerMessageBox(DialogResult.OK);
                    }
                    host.Select(mac);
                    host.Click(item);
                    var texts = Dialogs.AnswerAll(host);
                    Assert.Equal(questions, texts.Count);
                    Assert.Equal(mac.EndsWith("01") || mac.EndsWith("07"), texts.Any(t => t.StartsWith("PLC")));
                    Assert.Contains(UiHost.StandInLines().Skip(mark), l => l.Contains(mac) && l.Contains(printed));
                    Assert.Equal(resetIp ?? before[3], host.Row(mac)[3]);
                }
                finally
                {
                    Dialogs.Restore(host, before);
                }
            }
        }

        [Fact]
        public void IpCellDoubleClickOpensTheWebPageOrSaysTheDeviceIsNotReachable()
        {
            UiHost.ResetSettings();
            using (var host = new UiHost())
            {
                host.Search();
                var before = host.Row("02:BA:00:00:00:06");
                try
                {
                    host.Select("02:BA:00:00:00:01");
                    Exception handOver = null;
                    host.Do(ui =>
                    {
                        ClickIpCell(ui);
                        try
                        {
                            ui.ListViewDoubleClick();
                        }
                        catch (Win32Exception e)
                        {
                            // Mono without a browser: Process.Start finds no program for the URL.
                            handOver = e;
                        }
                    });
                    Assert.Equal("10.10.0.11", host.Field<string>("_webserverIpAddressString"));
                    Assert.True(handOver == null || handOver.StackTrace.Contains("TryToLaunchWebserver"), handOver?.ToString());
                    Thread.Sleep(500);
                    Assert.False(host.Get(ui => Application.OpenForms.Cast<Form>().Any(f => f is DeviceNotReachableForm || f is EditForm && f.Visible)));

                    // A device outside the adapter's subnet does not answer the ping.
                    Dialogs.Restore(host, new[] { "", "02:BA:00:00:00:06", "", "10.10.1.41", "255.255.255.0", "10.10.1.1", "Brarivik" });
                    host.Search();
                    host.Select("02:BA:00:00:00:06");
                    host.Start(ui => { ClickIpCell(ui); ui.ListViewDoubleClick(); });
                    var dialog = host.WaitForForm(f => f is DeviceNotReachableForm);
                    Dialogs.Click(host, dialog, "button_Ok");
                }
                finally
                {
                    Dialogs.Restore(host, before);
                }
            }
        }

        private static void ClickIpCell(ServiceToolUi ui)
        {
            var cell = ui._listView.SelectedItems[0].SubItems[3].Bounds;
            ui.LvMouseClick(new MouseEventArgs(MouseButtons.Left, 1, cell.X + 3, cell.Y + 3, 0));
        }
    }

    /// <summary>
    /// Answers the dialogs of the jobs and puts devices back as devices.txt has them.
    /// </summary>
    internal static class Dialogs
    {
        /// <summary>
        /// Says yes to the PLC question and to message boxes, and gives the ARGEE password of
        /// 02:BA:00:00:00:01 (devices.txt), until a dialog of type T opens.
        /// </summary>
        public static T Answer<T>(UiHost host, List<string> texts = null, int timeoutMs = 10000) where T : Form
        {
            while (true)
            {
                var form = host.WaitForForm(f => f is T || f is ActivePlcConnectionForm || f.GetType() == typeof(Form) || f.GetType().Name == "MessageBoxForm", timeoutMs);
                if (form is T found)
                {
                    return found;
                }
                if (form is ActivePlcConnectionForm)
                {
                    texts?.Add("PLC " + host.Get(ui => form.Controls.Find("label_Warning", true)[0].Text));
                    Click(host, form, "button_Yes");
                    continue;
                }
                // Read like a user: the program's background reads of the device end meanwhile.
                Thread.Sleep(1000);
                if (form.GetType() == typeof(Form))
                {
                    host.Do(ui => { form.Controls.OfType<TextBox>().First().Text = "1234"; form.Controls.OfType<Button>().First().PerformClick(); });
                }
                else
                {
                    texts?.Add(host.AnswerMessageBox(DialogResult.Yes));
                }
            }
        }

        /// <summary>
        /// Answers every dialog with yes until none opens for two seconds; returns their texts.
        /// </summary>
        public static List<string> AnswerAll(UiHost host)
        {
            var texts = new List<string>();
            try
            {
                Answer<DialogNeverShown>(host, texts, 2000);
            }
            catch (TimeoutException)
            {
            }
            return texts;
        }

        public static void Click(UiHost host, Form form, string button)
        {
            // Like a user, not at once: Mono shows the next dialog late when the one before is
            // closed right after it opened.
            Thread.Sleep(1000);
            host.Do(ui => ((Button)form.Controls.Find(button, true)[0]).PerformClick());
            Thread.Sleep(200);
        }

        /// <summary>
        /// Sets the address (and the name of a DCP-only device) of a list row, by MAC.
        /// </summary>
        public static void Restore(UiHost host, string[] row)
        {
            var mac = PhysicalAddress.Parse(row[1].Replace(":", "-"));
            var adapter = IPAddress.Parse("10.10.0.1");
            if (row.Last().Contains("Brarivik"))
            {
                var ibtp = host.Field<IbtpCommunicationManager>("_ibtpCommunicationManager").IbtpCommunications[adapter];
                Assert.True(ibtp.SetIpConfiguration(mac, IPAddress.Broadcast, IPAddress.Parse(row[3]), IPAddress.Parse(row[4]), IPAddress.Parse(row[5])));
            }
            else
            {
                var dcp = host.Field<DcpCommunication>("_dcpCommunication");
                Assert.True(dcp.SetIpConfiguration(adapter, mac, IPAddress.Parse(row[3]), IPAddress.Parse(row[4]), IPAddress.Parse(row[5]), true));
                Assert.True(dcp.SetName(adapter, mac, row[2], true));
            }
        }

        private class DialogNeverShown : Form
        {
        }
    }
}
