/*
 * Checks actions that concern the whole window. The copy commands and Ctrl+C write list rows, IP
 * addresses or MAC addresses to the clipboard. The language buttons switch all texts, including
 * list cells, and keep the choice over restarts. Closing stops the DHCP server and the IBTP scan
 * scheduler's thread, and saves the settings.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Brarivik.Protocols.Dhcp.Server;
using Brarivik.Protocols.Ibtp;
using Xunit;

namespace ServiceTool.Tests
{
    /// <summary>
    /// Clipboard, language and close.
    /// </summary>
    public class WindowTests
    {
        [Fact]
        public void CopyActionsPutTheListOnTheClipboard()
        {
            UiHost.ResetSettings();
            using (var host = new UiHost())
            {
                host.Search();
                // Sorting by IP first fixes the row order, so the copied lines can be compared by
                // position.
                host.Do(ui => ui.LvColumnClick(new ColumnClickEventArgs(3)));
                host.Select("02:BA:00:00:00:01", "02:3C:00:00:00:05");
                // The helper clears the clipboard before the action and then polls until text
                // appears, so text from an earlier copy is never returned.
                Func<Action<Brarivik.ServiceTool.ServiceToolUi>, string> copy = action =>
                {
                    host.Do(ui => { Clipboard.Clear(); action(ui); });
                    // The X clipboard may answer a moment later.
                    var text = "";
                    UiHost.WaitUntil(() => (text = host.Get(ui => Clipboard.GetText())) != "", 3000, "text on the clipboard");
                    return text;
                };
                var all = copy(ui => ui.ButCopyAllClick()).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                Assert.Equal(7, all.Length);
                Assert.Contains("\t02:BA:00:00:00:01\tconveyor-io\t10.10.0.11\t", all[0]);
                // Every copied row carries the same 15 tabs, whichever cells are empty.
                Assert.All(all, line => Assert.Equal(15, line.Count(c => c == '\t')));
                // Copy IP and copy MAC use only the two selected rows, in list order, with a
                // newline after each value.
                Assert.Equal("10.10.0.11" + Environment.NewLine + "10.10.0.31" + Environment.NewLine, copy(ui => ui.ButCopyIpClick()));
                Assert.Equal("02:BA:00:00:00:01" + Environment.NewLine + "02:3C:00:00:00:05" + Environment.NewLine, copy(ui => ui.ButCopyMacClick()));
                var rows = copy(ui => ui.IpAddressToolUiKeyDown(new KeyEventArgs(Keys.C | Keys.Control))).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                // Ctrl+C copies the selected rows in the same form as copy all. After the IP sort
                // they are the first and fifth lines, indexes 0 and 4.
                Assert.Equal(new[] { all[0], all[4] }, rows);
            }
        }

        [Fact]
        public void GermanAndEnglishChangeTheTextsAndTheChoiceSurvivesARestart()
        {
            ProgramRun.Starts(
                host =>
                {
                    // The search runs before switching, so the test can see that existing cells,
                    // such as the ARGEE state in column 10, are translated too.
                    host.Search();
                    host.ClickAndWait("ButtonGerman");
                    Assert.Equal(new[] { "Suchen... (F5)", "Schließen", "Spalten" }, new[] { "ButtonSearch", "ButtonExit", "toolStripMenuItem_Columns" }.Select(n => host.Item(n).Text));
                    Assert.Equal("MAC-Adresse", host.Get(ui => ui._listView.Columns[1].Text));
                    Assert.Equal("Gefunden: 7 Geräte.", host.Get(ui => ui.ToolStripStatusLabel_Status.Text));
                    Assert.Equal("läuft: Conveyor, schreibgeschützt", host.Row("02:BA:00:00:00:01")[10]);
                },
                host =>
                {
                    Assert.Equal("MAC-Adresse", host.Get(ui => ui._listView.Columns[1].Text));
                    host.Search();
                    host.ClickAndWait("ButtonEnglish");
                    Assert.Equal("Search... (F5)", host.Item("ButtonSearch").Text);
                    Assert.Equal("MAC address", host.Get(ui => ui._listView.Columns[1].Text));
                    Assert.Equal("running: Conveyor, locked", host.Row("02:BA:00:00:00:01")[10]);
                },
                host => Assert.Equal("MAC address", host.Get(ui => ui._listView.Columns[1].Text)));
        }

        [Fact]
        public void CloseStopsTheSchedulersAndTheDhcpServerAndSavesTheSettings()
        {
            ProgramRun.Starts(
                host =>
                {
                    var dhcpServer = host.Field<DhcpServer>("_dhcpServer");
                    // The server is started so that closing has a running server to stop.
                    Assert.True(dhcpServer.Start("10.10.0.1", 60));
                    // This flag is set in the first run and read in the second, which shows that
                    // closing saves it.
                    host.Do(ui => ui.LogTimeCriticalParts = true);
                    host.Search();
                    var scheduler = host.Field<IbtpScanScheduler>("_ibtpScanScheduler");
                    host.Click("ButtonExit");
                    // Disposing the host after Exit lets the following assertions run once the
                    // window is gone.
                    host.Dispose();
                    Assert.True(host.Ui.IsDisposed);
                    Assert.False(dhcpServer.IsDhcpServerRunning);
                    // Reflection reads the scheduler's private job holder, and a null thread field
                    // there shows that no scheduler thread is left after closing.
                    var jobs = scheduler.GetType().GetField("_jobs", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(scheduler);
                    Assert.Null(jobs.GetType().GetField("_thread", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(jobs));
                },
                host => Assert.True(host.Get(ui => ui.LogTimeCriticalParts)));
        }
    }
}
