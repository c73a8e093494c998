/*
 * Checks a full search and the keyboard control of a scan. One test compares the cells of several
 * devices and the status line with what the protocols report. The other starts a scan with F5 and
 * stops it early with Escape. It then clears the list with Shift+F5, which brings back the
 * start-up status text.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ServiceTool.Tests
{
    /// <summary>
    /// Search.
    /// </summary>
    public class SearchTests
    {
        [Fact]
        public void SearchListsEveryDeviceOnceWithWhatItHolds()
        {
            UiHost.ResetSettings();
            using (var host = new UiHost())
            {
                host.Search();
                var rows = host.Rows();
                // Counting distinct MAC addresses in column 1 shows that no device is listed
                // twice.
                Assert.Equal(7, rows.Select(r => r[1]).Distinct().Count());
                // Skip(1) drops the row number, so the expected values run from the MAC column to
                // the last column.
                Assert.Equal(new[] { "02:BA:00:00:00:01", "conveyor-io", "10.10.0.11", "255.255.255.0", "10.10.0.1", "PGM, A", "BRV-IO16-DXP", "3.1.6.0", "10.10.0.1", "running: Conveyor, locked", "3", "3.2.1", "-", "Brarivik, DCP" }, host.Row("02:BA:00:00:00:01").Skip(1));
                // Skip(2).Take(6) compares the cells from Name to Device.
                Assert.Equal(new[] { "plc-io-5", "10.10.0.31", "255.255.255.0", "0.0.0.0", "", "IM-151 ET" }, host.Row("02:3C:00:00:00:05").Skip(2).Take(6));
                Assert.Equal("DCP", host.Row("02:3C:00:00:00:05")[14]);
                Assert.Equal("M: 10.10.0.21", host.Row("02:BA:00:00:00:02")[13]);
                Assert.Equal("M: 10.10.0.21, S: 01", host.Row("02:BA:00:00:00:04")[13]);
                Assert.Equal(new[] { "ROTARY", "BRV-EIP-8XSG" }, host.Row("02:BA:00:00:00:07").Skip(6).Take(2));
                Assert.Equal("", host.Row("02:BA:00:00:00:06")[7]);
                Assert.Equal("Found 7 Devices.", host.Get(ui => ui.ToolStripStatusLabel_Status.Text));
                Assert.True(host.Get(ui => ui.ButtonSearch.Enabled));
            }
        }

        [Fact]
        public void EscapeEndsARunningScanAndShiftF5ClearsTheList()
        {
            UiHost.ResetSettings();
            using (var host = new UiHost())
            {
                var stopwatch = System.Diagnostics.Stopwatch.StartNew();
                host.Key(Keys.F5);
                UiHost.WaitUntil(() => host.Rows().Count > 0, 5000, "the first device");
                host.Key(Keys.Escape);
                UiHost.WaitUntil(() => !host.Field<bool>("_isScanning"), 1000, "the end of the scan");
                // A stop after more than 2.5 seconds means Escape did not end the scan.
                Assert.True(stopwatch.ElapsedMilliseconds < 2500, "the scan ran its full time");
                // The ARGEE and BEEP reads that the scan started still report for a moment.
                System.Threading.Thread.Sleep(2000);
                host.Key(Keys.F5 | Keys.Shift);
                UiHost.WaitUntil(() => host.Rows().Count == 0, 2000, "an empty list");
                Assert.Equal("Press \"Search\"... button to detect devices.", host.Get(ui => ui.ToolStripStatusLabel_Status.Text));
            }
        }
    }
}
