/*
 * Drives the hidden feature mode, where Ctrl+Alt+F reveals the Features drop-down. Its combo boxes
 * switch each search protocol on or off, and its entries open test and setup tools for the
 * selected device. The first test changes switches, runs a fresh search and checks which devices
 * appear and which columns are filled. The second checks the availability override, the IBTP test
 * form, the device list log, the active protocol message and the RFID HF reader form. Each test
 * starts from reset settings with its own UiHost.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Brarivik.Protocols.Ibtp;
using Brarivik.Rfid.Hf.SetupTool;
using Xunit;

namespace ServiceTool.Tests
{
    /// <summary>
    /// Hidden feature mode (Ctrl+Alt+F) and its Features menu.
    /// </summary>
    public class HiddenFeatureTests
    {
        /// <summary>
        /// Shift+F5 empties the list. Waiting for zero rows before searching keeps rows from the
        /// previous search out of the next assertions.
        /// </summary>
        private static void SearchAgain(UiHost host)
        {
            host.Key(Keys.F5 | Keys.Shift);
            UiHost.WaitUntil(() => host.Rows().Count == 0, 5000, "the list cleared");
            host.Search();
        }

        [Fact]
        public void ProtocolSwitchesTurnTheirPartOfTheSearchOffAndOn()
        {
            UiHost.ResetSettings();
            using (var host = new UiHost())
            {
                Assert.False(host.Item("toolStripDropDownButton_Features").Available);
                host.HiddenFeatureMode();
                Assert.True(host.Item("toolStripDropDownButton_Features").Available);
                // Each switch shows the state of its search: all on but MTXP.
                var switches = new[] { "Ibtp", "Mtxp", "Dcp", "Argee", "Beep" }.Select(p => "toolStripComboBox_" + p + "OnOff");
                Assert.Equal(new[] { "On", "Off", "On", "On", "On" }, switches.Select(n => host.Get(ui => host.Item(n).Text)));

                // Index 0 is On and index 1 is Off, as the texts above show. With IBTP off, only
                // the two devices reported by the other protocols are listed.
                host.SetCombo("toolStripComboBox_IbtpOnOff", 1);
                host.Search();
                Assert.Equal(new[] { "02:3C:00:00:00:05", "02:BA:00:00:00:01" }, host.Rows().Select(r => r[1]).OrderBy(m => m));

                host.SetCombo("toolStripComboBox_IbtpOnOff", 0);
                host.SetCombo("toolStripComboBox_DcpOnOff", 1);
                host.SetCombo("toolStripComboBox_ArgeeOnOff", 1);
                host.SetCombo("toolStripComboBox_BeepOnOff", 1);
                host.SetCombo("toolStripComboBox_MtxpOnOff", 0);
                SearchAgain(host);
                // With DCP, ARGEE and BEEP off and MTXP on, six devices are found and the device
                // that only DCP reports drops out. The ARGEE and BEEP cells show "-", and one
                // device's type is filled, a cell the next block shows empty once MTXP is off.
                Assert.Equal(6, host.Rows().Count);
                Assert.Null(host.Row("02:3C:00:00:00:05"));
                Assert.Equal("-", host.Row("02:BA:00:00:00:01")[FeatureDialogs.ArgeeColumn]);
                Assert.Equal("-", host.Row("02:BA:00:00:00:02")[FeatureDialogs.BeepColumn]);
                Assert.Equal("BRV-MB-8DI", host.Row("02:BA:00:00:00:06")[FeatureDialogs.TypeColumn]);

                host.SetCombo("toolStripComboBox_DcpOnOff", 0);
                host.SetCombo("toolStripComboBox_ArgeeOnOff", 0);
                host.SetCombo("toolStripComboBox_BeepOnOff", 0);
                host.SetCombo("toolStripComboBox_MtxpOnOff", 1);
                SearchAgain(host);
                // Back at the default switches, all seven devices return with their ARGEE and BEEP
                // cells filled.
                Assert.Equal(7, host.Rows().Count);
                Assert.Equal("running: Conveyor, locked", host.Row("02:BA:00:00:00:01")[FeatureDialogs.ArgeeColumn]);
                Assert.Equal("M: 10.10.0.21", host.Row("02:BA:00:00:00:02")[FeatureDialogs.BeepColumn]);
                Assert.Equal("", host.Row("02:BA:00:00:00:06")[FeatureDialogs.TypeColumn]);
            }
        }

        [Fact]
        public void FeaturesMenuToolsWorkForTheSelectedDevice()
        {
            UiHost.ResetSettings();
            using (var host = new UiHost())
            {
                host.Search();
                host.HiddenFeatureMode();
                host.Select("02:3C:00:00:00:05");
                var actions = new[] { "toolStripDropDownButton_Argee", "toolStripDropDownButton_Beep", "toolStripButton_PortConfiguration" };
                // For this device the three actions are disabled while availability is checked.
                // Setting the check to Off (index 1) enables all of them, and it is set back to On
                // before the next steps.
                Assert.All(actions, a => Assert.False(host.Get(ui => host.Item(a).Enabled), a));
                host.SetCombo("toolStripComboBox_CheckFunctionAvailabilityOnOff", 1);
                Assert.All(actions, a => Assert.True(host.Get(ui => host.Item(a).Enabled), a));
                host.SetCombo("toolStripComboBox_CheckFunctionAvailabilityOnOff", 0);

                host.Select("02:BA:00:00:00:01");
                host.Click("toolStripMenuItem_IbtpTestForm");
                var test = host.WaitForForm(f => f is IbtpTestForm);
                host.ClickButton(test, "button_SendRequest");
                // The answer arrives asynchronously, so the answer box is polled for the expected
                // device type for up to five seconds.
                UiHost.WaitUntil(() => host.Get(ui => test.Controls["textBox_Answer"].Text).Contains("Type: BRV-IO16-DXP"), 5000, "the IBTP answer");
                host.ClickButton(test, "button_Close");

                host.ClickAndWait("ListToolStripMenuItem_LogInternalDeviceList");
                var log = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServiceTool.log"));
                Assert.Contains("Identifier\tNetworkAdapterIp\tMacAddress\tIpAddress", log);
                // Each logged row is tab separated in the order of the header line, and the
                // identifier is the MAC address without colons.
                Assert.Contains("02BA00000006\t10.10.0.1\t02BA00000006\t10.10.0.41\t255.255.255.0\t10.10.0.1\t", log);

                host.Click("ToolStripMenuItem_ShowActiveProtocols");
                // The message box text is read while the box is answered with OK. It holds the
                // active flag and then one protocol per line.
                Assert.Equal("Protocols active: True" + Environment.NewLine + "ProfinetIo" + Environment.NewLine, host.AnswerMessageBox(DialogResult.OK));

                host.Click("toolStripMenuItem_RfidHfReaderSetup");
                var reader = host.WaitForForm(f => f is HfReaderSetupForm);
                // The label carries the IP address of the device selected in the list, which is
                // the one the form was opened for.
                Assert.Equal("RFID HF reader: 10.10.0.11", host.Get(ui => reader.Controls["label_Reader"].Text));
                host.ClickButton(reader, "button_Close");
            }
        }
    }
}
