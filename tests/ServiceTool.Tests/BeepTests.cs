/*
 * Checks the BEEP column text for a master and its two slaves after a search. It also checks a
 * network wink, switching master mode off and on, rediscovery through the hidden items, the
 * erase-scanlist message, and that a network wink for any selection reaches the master as exactly
 * one frame. Winks are checked in the device log lines written after a mark. The finally block
 * turns master mode on again and rediscovers the slaves, so later tests find the start state.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Brarivik.Features.BEEP.Communication;
using Xunit;

namespace ServiceTool.Tests
{
    /// <summary>
    /// BEEP: master 02:BA:00:00:00:02 (10.10.0.21) with slaves 02:BA:00:00:00:03 and :04.
    /// </summary>
    public class BeepTests
    {
        private const string Master = "02:BA:00:00:00:02";
        private const string Slave0 = "02:BA:00:00:00:03";
        private const string Slave1 = "02:BA:00:00:00:04";

        [Fact]
        public void BeepColumnNetworkWinkAndMasterChanges()
        {
            UiHost.ResetSettings();
            using (var host = new UiHost())
            {
                try
                {
                    host.Search();
                    // The master shows its own IP, and each slave shows the master's IP with its
                    // slave number.
                    Assert.Equal("M: 10.10.0.21", host.Row(Master)[FeatureDialogs.BeepColumn]);
                    Assert.Equal("M: 10.10.0.21, S: 00", host.Row(Slave0)[FeatureDialogs.BeepColumn]);
                    Assert.Equal("M: 10.10.0.21, S: 01", host.Row(Slave1)[FeatureDialogs.BeepColumn]);
                    host.Select(Master);
                    var mark = FeatureDialogs.StandInMark();
                    host.Click("toolStripMenuItem_NetworkWink");
                    // The log line is MAC, IP, "IBTP" and the message. The count includes only
                    // listed devices still in slave mode, here 2.
                    FeatureDialogs.WaitForStandIn(mark, Master + " 10.10.0.21 IBTP BEEP network wink (2 slaves)");

                    host.HiddenFeatureMode();
                    // Switching master mode off also takes the master's slaves out of slave mode,
                    // so both master and slave fall back to "supported".
                    host.Click("toolStripMenuItem_DisableMaster");
                    host.WaitForCell(Master, FeatureDialogs.BeepColumn, "supported");
                    host.WaitForCell(Slave1, FeatureDialogs.BeepColumn, "supported");
                    host.Click("toolStripMenuItem_EnableMaster");
                    host.WaitForCell(Master, FeatureDialogs.BeepColumn, "M: 10.10.0.21");
                    // Discovery sets every listed slave to slave mode again, so the slave numbers
                    // come back.
                    host.Click("toolStripMenuItem_Discovery");
                    host.WaitForCell(Slave0, FeatureDialogs.BeepColumn, "M: 10.10.0.21, S: 00");
                    host.WaitForCell(Slave1, FeatureDialogs.BeepColumn, "M: 10.10.0.21, S: 01");

                    host.Click("toolStripMenuItem_EraseScanlist");
                    Assert.Equal("This option is currently not available. Please use the device's web interface.", host.AnswerMessageBox(DialogResult.OK));
                }
                finally
                {
                    // The restore goes straight through the BEEP communication object, not the UI,
                    // so it also works when the UI steps failed midway.
                    var beep = host.Field<BeepCommunicationManager>("_beepCommunicationManager").BeepCommunications[IPAddress.Parse("10.10.0.1")];
                    beep.TrySetMaster(FeatureDialogs.Mac(Master), IPAddress.Parse("10.10.0.21"), BeepCommunication.MasterMode.Enable);
                    beep.TryDiscoverSlaves(FeatureDialogs.Mac(Master), IPAddress.Parse("10.10.0.21"));
                }
            }
        }

        [Fact]
        public void NetworkWinkOfSlavesGoesOnceToTheirMaster()
        {
            UiHost.ResetSettings();
            using (var host = new UiHost())
            {
                host.Search();
                // selection, frames the master gets
                var cases = new[]
                {
                    Tuple.Create(new[] { Slave0 }, 1),
                    Tuple.Create(new[] { Slave0, Slave1 }, 1),
                    Tuple.Create(new[] { Master, Slave0, Slave1 }, 1),
                    Tuple.Create(new[] { "02:BA:00:00:00:01" }, 0)
                };
                foreach (var c in cases)
                {
                    host.Select(c.Item1);
                    var mark = FeatureDialogs.StandInMark();
                    // SendBeepNetworkWink must return true exactly when a frame is expected.
                    Assert.Equal(c.Item2 > 0, host.Get(ui => ui.SendBeepNetworkWink()));
                    // The pause lets the frame reach the device before the log lines since the
                    // mark are counted. Every wink line must come from the master.
                    Thread.Sleep(1000);
                    var winks = FeatureDialogs.StandInSince(mark, "BEEP network wink");
                    Assert.True(c.Item2 == winks.Length, string.Join(",", c.Item1) + ": " + string.Join(" | ", winks));
                    Assert.All(winks, w => Assert.Contains(Master, w));
                }
            }
        }
    }
}
