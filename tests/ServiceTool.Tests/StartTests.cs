/*
 * Checks the window right after start and how saved settings shape it: the title, the fifteen
 * column headers, the start-up status and the log. It also covers language, hidden columns and
 * expert view read from saved settings, the automatic search at start-up, and two start-up menu
 * options kept over restarts. The assembly attribute turns off parallel test runs, since the tests
 * share the saved settings and the log file.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Brarivik.ServiceTool;
using Brarivik.ServiceTool.Properties;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ServiceTool.Tests
{
    /// <summary>
    /// Start and startup options.
    /// </summary>
    public class StartTests
    {
        private static string[] Headers(UiHost host)
        {
            return host.Get(ui => ui._listView.Columns.Cast<ColumnHeader>().Select(c => c.Text).ToArray());
        }

        [Fact]
        public void StartOpensTheWindowWithItsColumnsStatusAndLog()
        {
            UiHost.ResetSettings();
            using (var host = new UiHost())
            {
                Assert.StartsWith("ObriTo, Vers. ", host.Get(ui => ui.Text));
                Assert.Equal(new[] { "No", "MAC address", "Name", "IP address", "Netmask", "Gateway", "Mode", "Device", "Version", "Adapter", "ARGEE", "Program version", "Kernel version", "BEEP", "Brarivik, DCP" }, Headers(host));
                Assert.Equal("Press \"Search\"... button to detect devices.", host.Get(ui => ui.ToolStripStatusLabel_Status.Text));
                Assert.Empty(host.Rows());
                var log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServiceTool.log");
                Assert.Contains("log4net configuration file set to log4netConfig.xml", File.ReadAllText(log));
            }
        }

        [Fact]
        public void StartAppliesTheSavedLanguageExpertViewAndHiddenColumns()
        {
            UiHost.ResetSettings();
            // German and the hidden Name column (index 2) are saved before the window is created,
            // so the constructor must read them.
            Settings.Default.LanguageId = (int)LanguageIds.German;
            Settings.Default.HiddenColumns = "2";
            Settings.Default.Save();
            using (var host = new UiHost())
            {
                Assert.Equal("MAC-Adresse", Headers(host)[1]);
                Assert.Equal(0, host.Get(ui => ui._listView.Columns[2].Width));
                // The DHCP button is available here because expert mode has not yet been switched
                // off.
                Assert.True(host.Item("Button_DHCP").Available);
            }
            // Only expert mode changes for the second window; with it off, column 10 (ARGEE) gets
            // width 0 and the DHCP button is hidden.
            Settings.Default.ExpertMode = false;
            Settings.Default.Save();
            using (var host = new UiHost())
            {
                Assert.Equal(0, host.Get(ui => ui._listView.Columns[10].Width));
                Assert.False(host.Item("Button_DHCP").Available);
            }
        }

        [Fact]
        public void AutoSearchAtStartupSearchesByItself()
        {
            UiHost.ResetSettings();
            Settings.Default.AutoScanAfterStartup = true;
            Settings.Default.Save();
            using (var host = new UiHost())
            {
                // The condition needs seven rows and a finished scan, and allows up to 20 seconds
                // because the search starts without any key or click.
                UiHost.WaitUntil(() => host.Rows().Count == 7 && !host.Field<bool>("_isScanning"), 20000, "the automatic search");
            }
        }

        [Fact]
        public void StartupOptionsChangeAndKeepTheirSettingOverARestart()
        {
            ProgramRun.Starts(
                host =>
                {
                    // Each click toggles its option. The second run checks that both are on and
                    // toggles them back, and the third checks that both are off, so each change
                    // must be saved before the run ends.
                    host.ClickAndWait("toolStripMenuItem_AutoScan");
                    host.ClickAndWait("checkWinPcapOnStartToolStripMenuItem");
                },
                host =>
                {
                    Assert.True(host.Field<bool>("_autoScanAfterStartup"));
                    Assert.True(((ToolStripMenuItem)host.Item("checkWinPcapOnStartToolStripMenuItem")).Checked);
                    host.ClickAndWait("checkWinPcapOnStartToolStripMenuItem");
                    host.ClickAndWait("toolStripMenuItem_AutoScan");
                },
                host =>
                {
                    Assert.False(host.Field<bool>("_autoScanAfterStartup"));
                    Assert.False(((ToolStripMenuItem)host.Item("checkWinPcapOnStartToolStripMenuItem")).Checked);
                });
        }
    }
}
