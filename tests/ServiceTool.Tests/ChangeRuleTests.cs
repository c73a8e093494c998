using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Brarivik.ServiceTool;
using Xunit;

namespace ServiceTool.Tests
{
    /// <summary>
    /// The rules that change, wink, actions and DHCP rest on: input checks, function
    /// availability, the PLC question and the lease time.
    /// </summary>
    public class ChangeRuleTests
    {
        [Fact]
        public void EditFormShowsWhyAnEntryIsWrongAndDoesNotWrite()
        {
            // Selected devices (MAC endings), IP, mask, name, message.
            var cases = new[]
            {
                new[] { "01", "10.10.0.21", "255.255.255.0", null, "IP address 10.10.0.21 already exists" },
                new[] { "01", "10.10.0.12", "255.0.255.0", null, "Invalid netmask." },
                new[] { "05", "10.10.0.31", "255.255.255.0", "Plc_IO", "Only lowercase letters" },
                new[] { "02,03,04", "10.10.0.254", "255.255.255.0", null, "Insufficient IP range." },
                // Two rotary devices keep their addresses, the mask changes: no message, Write enabled.
                new[] { "07,98", "10.10.0", "255.255.0.0", null, "" }
            };
            UiHost.ResetSettings();
            using (var host = new UiHost())
            {
                host.Search();
                host.AddSilentDevice("02:BA:00:00:00:98", "10.10.0.52", 52);
                foreach (var c in cases)
                {
                    host.Select(Macs(c[0]));
                    host.Key(Keys.F2);
                    var edit = Dialogs.Answer<EditForm>(host);
                    Func<string> status = () => host.Get(ui => edit.Controls.Find("label_StatusMessage", true)[0].Text);
                    // The form is reused; each opening starts without a message, whatever the last one showed.
                    Assert.Equal("", status());
                    host.Do(ui =>
                    {
                        edit.TextBox_Ip.Text = c[1];
                        edit.TextBox_SubnetMask.Text = c[2];
                        edit.TextBox_Gateway.Text = "10.10.0.1";
                        edit.TextBox_NewName.Text = c[3] ?? edit.TextBox_NewName.Text;
                    });
                    Assert.Contains(c[4], status());
                    Assert.Equal(c[4] == "", host.Get(ui => edit.Button_Write.Enabled));
                    CancelEditForm(host);
                }
            }
        }

        [Fact]
        public void AllSelectedDevicesPropertiesNeedEveryDeviceUnlessTheCheckIsOff()
        {
            // Property, a selection where every device fits, a mixed selection (MAC endings).
            var cases = new[]
            {
                new[] { "AllSelectedDevicesSupportArgee", "01,07", "01,02" },
                new[] { "AllSelectedDevicesAreArgeeLocked", "01", "01,07" },
                new[] { "AllSelectedDevicesAreArgeeUnlocked", "07", "01,07" },
                new[] { "AllSelectedDevicesHaveARunningArgeeProgram", "01", "01,07" },
                new[] { "AllSelectedDevicesSupportBeep", "02,03", "02,05" },
                new[] { "AllSelectedDevicesAreBeepMaster", "02", "02,03" },
                new[] { "AllSelectedDevicesAreBeepSlave", "03,04", "02,03" },
                new[] { "AllSelectedDevicesAreBeepSlaveOrMaster", "02,03,04", "02,05" },
                new[] { "AllSelectedDevicesSupportEipConfiguration", "07", "07,01" },
                new[] { "AllSelectedDevicesAreDhcpDevicesOnly", null, "01,05" }
            };
            UiHost.ResetSettings();
            using (var host = new UiHost())
            {
                Func<string, bool> value = name => host.Get(ui => (bool)typeof(ServiceToolUi).GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ui));
                Assert.All(cases, c => Assert.False(value(c[0]), c[0] + " with nothing selected"));
                host.Search();
                foreach (var c in cases)
                {
                    if (c[1] != null)
                    {
                        host.Select(Macs(c[1]));
                        Thread.Sleep(500);
                        Assert.True(value(c[0]), c[0] + " for " + c[1]);
                    }
                    host.Select(Macs(c[2]));
                    Assert.False(value(c[0]), c[0] + " for " + c[2]);
                }

                // Function-availability check off (Features menu, hidden feature mode).
                host.Key(Keys.F | Keys.Control | Keys.Alt);
                host.AnswerMessageBox(DialogResult.OK);
                host.Do(ui => ((ToolStripComboBox)host.Item("toolStripComboBox_CheckFunctionAvailabilityOnOff")).SelectedIndex = 1);
                Assert.All(cases, c => Assert.True(value(c[0]), c[0] + " for " + c[2] + " unchecked"));
                host.Key(Keys.F5 | Keys.Shift);
                Thread.Sleep(300);
                Assert.All(cases, c => Assert.True(value(c[0]), c[0] + " with nothing selected, unchecked"));
            }
        }

        [Fact]
        public void PlcQuestionIsSkippedOnlyAfterARememberedYes()
        {
            UiHost.ResetSettings();
            using (var host = new UiHost())
            {
                host.Search();
                host.Select("02:BA:00:00:00:01");
                // Remembered no, yes, remembered yes: the question comes each time; then no more.
                foreach (var answer in new[] { "No remember", "Yes", "Yes remember" })
                {
                    host.Key(Keys.F2);
                    var form = host.WaitForForm(f => f is ActivePlcConnectionForm || f is EditForm);
                    Assert.IsType<ActivePlcConnectionForm>(form);
                    host.Do(ui => ((CheckBox)form.Controls.Find("checkBox_BufferDecision", true)[0]).Checked = answer.EndsWith("remember"));
                    Dialogs.Click(host, form, answer.StartsWith("Yes") ? "button_Yes" : "button_No");
                    if (answer.StartsWith("No"))
                    {
                        Thread.Sleep(1000);
                        Assert.False(host.Get(ui => Application.OpenForms.OfType<EditForm>().Any(f => f.Visible)));
                        continue;
                    }
                    CancelEditForm(host);
                }
                host.Key(Keys.F2);
                Assert.IsType<EditForm>(host.WaitForForm(f => f is ActivePlcConnectionForm || f is EditForm));
                CancelEditForm(host);
            }
        }

        [Fact]
        public void DhcpFormAcceptsOnlyALeaseTimeThatFitsInSeconds()
        {
            UiHost.ResetSettings();
            using (var host = new UiHost())
            {
                host.Key(Keys.F6);
                var form = (DhcpForm)host.WaitForForm(f => f is DhcpForm);
                foreach (var text in new[] { "abc", "-1", "4294967296", "60" })
                {
                    host.Do(ui => form.TextBox_LeaseTime.Text = text);
                    var valid = text == "60";
                    Assert.Equal(valid, host.Get(ui => form.Button_WriteToDevice.Enabled));
                    Assert.Equal(valid ? "" : "Invalid Lease Time", host.Get(ui => form.StatusBar.Items[0].Text));
                }
                Assert.Equal(60u, form.LeaseTime);
                host.Do(ui => ((CheckBox)form.Controls.Find("checkBox_LeaseTimeInfinite", true)[0]).Checked = true);
                Assert.Equal(uint.MaxValue, form.LeaseTime);
                host.Do(ui => form.Button_Cancel.PerformClick());
            }
        }

        private static string[] Macs(string endings)
        {
            return endings.Split(',').Select(e => (e == "05" ? "02:3C" : "02:BA") + ":00:00:00:" + e).ToArray();
        }

        private static void CancelEditForm(UiHost host)
        {
            var edit = Dialogs.Answer<EditForm>(host);
            host.Do(ui => edit.Button_Cancel.PerformClick());
            // Modal turns false only when ShowDialog has returned, not when the dialog is hidden.
            UiHost.WaitUntil(() => !host.Get(ui => edit.Modal), 5000, "the dialog did not close");
        }
    }
}
