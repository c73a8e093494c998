using Microsoft.Win32;
using NetFwTypeLib;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using Brarivik.Argee;
using Brarivik.Common.Logging;
using Brarivik.Common.Types;
using Brarivik.Protocols.Dcp;
using Brarivik.Protocols.Dcp.Entities;
using Brarivik.Protocols.Ibtp;
using Brarivik.Protocols.Mtxp.Scan;
using Brarivik.ServiceTool.Properties;

namespace Brarivik.ServiceTool
{
	public partial class ServiceToolUi : Form
	{
		/// <summary>
		/// The same name appears as the product name in the message box title and in user prompts.
		/// </summary>
		private readonly string _firewallRuleName = "ObriTo";

		/// <summary>
		/// Scan duration in milliseconds.
		/// </summary>
		private readonly int _scanTime = 3000;

		private readonly List<PhysicalAddress> _macListOfSelectedDevices = new List<PhysicalAddress>();

		private readonly Stopwatch _scanStopwatch = new Stopwatch();

		private bool _dcpScanEnabled = true;

		private bool _ibtpScanEnabled = true;

		private bool _argeeScanEnabled = true;

		private bool _beepScanEnabled = true;

		private readonly bool _activeProtocolScanEnabled = true;
        
		private bool _checkFunctionAvailability = true;

		private DateTime _lastDeviceFoundDateTime = DateTime.Now;

		private bool _expertMode = true;

		private readonly string _messageBoxTitle = "ObriTo";

		private readonly ToolTip _toolTip = new ToolTip();

		private readonly Dictionary<string, ColumnDefinition> _columns = new Dictionary<string, ColumnDefinition>();

		private string _dhcpServerListImportLastFilename = "";

		public ServiceToolUi()
		{
			InitializeComponent();
			this.InitializeIpAddressTool();
		}

		private void IpAddressToolUI_Load(object sender, EventArgs e)
		{
			this.IpAddressToolUiLoad();
		}

		/// <summary>
		/// Offers to run a WinPcap installer from the program folder when WinPcap is missing and
		/// the CheckWinPcap setting is not 0.
		/// </summary>
		private void CheckWinPcapInstalled()
		{
			bool isWinPcapInstalledCmd = this._dcpCommunication.IsWinPcapInstalledCmd;
			if (!isWinPcapInstalledCmd)
			{
				int checkWinPcap = Settings.Default.CheckWinPcap;
				if (checkWinPcap != 0)
				{
					DialogResult dialogResult = MessageBox.Show(this._ipatHelpers.GetTranslation("ObriTo requires the component \"WinPcap\" to find devices via the DCP protocol (Profinet). This component is currently not installed. Do you want to install \"WinPcap\" now?"), this._ipatHelpers.GetTranslation("WinPcap is not installed"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
					bool flag = dialogResult == DialogResult.Yes;
					if (flag)
					{
						FileInfo fileInfo = new FileInfo(Assembly.GetExecutingAssembly().Location);
						DirectoryInfo directoryInfo = new DirectoryInfo(fileInfo.DirectoryName);
						FileInfo[] files = directoryInfo.GetFiles("WinPcap*.exe");
						// The installer runs only when exactly one file matches WinPcap*.exe; zero
						// or several matches install nothing.
						bool flag2 = files.Length == 1;
						if (flag2)
						{
							Process installerProcess = Process.Start(files.First<FileInfo>().FullName);
							if (installerProcess != null)
							{
								// Waits for the installer to finish, which blocks the UI thread
								// until then.
								installerProcess.WaitForExit();
							}
						}
					}
					// The value -1 means ask once: after this prompt the setting becomes 0 and the
					// menu check is cleared, so the prompt does not appear again.
					bool flag3 = Settings.Default.CheckWinPcap == -1;
					if (flag3)
					{
						Settings.Default.CheckWinPcap = 0;
						Settings.Default.Save();
						this.checkWinPcapOnStartToolStripMenuItem.Checked = false;
					}
				}
			}
		}

		private void UpdateColumnsDropdownMenu()
		{
			this.toolStripMenuItem_Columns.DropDownItems.Clear();
			// This subscribes again on every call, so repeated calls add duplicate Closing
			// handlers.
			this.toolStripMenuItem_Columns.DropDown.Closing += new ToolStripDropDownClosingEventHandler(this.DropDown_Closing);
			// HiddenColumns holds comma-separated column indexes, e.g. "2,5" hides the third and
			// sixth columns.
			List<string> list = Settings.Default.HiddenColumns.Split(new char[]
			{
				','
			}).ToList<string>();
			int num = 0;
			foreach (ColumnHeader columnHeader in this._listView.Columns.OfType<ColumnHeader>())
			{
				ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem(columnHeader.Text)
				{
					Tag = columnHeader,
					Checked = !list.Contains(num.ToString()),
					CheckOnClick = true
				};
				toolStripMenuItem.Click += new EventHandler(this.Item_Click);
				this.toolStripMenuItem_Columns.DropDownItems.Add(toolStripMenuItem);
				num++;
			}
		}

		/// <summary>
		/// Shows or hides a column; a hidden column is given width 0 rather than being removed, so
		/// column indexes stay stable.
		/// </summary>
		private void Item_Click(object sender, EventArgs e)
		{
			ToolStripMenuItem menu;
			if (sender != null && (menu = (sender as ToolStripMenuItem)) != null)
			{
				ColumnHeader header;
				if ((header = (menu.Tag as ColumnHeader)) != null)
				{
					// The column index is found by header text, so two columns with the same text
					// resolve to the first one.
					int num = Array.FindIndex(this._listView.Columns.OfType<ColumnHeader>().ToArray<ColumnHeader>(), (ColumnHeader x) => x.Text.Equals(header.Text));
					if (menu.Checked)
					{
						this._listView.AutoResizeColumn(num, ColumnHeaderAutoResizeStyle.ColumnContent);
						// After auto-sizing, 10 pixels are added with a minimum width of 50.
						header.Width = Math.Max(50, header.Width + 10);
						this.RemoveHiddenColumnSetting(num);
					}
					else
					{
						this.AddHiddenColumnSetting(num);
						header.Width = 0;
					}
				}
			}
		}

		private void AddHiddenColumnSetting(int column)
		{
			List<string> list = Settings.Default.HiddenColumns.Split(new char[]
			{
				','
			}).ToList<string>();
			// Duplicates are not added, so each index is stored at most once.
			bool flag = list.Any((string x) => x.Equals(column.ToString()));
			if (!flag)
			{
				list.Add(column.ToString());
				Settings.Default.HiddenColumns = string.Join(",", list);
				Settings.Default.Save();
			}
		}

		private void RemoveHiddenColumnSetting(int column)
		{
			List<string> list = Settings.Default.HiddenColumns.Split(new char[]
			{
				','
			}).ToList<string>();
			bool flag = !list.Any((string x) => x.Equals(column.ToString()));
			if (!flag)
			{
				list.Remove(column.ToString());
				Settings.Default.HiddenColumns = string.Join(",", list);
				Settings.Default.Save();
			}
		}

		/// <summary>
		/// Keeps the column menu open after an item is clicked so several columns can be toggled in
		/// turn.
		/// </summary>
		private void DropDown_Closing(object sender, ToolStripDropDownClosingEventArgs e)
		{
			bool flag = e.CloseReason == ToolStripDropDownCloseReason.ItemClicked;
			if (flag)
			{
				e.Cancel = true;
			}
		}

		public void IpAddressToolUiLoad()
		{
			this.InitializeListView();
			// Language id 7 selects German; any other id selects English.
			bool flag = this._ipatHelpers._languageId == (int)LanguageIds.German;
			if (flag)
			{
				this.ButGermanClick();
			}
			else
			{
				this.ButEnglishClick();
			}
			this.CheckFirewallSettings();
			this.SetFeatureEnableState();
			this.ActiveControl = this._listView;
			this.CheckButtons();
			this.AdjustIpatWindowWidth(false);
			SetDoubleBuffered(this._listView);
			this._activePlcConnectionForm = new ActivePlcConnectionForm();
			this._mainFormInitialized = true;
		}

		private void StartAutoScan()
		{
			// An auto scan runs only when enabled at startup and no scan is already running.
			bool flag = this._autoScanAfterStartup && !this._isScanning;
			if (flag)
			{
				this._autoScanRunning = true;
				this.SearchForDevices();
			}
		}

		/// <summary>
		/// The width is applied only when autoSize is false; calls from other threads are
		/// marshalled to the UI thread.
		/// </summary>
		private void SetTextOfToolStripStatusLabel(string text, Color colorOfText, bool autoSize = true, int width = 270)
		{
			bool invokeRequired = base.InvokeRequired;
			if (invokeRequired)
			{
				base.Invoke(new MethodInvoker(delegate
				{
					this.SetTextOfToolStripStatusLabel(text, colorOfText, autoSize, width);
				}));
			}
			else
			{
				this.ToolStripStatusLabel_Status.AutoSize = autoSize;
				bool flag = !autoSize;
				if (flag)
				{
					this.ToolStripStatusLabel_Status.Width = width;
				}
				this.ToolStripStatusLabel_Status.ForeColor = colorOfText;
				this.ToolStripStatusLabel_Status.Text = text;
			}
		}

		private void UpdateStatusLabel()
		{
			bool invokeRequired = base.InvokeRequired;
			if (invokeRequired)
			{
				base.Invoke(new MethodInvoker(this.UpdateStatusLabel));
			}
			else
			{
				// While the network card warning is showing, the device count does not overwrite
				// it.
				bool flag = !this._winPcapWarningActive;
				if (flag)
				{
					string text;
					bool flag2 = this._listView.Items.Count > 0;
					if (flag2)
					{
						text = this._ipatHelpers.GetTranslation("Found ") + this._listView.Items.Count;
						bool flag3 = this._listView.Items.Count == 1;
						if (flag3)
						{
							text += this._ipatHelpers.GetTranslation(" Device.");
						}
						else
						{
							text += this._ipatHelpers.GetTranslation(" Devices.");
						}
					}
					else
					{
						text = this._ipatHelpers.GetTranslation("Press \"Search\"... button to detect devices.");
					}
					this.SetTextOfToolStripStatusLabel(text, Color.Black, true, 270);
				}
			}
		}

		/// <summary>
		/// Width is the larger of all list columns plus 50 and all counted toolbar items plus 40;
		/// with growthOnly set, the window only grows.
		/// </summary>
		private void AdjustIpatWindowWidth(bool growthOnly = false)
		{
			int num = 40;
			foreach (ToolStripItem toolStripItem in this.toolStripMenu.Items)
			{
				// Items marked "OnlyShowInExpertMode" are counted in expert mode even when hidden
				// and disabled.
				bool flag = toolStripItem.Enabled || toolStripItem.Visible || ((string)toolStripItem.Tag == "OnlyShowInExpertMode" && this._expertMode);
				if (flag)
				{
					num += toolStripItem.Width;
				}
			}
			int num2 = Math.Max(this.WidthOfAllListViewColumns(this._listView) + 50, num);
			bool flag2 = !growthOnly || num2 > base.Width;
			if (flag2)
			{
				base.Width = num2;
			}
		}

		private void ReportDcpStatusCallback(List<DcpStatus> errorMessagesList)
		{
			bool invokeRequired = base.InvokeRequired;
			if (invokeRequired)
			{
				base.Invoke(new MethodInvoker(delegate
				{
					this.ReportDcpStatusCallback(errorMessagesList);
				}));
				return;
			}
			// Only entries with severity Error go into the message box; the card-opening failures
			// below go to the status label.
			IEnumerable<string> source = from x in errorMessagesList
			where x.Severity == StatusSeverity.Error
			select x.Message;
			string text = string.Join(Environment.NewLine, source);
			bool flag = !string.IsNullOrEmpty(text);
			if (flag)
			{
				this.ShowMessageBox(text, MessageBoxIcon.Hand);
			}
			List<string> list = (from x in errorMessagesList
			where x.Id == "OpeningNetworkCardFailed"
			select x.Message).ToList<string>();
			string text2 = string.Format("{0} {1}", this._ipatHelpers.GetTranslation("Opening network card(s) failed:"), string.Join(", ", list));
			bool flag2 = list.Any<string>();
			if (flag2)
			{
				// This flag keeps later status updates from replacing the card failure message.
				this._winPcapWarningActive = true;
				this.SetTextOfToolStripStatusLabel(text2, Color.Black, true, 270);
			}
		}
	}
}
