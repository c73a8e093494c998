/*
 * Builds and initialises the main form: constructor, load sequence, WinPcap check and the status
 * bar. Column visibility is stored as a comma-separated list of column indexes in the
 * HiddenColumns setting. The Columns menu is built from that list, and clicking an item updates it
 * and saves it right away. Status-label writes may come from any thread and are marshalled to the
 * UI thread. DCP status callbacks can set _winPcapWarningActive, and UpdateStatusLabel then stops
 * overwriting the card-failure message.
 */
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
		private readonly string _firewallRuleName = "ObriTo";

		private readonly int _scanTime = 3000;

		/// <summary>
		/// Readonly only fixes the list instance. Its contents change with the selection.
		/// </summary>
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

		/// <summary>
		/// Column definitions by string key; ShowEditForm reads the "name" entry to compare with
		/// the sort column.
		/// </summary>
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
		/// CheckWinPcap set to 0 disables the prompt. -1 asks once and is then reset to 0, saved,
		/// and unchecked in the menu. Any other non-zero value asks on every check.
		/// </summary>
		private void CheckWinPcapInstalled()
		{
			if (!this._dcpCommunication.IsWinPcapInstalledCmd)
			{
				if (Settings.Default.CheckWinPcap != 0)
				{
					DialogResult dialogResult = MessageBox.Show(this._ipatHelpers.GetTranslation("ObriTo requires the component \"WinPcap\" to find devices via the DCP protocol (Profinet). This component is currently not installed. Do you want to install \"WinPcap\" now?"), this._ipatHelpers.GetTranslation("WinPcap is not installed"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
					if (dialogResult == DialogResult.Yes)
					{
						FileInfo fileInfo = new FileInfo(Assembly.GetExecutingAssembly().Location);
						DirectoryInfo directoryInfo = new DirectoryInfo(fileInfo.DirectoryName);
						// The installer starts only when exactly one WinPcap*.exe sits next to the
						// executable. The call waits for the installer to exit before continuing.
						FileInfo[] files = directoryInfo.GetFiles("WinPcap*.exe");
						if (files.Length == 1)
						{
							Process installerProcess = Process.Start(files.First().FullName);
							if (installerProcess != null)
							{
								installerProcess.WaitForExit();
							}
						}
					}
					if (Settings.Default.CheckWinPcap == -1)
					{
						Settings.Default.CheckWinPcap = 0;
						Settings.Default.Save();
						this.checkWinPcapOnStartToolStripMenuItem.Checked = false;
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds one checkable item per list view column. An item is checked when its position
		/// index is not in HiddenColumns; for example "2,5" leaves the third and sixth columns
		/// unchecked.
		/// </summary>
		private void UpdateColumnsDropdownMenu()
		{
			this.toolStripMenuItem_Columns.DropDownItems.Clear();
			this.toolStripMenuItem_Columns.DropDown.Closing += this.DropDown_Closing;
			List<string> hiddenColumns = Settings.Default.HiddenColumns.Split(',').ToList();
			int columnIndex = 0;
			foreach (ColumnHeader columnHeader in this._listView.Columns.OfType<ColumnHeader>())
			{
				ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem(columnHeader.Text)
				{
					Tag = columnHeader,
					Checked = !hiddenColumns.Contains(columnIndex.ToString()),
					CheckOnClick = true
				};
				toolStripMenuItem.Click += this.Item_Click;
				this.toolStripMenuItem_Columns.DropDownItems.Add(toolStripMenuItem);
				columnIndex++;
			}
		}

		/// <summary>
		/// The column index is found by header text, so it is the first column with that text.
		/// Showing a column auto-sizes it to its content and adds 10, with a minimum of 50: content
		/// 30 gives 50, content 80 gives 90. Hiding a column sets its width to 0 and records its
		/// index.
		/// </summary>
		private void Item_Click(object sender, EventArgs e)
		{
			ToolStripMenuItem menu;
			if (sender != null && (menu = (sender as ToolStripMenuItem)) != null)
			{
				ColumnHeader header;
				if ((header = (menu.Tag as ColumnHeader)) != null)
				{
					int columnIndex = Array.FindIndex(this._listView.Columns.OfType<ColumnHeader>().ToArray(), x => x.Text.Equals(header.Text));
					if (menu.Checked)
					{
						this._listView.AutoResizeColumn(columnIndex, ColumnHeaderAutoResizeStyle.ColumnContent);
						header.Width = Math.Max(50, header.Width + 10);
						this.RemoveHiddenColumnSetting(columnIndex);
					}
					else
					{
						this.AddHiddenColumnSetting(columnIndex);
						header.Width = 0;
					}
				}
			}
		}

		/// <summary>
		/// Adds the index only if it is not already listed, so the setting has no duplicates. It is
		/// saved immediately.
		/// </summary>
		private void AddHiddenColumnSetting(int column)
		{
			List<string> hiddenColumns = Settings.Default.HiddenColumns.Split(',').ToList();
			if (!hiddenColumns.Any(x => x.Equals(column.ToString())))
			{
				hiddenColumns.Add(column.ToString());
				Settings.Default.HiddenColumns = string.Join(",", hiddenColumns);
				Settings.Default.Save();
			}
		}

		/// <summary>
		/// Removes the index if it is listed and saves immediately. An unlisted index leaves the
		/// setting untouched.
		/// </summary>
		private void RemoveHiddenColumnSetting(int column)
		{
			List<string> hiddenColumns = Settings.Default.HiddenColumns.Split(',').ToList();
			if (hiddenColumns.Any(x => x.Equals(column.ToString())))
			{
				hiddenColumns.Remove(column.ToString());
				Settings.Default.HiddenColumns = string.Join(",", hiddenColumns);
				Settings.Default.Save();
			}
		}

		/// <summary>
		/// Keeps the Columns menu open after a click, so several columns can be toggled in one
		/// visit.
		/// </summary>
		private void DropDown_Closing(object sender, ToolStripDropDownClosingEventArgs e)
		{
			if (e.CloseReason == ToolStripDropDownCloseReason.ItemClicked)
			{
				e.Cancel = true;
			}
		}

		/// <summary>
		/// German is chosen only for the German language id, and every other id falls back to
		/// English. _mainFormInitialized is set last, after all setup steps.
		/// </summary>
		public void IpAddressToolUiLoad()
		{
			this.InitializeListView();
			if (this._ipatHelpers._languageId == (int)LanguageIds.German)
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

		/// <summary>
		/// Starts a search only when auto-scan is configured and no scan is already running.
		/// </summary>
		private void StartAutoScan()
		{
			if (this._autoScanAfterStartup && !this._isScanning)
			{
				this._autoScanRunning = true;
				this.SearchForDevices();
			}
		}

		/// <summary>
		/// The width is applied only when auto-size is off, because otherwise auto-size would
		/// override it.
		/// </summary>
		private void SetTextOfToolStripStatusLabel(string text, Color colorOfText, bool autoSize = true, int width = 270)
		{
			if (base.InvokeRequired)
			{
				base.Invoke(new MethodInvoker(delegate
				{
					this.SetTextOfToolStripStatusLabel(text, colorOfText, autoSize, width);
				}));
			}
			else
			{
				this.ToolStripStatusLabel_Status.AutoSize = autoSize;
				if (!autoSize)
				{
					this.ToolStripStatusLabel_Status.Width = width;
				}
				this.ToolStripStatusLabel_Status.ForeColor = colorOfText;
				this.ToolStripStatusLabel_Status.Text = text;
			}
		}

		private void UpdateStatusLabel()
		{
			if (base.InvokeRequired)
			{
				base.Invoke(new MethodInvoker(this.UpdateStatusLabel));
			}
			else
			{
				// While the WinPcap or card-failure warning is active, the device count is not
				// shown, so that message stays visible.
				if (!this._winPcapWarningActive)
				{
					string text;
					if (this._listView.Items.Count > 0)
					{
						text = this._ipatHelpers.GetTranslation("Found ") + this._listView.Items.Count;
						if (this._listView.Items.Count == 1)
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
		/// Width is the larger of the column total plus 50 and the toolbar sum plus 40. Columns of
		/// 600 and a toolbar of 500 give max(650, 540) = 650. With growthOnly the window is only
		/// widened, never narrowed.
		/// </summary>
		private void AdjustIpatWindowWidth(bool growthOnly = false)
		{
			int toolbarWidth = 40;
			foreach (ToolStripItem toolStripItem in this.toolStripMenu.Items)
			{
				// An item counts if it is enabled or visible, or if it is tagged for expert mode
				// while expert mode is on.
				if (toolStripItem.Enabled || toolStripItem.Visible || ((string)toolStripItem.Tag == "OnlyShowInExpertMode" && this._expertMode))
				{
					toolbarWidth += toolStripItem.Width;
				}
			}
			int newWidth = Math.Max(this.WidthOfAllListViewColumns(this._listView) + 50, toolbarWidth);
			if (!growthOnly || newWidth > base.Width)
			{
				base.Width = newWidth;
			}
		}

		/// <summary>
		/// Shows all Error-severity messages together in one box. Entries with the id
		/// "OpeningNetworkCardFailed" also go to the status bar and set the warning flag.
		/// </summary>
		private void ReportDcpStatusCallback(List<DcpStatus> errorMessagesList)
		{
			if (base.InvokeRequired)
			{
				base.Invoke(new MethodInvoker(delegate
				{
					this.ReportDcpStatusCallback(errorMessagesList);
				}));
				return;
			}
			IEnumerable<string> errorMessages = from x in errorMessagesList
			where x.Severity == StatusSeverity.Error
			select x.Message;
			string errorText = string.Join(Environment.NewLine, errorMessages);
			if (!string.IsNullOrEmpty(errorText))
			{
				this.ShowMessageBox(errorText, MessageBoxIcon.Hand);
			}
			List<string> failedCards = (from x in errorMessagesList
			where x.Id == "OpeningNetworkCardFailed"
			select x.Message).ToList();
			// The text is built every time but used only when at least one card failed.
			string statusText = string.Format("{0} {1}", this._ipatHelpers.GetTranslation("Opening network card(s) failed:"), string.Join(", ", failedCards));
			if (failedCards.Any())
			{
				this._winPcapWarningActive = true;
				this.SetTextOfToolStripStatusLabel(statusText, Color.Black, true, 270);
			}
		}
	}
}
