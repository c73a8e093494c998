/*
 * Runs the form's device commands: login checks, logout, DHCP list import and server toggling, the
 * edit dialog, wink, factory reset, opening a device web page and shutdown. Most commands take a
 * device MAC address and ask _ipatDeviceManager for the device IP and the local adapter IP. The
 * adapter IP is the key for the per-adapter Argee or IBTP communication object, or it is passed
 * straight to _dcpCommunication. Multi-device commands loop over _macListOfSelectedDevices, and
 * the login and protocol-info commands do nothing while _macOfSelectedDevice is null. Results
 * reach the user through ShowMessageBox and the log, and local device records are refreshed by
 * handing new IpatDevice objects to the device manager.
 */
using Microsoft.Win32;
using NetFwTypeLib;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using log4net;
using Brarivik.Argee;
using Brarivik.Argee.ProgramDownload;
using Brarivik.Common.Logging;
using Brarivik.Common.Types;
using Brarivik.Protocols.Dcp;
using Brarivik.Protocols.Dcp.Entities;
using Brarivik.Protocols.Ibtp;
using Brarivik.ServiceTool.Properties;

namespace Brarivik.ServiceTool
{
	public partial class ServiceToolUi : Form
	{
		/// <summary>
		/// One list view column. Id is compared with _listViewColumnSorter.SortColumn, and the
		/// instances are kept in _columns under a string key such as "name".
		/// </summary>
		private class ColumnDefinition
		{
			public int Id
			{
				get;
				set;
			}

			public string Label
			{
				get;
				set;
			}

			public string Key
			{
				get;
				set;
			}

			public string TextId
			{
				get;
				set;
			}

			public int TextWidth
			{
				get;
				set;
			}
		}

		/// <summary>
		/// Looks up the Argee communication object registered for the adapter that reaches the
		/// selected device, then logs the login-check result and shows it in a message box.
		/// </summary>
		private void ReadLoginStatus()
		{
			if (this._macOfSelectedDevice != null)
			{
				IPAddress networkAdapterIp_ForSelectedDevice = this._ipatDeviceManager.GetNetworkAdapterIp(this._macOfSelectedDevice, true, false);
				ArgeeCommunication argeeCommunication = this._argeeCommunicationManager.ArgeeCommunications[networkAdapterIp_ForSelectedDevice];
				IPAddress targetIp = this._ipatDeviceManager.GetIpAddress(this._macOfSelectedDevice, true, false);
				argeeCommunication.TryIsLoginValid(this._macOfSelectedDevice, targetIp, out ArgeeCommunication.TryIsLoginValidResult tryIsLoginValidResult);
				ServiceToolUi.log.Debug("IsLoginValid = " + tryIsLoginValidResult);
				this.ShowMessageBox("IsLoginValid = " + tryIsLoginValidResult, MessageBoxIcon.Hand);
			}
		}

		/// <summary>
		/// The password handler is attached only around TryToLogIn and removed right after it, so
		/// this communication object routes password requests to this form only during this one
		/// login.
		/// </summary>
		private void LogIntoDevice()
		{
			if (this._macOfSelectedDevice != null)
			{
				IPAddress networkAdapterIp_ForSelectedDevice = this._ipatDeviceManager.GetNetworkAdapterIp(this._macOfSelectedDevice, true, false);
				ArgeeCommunication argeeCommunication = this._argeeCommunicationManager.ArgeeCommunications[networkAdapterIp_ForSelectedDevice];
				IPAddress targetIp = this._ipatDeviceManager.GetIpAddress(this._macOfSelectedDevice, true, false);
				argeeCommunication.NeedPasswordForArgeeDeviceEventHandler += this.AskForPassword;
				ArgeeCommunication.TryToLoginResult result = argeeCommunication.TryToLogIn(this._macOfSelectedDevice, targetIp, 3);
				argeeCommunication.NeedPasswordForArgeeDeviceEventHandler -= this.AskForPassword;
				this.ShowMessageBox(result.ToString(), MessageBoxIcon.Hand);
			}
		}

		/// <summary>
		/// Row layout is MAC, IP, subnet mask, gateway, read by column position. Colons are removed
		/// from the MAC first, so "00:1A:2B:3C:4D:5E" is parsed as "001A2B3C4D5E".
		/// </summary>
		private void ImportDhcpServerList(string filename)
		{
			try
			{
				DataTable csvData = this._ipatHelpers.GetDataTableFromCsvFile(filename);
				// The file name is kept before any row is parsed, so it is recorded even when a
				// later row makes the import fail.
				this._dhcpServerListImportLastFilename = filename;
				foreach (DataRow row in csvData.Rows)
				{
					PhysicalAddress macAddress = PhysicalAddress.Parse(row[0].ToString().Replace(":", "").Trim());
					IPAddress ipAddress = IPAddress.Parse(row[1].ToString().Trim());
					IPAddress subnetMask = IPAddress.Parse(row[2].ToString().Trim());
					IPAddress gateway = IPAddress.Parse(row[3].ToString().Trim());
					// Rows are assigned one at a time, so rows before a failing row have already
					// been passed to the server when the catch block stops it.
					this._dhcpServer.AssignIpData(macAddress, ipAddress, subnetMask, gateway);
				}
			}
			catch
			{
				this.ShowMessageBox("Failed to import assignment list for DHCP server. Server will be stopped and assigment list cleared.", MessageBoxIcon.Hand);
				ServiceToolUi.log.Warn("Failed to import assignment list for DHCP server. Server will be stopped and assigment list cleared.");
				this._dhcpServer.Stop();
			}
		}

		/// <summary>
		/// Acts on every selected device rather than only _macOfSelectedDevice. For each one it
		/// sends a login request whose source-IP argument is a new 8-character random string.
		/// </summary>
		private void LogoutOfDevice()
		{
			foreach (PhysicalAddress macOfDevice in this._macListOfSelectedDevices)
			{
				IPAddress networkAdapterIp_ForSelectedDevice = this._ipatDeviceManager.GetNetworkAdapterIp(macOfDevice, true, false);
				ArgeeCommunication argeeCommunication = this._argeeCommunicationManager.ArgeeCommunications[networkAdapterIp_ForSelectedDevice];
				IPAddress address = this._ipatDeviceManager.GetIpAddress(macOfDevice, true, false);
				string sourceIp = this.RandomString(8);
				argeeCommunication.SendLoginRequest(macOfDevice, address, sourceIp);
			}
		}

		/// <summary>
		/// Shows two answers from the device manager: whether protocols are active and which
		/// protocol flags are set.
		/// </summary>
		private void ShowActiveProtocols()
		{
			if (this._macOfSelectedDevice != null)
			{
				bool hasActiveProtocols = this._ipatDeviceManager.GetHasActiveProtocols(this._macOfSelectedDevice);
				CommonEnums.ActiveProtocolsType activeProtocols = this._ipatDeviceManager.GetActiveProtocols(this._macOfSelectedDevice);
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.Append("Protocols active: ");
				stringBuilder.Append(hasActiveProtocols.ToString());
				stringBuilder.AppendLine("");
				stringBuilder.AppendLine(activeProtocols.ToString());
				ServiceToolUi.log.Debug(stringBuilder.ToString());
				this.ShowMessageBox(stringBuilder.ToString(), MessageBoxIcon.Hand);
			}
		}

		/// <summary>
		/// Gates the edit dialog behind three checks, in this order: every selected device must
		/// answer, the user must allow changes while protocol connections are active, and the
		/// device-specific warning must be accepted.
		/// </summary>
		public void ShowEditForm()
		{
			// Called from another thread, this re-enters itself on the UI thread through Invoke
			// and returns, so the dialog is always shown by the UI thread.
			if (base.InvokeRequired)
			{
				base.Invoke(new MethodInvoker(delegate
				{
					this.ShowEditForm();
				}));
				return;
			}
			// Works on a copy of the selection, so the active-protocol check is not affected if
			// the selection list changes meanwhile.
			List<PhysicalAddress> macList = this.CopyMacAddressList(this._macListOfSelectedDevices);
			List<IPAddress> addressesOfProtocolTypesActive;
			this.CheckDevicesForActiveProtocols(macList, out addressesOfProtocolTypesActive);
			List<PhysicalAddress> macAddressesOfSelectedDevicesNotAnswering = this.MacAddressesOfSelectedDevicesNotAnswering;
			bool anyDeviceNotAnswering = macAddressesOfSelectedDevicesNotAnswering.Count > 0;
			if (anyDeviceNotAnswering)
			{
				this.ShowDeviceDidNotAnswerMessage(macAddressesOfSelectedDevicesNotAnswering);
			}
			else
			{
				bool permissionGranted = this.AskForPermissionToMakeChangesWhilePlcConnection(addressesOfProtocolTypesActive);
				if (permissionGranted)
				{
					string ipConfigurationChangeWarning = this._ipatDeviceManager.GetIpConfigurationChangeWarning(this._macOfSelectedDevice);
					if (this.CheckAndShowWarningMessageBox(ipConfigurationChangeWarning))
					{
						this.CheckButtons();
						bool editIpPossible = this.IsEditIpPossible();
						this._editForm.InitEditForm(this.GetIpConfigurationsOfSelectedDevices(), this._ipatDeviceManager.GetAllIpAddresses(), this._ipatDeviceManager.GetAllSubNetMasks(), this._ipatDeviceManager.GetAllGatewayAddresses(), this._ipatDeviceManager.GetAllNames(), editIpPossible);
						this._editForm.StartPosition = FormStartPosition.CenterParent;
						DialogResult dialogResult = this._editForm.ShowDialog(this);
						if (dialogResult == DialogResult.OK)
						{
							if (this._editForm.IsIpConfigurationChanged)
							{
								foreach (IpConfigurationDevice ipConfigurationDevice in this._editForm.ChangedIpConfigurationList)
								{
									// Each changed device is configured in turn with a 100 ms
									// pause between devices. The list is refreshed and re-sorted
									// once, after all devices are done.
									this.SetIpConfiguration(ipConfigurationDevice.Identifier, ipConfigurationDevice.MacAddress, ipConfigurationDevice.IpAddress, ipConfigurationDevice.SubNetMask, ipConfigurationDevice.Gateway, this._editForm.PermanentChangeSelected);
									Thread.Sleep(100);
								}
								this.UpdateAllListViewItems();
								this.SortListView();
							}
							// A name change is applied only to _macOfSelectedDevice and only when
							// it is a DCP device with a non-null new name. Otherwise nameSet stays
							// false and nothing is recorded.
							if (this._editForm.IsNameChanged)
							{
								bool nameSet = false;
								if (this._ipatDeviceManager.GetIsDcpDevice(this._macOfSelectedDevice))
								{
									if (this._editForm.NewName != null)
									{
										nameSet = this._dcpCommunication.SetName(this._ipatDeviceManager.GetNetworkAdapterIp(this._macOfSelectedDevice, false, true), this._macOfSelectedDevice, this._editForm.NewName, true);
									}
								}
								if (nameSet)
								{
									// The local record gets the new name only after the device
									// confirmed SetName. The list is re-sorted only when it is
									// currently sorted by the name column.
									IpatDevice newDevice = new IpatDevice
									{
										Identifier = this._macOfSelectedDevice,
										MacAddress = this._macOfSelectedDevice,
										Name = this._editForm.NewName,
										IsDcpDevice = true
									};
									this._ipatDeviceManager.Add(newDevice);
									if (this._listViewColumnSorter.SortColumn == this._columns["name"].Id)
									{
										this._listView.Sort();
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns true if at least one wink was sent. IBTP devices are skipped when they are in
		/// the not-answering list. DCP devices are winked regardless of that list, and their failed
		/// sends are collected separately.
		/// </summary>
		public bool SendWink()
		{
			bool result = false;
			List<PhysicalAddress> macAddressesOfFailedWinks = new List<PhysicalAddress>();
			List<PhysicalAddress> macAddressesOfSelectedDevicesNotAnswering = this.MacAddressesOfSelectedDevicesNotAnswering;
			foreach (PhysicalAddress macAddress in this._macListOfSelectedDevices)
			{
				if (this._ipatDeviceManager.GetIsIbtpDevice(macAddress))
				{
					IPAddress ipAddress = this._ipatDeviceManager.GetIpAddress(macAddress);
					IPAddress networkAdapterIp_ForSelectedDevice = this._ipatDeviceManager.GetNetworkAdapterIp(macAddress, true, false);
					if (!macAddressesOfSelectedDevicesNotAnswering.Contains(macAddress))
					{
						this._ibtpCommunicationManager.IbtpCommunications[networkAdapterIp_ForSelectedDevice].Wink(macAddress, ipAddress);
						result = true;
					}
				}
				else
				{
					if (this._ipatDeviceManager.GetIsDcpDevice(macAddress))
					{
						if (!this._dcpCommunication.Wink(this._ipatDeviceManager.GetNetworkAdapterIp(macAddress, false, true), macAddress))
						{
							macAddressesOfFailedWinks.Add(macAddress);
						}
						else
						{
							result = true;
						}
						ServiceToolUi.log.Debug("Send wink command via DCP to" + macAddress);
					}
				}
			}
			// Either kind of failure turns off the wink timer, the toggle button and the icon
			// before telling the user, so a repeating wink stops after a failure.
			if (macAddressesOfFailedWinks.Count > 0)
			{
				this.TimerWink.Enabled = false;
				this.ButtonWink.Checked = false;
				this.SetWinkIcon(false);
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.AppendLine(this._ipatHelpers.GetTranslation("Wink failed for the following device(s):"));
				stringBuilder.AppendLine(this.ReturnNumberedListOfDevicesWithMacAndIp(macAddressesOfFailedWinks));
				this.ShowMessageBox(stringBuilder.ToString(), MessageBoxIcon.Hand);
			}
			if (macAddressesOfSelectedDevicesNotAnswering.Count > 0)
			{
				this.TimerWink.Enabled = false;
				this.ButtonWink.Checked = false;
				this.SetWinkIcon(false);
				this.ShowDeviceDidNotAnswerMessage(macAddressesOfSelectedDevicesNotAnswering);
			}
			return result;
		}

		/// <summary>
		/// Winks beep networks through their master devices. A selected slave is replaced by its
		/// master, duplicates are removed, and one UDP frame is sent per master that is not in the
		/// not-answering list. Returns true if any frame was sent.
		/// </summary>
		public bool SendBeepNetworkWink()
		{
			bool result = false;
			List<PhysicalAddress> macAddressesOfSelectedDevicesNotAnswering = this.MacAddressesOfSelectedDevicesNotAnswering;
			// One frame object is reused for all masters. Only its Mac field changes per send
			// before it is converted to bytes.
			IbtpFrame ibtpFrame = new IbtpFrame();
			ibtpFrame.Ver = 4;
			ibtpFrame.GomUid = new byte[]
			{
				0,
				90,
				0,
				22
			};
			ibtpFrame.Cmd = 13;
			List<PhysicalAddress> masterMacAddresses = new List<PhysicalAddress>();
			foreach (PhysicalAddress macAddress in this._macListOfSelectedDevices)
			{
				if (this._ipatDeviceManager.GetIsBeepMasterDevice(macAddress))
				{
					masterMacAddresses.Add(macAddress);
				}
				else
				{
					if (this._ipatDeviceManager.GetIsBeepSlaveDevice(macAddress))
					{
						masterMacAddresses.Add(this._ipatDeviceManager.GetBeepMasterMacAddressFromSlave(macAddress));
					}
				}
			}
			// Distinct relies on PhysicalAddress value equality, so a master selected directly and
			// also reached through two of its slaves gets just one frame.
			masterMacAddresses = masterMacAddresses.Distinct().ToList();
			foreach (PhysicalAddress masterMacAddress in masterMacAddresses)
			{
				if (this._ipatDeviceManager.GetIsBeepDevice(masterMacAddress))
				{
					IPAddress ipAddress = this._ipatDeviceManager.GetIpAddress(masterMacAddress);
					IPAddress networkAdapterIp_ForSelectedDevice = this._ipatDeviceManager.GetNetworkAdapterIp(masterMacAddress, true, false);
					if (!macAddressesOfSelectedDevicesNotAnswering.Contains(masterMacAddress))
					{
						ibtpFrame.Mac = masterMacAddress.GetAddressBytes();
						IbtpFrameConverter ibtpFrameConverter = new IbtpFrameConverter();
						byte[] data = ibtpFrameConverter.ConvertIbtpFrameToByteArray(ibtpFrame);
						this._ibtpCommunicationManager.IbtpCommunications[networkAdapterIp_ForSelectedDevice].SendDataViaUdp(data, ipAddress);
						result = true;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// The shutdown flag is set first, then all four scan schedulers are stopped before the
		/// DHCP server, scanning state and network cards are closed. Settings are saved last.
		/// </summary>
		private void DoClose()
		{
			this._ipatIsShuttingDown = true;
			this._mtxpScanScheduler.StopProcessing();
			this._argeeScanScheduler.StopProcessing();
			this._beepScanScheduler.StopProcessing();
			this._ibtpScanScheduler.StopProcessing();
			if (this._dhcpServer != null)
			{
				// The new-device handler is detached before Stop, so the stopping server no longer
				// reports devices to a form that is closing.
				this._dhcpServer.FoundNewDhcpDeviceEventHandler -= this.FoundNewDhcpDevice;
				this._dhcpServer.Stop();
			}
			this.ScanningFinished(false);
			this._dcpCommunication.CloseAllNetworkCards();
			SaveSettings();
		}

		/// <summary>
		/// Returns true unless the product's registry entry has a Release value that is exactly
		/// "RELEASE". A missing key or value also gives true.
		/// </summary>
		private bool IsMusterkennzeichnungNecessary()
		{
			bool result = false;
			string productGuid = "EEC6534D-C438-4826-A473-BCB39EF6F911";
			string release = Convert.ToString(Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Brarivik\\Products\\" + productGuid, "Release", ""));
			if (release != "RELEASE")
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Toggles the DHCP server. A detected foreign DHCP server only produces a warning and the
		/// start still goes ahead. Stop is called before Start so any earlier binding is released.
		/// CheckButtons runs after either branch.
		/// </summary>
		public void ButtonDhcpClick()
		{
			if (!this._isDhcpServerActive)
			{
				this._dhcpForm.StartPosition = FormStartPosition.CenterParent;
				this._dhcpForm.ShowInTaskbar = false;
				DialogResult dialogResult = this._dhcpForm.ShowDialog(this);
				if (dialogResult == DialogResult.OK && this._dhcpForm.StartDhcpServer)
				{
					if (this._dhcpServer.IsAnotherDhcpServerPresent(IPAddress.Parse(this._dhcpForm.GetSelectedNetworkAdapterIp())))
					{
						this.ShowErrorMessages(this, new ErrorMessagesEventArgs(new List<string>
						{
							"Warning: There seems to be another DHCP server in the network."
						}));
					}
					this._dhcpServer.Stop();
					// Start returning false is reported as a port problem, and _isDhcpServerActive
					// stays false.
					if (this._dhcpServer.Start(this._dhcpForm.GetSelectedNetworkAdapterIp(), this._dhcpForm.LeaseTime))
					{
						this._isDhcpServerActive = true;
						this.SetTextOfToolStripStatusLabel(this._ipatHelpers.GetTranslation("Wait for devices to be found via DHCP. Then select device and assign IP address with \"Change (F2)\"."), Color.Red, true, 270);
						this.UpdateDhcpButton();
						ServiceToolUi.log.Debug("DHCP Server started");
					}
					else
					{
						this.ShowErrorMessages(this, new ErrorMessagesEventArgs(new List<string>
						{
							"One or both of the needed local ports (67 & 68) are not available. Is another DHCP server already running?"
						}));
					}
				}
			}
			else
			{
				this._dhcpServer.Stop();
				this._isDhcpServerActive = false;
				this.UpdateStatusLabel();
				this.UpdateDhcpButton();
				ServiceToolUi.log.Debug("DHCP Server stopped");
			}
			this.CheckButtons();
		}

		/// <summary>
		/// The warning and the confirmation question are each asked once for the whole selection,
		/// then every selected device is reset. List redraws are suspended for the whole loop.
		/// </summary>
		public void ButtonLegacyFactoryResetClick()
		{
			string legacyFactoryResetWarning = this._ipatDeviceManager.GetLegacyFactoryResetWarning(this._macOfSelectedDevice);
			if (this.CheckAndShowWarningMessageBox(legacyFactoryResetWarning))
			{
				DialogResult dialogResult = this.ShowMessageBoxWithYesNoQuestion(this._ipatHelpers.GetTranslation("Reset the device to factory settings?"));
				if (dialogResult == DialogResult.Yes)
				{
					this._listView.BeginUpdate();
					foreach (PhysicalAddress macAddress in this._macListOfSelectedDevices)
					{
						bool resetSent = false;
						IPAddress ipAddress = this._ipatDeviceManager.GetIpAddress(macAddress);
						// With _checkFunctionAvailability off, the support check is skipped. DCP
						// is tried before IBTP, and a device that is neither gets no reset.
						if (!this._checkFunctionAvailability || this._ipatDeviceManager.GetSupportsLegacyFactoryReset(macAddress))
						{
							if (this._ipatDeviceManager.GetIsDcpDevice(macAddress))
							{
								resetSent = this._dcpCommunication.FactoryReset(this._ipatDeviceManager.GetNetworkAdapterIp(macAddress, false, true), macAddress);
								ServiceToolUi.log.Debug("Send factory reset via DCP to" + macAddress);
							}
							else
							{
								if (this._ipatDeviceManager.GetIsIbtpDevice(macAddress))
								{
									this._ibtpCommunicationManager.IbtpCommunications[this._ipatDeviceManager.GetNetworkAdapterIp(macAddress, true, false)].LegacyFactoryReset(macAddress, ipAddress);
									ServiceToolUi.log.Debug("Send factory reset via IBTP to" + macAddress);
									resetSent = true;
								}
							}
						}
						if (resetSent)
						{
							IPAddress resetIpAddress;
							IPAddress subNetMask;
							bool isDcpDevice = this._ipatDeviceManager.GetIsDcpDevice(macAddress);
							if (isDcpDevice)
							{
								resetIpAddress = IPAddress.Parse("0.0.0.0");
								subNetMask = IPAddress.Parse("0.0.0.0");
							}
							else
							{
								resetIpAddress = IPAddress.Parse("192.168.1.254");
								subNetMask = IPAddress.Parse("255.255.255.0");
							}
							int? mode = this._ipatDeviceManager.GetMode(macAddress);
							if (mode.HasValue && mode.Value >= 1 && mode.Value <= 254)
							{
								resetIpAddress = IPAddress.Parse("192.168.1." + ipAddress.GetAddressBytes()[3]);
							}
							IpatDevice newDevice = new IpatDevice
							{
								Identifier = macAddress,
								MacAddress = macAddress,
								Name = "",
								IpAddress = resetIpAddress,
								SubNetMask = subNetMask,
								NetworkAdapterIp = IPAddress.Parse("0.0.0.0"),
								IsDcpDevice = isDcpDevice
							};
							this._ipatDeviceManager.Add(newDevice);
						}
					}
					this._listView.EndUpdate();
				}
			}
		}

		/// <summary>
		/// A non-empty web server address takes precedence over editing. The edit form opens only
		/// if its toolbar button is enabled.
		/// </summary>
		public void ListViewDoubleClick()
		{
			if (!string.IsNullOrEmpty(this._webserverIpAddressString))
			{
				this.TryToLaunchWebserver(this._webserverIpAddressString, this._macOfSelectedDevice);
			}
			else
			{
				if (this.ButtonEdit.Enabled)
				{
					this.ShowEditForm();
				}
			}
		}

		private void TryToLaunchWebserver(string deviceIpAddressString, PhysicalAddress macOfDevice)
		{
			if (this._ipatDeviceManager.GetHasIpConflict(macOfDevice))
			{
				MessageBox.Show(this._ipatHelpers.GetTranslation("The website of the device cannot be opened. Current device has an IP conflict!"), this._ipatHelpers.GetTranslation("IP conflict"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
			else
			{
				if (!this.PingHost(deviceIpAddressString))
				{
					ServiceToolUi.log.Info("Ping to " + deviceIpAddressString + " failed.");
					new DeviceNotReachableForm(this)
					{
						StartPosition = FormStartPosition.CenterParent,
						ShowInTaskbar = false
					}.ShowDialog(this);
				}
				else
				{
					Process.Start("http://" + deviceIpAddressString);
				}
			}
		}

		/// <summary>
		/// A single ping with a 700 ms timeout. Any exception is logged and gives false, and the
		/// Ping object is disposed on every path.
		/// </summary>
		public bool PingHost(string nameOrAddress)
		{
			bool result = false;
			Ping ping = new Ping();
			try
			{
				PingReply pingReply = ping.Send(nameOrAddress, 700);
				if (pingReply != null)
				{
					result = (pingReply.Status == IPStatus.Success);
				}
			}
			catch (Exception ex)
			{
				ServiceToolUi.log.Warn("Ping failed");
				ServiceToolUi.log.Warn(ex.ToString());
			}
			finally
			{
				ping.Dispose();
			}
			return result;
		}

		/// <summary>
		/// Reads and writes the application setting directly. The setter does not call Save.
		/// </summary>
		public bool LogTimeCriticalParts
		{
			get
			{
				return Settings.Default.LogTimeCriticalParts;
			}
			set
			{
				Settings.Default.LogTimeCriticalParts = value;
			}
		}

		/// <summary>
		/// Reads and writes the application setting directly. The setter does not call Save.
		/// </summary>
		public bool OverrideExistingArgeePrograms
		{
			get
			{
				return Settings.Default.OverrideExistingArgeePrograms;
			}
			set
			{
				Settings.Default.OverrideExistingArgeePrograms = value;
			}
		}
	}
}
