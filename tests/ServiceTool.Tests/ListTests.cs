/*
 * Covers the device list. Clicking the IP column sorts rows ascending, then descending, with a
 * matching header icon. The columns menu and the expert view switch hide columns and controls, and
 * keep that choice over a restart. A duplicated IP address is coloured orange-red and carries an
 * explanatory tooltip. The restart tests pass one step per program run to ProgramRun.Starts, and
 * each later step checks what an earlier one changed.
 */
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using Brarivik.Protocols.Ibtp;
using Xunit;

namespace ServiceTool.Tests
{
    /// <summary>
    /// List: sorting, the columns menu, expert view and address conflicts.
    /// </summary>
    public class ListTests
    {
        private static string[] Ips(UiHost host)
        {
            // Column 3 holds the IP address, so this returns the listed addresses in display
            // order.
            return host.Rows().Select(r => r[3]).ToArray();
        }

        [Fact]
        public void ColumnClickSortsAscendingThenDescendingWithTheSortIcon()
        {
            UiHost.ResetSettings();
            using (var host = new UiHost())
            {
                host.Search();
                // The click handler is called directly with the column index. The first call on a
                // column sorts ascending, and a second call on the same column reverses the order.
                host.Do(ui => ui.LvColumnClick(new ColumnClickEventArgs(3)));
                Assert.Equal(new[] { "10.10.0.11", "10.10.0.21", "10.10.0.22", "10.10.0.23", "10.10.0.31", "10.10.0.41", "10.10.0.51" }, Ips(host));
                Assert.Equal("up.ico", host.Get(ui => ui._listView.Columns[3].ImageKey));
                host.Do(ui => ui.LvColumnClick(new ColumnClickEventArgs(3)));
                Assert.Equal("10.10.0.51", Ips(host).First());
                Assert.Equal("down.ico", host.Get(ui => ui._listView.Columns[3].ImageKey));
            }
        }

        [Fact]
        public void ColumnsMenuHidesAColumnAndTheChoiceSurvivesARestart()
        {
            ProgramRun.Starts(
                host =>
                {
                    // Clicking the Name entry hides column 2, which shows as a width of 0.
                    host.Do(ui => ((ToolStripDropDownButton)host.Item("toolStripMenuItem_Columns")).DropDownItems.Cast<ToolStripItem>().First(i => i.Text == "Name").PerformClick());
                    Assert.Equal(0, host.Get(ui => ui._listView.Columns[2].Width));
                },
                host =>
                {
                    Assert.Equal(0, host.Get(ui => ui._listView.Columns[2].Width));
                    // After the restart, the third drop-down entry, which belongs to the Name
                    // column, is unchecked, so the menu and the column width agree.
                    Assert.False(host.Get(ui => ((ToolStripMenuItem)((ToolStripDropDownButton)host.Item("toolStripMenuItem_Columns")).DropDownItems[2]).Checked));
                });
        }

        [Fact]
        public void ExpertViewOffHidesTheExpertColumnsAndButtonsAndSurvivesARestart()
        {
            ProgramRun.Starts(
                host =>
                {
                    host.ClickAndWait("toolStripButton_ViewMode");
                    Assert.Equal("Expert view OFF", host.Item("toolStripButton_ViewMode").Text);
                    // Columns 10 to 13 are ARGEE, program version, kernel version and BEEP, and
                    // all of them are reduced to width 0.
                    Assert.Equal(new[] { 0, 0, 0, 0 }, host.Get(ui => new[] { 10, 11, 12, 13 }.Select(i => ui._listView.Columns[i].Width).ToArray()));
                    // With a predicate, DoesNotContain passes only if none of the listed items is
                    // available.
                    Assert.DoesNotContain(new[] { "Button_DHCP", "toolStripButton_PortConfiguration", "toolStripDropDownButton_Argee", "toolStripDropDownButton_Beep", "toolStripMenuItem_Columns" }, name => host.Item(name).Available);
                },
                host =>
                {
                    Assert.Equal("Expert view OFF", host.Item("toolStripButton_ViewMode").Text);
                    Assert.False(host.Item("Button_DHCP").Available);
                });
        }

        [Fact]
        public void DuplicatedIpIsColouredAndItsTooltipExplainsIt()
        {
            UiHost.ResetSettings();
            using (var host = new UiHost())
            {
                // The IBTP communication of one network adapter is used to change a device's
                // address directly, outside the UI.
                var ibtp = host.Field<IbtpCommunicationManager>("_ibtpCommunicationManager").IbtpCommunications[IPAddress.Parse("10.10.0.1")];
                var mac = PhysicalAddress.Parse("02-BA-00-00-00-06");
                var mask = IPAddress.Parse("255.255.255.0");
                var gateway = IPAddress.Parse("10.10.0.1");
                // The call takes the MAC, the current IP and the new IP. It moves the device onto
                // the address the EIP device uses, so two listed devices share one IP.
                Assert.True(ibtp.SetIpConfiguration(mac, IPAddress.Parse("10.10.0.41"), IPAddress.Parse("10.10.0.51"), mask, gateway));
                // The finally block moves the device back to its own address, so later tests see
                // the usual setup even if an assertion fails.
                try
                {
                    host.Search();
                    var cell = host.Get(ui => ui._listView.Items.Cast<ListViewItem>().First(i => i.SubItems[1].Text == "02:BA:00:00:00:06").SubItems[3]);
                    Assert.Equal(Color.OrangeRed, cell.BackColor);
                    // The tooltip text is kept in the cell's Tag.
                    Assert.Equal("Conflicted IP addresses. Multiple devices have the same address", cell.Tag);
                }
                finally
                {
                    ibtp.SetIpConfiguration(mac, IPAddress.Parse("10.10.0.51"), IPAddress.Parse("10.10.0.41"), mask, gateway);
                }
            }
        }
    }
}
