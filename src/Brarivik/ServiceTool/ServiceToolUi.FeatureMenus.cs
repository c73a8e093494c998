/*
 * Menu and toolbar handlers for the service tool form. Each on/off combo box maps its scan flag to
 * index 0 for on and 1 for off. The Argee menu items run lock, master-mode and discovery work on
 * thread-pool tasks rather than on the UI thread. A helper asks a yes/no question and marshals
 * itself onto the UI thread when called from a worker. Dispose also releases the DHCP server along
 * with the designer components.
 */
using System;
using System.Windows.Forms;
using System.Collections.Concurrent;
using System.Drawing;
using System.Threading.Tasks;
using System.Threading;
using Microsoft.Win32;
using System.Reflection;
using Brarivik.Protocols.Ibtp;
using Brarivik.Protocols.Dcp;
using Brarivik.Protocols.Dhcp.Server;
using Brarivik.Protocols.Mtxp.Scan;
using Brarivik.Common.Types;
using Brarivik.Common.Logging;
using Brarivik.Argee;
using Brarivik.ServiceTool.Properties;
using log4net;

namespace Brarivik.ServiceTool
{
    public partial class ServiceToolUi : Form
    {
		#region Private
        #region Low level
		private void SetFeatureEnableState()
		{
			// Index 0 means enabled and 1 means disabled, the same mapping every
			// SelectedIndexChanged handler below reads back.
			toolStripComboBox_IbtpOnOff.SelectedIndex = _ibtpScanEnabled ? 0 : 1;
			toolStripComboBox_MtxpOnOff.SelectedIndex = _mtxpScanEnabled ? 0 : 1;
			toolStripComboBox_DcpOnOff.SelectedIndex = _dcpScanEnabled ? 0 : 1;
			toolStripComboBox_ArgeeOnOff.SelectedIndex = _argeeScanEnabled ? 0 : 1;
			toolStripComboBox_BeepOnOff.SelectedIndex = _beepScanEnabled ? 0 : 1;
			toolStripComboBox_CheckFunctionAvailabilityOnOff.SelectedIndex = _checkFunctionAvailability ? 0 : 1;
		}

		private void toolStripComboBox_IbtpOnOff_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Any index other than 0 or 1, such as -1 when nothing is selected, leaves the flag as
			// it was.
			if (toolStripComboBox_IbtpOnOff.SelectedIndex == 0)
			{
				_ibtpScanEnabled = true;
			}
			else if (toolStripComboBox_IbtpOnOff.SelectedIndex == 1)
			{
				_ibtpScanEnabled = false;
			}
		}

		private void toolStripComboBox_MtxpOnOff_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (toolStripComboBox_MtxpOnOff.SelectedIndex == 0)
			{
				_mtxpScanEnabled = true;
			}
			else if (toolStripComboBox_MtxpOnOff.SelectedIndex == 1)
			{
				_mtxpScanEnabled = false;
			}
		}

		private void toolStripComboBox_DcpOnOff_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (toolStripComboBox_DcpOnOff.SelectedIndex == 0)
			{
				_dcpScanEnabled = true;
			}
			else if (toolStripComboBox_DcpOnOff.SelectedIndex == 1)
			{
				_dcpScanEnabled = false;
			}
		}

		private void toolStripComboBox_ArgeeOnOff_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (toolStripComboBox_ArgeeOnOff.SelectedIndex == 0)
			{
				_argeeScanEnabled = true;
			}
			else if (toolStripComboBox_ArgeeOnOff.SelectedIndex == 1)
			{
				_argeeScanEnabled = false;
			}
		}

		private void toolStripComboBox_BeepOnOff_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (toolStripComboBox_BeepOnOff.SelectedIndex == 0)
			{
				_beepScanEnabled = true;
			}
			else if (toolStripComboBox_BeepOnOff.SelectedIndex == 1)
			{
                _beepScanEnabled = false;
			}
		}

        private void toolStripComboBox_CheckFunctionAvailabilityOnOff_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (toolStripComboBox_CheckFunctionAvailabilityOnOff.SelectedIndex == 0)
            {
                _checkFunctionAvailability = true;
            }
            else if (toolStripComboBox_CheckFunctionAvailabilityOnOff.SelectedIndex == 1)
            {
                _checkFunctionAvailability = false;
            }
            // CheckButtons is called after the flag is written, so it sees the new availability
            // setting.
            CheckButtons();
        }

		#region Argee
		private void toolStripDropDownButton_Argee_Click(object sender, EventArgs e)
		{
			toolStripDropDownButton_Argee.ShowDropDown();
		}

		private void toolStripMenuItem_LockArgeeProgram_Click(object sender, EventArgs e)
		{
			// The batch lock change runs on a thread-pool task (default scheduler, no
			// cancellation) so the form stays responsive while it works.
			Task.Factory.StartNew(() => BatchChangeArgeeLockState(true),
									  CancellationToken.None,
									  TaskCreationOptions.PreferFairness,
									  TaskScheduler.Default);
		}

		private void toolStripMenuItem_UnlockArgeeProgram_Click(object sender, EventArgs e)
		{
			Task.Factory.StartNew(() => BatchChangeArgeeLockState(false),
									  CancellationToken.None,
									  TaskCreationOptions.PreferFairness,
									  TaskScheduler.Default);
		}

		private void toolStripMenuItem_EnableMaster_Click(object sender, EventArgs e)
		{
			Task.Factory.StartNew(() =>
			{
				MasterMode(true);
				// CheckButtons runs on the same task only after MasterMode returns, so it reflects
				// the new mode; it runs off the UI thread.
				CheckButtons();
			},
									  CancellationToken.None,
									  TaskCreationOptions.PreferFairness,
									  TaskScheduler.Default);
		}

		private void toolStripMenuItem_DisableMaster_Click(object sender, EventArgs e)
		{
			Task.Factory.StartNew(() =>
			{
				MasterMode(false);
				CheckButtons();
			},
									  CancellationToken.None,
									  TaskCreationOptions.PreferFairness,
									  TaskScheduler.Default);
		}

        private void toolStripMenuItem_EraseScanlist_Click(object sender, EventArgs e)
        {
            MessageBox.Show(_ipatHelpers.GetTranslation("This option is currently not available. Please use the device's web interface."));
        }

		private void toolStripMenuItem_Discovery_Click(object sender, EventArgs e)
		{
			// DiscoveryBeepNetwork is passed directly as the task body and runs on the thread pool
			// like the other Argee actions.
			Task.Factory.StartNew(DiscoveryBeepNetwork,
									  CancellationToken.None,
									  TaskCreationOptions.PreferFairness,
									  TaskScheduler.Default);
		}

        private void toolStripMenuItem_NetworkWink_Click(object sender, EventArgs e)
        {
            // The item flips its own checked state and then picks the icon from the new state.
            // SendBeepNetworkWink is called after either change, so it runs for both on and off.
            toolStripMenuItem_NetworkWink.Checked = !toolStripMenuItem_NetworkWink.Checked;
            if (toolStripMenuItem_NetworkWink.Checked)
            {
                toolStripMenuItem_NetworkWink.Image = Properties.Resources.WinkOn_16;
            }
            else
            {
                toolStripMenuItem_NetworkWink.Image = Properties.Resources.WinkOff_16;
            }
            SendBeepNetworkWink();
        }

		#endregion Argee

		private DialogResult ShowMessageBoxWithYesNoQuestion(string questionText)
		{
            // No is the starting value; on the worker path it is overwritten by the value the
            // nested call returns.
            DialogResult result = DialogResult.No;
            if (InvokeRequired)
            {
                // Invoke blocks the calling thread until the UI thread re-enters this method,
                // where InvokeRequired is false. There the dialog is shown and its answer is
                // assigned through the captured result variable before Invoke returns.
                Invoke(new MethodInvoker(() => result = ShowMessageBoxWithYesNoQuestion(questionText)));
            }
            else
            {
                // Passing this form as owner makes the dialog modal to it.
                result = MessageBox.Show(this, questionText,
                                                _messageBoxTitle,
                                                MessageBoxButtons.YesNo,
                                                MessageBoxIcon.Question);
            }
            return result;
		}

		private void checkWinPcapOnStartToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// The setting is stored as an int, 1 when checked and 0 when not, and Save persists it
			// for the next start.
			Settings.Default.CheckWinPcap = checkWinPcapOnStartToolStripMenuItem.Checked ? 1 : 0;
            Settings.Default.Save();
		}
        #endregion Low level

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Managed objects are released only on an explicit dispose. The DHCP server is
			// disposed first, and only if one was created.
			if (disposing && components != null) {
				if(_dhcpServer != null)
				{
					_dhcpServer.Dispose();
				}
				components.Dispose();
			}
			// The base class dispose runs whether or not disposing is true.
			base.Dispose(disposing);
		}
		#endregion Private
    }
}
