/*
 * Handles the service tool window's user events. Button, menu, hotkey and timer callbacks mostly
 * forward to helper methods of the same partial form. CheckButtons recomputes which toolbar and
 * menu entries are visible and enabled, using the shared flags _expertMode, _hiddenFeatureMode,
 * _isScanning and the current device selection. A scan runs under TimerScan and ends in
 * ScanningFinished, which stops DCP discovery and refreshes the list view. Winking is driven by
 * ButtonWink's checked state and TimerWink. Language changes set the UI culture, persist the
 * choice in Settings and re-translate the captions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;
using Brarivik.Argee;
using Brarivik.Argee.ProgramDownload;
using Brarivik.Common.Types;
using Brarivik.Protocols.Ibtp;
using Brarivik.ServiceTool.Properties;

namespace Brarivik.ServiceTool
{
	public partial class ServiceToolUi : Form
	{
		/// <summary>
		/// Translates each message through _ipatHelpers and appends a newline after every one, so
		/// messages "A" and "B" become "tr(A)\r\ntr(B)\r\n". If the joined text is blank after
		/// trimming, as with an empty list or only blank translations, it logs an error and shows
		/// no box.
		/// </summary>
		public void ShowErrorMessages(object sender, ErrorMessagesEventArgs errorMessageEventArgs)
		{
			// Invoke is synchronous and the box is modal, so a worker thread that calls this waits
			// until the user closes the message.
			if (InvokeRequired)
			{
				Invoke(new MethodInvoker(() => ShowErrorMessages(sender, errorMessageEventArgs)));
				return;
			}
			string text = "";
			foreach (string value in errorMessageEventArgs.ErrorMessages)
			{
				text = text + _ipatHelpers.GetTranslation(value) + Environment.NewLine;
			}
			if (text.Trim() != "")
			{
				log.Error("Error message: " + text);
				ShowMessageBox(text);
				return;
			}
			log.Error("ShowErrorMessages called without having text in errorMessagesList");
		}

		/// <summary>
		/// Recomputes the enabled and visible state of the toolbar and menu items from the mode
		/// flags and the selection. Selection changes, mode toggles, scan end and resets call it.
		/// </summary>
		private void CheckButtons()
		{
			// When _ipatIsShuttingDown is set, the Invoke hop is skipped and the body runs
			// directly on the calling thread.
			if (!_ipatIsShuttingDown && InvokeRequired)
			{
				Invoke(new MethodInvoker(CheckButtons));
				return;
			}
			// Every call ends an active wink cycle: the timer stops, the icon goes to off and
			// ButtonWink is unchecked. Any refresh of the buttons therefore also stops winking.
			TimerWink.Enabled = false;
			SetWinkIcon(false);
			ButtonWink.Checked = false;
			ButtonWink.Enabled = IsWinkPossible();
			ButtonEdit.Enabled = IsEditIpPossible() || IsEditNamePossible();
			ButtonSearch.Enabled = !_isScanning;
			ToolStripProgressBar_Scan.Visible = _isScanning;
			Button_DHCP.Visible = _expertMode;
			Button_DHCP.Enabled = _expertMode;
			toolStripDropDownButton_Argee.Visible = _expertMode;
			// When _checkFunctionAvailability is false, the capability checks are bypassed and the
			// dropdown is enabled. Visibility still follows _expertMode.
			toolStripDropDownButton_Argee.Enabled = (_expertMode && AllSelectedDevicesSupportArgee && !AllSelectedDevicesAreBeepSlaveOrMaster) || !_checkFunctionAvailability;
			toolStripMenuItem_Columns.Visible = _expertMode;
			toolStripMenuItem_Columns.Enabled = _expertMode;
			toolStripMenuItem_DisableArgeeProgram.Enabled = AllSelectedDevicesAreArgeeUnlocked && AllSelectedDevicesHaveARunningArgeeProgram;
			toolStripMenuItem_LoadArgeeProgram.Enabled = IsArgeeProgramDownloadPossible;
			toolStripMenuItem_LockArgeeProgram.Enabled = AllSelectedDevicesAreArgeeUnlocked;
			toolStripMenuItem_UnlockArgeeProgram.Enabled = AllSelectedDevicesAreArgeeLocked;
			toolStripMenuItem_OverwriteArgeeProgram.Enabled = IsArgeeProgramDownloadPossible;
			toolStripDropDownButton_Beep.Visible = _expertMode;
			toolStripDropDownButton_Beep.Enabled = _expertMode && AllSelectedDevicesSupportBeep;
			toolStripMenuItem_NetworkWink.Enabled = AllSelectedDevicesAreBeepMaster || AllSelectedDevicesAreBeepSlave;
			// These four items are hidden first. The _hiddenFeatureMode assignments further down
			// override this for EnableMaster, DisableMaster and Discovery, so the order of the
			// assignments matters. EraseScanlist stays hidden in every mode.
			toolStripMenuItem_EnableMaster.Visible = false;
			toolStripMenuItem_DisableMaster.Visible = false;
			toolStripMenuItem_Discovery.Visible = false;
			toolStripMenuItem_EraseScanlist.Visible = false;
			toolStripButton_PortConfiguration.Visible = _expertMode;
			toolStripButton_PortConfiguration.Enabled = _expertMode && AllSelectedDevicesSupportEipConfiguration;
			toolStripSeparator_BeforeExit.Visible = _expertMode;
			ToolStripMenuItem_PowerReset.Enabled = IsPowerResetPossible();
			ToolStripMenuItem_NetworkReset.Enabled = IsNetworkResetPossible();
			ToolStripMenuItem_CompleteFactoryReset.Enabled = IsFactoryResetPossible();
			ToolStripMenuItem_LegacyFactoryReset.Enabled = IsLegacyFactoryResetPossible();
			// The combined reset needs exactly one device in _macListOfSelectedDevices, plus
			// either reset variant being possible.
			ToolStripMenuItem_CombinedFactoryReset.Enabled = _macListOfSelectedDevices.Count == 1 && (IsFactoryResetPossible() || IsLegacyFactoryResetPossible());
			ToolStripMenuItem_SetClock.Enabled = IsSetClockPossible();
			toolStripDropDownButton_Reset.Enabled = true;
			// The tooltip is reset to its base text before a remark is appended, so repeated calls
			// do not pile up remarks.
			ToolStripMenuItem_CombinedFactoryReset.ToolTipText = _ipatHelpers.GetTranslation("Set device parameters and network configuration to factory default values.");
			// When both variants are possible, the complete reset wins and only the ARGEE remark
			// for _macOfSelectedDevice is added.
			if (IsFactoryResetPossible())
			{
				ToolStripMenuItem_CombinedFactoryReset.ToolTipText += Environment.NewLine + GetArgeeResetRemarkText(_macOfSelectedDevice);
			}
			else if (IsLegacyFactoryResetPossible())
			{
				ToolStripMenuItem_CombinedFactoryReset.ToolTipText += Environment.NewLine + _ipatHelpers.GetTranslation("A possibly running program will be removed.");
			}
			toolStripMenuItem_AutoScan.Image = (_autoScanAfterStartup ? Resources.AutoScanActive : Resources.AutoScanInactive);
			// _hiddenFeatureMode is toggled by the Ctrl+Alt+F hotkey in IpAddressToolUiKeyDown.
			toolStripDropDownButton_Features.Visible = _hiddenFeatureMode;
			toolStripDropDownButton_Features.Enabled = _hiddenFeatureMode;
			ToolStripMenuItem_CompleteFactoryReset.Visible = _hiddenFeatureMode;
			ToolStripMenuItem_LegacyFactoryReset.Visible = _hiddenFeatureMode;
			loginToolStripMenuItem_Login.Visible = _hiddenFeatureMode;
			logoutToolStripMenuItem_Logout.Visible = _hiddenFeatureMode;
			readLoginStatusToolStripMenuItem_ReadLoginStatus.Visible = _hiddenFeatureMode;
			toolStripMenuItem_DisableArgeeProgram.Visible = _hiddenFeatureMode;
			enableARGEEProgramToolStripMenuItem.Visible = _hiddenFeatureMode;
			toolStripMenuItem_IbtpTestForm.Visible = _hiddenFeatureMode;
			toolStripComboBox_CheckFunctionAvailabilityOnOff.Visible = _hiddenFeatureMode;
			toolStripMenuItem_DhcpServerListImport.Visible = _hiddenFeatureMode;
			toolStripMenuItem_EnableMaster.Visible = _hiddenFeatureMode;
			toolStripMenuItem_DisableMaster.Visible = _hiddenFeatureMode;
			toolStripMenuItem_Discovery.Visible = _hiddenFeatureMode;
			toolStripMenuItem_DhcpServerListImport.Enabled = _isDhcpServerActive;
			// CheckWinPcap is stored as an int, and only the value 1 shows as checked.
			checkWinPcapOnStartToolStripMenuItem.Checked = (Settings.Default.CheckWinPcap == 1);
		}

		/// <summary>
		/// Ends a scan. It stops and disables TimerScan, clears _isScanning, and resets the
		/// stopwatch so the next scan measures from zero. It stops DCP discovery when DCP is
		/// available and aborts the discovery thread if that thread is still alive. With
		/// withUiUpdate false, only this state is reset and no control is touched.
		/// </summary>
		public void ScanningFinished(bool withUiUpdate)
		{
			log.Debug("SCANNING FINISHED");
			TimerScan.Stop();
			TimerScan.Enabled = false;
			_isScanning = false;
			_scanStopwatch.Reset();
			if (_dcpAvailable)
			{
				_dcpCommunication.StopScanForDevices();
			}
			if (_dcpScanForDevicesThread != null && _dcpScanForDevicesThread.IsAlive)
			{
				_dcpScanForDevicesThread.Abort();
			}
			// _isScanning is already false here, so CheckButtons re-enables Search and hides the
			// progress bar. Columns and window width are then resized before the list is sorted
			// and every item is refreshed.
			if (withUiUpdate)
			{
				UpdateStatusLabel();
				CheckButtons();
				ResizeListViewColumns();
				AdjustIpatWindowWidth(true);
				ToolStripProgressBar_Scan.Visible = false;
				_listView.Sort();
				UpdateAllListViewItems();
			}
			// Cleared in both paths, so an auto scan counts as finished whether or not the UI was
			// refreshed.
			_autoScanRunning = false;
		}

		private void ButtonSearch_Click(object sender, EventArgs e)
		{
			SearchForDevices();
		}

		/// <summary>
		/// Measures text by putting it into Label_TestInfos with the default font of a new
		/// ListViewItem, so the measurement matches list rows. The result depends on the text only
		/// if the label sizes itself to its content. 20 px padding is added, so a label 80 px wide
		/// yields 100.
		/// </summary>
		public int GetTextWidth(string txt)
		{
			ListViewItem listViewItem = new ListViewItem();
			Label_TestInfos.Font = listViewItem.Font;
			Label_TestInfos.Text = txt;
			return Label_TestInfos.Width + 20;
		}

		private void IpAddressToolUI_Resize(object sender, EventArgs e)
		{
			// The list view fills the form below its top edge, leaving room for the status bar
			// plus a 36 px margin. For example, Height 600, Top 60 and a 22 px status bar give 600
			// - 60 - 22 - 36 = 482.
			_listView.Height = Height - _listView.Top - StatusBar.Height - 36;
			_listView.Width = Width - 15;
		}

		private void ButtonCopyMenu_Click(object sender, EventArgs e)
		{
			ButtonCopyMenu.ShowDropDown();
		}

		private void ButtonLanguage_ButtonClick(object sender, EventArgs e)
		{
			ButtonLanguage.ShowDropDown();
		}

		private void IpAddressToolUI_KeyDown(object sender, KeyEventArgs e)
		{
			IpAddressToolUiKeyDown(e);
		}

		/// <summary>
		/// Hotkey dispatch where the first matching branch wins. Most branches compare KeyData, so
		/// they match only without modifiers. Escape acts only while a scan is running.
		/// </summary>
		public void IpAddressToolUiKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				if (_isScanning)
				{
					ScanningFinished(true);
				}
				return;
			}
			// This must come before the F5 branch below. That branch tests KeyCode, which ignores
			// modifiers, so Shift+F5 would otherwise start a search instead of clearing the list.
			if (e.KeyData == (Keys.F5 | Keys.Shift))
			{
				ResetScanResults();
				return;
			}
			if (e.KeyData == Keys.F2)
			{
				if (IsEditIpPossible())
				{
					ShowEditForm();
				}
				return;
			}
			// Because KeyCode is used, F5 together with Ctrl or Alt also starts a search.
			if (e.KeyCode == Keys.F5)
			{
				SearchForDevices();
				return;
			}
			if (e.KeyData == Keys.F3)
			{
				if (IsWinkPossible())
				{
					SendWink();
				}
				return;
			}
			if (e.KeyData == Keys.F4)
			{
				toolStripDropDownButton_Reset.ShowDropDown();
				return;
			}
			// F6 and F7 call through without checking whether the matching toolbar buttons are
			// enabled. F8 and F9 open their dropdowns only when those are enabled.
			if (e.KeyData == Keys.F6)
			{
				ButtonDhcpClick();
				return;
			}
			if (e.KeyData == Keys.F7)
			{
				StartEipTool();
				return;
			}
			if (e.KeyData == Keys.F8)
			{
				if (toolStripDropDownButton_Argee.Enabled)
				{
					toolStripDropDownButton_Argee.ShowDropDown();
				}
				return;
			}
			if (e.KeyData == Keys.F9)
			{
				if (toolStripDropDownButton_Beep.Enabled)
				{
					toolStripDropDownButton_Beep.ShowDropDown();
				}
				return;
			}
			// Toggles hidden feature mode. The warning is shown only when switching on, and
			// CheckButtons then shows or hides the extra items.
			if (e.KeyData == (Keys.F | Keys.Control | Keys.Alt))
			{
				if (!_hiddenFeatureMode)
				{
					MessageBox.Show(this, _ipatHelpers.GetTranslation("The hotkey CTRL + ALT + F activated an internal test mode. The additional features a barely tested. Usage on your own risk. Press the hotkey again to deactivate this mode."), _messageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
				_hiddenFeatureMode = !_hiddenFeatureMode;
				CheckButtons();
				return;
			}
			if (e.KeyData == (Keys.C | Keys.Control))
			{
				CopySelectedRows();
			}
		}

		/// <summary>
		/// Clears the list, both selection fields and the device manager, then calls CheckButtons
		/// so selection-dependent actions become disabled.
		/// </summary>
		private void ResetScanResults()
		{
			_listView.Items.Clear();
			_macOfSelectedDevice = null;
			_macListOfSelectedDevices.Clear();
			UpdateStatusLabel();
			_ipatDeviceManager.Reset();
			CheckButtons();
		}

		private void toolStripButton_ViewMode_Click(object sender, EventArgs e)
		{
			ChangeViewMode();
		}

		/// <summary>
		/// Toggles expert mode, updates the columns and buttons, and saves the setting at once so
		/// the mode survives a restart.
		/// </summary>
		private void ChangeViewMode()
		{
			_expertMode = !_expertMode;
			toolStripButton_ViewMode.Image = (_expertMode ? Resources.SwitchOn : Resources.SwitchOff);
			UpdateColumnVisibility(_expertMode);
			CheckButtons();
			SetViewModeText();
			Settings.Default.ExpertMode = _expertMode;
			Settings.Default.Save();
			AdjustIpatWindowWidth(false);
		}

		private void toolStripMenuItem_IbtpTestForm_Click(object sender, EventArgs e)
		{
			// Acts only when _macOfSelectedDevice is set. The form gets the IBTP communication
			// keyed by the IP of the network adapter that the device manager reports for this
			// device.
			if (_macOfSelectedDevice != null)
			{
				IbtpTestForm ibtpTestForm = new IbtpTestForm(_macOfSelectedDevice, _ipatDeviceManager.GetIpAddress(_macOfSelectedDevice), _ibtpCommunicationManager.IbtpCommunications[_ipatDeviceManager.GetNetworkAdapterIp(_macOfSelectedDevice, true, false)]);
				ibtpTestForm.Show();
			}
		}

		private void toolStripButton_PortConfiguration_Click(object sender, EventArgs e)
		{
			StartEipTool();
		}

		private void ToolStripMenuItem_CombinedFactoryReset_Click(object sender, EventArgs e)
		{
			ButtonCombinedFactoryReset();
		}

		private void ShowPartlyRefuseDueToActivePlcConnectionMessage(IPAddress ipAddressOfDevice)
		{
			ShowMessageBox(string.Format("{0} {1}{2}.", _ipatHelpers.GetTranslation("The Operation could not be executed for IP"), ipAddressOfDevice, _ipatHelpers.GetTranslation(" because there is an active connection to a PLC")));
		}

		/// <summary>
		/// The default icon Hand shows the box as an error. Pass another MessageBoxIcon for
		/// warnings or information.
		/// </summary>
		private void ShowMessageBox(string text, MessageBoxIcon icon = MessageBoxIcon.Hand)
		{
			if (InvokeRequired)
			{
				Invoke(new MethodInvoker(() => ShowMessageBox(text)));
				return;
			}
			MessageBox.Show(this, text, _messageBoxTitle, MessageBoxButtons.OK, icon);
		}
        
        private void toolStripMenuItem_LoadArgeeProgram_Click(object sender, EventArgs e)
		{
			StartArgeeProgramDownloadTool(DownloadMode.LoadProgram);
		}

		private void legacyFactoryResetToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ButtonLegacyFactoryResetClick();
		}

		private void networkResetToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ButtonNetworkReset();
		}

		private void CompleteFactoryResetToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ButtonFactoryReset();
		}

		private void PowerResetToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ButtonPowerResetClick();
		}

        private void DisableARGEEProgramToolStripMenuItem_Click(object sender, EventArgs e)
		{
			DisableArgeeProgram();
		}

        private void toolStripMenuItem_OverwriteArgeeProgram_Click(object sender, EventArgs e)
		{
			StartArgeeProgramDownloadTool(DownloadMode.OverwriteProgram);
		}

        private void EnableARGEEProgramToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// The background task is given the list from CopyMacAddressList rather than the live
			// _macListOfSelectedDevices field, which UI code such as ResetScanResults clears.
			List<PhysicalAddress> copiedMacListOfSelectedDevices = CopyMacAddressList(_macListOfSelectedDevices);
			// SetArgeeProgramState runs on a thread-pool task, so the click handler returns at
			// once and the UI stays responsive while devices are contacted.
			Task.Factory.StartNew(delegate
			{
				SetArgeeProgramState(true, copiedMacListOfSelectedDevices, false);
			}, CancellationToken.None, TaskCreationOptions.PreferFairness, TaskScheduler.Default);
		}

		private void readLoginStatusToolStripMenuItem_ReadLoginStatus_Click(object sender, EventArgs e)
		{
			ReadLoginStatus();
		}

		private void loginToolStripMenuItem_Login_Click(object sender, EventArgs e)
		{
			LogIntoDevice();
		}

		/// <summary>
		/// DoubleBuffered is protected on Control, so it is set through reflection with NonPublic
		/// instance binding. In a terminal server session the control is left unchanged. If the
		/// property is not found, nothing happens.
		/// </summary>
		public static void SetDoubleBuffered(Control c)
		{
			if (SystemInformation.TerminalServerSession)
			{
				return;
			}
			PropertyInfo property = typeof(Control).GetProperty("DoubleBuffered", BindingFlags.Instance | BindingFlags.NonPublic);
			if (property != null)
			{
				property.SetValue(c, true, null);
			}
		}

		private void ToolStripMenuItem_SetClock_Click(object sender, EventArgs e)
		{
			SetClocks();
		}

		private void toolStripMenuItem_DhcpServerListImport_Click(object sender, EventArgs e)
		{
			// Preselects only the file name of the last import, without its directory. A null last
			// filename gives null, because Path.GetFileName(null) returns null and ?. skips Trim.
			openFileDialog_DhcpServerListImport.FileName = Path.GetFileName(_dhcpServerListImportLastFilename)?.Trim();
			openFileDialog_DhcpServerListImport.ShowDialog();
		}

		/// <summary>
		/// FileOk fires only when the user confirms a file. A cancelled dialog imports nothing.
		/// </summary>
		private void openFileDialog_DhcpServerListImport_FileOk(object sender, CancelEventArgs e)
		{
			ImportDhcpServerList(openFileDialog_DhcpServerListImport.FileName);
		}

		/// <summary>
		/// An empty warning means there is nothing to confirm, so it returns true without a dialog.
		/// Otherwise it asks Yes/No with No as the default button, so pressing Enter declines; only
		/// Yes returns true.
		/// </summary>
		private bool CheckAndShowWarningMessageBox(string warningMessage)
		{
			bool result = false;
			if (warningMessage == "")
			{
				result = true;
			}
			else if (MessageBox.Show(this, _ipatHelpers.GetTranslation(warningMessage), _messageBoxTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
			{
				result = true;
			}
			return result;
		}

		private void toolStripMenuItem_RfidHfReaderSetup_Click(object sender, EventArgs e)
		{
			StartRfidHfReaderSetup();
		}

		private void logoutToolStripMenuItem_Logout_Click(object sender, EventArgs e)
		{
			LogoutOfDevice();
		}

		private void ListToolStripMenuItem_LogInternalDeviceList_Click(object sender, EventArgs e)
		{
			LogInternalDeviceList();
		}

		private void ToolStripMenuItem_ShowActiveProtocols_Click(object sender, EventArgs e)
		{
			ShowActiveProtocols();
		}

		private void toolStripMenuItem_AutoScan_Click(object sender, EventArgs e)
		{
			ChangeAutoScanSetting();
		}

		/// <summary>
		/// Toggles auto scan at startup and persists it. CheckButtons then swaps the menu icon.
		/// </summary>
		private void ChangeAutoScanSetting()
		{
			_autoScanAfterStartup = !_autoScanAfterStartup;
			Settings.Default.AutoScanAfterStartup = _autoScanAfterStartup;
			Settings.Default.Save();
			CheckButtons();
		}

		private void ButtonEdit_Click(object sender, EventArgs e)
		{
			ShowEditForm();
		}

		private void ButtonWink_Click(object sender, EventArgs e)
		{
			ButtonWinkClick();
		}

		/// <summary>
		/// ButtonWink acts as a toggle, so Checked holds the state after the click. On a successful
		/// SendWink, the on icon is shown and TimerWink keeps repeating the wink. On failure, or
		/// when unchecked, the icon and timer are turned off.
		/// </summary>
		public void ButtonWinkClick()
		{
			if (ButtonWink.Checked)
			{
				if (SendWink())
				{
					SetWinkIcon(true);
					TimerWink.Enabled = true;
				}
				else
				{
					SetWinkIcon(false);
					TimerWink.Enabled = false;
				}
			}
			else
			{
				SetWinkIcon(false);
				TimerWink.Enabled = false;
			}
		}

		private void SetWinkIcon(bool showIconForOn)
		{
			ButtonWink.Image = (showIconForOn ? Resources.WinkOn3 : Resources.WinkOff3);
		}

		private void TimerWink_Tick(object sender, EventArgs e)
		{
			TimerWinkTick();
		}

		/// <summary>
		/// Each tick shows the on icon, and every sixth tick sends a new wink and resets the
		/// counter. Ticks 1 to 5 only refresh the icon, and tick 6 resends. If a resend fails, the
		/// timer stops and the icon goes to off.
		/// </summary>
		public void TimerWinkTick()
		{
			SetWinkIcon(true);
			_timerWinkTick++;
			if (_timerWinkTick >= 6)
			{
				_timerWinkTick = 0;
				if (!SendWink())
				{
					TimerWink.Stop();
					SetWinkIcon(false);
				}
			}
		}

		private void ButtonExit_Click(object sender, EventArgs e)
		{
			ButExitClick();
		}

		/// <summary>
		/// Close raises FormClosing, whose handler runs DoClose.
		/// </summary>
		public void ButExitClick()
		{
			Close();
		}

		private void IpAddressToolUI_FormClosing(object sender, FormClosingEventArgs e)
		{
			DoClose();
		}

		private static void SaveSettings()
		{
			Settings.Default.Save();
		}

		private void ButtonCopyAll_Click(object sender, EventArgs e)
		{
			ButCopyAllClick();
		}

		/// <summary>
		/// The clipboard is replaced only when there is text, so its previous content stays when
		/// nothing is listed.
		/// </summary>
		public void ButCopyAllClick()
		{
			string allRowsForClipboard = GetAllRowsForClipboard();
			if (!string.IsNullOrEmpty(allRowsForClipboard))
			{
				Clipboard.Clear();
				Clipboard.SetText(allRowsForClipboard);
			}
		}

		public void CopySelectedRows()
		{
			string selectedRowForClipboard = GetSelectedRowForClipboard();
			if (!string.IsNullOrEmpty(selectedRowForClipboard))
			{
				Clipboard.Clear();
				Clipboard.SetText(selectedRowForClipboard);
			}
		}

		private void ButtonCopyIP_Click(object sender, EventArgs e)
		{
			ButCopyIpClick();
		}

		/// <summary>
		/// The clipboard is replaced only when at least one character was collected.
		/// </summary>
		public void ButCopyIpClick()
		{
			string ipsForClipboard = GetIpsForClipboard();
			if (ipsForClipboard.Length > 0)
			{
				Clipboard.Clear();
				Clipboard.SetText(ipsForClipboard);
			}
		}

		private void ButtonCopyMAC_Click(object sender, EventArgs e)
		{
			ButCopyMacClick();
		}

		/// <summary>
		/// Unlike the other copy actions, this clears the clipboard even when there are no MAC
		/// addresses to copy.
		/// </summary>
		public void ButCopyMacClick()
		{
			Clipboard.Clear();
			string macAddressesForClipboard = GetMacAddressesForClipboard();
			if (!string.IsNullOrEmpty(macAddressesForClipboard))
			{
				Clipboard.Clear();
				Clipboard.SetText(macAddressesForClipboard);
			}
		}

		private void ButtonGerman_Click(object sender, EventArgs e)
		{
			ButGermanClick();
		}

		/// <summary>
		/// Sets the flag icon and applies the language, then recalculates the window width after
		/// the captions have been re-translated.
		/// </summary>
		public void ButGermanClick()
		{
			ButtonLanguage.Image = Resources.German2;
			InitializeLanguage((int)LanguageIds.German);
			AdjustIpatWindowWidth(false);
		}

		private void ButtonEnglish_Click(object sender, EventArgs e)
		{
			ButEnglishClick();
		}

		public void ButEnglishClick()
		{
			ButtonLanguage.Image = Resources.English2;
			InitializeLanguage((int)LanguageIds.English);
			AdjustIpatWindowWidth(false);
		}

		/// <summary>
		/// Any id other than German selects en-US. The culture is set on the calling thread only.
		/// _languageId is set before any caption below is translated, and the id is saved to
		/// Settings. UpdateDhcpButton and the column helpers run last so their captions use the new
		/// language too.
		/// </summary>
		public void InitializeLanguage(int languageId)
		{
			Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo((languageId == (int)LanguageIds.German) ? "de-DE" : "en-US");
			_ipatHelpers._languageId = languageId;
			Settings.Default.LanguageId = languageId;
			Settings.Default.Save();
			SetWindowTitle();
			UpdateStatusLabel();
			ButtonLanguage.Text = _ipatHelpers.GetTranslation("Language");
			ButtonEdit.Text = string.Format("{0} (F2)", _ipatHelpers.GetTranslation("Change"));
			ButtonWink.Text = string.Format("{0} (F3)", _ipatHelpers.GetTranslation("Wink"));
			ButtonSearch.Text = string.Format("{0} (F5)", _ipatHelpers.GetTranslation("Search..."));
			// The translation key is the whole two-line string, newline included, so it is looked
			// up as one entry.
			ButtonSearch.ToolTipText = _ipatHelpers.GetTranslation("F5: Start scan for devices" + Environment.NewLine + "SHIFT + F5: Clear device list");
			ToolStripMenuItem_PowerReset.Text= _ipatHelpers.GetTranslation("Reboot");
			ToolStripMenuItem_LegacyFactoryReset.Text = _ipatHelpers.GetTranslation("Legacy reset");
			ToolStripMenuItem_NetworkReset.Text = _ipatHelpers.GetTranslation("Network reset");
			ToolStripMenuItem_CompleteFactoryReset.Text = _ipatHelpers.GetTranslation("Complete factory reset");
			ToolStripMenuItem_CombinedFactoryReset.Text = _ipatHelpers.GetTranslation("Factory reset");
			ToolStripMenuItem_SetClock.Text = _ipatHelpers.GetTranslation("Set clock");
			toolStripMenuItem_RfidHfReaderSetup.Text = _ipatHelpers.GetTranslation("Set HF RFID reader bus address");
			toolStripMenuItem_AutoScan.Text = _ipatHelpers.GetTranslation("Auto search at startup");
			toolStripMenuItem_AutoScan.ToolTipText = _ipatHelpers.GetTranslation("If activated the Service Tool will automatically search for devices at startup.");
			checkWinPcapOnStartToolStripMenuItem.Text = _ipatHelpers.GetTranslation("Check WinPcap at startup");
			checkWinPcapOnStartToolStripMenuItem.ToolTipText = _ipatHelpers.GetTranslation("If activated the Service Tool will automatically check for installed WinPcap at startup.");
			toolStripButton_PortConfiguration.Text = string.Format("{0} (F7)", _ipatHelpers.GetTranslation("Configuration"));
			ButtonCopyMenu.Text = _ipatHelpers.GetTranslation("Clipboard");
			ButtonCopyAll.Text = _ipatHelpers.GetTranslation("Copy all");
			// The format pattern and the noun are translated separately, then combined, for
			// example "Copy {0}" with "IP address".
			ButtonCopyIP.Text = string.Format(_ipatHelpers.GetTranslation("Copy {0}"), _ipatHelpers.GetTranslation("IP address"));
			ButtonCopyMAC.Text = string.Format(_ipatHelpers.GetTranslation("Copy {0}"), _ipatHelpers.GetTranslation("MAC address"));
			ButtonCopyAll.Text = _ipatHelpers.GetTranslation("Copy all");
			ButtonExit.Text = _ipatHelpers.GetTranslation("Close");
			UpdateDhcpButton();
			toolStripDropDownButton_Reset.Text = string.Format("{0} (F4)", _ipatHelpers.GetTranslation("Actions"));
			toolStripMenuItem_LoadArgeeProgram.Text = _ipatHelpers.GetTranslation("Load program ...");
			toolStripMenuItem_DisableArgeeProgram.Text = _ipatHelpers.GetTranslation("Disable program");
			toolStripMenuItem_OverwriteArgeeProgram.Text = _ipatHelpers.GetTranslation("Delete program ...");
			toolStripMenuItem_LockArgeeProgram.Text = _ipatHelpers.GetTranslation("Enable write protection");
			toolStripMenuItem_UnlockArgeeProgram.Text = _ipatHelpers.GetTranslation("Disable write protection");
			toolStripMenuItem_EnableMaster.Text = _ipatHelpers.GetTranslation("Enable Master");
			toolStripMenuItem_DisableMaster.Text = _ipatHelpers.GetTranslation("Disable Master");
			toolStripMenuItem_Discovery.Text = _ipatHelpers.GetTranslation("Discovery network");
			toolStripMenuItem_EraseScanlist.Text = _ipatHelpers.GetTranslation("Erase network");
			toolStripMenuItem_NetworkWink.Text = _ipatHelpers.GetTranslation("Network Wink");
			toolStripMenuItem_LoadArgeeProgram.ToolTipText = _ipatHelpers.GetTranslation("Download an ARGEE programm into all selected devices");
			toolStripMenuItem_DisableArgeeProgram.ToolTipText = _ipatHelpers.GetTranslation("Disable ARGEE program for all selected devices");
			toolStripMenuItem_OverwriteArgeeProgram.ToolTipText = _ipatHelpers.GetTranslation("Overwrite ARGEE program with empty data for all selected devices.");
			toolStripMenuItem_LockArgeeProgram.ToolTipText = _ipatHelpers.GetTranslation("Set write protection for all selected devices");
			toolStripMenuItem_UnlockArgeeProgram.ToolTipText = _ipatHelpers.GetTranslation("Remove write protection for all selected devices");
			ButtonCopyAll.ToolTipText = _ipatHelpers.GetTranslation("Copy all listed device information to clipboard");
			ButtonCopyIP.ToolTipText = _ipatHelpers.GetTranslation("Copy IP addresses of all selected devices to clipboard");
			ButtonCopyMAC.ToolTipText = _ipatHelpers.GetTranslation("Copy MAC addresses of all selected devices to clipboard");
			ToolStripMenuItem_SetClock.ToolTipText = _ipatHelpers.GetTranslation("Set internal clock of the device to the current time");
			ToolStripMenuItem_PowerReset.ToolTipText = _ipatHelpers.GetTranslation("Restart device (Reboot)") + Environment.NewLine + _ipatHelpers.GetTranslation("All other device parameters and a possibly running program will be preserved.");
			ToolStripMenuItem_NetworkReset.ToolTipText = _ipatHelpers.GetTranslation("Reset network configuration to factory default values.") + Environment.NewLine + _ipatHelpers.GetTranslation("All other device parameters and a possibly running program will be preserved.");
			// Only the base text is set here. CheckButtons appends the reset remark that fits the
			// current selection.
			ToolStripMenuItem_CombinedFactoryReset.ToolTipText = _ipatHelpers.GetTranslation("Set device parameters and network configuration to factory default values.");
			toolStripMenuItem_Columns.Text = _ipatHelpers.GetTranslation("Columns");
			toolStripMenuItem_Columns.ToolTipText = _ipatHelpers.GetTranslation("Switch columns visibility");
			SetViewModeText();
			UpdateArgeeColumnTexts();
			UpdateBeepColumnTexts();
			UpdateColumnsDropdownMenu();
			UpdateListViewColumnsLanguage();
			UpdateDropDownColumnsLanguage();
			SetLanguageForIbtpCommunications();
		}

		private void SetViewModeText()
		{
			toolStripButton_ViewMode.Text = _ipatHelpers.GetTranslation(_expertMode ? "Expert view ON" : "Expert view OFF");
			toolStripButton_ViewMode.Image = (_expertMode ? Resources.SwitchOn : Resources.SwitchOff);
		}

		/// <summary>
		/// Title is the translated prefix plus Application.ProductVersion. A translated suffix is
		/// added when IsMusterkennzeichnungNecessary returns true.
		/// </summary>
		private void SetWindowTitle()
		{
			Text = _ipatHelpers.GetTranslation("ObriTo, Vers. ") + Application.ProductVersion;
			if (IsMusterkennzeichnungNecessary())
			{
				Text = Text + string.Format(" - {0}", _ipatHelpers.GetTranslation("Preliminary version"));
			}
		}

		private void Button_DHCP_Click(object sender, EventArgs e)
		{
			ButtonDhcpClick();
		}

		/// <summary>
		/// Caption and image follow _isDhcpServerActive. InitializeLanguage calls this so the
		/// caption is re-translated.
		/// </summary>
		private void UpdateDhcpButton()
		{
			if (_isDhcpServerActive)
			{
				Button_DHCP.Text = _ipatHelpers.GetTranslation("Stop DHCP (Menu)");
				Button_DHCP.Image = Resources.DHCPStop2;
			}
			else
			{
				Button_DHCP.Text = _ipatHelpers.GetTranslation("Start DHCP (Menu)");
				Button_DHCP.Image = Resources.DHCPStart2;
			}
		}


		private void TimerScan_Tick(object sender, EventArgs e)
		{
			TimerScanTick();
		}

		/// <summary>
		/// A scan ends only when two conditions hold: at least _scanTime ms have elapsed, and more
		/// than 1500 ms have passed since the last device was found. With _scanTime 5000 and a
		/// device found at 4800 ms, it ends at the first tick after 6300 ms. Devices that keep
		/// answering keep the scan running.
		/// </summary>
		public void TimerScanTick()
		{
			if (_scanStopwatch.ElapsedMilliseconds >= _scanTime && DateTime.Now.Subtract(_lastDeviceFoundDateTime).TotalMilliseconds > 1500.0)
			{
				log.Debug("Time since last found device = " + DateTime.Now.Subtract(_lastDeviceFoundDateTime).TotalMilliseconds);
				log.Debug("Scanning aborted after " + _scanStopwatch.ElapsedMilliseconds);
				ScanningFinished(withUiUpdate: true);
			}
		}

		private void toolStripDropDownButton_Features_Click(object sender, EventArgs e)
		{
			toolStripDropDownButton_Features.ShowDropDown();
		}
	}
}
