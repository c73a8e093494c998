/*
 * Checks that the port configuration button follows the selected device. It stays disabled for a
 * device whose EIP configuration cannot be changed and becomes enabled once the check for a
 * capable device reports YES. Clicking it then, after passing the PLC prompt, opens the EIP tool.
 * The tool lists only that device's IP address and shows the caution about the active PLC
 * connection.
 */
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Brarivik.EthernetIpTool;
using Xunit;

namespace ServiceTool.Tests
{
    /// <summary>
    /// EtherNet/IP configuration.
    /// </summary>
    public class EthernetIpTests
    {
        [Fact]
        public void ConfigurationOpensTheToolForADeviceThatSupportsIt()
        {
            UiHost.ResetSettings();
            using (var host = new UiHost())
            {
                host.Search();
                var button = host.Item("toolStripButton_PortConfiguration");
                host.Select("02:BA:00:00:00:01");
                // The fixed pause gives the availability check time to answer, so the disabled
                // state is not read before it could have changed.
                Thread.Sleep(1500);
                Assert.False(host.Get(ui => button.Enabled));

                // The mark is taken before the second selection, so the wait below only looks at
                // what that selection produces.
                var mark = FeatureDialogs.StandInMark();
                host.Select("02:BA:00:00:00:07");
                FeatureDialogs.WaitForStandIn(mark, "02:BA:00:00:00:07 10.10.0.51 EIP configuration changeable? YES");
                UiHost.WaitUntil(() => host.Get(ui => button.Enabled), 5000, "the Configuration button");

                host.Click("toolStripButton_PortConfiguration");
                // The button click raises the PLC prompt first, and the tool form only appears
                // once the prompt is passed, so these calls must run in this order.
                host.ProceedDespitePlc();
                var tool = host.WaitForForm(f => f is EipToolUI);
                Assert.Equal(new[] { "10.10.0.51" }, host.Get(ui => ((ListView)tool.Controls["listView_Devices"]).Items.Cast<ListViewItem>().Select(i => i.Text).ToArray()));
                Assert.Equal("Caution: There is an active connection to a PLC.", host.Get(ui => tool.Controls["label_Caution"].Text));
                host.ClickButton(tool, "button_Close");
            }
        }
    }
}
