/*
 * Drives the service tool's UI through a UiHost against two ARGEE devices and checks what the user
 * sees: the ARGEE column after a program load or delete, and after a lock or unlock. It also
 * covers the password and failure message boxes, the hidden login items, and the selection rules
 * for download and lock state. Each test resets the settings, opens a host, searches, and then
 * selects devices by MAC. Tests that change a device put it back in a finally block, so the next
 * test finds the start state described on the class. Download and ChangeLock hold the menu flows
 * the tests share.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Brarivik.Argee;
using Brarivik.Argee.ProgramDownload;
using Brarivik.ServiceTool;
using Xunit;

namespace ServiceTool.Tests
{
    /// <summary>
    /// ARGEE: 02:BA:00:00:00:07 has ARGEE without a program (and an EtherNet/IP PLC
    /// connection), 02:BA:00:00:00:01 runs a write-protected program behind password 1234.
    /// </summary>
    public class ArgeeTests
    {
        private const string Empty = "02:BA:00:00:00:07";
        private const string Locked = "02:BA:00:00:00:01";

        /// <summary>
        /// Clicks the menu item, confirms the PLC warning and waits for the download form. It sets
        /// the program file only when one is given; with null the form's file box is left as it is.
        /// It then starts the download and closes the form.
        /// </summary>
        private static void Download(UiHost host, string item, string programFile)
        {
            host.Click(item);
            host.ProceedDespitePlc();
            var form = host.WaitForForm(f => f is ArgeeProgramDownloadForm);
            if (programFile != null)
            {
                host.Do(ui => form.Controls["textBox_ProgramFile"].Text = programFile);
            }
            host.ClickButton(form, "button_Start");
            host.ClickButton(form, "button_Close");
        }

        /// <summary>
        /// The confirmation must ask about write protection; answering Yes leads to the password
        /// prompt, which gets the given password.
        /// </summary>
        private static void ChangeLock(UiHost host, string item, string password)
        {
            host.Click(item);
            host.ProceedDespitePlc();
            Assert.Contains("write protection?", host.AnswerMessageBox(DialogResult.Yes));
            host.AnswerPassword(password);
        }

        [Fact]
        public void LoadAndDeleteProgramChangeTheArgeeColumn()
        {
            UiHost.ResetSettings();
            var file = Path.GetTempFileName();
            // The first non-empty, trimmed line of the program text becomes the title, so the
            // column is expected to read "running: TEST-PROGRAM".
            File.WriteAllText(file, "TEST-PROGRAM\nblock 1\n");
            using (var host = new UiHost())
            {
                try
                {
                    host.Search();
                    host.Select(Empty);
                    Download(host, "toolStripMenuItem_LoadArgeeProgram", file);
                    host.WaitForCell(Empty, FeatureDialogs.ArgeeColumn, "running: TEST-PROGRAM");
                    host.Select(Empty);
                    Download(host, "toolStripMenuItem_OverwriteArgeeProgram", null);
                    // With no file chosen, the overwrite leaves the device with ARGEE but no
                    // program, which the column shows as "supported".
                    host.WaitForCell(Empty, FeatureDialogs.ArgeeColumn, "supported");
                }
                finally
                {
                    // Writing an empty program deletes the program on the device. Empty is then
                    // back in its start state even when an assertion above failed.
                    host.Argee().WriteProgram(FeatureDialogs.Mac(Empty), System.Net.IPAddress.Parse("10.10.0.51"), new byte[0]);
                }
            }
        }

        [Fact]
        public void WriteProtectionAsksForThePasswordAndShowsTheLock()
        {
            UiHost.ResetSettings();
            using (var host = new UiHost())
            {
                try
                {
                    host.Search();
                    host.Select(Locked);
                    // A wrong password must fail: the message names the device's IP, and the
                    // column still shows the lock.
                    ChangeLock(host, "toolStripMenuItem_UnlockArgeeProgram", "4321");
                    Assert.Equal("Failed to change the write protection for the following device(s):" + Environment.NewLine + "10.10.0.11", host.AnswerMessageBox(DialogResult.OK));
                    Assert.Equal("running: Conveyor, locked", host.Row(Locked)[FeatureDialogs.ArgeeColumn]);
                    ChangeLock(host, "toolStripMenuItem_UnlockArgeeProgram", "1234");
                    host.WaitForCell(Locked, FeatureDialogs.ArgeeColumn, "running: Conveyor");
                    ChangeLock(host, "toolStripMenuItem_LockArgeeProgram", "1234");
                    host.WaitForCell(Locked, FeatureDialogs.ArgeeColumn, "running: Conveyor, locked");
                    // A device whose login gets no answer is named too.
                    host.AddSilentDevice("02:BA:00:00:00:98", "10.10.0.98", 500);
                    // The silent device never answers a scan, so it is announced to the UI
                    // directly as a locked ARGEE device. That makes the unlock item usable for it.
                    host.Do(ui => ui.FoundNewArgeeDevice(null, new ArgeeDeviceEventArgs(new ArgeeDevice { MacAddress = FeatureDialogs.Mac("02:BA:00:00:00:98"), IsLocked = true })));
                    host.Select("02:BA:00:00:00:98");
                    host.Click("toolStripMenuItem_UnlockArgeeProgram");
                    host.AnswerMessageBox(DialogResult.Yes);
                    // The failure message must end with the silent device's IP, because its login
                    // got no answer.
                    Assert.EndsWith("10.10.0.98", host.AnswerMessageBox(DialogResult.OK));
                }
                finally
                {
                    var argee = host.Argee();
                    var ip = System.Net.IPAddress.Parse("10.10.0.11");
                    // The handler supplies the right password whenever the ARGEE object asks for
                    // one, so the restore steps below can log in. The steps run in order: log in,
                    // lock again, then send the logout request. Locked is left locked for later
                    // tests.
                    argee.NeedPasswordForArgeeDeviceEventHandler += (s, e) => e.Password = "1234";
                    argee.TryToLogIn(FeatureDialogs.Mac(Locked), ip, 3);
                    argee.SetLockState(FeatureDialogs.Mac(Locked), ip, true);
                    argee.SendLoginRequest(FeatureDialogs.Mac(Locked), ip, "logout");
                }
            }
        }

        [Fact]
        public void HiddenItemsReachTheDeviceAndShowItsAnswer()
        {
            UiHost.ResetSettings();
            using (var host = new UiHost())
            {
                host.Search();
                host.Select(Locked);
                host.HiddenFeatureMode();
                // The program of a write-protected device can be disabled only without the check.
                host.SetCombo("toolStripComboBox_CheckFunctionAvailabilityOnOff", 1);
                host.Click("toolStripMenuItem_DisableArgeeProgram");
                host.AnswerPassword("1234");
                // Any value other than 1 stops the program, so the column keeps the lock but drops
                // "running: Conveyor".
                host.WaitForCell(Locked, FeatureDialogs.ArgeeColumn, "supported, locked");
                host.Click("enableARGEEProgramToolStripMenuItem");
                host.AnswerPassword("1234");
                host.WaitForCell(Locked, FeatureDialogs.ArgeeColumn, "running: Conveyor, locked");

                host.Click("loginToolStripMenuItem_Login");
                host.AnswerPassword("1234");
                Assert.Equal("Valid", host.AnswerMessageBox(DialogResult.OK));
                host.Click("readLoginStatusToolStripMenuItem_ReadLoginStatus");
                Assert.Equal("IsLoginValid = Valid", host.AnswerMessageBox(DialogResult.OK));
                var mark = FeatureDialogs.StandInMark();
                host.ClickAndWait("logoutToolStripMenuItem_Logout");
                // The status read waits until the device has logged that the session ended.
                // Otherwise it could still read Valid, because the cleared session is what makes
                // the login check answer 0.
                FeatureDialogs.WaitForStandIn(mark, "session ended");
                host.Click("readLoginStatusToolStripMenuItem_ReadLoginStatus");
                Assert.Equal("IsLoginValid = Invalid", host.AnswerMessageBox(DialogResult.OK));
            }
        }

        [Fact]
        public void DownloadAndLockStateRulesFollowTheSelection()
        {
            UiHost.ResetSettings();
            using (var host = new UiHost())
            {
                host.Search();
                // selection, check function availability, download possible, all unlocked, all locked
                var cases = new[]
                {
                    Tuple.Create(new string[0], true, false, false, false),
                    Tuple.Create(new[] { Empty }, true, true, true, false),
                    Tuple.Create(new[] { Locked }, true, false, false, true),
                    Tuple.Create(new[] { Locked, Empty }, true, false, false, false),
                    Tuple.Create(new[] { "02:BA:00:00:00:02" }, true, false, true, false),
                    Tuple.Create(new[] { Locked, Empty }, false, true, true, true)
                };
                foreach (var c in cases)
                {
                    host.Select(c.Item1);
                    host.SetCombo("toolStripComboBox_CheckFunctionAvailabilityOnOff", c.Item2 ? 0 : 1);
                    // Names the failing case in the assertion message, e.g.
                    // "02:BA:00:00:00:01,02:BA:00:00:00:07 check True".
                    var what = string.Join(",", c.Item1) + " check " + c.Item2;
                    Assert.True(c.Item3 == host.Property("IsArgeeProgramDownloadPossible"), what);
                    Assert.True(c.Item4 == host.Property("AllSelectedDevicesAreArgeeUnlocked"), what);
                    Assert.True(c.Item5 == host.Property("AllSelectedDevicesAreArgeeLocked"), what);
                }
            }
        }

        [Fact]
        public void LockChangeIsRefusedForPlcConnectedDevicesWithoutRunningProgram()
        {
            UiHost.ResetSettings();
            using (var host = new UiHost())
            {
                host.Search();
                var mark = FeatureDialogs.StandInMark();
                foreach (var c in new[] { Tuple.Create(new[] { Empty }, true), Tuple.Create(new[] { Locked, Empty }, false) })
                {
                    host.Select(c.Item1);
                    host.Start(ui => typeof(ServiceToolUi).GetMethod("BatchChangeArgeeLockState", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(ui, new object[] { c.Item2 }));
                    Assert.Equal("The Operation could not be executed for IP 10.10.0.51 because there is an active connection to a PLC.", host.AnswerMessageBox(DialogResult.OK));
                }
                // The pause lets any late request reach the devices. The check then requires that
                // no ARGEE line was logged since the mark, so Locked got no request either.
                Thread.Sleep(500);
                Assert.Empty(FeatureDialogs.StandInSince(mark, "ARGEE"));
            }
        }
    }
}
