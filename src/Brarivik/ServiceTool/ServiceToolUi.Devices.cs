/*
 * Handles the devices in the service tool's main form. Discovery callbacks for MTXP, DCP, ARGEE,
 * BEEP and DHCP pass each found device to _ipatDeviceManager, and the other methods look devices
 * up there by MAC or identifier to get IP, adapter IP and capability flags. The Is...Possible
 * checks combine the current selection in _macListOfSelectedDevices with those flags, and setting
 * _checkFunctionAvailability to false turns them all on. Network reset, the EtherNet/IP tool and
 * the ARGEE lock change all run the same steps in order: check for active protocols, stop if a
 * selected device did not answer, then ask for PLC permission. Only after that do they send
 * requests through the per-adapter communication object, looked up by network adapter IP. BEEP
 * slave discovery waits and queries on separate threads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Brarivik.Argee;
using Brarivik.Common.Logging;
using Brarivik.EthernetIpTool;
using Brarivik.Protocols.Dcp;
using Brarivik.Protocols.Dcp.Entities;
using Brarivik.Protocols.Dhcp.Server;
using Brarivik.Protocols.Ibtp;
using Brarivik.Protocols.Mtxp.Scan;
using Brarivik.Common.Logging.Log4Net;
using Brarivik.Rfid.Hf.SetupTool;


namespace Brarivik.ServiceTool {
    public partial class ServiceToolUi : Form {

        /// <summary>
        /// Blocks the calling thread with two 100 ms sleeps. In DiscoveryBeepNetwork it runs on its
        /// own worker thread for that reason. The debug line is written only when
        /// LogTimeCriticalParts is set.
        /// </summary>
        private void StartBeepScanRequests(Brarivik.Features.BEEP.Communication.BeepCommunication beepCommunication, PhysicalAddress macAddress, IPAddress ipAddress) {
            if (LogTimeCriticalParts) {
                log.Debug($"Start BEEP Scan thread started for MAC = {macAddress}, IP = {ipAddress}");
            }
            // The return value is discarded. The call and the pause that follows come before the
            // operation mode query.
            beepCommunication.IsBeepAvalible(macAddress, ipAddress);
            Thread.Sleep(100);

            //try to contact the found device
            if (beepCommunication.TryGetBeepOperationMode(macAddress, ipAddress, out var result) &&
                result == Brarivik.Features.BEEP.Communication.BeepCommunication.TryGetBeepOperationModeResult.Master) {
                // A device is registered only when the mode query succeeds and returns Master. Any
                // other result, or a failed query, adds nothing for this device or its slaves.
                var master = new Brarivik.Features.BEEP.Communication.BeepDevice {
                    IsMaster = true,
                    MacAddress = macAddress
                };
                _ipatDeviceManager.Add(master);
                Thread.Sleep(100);
                // The bool result of TryGetSlaves is ignored, and the null check on slaves decides
                // whether to go on. Each slave's SlaveOrderId is its position in the returned
                // list, so the third slave gets 2. MasterMacAddress links it back to this master.
                beepCommunication.TryGetSlaves(macAddress, ipAddress, out var slaves);
                if (slaves != null) {
                    for (int s = 0; s < slaves.Count; s++) {
                        var slave = new Brarivik.Features.BEEP.Communication.BeepDevice {
                            IsSlave = true,
                            MasterMacAddress = macAddress,
                            SlaveOrderId = s,
                            MacAddress = slaves[s].MacAddress
                        };
                        _ipatDeviceManager.Add(slave);
                    }
                }
            }
        }


        /// <summary>
        /// Adds the MTXP device whatever the scan state is, and does not refresh
        /// _lastDeviceFoundDateTime, unlike the DCP, ARGEE and BEEP handlers. OnlineIdString and
        /// Version are logged only when present.
        /// </summary>
        public void FoundNewMtxpDevice(object sender, MtxpDeviceEventArgs args) {
            log.Debug("Mtxp device found.");
            log.Debug("IP = " + args.MtxpDevice.IpAddress);
            log.Debug("Device = " + args.MtxpDevice.Device);
            if (args.MtxpDevice.OnlineIdString != null) {
                log.Debug("OnlineIdString = " + args.MtxpDevice.OnlineIdString);
            }
            if (args.MtxpDevice.Version != null) {
                log.Debug("Version = " + args.MtxpDevice.Version);
            }
            _ipatDeviceManager.Add(args.MtxpDevice);
        }


        /// <summary>
        /// DCP results count only while _isScanning is set. Outside a scan the device is dropped
        /// and the last-found time stays unchanged.
        /// </summary>
        public void FoundNewDcpDevice(DcpDevice newDcpDevice) {
            if (_isScanning) {
                _lastDeviceFoundDateTime = DateTime.Now;
                log.Debug($"Found DCP device with MAC {newDcpDevice.MacAddress} and IP = {newDcpDevice.IpAddress}");
                _ipatDeviceManager.Add(newDcpDevice);
            }
        }


        /// <summary>
        /// Every ARGEE find moves _lastDeviceFoundDateTime to now before the device is added, with
        /// no _isScanning check.
        /// </summary>
        public void FoundNewArgeeDevice(object sender, ArgeeDeviceEventArgs args) {
            _lastDeviceFoundDateTime = DateTime.Now;
            log.Debug($"Found ARGEE device with MAC {args.ArgeeDevice.MacAddress} and IP = {args.ArgeeDevice.IpAddress}");
            _ipatDeviceManager.Add(args.ArgeeDevice);
        }


        /// <summary>
        /// Same as the ARGEE handler, for devices reported by the BEEP discovery event.
        /// </summary>
        public void FoundNewBeepDevice(object sender, Brarivik.Features.BEEP.Communication.BeepDeviceEventArgs args) {
            _lastDeviceFoundDateTime = DateTime.Now;
            log.Debug($"Found BEEP device with MAC {args.BeepDevice.MacAddress} and IP = {args.BeepDevice.IpAddress}");
            _ipatDeviceManager.Add(args.BeepDevice);
        }


        /// <summary>
        /// Builds a single log line and writes "NULL" for each missing IP, subnet mask or gateway.
        /// The device is then passed straight to the list view update, not to _ipatDeviceManager.
        /// </summary>
        private void FoundViewDevice(object sender, ViewDeviceFoundEventArgs e) {
            var s = "FoundViewDevice: MAC = ";
            s += e.ViewDevice.MacAddress;
            s += ", IP = ";
            if (e.ViewDevice.IpAddress != null) {
                s += e.ViewDevice.IpAddress;
            } else {
                s += "NULL";
            }
            s += ", Subnetmask = ";
            if (e.ViewDevice.SubNetMask != null) {
                s += e.ViewDevice.SubNetMask;
            } else {
                s += "NULL";
            }
            s += ", Gateway = ";
            if (e.ViewDevice.Gateway != null) {
                s += e.ViewDevice.Gateway;
            } else {
                s += "NULL";
            }
            log.Debug(s);
            UpdateListViewWithViewDevice(e.ViewDevice);
        }

        /// <summary>
        /// Runs CheckDeviceForActiveProtocols for each MAC in turn. A device's IP is collected only
        /// when the check could read the device, reported HasActiveProtocols, and
        /// _checkFunctionAvailability is true. With that flag false the output list stays empty, so
        /// the later PLC permission prompt is skipped. Two MACs that resolve to the same IP give
        /// two equal entries.
        /// </summary>
        private void CheckDevicesForActiveProtocols(List<PhysicalAddress> macListOfDevices, out List<IPAddress> ipAddressesOfDevicesWithActiveProtocols) {

            ipAddressesOfDevicesWithActiveProtocols = new List<IPAddress>();
            foreach (var macAddress in macListOfDevices) {
                var result = CheckDeviceForActiveProtocols(macAddress);
                var ipAddress = _ipatDeviceManager.GetIpAddress(macAddress);
                if (result != CheckDeviceForActiveProtocolsResultEnum.NotPossibleToReadOutInformation) {
                    if (_checkFunctionAvailability &&
                        result == CheckDeviceForActiveProtocolsResultEnum.HasActiveProtocols) {
                        ipAddressesOfDevicesWithActiveProtocols.Add(ipAddress);
                    }
                }
            }
        }


        /// <summary>
        /// Returns true without any dialog when a buffered permission is already true or no device
        /// has an active PLC connection. The single | evaluates both operands. Otherwise the
        /// translated warning listing the IPs is shown as a modal dialog and the user's answer is
        /// returned.
        /// </summary>
        private bool AskForPermissionToMakeChangesWhilePlcConnection(List<IPAddress> ipAddressesOfDevices) {
            bool bResult;
            if (_bufferedPermissionToMakeChangesWhilePlcConnection | ipAddressesOfDevices.Count == 0) {
                bResult = true;
            } else {
                var stringBuilder = new StringBuilder();
                stringBuilder.AppendLine(
                    _ipatHelpers.GetTranslation(
                        "The device(s) with the following IP(s) have an active connection to a PLC:"));
                stringBuilder.AppendLine("");
                stringBuilder.AppendLine(string.Join(", ", ipAddressesOfDevices));
                stringBuilder.AppendLine("");
                stringBuilder.AppendLine(
                    _ipatHelpers.GetTranslation("Do you still want to proceed (on your own risk)?"));

                ShowActivePlcConnectionForm(stringBuilder.ToString());

                // The answer is stored only when the user chose to buffer it. A buffered "no"
                // stores false, and since the shortcut above tests for true, the dialog is still
                // shown the next time.
                if (_activePlcConnectionForm.BufferDecision) {
                    _bufferedPermissionToMakeChangesWhilePlcConnection =
                        _activePlcConnectionForm.PermissionToMakeChangesWhilePlcConnection;
                }

                bResult = _activePlcConnectionForm.PermissionToMakeChangesWhilePlcConnection;
            }

            return bResult;
        }


        /// <summary>
        /// From a worker thread this re-enters itself on the UI thread through Invoke, which waits
        /// until the dialog is closed. The caller can therefore read the form's decision right
        /// afterwards. While _ipatIsShuttingDown is set the dialog is shown on the calling thread
        /// without marshalling.
        /// </summary>
        private void ShowActivePlcConnectionForm(string warningMessage) {
            if (!_ipatIsShuttingDown && InvokeRequired) {
                Invoke(new MethodInvoker(() => { ShowActivePlcConnectionForm(warningMessage); }));
            } else {
                _activePlcConnectionForm.InitializeLanguage();
                _activePlcConnectionForm.SetWarningMessage(warningMessage);
                _activePlcConnectionForm.StartPosition = FormStartPosition.CenterParent;
                _activePlcConnectionForm.ShowInTaskbar = false;
                _activePlcConnectionForm.FormBorderStyle = FormBorderStyle.FixedDialog;
                _activePlcConnectionForm.MaximizeBox = false;
                _activePlcConnectionForm.MinimizeBox = false;
                // ShowDialog is modal and owned by this form, so control returns only after the
                // user has decided.
                _activePlcConnectionForm.ShowDialog(this);
            }
        }


        /// <summary>
        /// Throws if the device is not known as IBTP. Otherwise it broadcasts request one through
        /// the adapter's IBTP communication and polls the device manager's last-message time every
        /// 10 ms for at most 1000 ms. The device counts as present as soon as any message from that
        /// MAC is stamped at or after dtSendRequest, not only a reply to this request.
        /// </summary>
        private bool IsIbtpDevicePresent(PhysicalAddress macAddress) {
            bool isIbtpDevicePresent = false;
            if (_ipatDeviceManager.GetIsIbtpDevice(macAddress)) {
                var ipAddress = _ipatDeviceManager.GetIpAddress(macAddress);
                var networkAdapterIp = _ipatDeviceManager.GetNetworkAdapterIp(macAddress, true, false);
                var dtSendRequest = DateTime.Now;
                // The request goes out at least 1 ms after dtSendRequest is taken.
                Thread.Sleep(1);
                _ibtpCommunicationManager.IbtpCommunications[networkAdapterIp].SendRequestOne(macAddress, IPAddress.Broadcast);
                int timeout = 1000; //wait max 1 second for response
                var sw = new Stopwatch();
                sw.Start();
                DateTime dtOfLastMessage = DateTime.MinValue;
                while ((!isIbtpDevicePresent) && (sw.ElapsedMilliseconds < timeout)) {
                    _ipatDeviceManager.TryGetDateTimeOfLastMessage(macAddress, out dtOfLastMessage);
                    // CompareTo returns <= 0 when dtSendRequest is earlier than or equal to the
                    // last message time. A message from before the request keeps the loop waiting
                    // until the timeout, which gives false.
                    if (dtSendRequest.CompareTo(dtOfLastMessage) <= 0) {
                        isIbtpDevicePresent = true;
                    } else {
                        Thread.Sleep(10);
                    }
                }
                sw.Reset();
            } else {
                throw new Exception("The device is not an IBTP device.");
            }
            return isIbtpDevicePresent;
        }


        /// <summary>
        /// Makes one IpConfigurationDevice per selected entry, in selection order. Identifier keeps
        /// the selection entry itself, while MacAddress and the network values are read from the
        /// device manager at call time.
        /// </summary>
        private List<IpConfigurationDevice> GetIpConfigurationsOfSelectedDevices() {
            var ipConfigurationsOfSelectedDevices = new List<IpConfigurationDevice>();
            foreach (var macAddress in _macListOfSelectedDevices) {
                var ipConfigurationDevice = new IpConfigurationDevice {
                    Identifier = macAddress,
                    MacAddress = _ipatDeviceManager.GetMacAddress(macAddress),
                    IpAddress = _ipatDeviceManager.GetIpAddress(macAddress),
                    Gateway = _ipatDeviceManager.GetGateway(macAddress),
                    SubNetMask = _ipatDeviceManager.GetSubNetMask(macAddress),
                    IsDcpDevice = _ipatDeviceManager.GetIsDcpDevice(macAddress),
                    Modus = _ipatDeviceManager.GetMode(macAddress),
                    Name = _ipatDeviceManager.GetName(macAddress)
                };
                ipConfigurationsOfSelectedDevices.Add(ipConfigurationDevice);
            }
            return ipConfigurationsOfSelectedDevices;
        }


        /// <summary>
        /// Changes the IP, netmask or gateway of a device.
        /// </summary>
        /// <param name="identifier">The MAC-address of the device</param>
        /// <param name="newIp">The new IP</param>
        /// <param name="permanentChange">Is it permanent or just a test?</param>
        public void SetIpConfiguration(object identifier, PhysicalAddress macAddress, IPAddress newIp, IPAddress newSubnetMask, IPAddress newGateway, bool permanentChange) {

            // Picks exactly one path. The IBTP path is taken only for a permanent change, so a
            // test change on an IBTP device falls through to the DCP or DHCP check. DHCP devices
            // get their data queued in the local DHCP server. Only the DCP path sets
            // deviceAnsweredIpChangeRequest.
            var deviceAnsweredIpChangeRequest = false;
            if (_ipatDeviceManager.GetIsIbtpDevice(identifier) & permanentChange) {
                _ibtpCommunicationManager.IbtpCommunications[_ipatDeviceManager.GetNetworkAdapterIp(identifier, true, false)].SetIpConfiguration(macAddress, _ipatDeviceManager.GetIpAddress(identifier, true, false), newIp, newSubnetMask, newGateway);
            } else if (_ipatDeviceManager.GetIsDcpDevice(identifier)) {
                deviceAnsweredIpChangeRequest = _dcpCommunication.SetIpConfiguration(_ipatDeviceManager.GetNetworkAdapterIp(identifier, false, true), macAddress, newIp, newSubnetMask, newGateway, permanentChange);
            } else if (_ipatDeviceManager.GetIsDhcpDevice(identifier)) {
                _dhcpServer.AssignIpData(macAddress, newIp, newSubnetMask, newGateway);
            }

            // The device manager gets the new address, mask and gateway only when a DCP device
            // confirmed the change. IBTP and DHCP changes are not written back here.
            if (deviceAnsweredIpChangeRequest) {
                var ipatDeviceToAdd = new IpatDevice() {
                    Identifier = identifier,
                    MacAddress = macAddress,
                    IpAddress = newIp,
                    SubNetMask = newSubnetMask,
                    Gateway = newGateway
                };
                _ipatDeviceManager.Add(ipatDeviceToAdd);
            }
        }


        /// <summary>
        /// Wink needs exactly one selected device, so two devices that both support wink still give
        /// false. Null entries are skipped, and any non-null device without wink support disables
        /// it. _checkFunctionAvailability false overrides all of this, even for an empty selection.
        /// </summary>
        private bool IsWinkPossible() {
            bool button_wink_enabled = (_macListOfSelectedDevices.Count == 1);
            foreach (var d in _macListOfSelectedDevices) {
                if (d != null && _ipatDeviceManager.GetSupportsWink(d) == false) {
                    button_wink_enabled = false;
                }
            }
            if (_checkFunctionAvailability == false) {
                button_wink_enabled = true;
            }
            return button_wink_enabled;
        }


        /// <summary>
        /// Needs at least one selected entry, and every non-null entry must support power reset. A
        /// selection holding one null entry therefore gives true. _checkFunctionAvailability false
        /// forces true.
        /// </summary>
        private bool IsPowerResetPossible() {
            bool powerResetByTelegramRequest_enabled = _macListOfSelectedDevices.Count != 0;
            foreach (var d in _macListOfSelectedDevices) {
                if (d != null && _ipatDeviceManager.GetSupportsPowerReset(d) == false) {
                    powerResetByTelegramRequest_enabled = false;
                }
            }
            if (_checkFunctionAvailability == false) {
                powerResetByTelegramRequest_enabled = true;
            }
            return powerResetByTelegramRequest_enabled;
        }


        /// <summary>
        /// Same rule as the power reset check, using the factory reset support flag.
        /// </summary>
        private bool IsFactoryResetPossible() {
            bool factoryResetByTelegramRequest_enabled = _macListOfSelectedDevices.Count != 0;
            foreach (var d in _macListOfSelectedDevices) {
                if (d != null && _ipatDeviceManager.GetSupportsFactoryReset(d) == false) {
                    factoryResetByTelegramRequest_enabled = false;
                }
            }
            if (_checkFunctionAvailability == false) {
                factoryResetByTelegramRequest_enabled = true;
            }
            return factoryResetByTelegramRequest_enabled;
        }


        /// <summary>
        /// Same rule as the power reset check, using the legacy factory reset support flag.
        /// </summary>
        private bool IsLegacyFactoryResetPossible() {
            bool legacyFactoryResetByTelegramRequest_enabled = _macListOfSelectedDevices.Count != 0;
            foreach (var d in _macListOfSelectedDevices) {
                if (d != null && _ipatDeviceManager.GetSupportsLegacyFactoryReset(d) == false) {
                    legacyFactoryResetByTelegramRequest_enabled = false;
                }
            }
            if (_checkFunctionAvailability == false) {
                legacyFactoryResetByTelegramRequest_enabled = true;
            }
            return legacyFactoryResetByTelegramRequest_enabled;
        }


        /// <summary>
        /// Same rule as the power reset check, using the network reset support flag.
        /// </summary>
        private bool IsNetworkResetPossible() {
            bool networkResetByTelegramRequest_enabled = _macListOfSelectedDevices.Count != 0;
            foreach (var d in _macListOfSelectedDevices) {
                if (d != null && _ipatDeviceManager.GetSupportsNetworkReset(d) == false) {
                    networkResetByTelegramRequest_enabled = false;
                }
            }
            if (_checkFunctionAvailability == false) {
                networkResetByTelegramRequest_enabled = true;
            }
            return networkResetByTelegramRequest_enabled;
        }


        /// <summary>
        /// Same rule as the power reset check, using the set-clock support flag.
        /// </summary>
        private bool IsSetClockPossible() {
            bool setClockByTelegramRequest_enabled = _macListOfSelectedDevices.Count != 0;
            foreach (var d in _macListOfSelectedDevices) {
                if (d != null && _ipatDeviceManager.GetSupportsSetClock(d) == false) {
                    setClockByTelegramRequest_enabled = false;
                }
            }
            if (_checkFunctionAvailability == false) {
                setClockByTelegramRequest_enabled = true;
            }
            return setClockByTelegramRequest_enabled;
        }

        /// <summary>
        /// Same rule as the power reset check, with one extra condition. The button is also
        /// disabled when the selection is DHCP devices only and the local DHCP server is not
        /// running. SetIpConfiguration changes such devices only through that server.
        /// </summary>
        private bool IsEditIpPossible() {
            bool button_ip_enabled = _macListOfSelectedDevices.Count != 0;
            foreach (var d in _macListOfSelectedDevices) {
                if (d != null) {
                    if (_ipatDeviceManager.GetSupportsIpConfigurationChange(d) == false) {
                        button_ip_enabled = false;
                    }
                    // This test sits inside the loop, so it applies only when at least one
                    // selected entry is non-null.
                    if (AllSelectedDevicesAreDhcpDevicesOnly && !_dhcpServer.IsDhcpServerRunning) {
                        button_ip_enabled = false;
                    }
                }
            }
            if (_checkFunctionAvailability == false) {
                button_ip_enabled = true;
            }
            return button_ip_enabled;
        }


        /// <summary>
        /// Same rule as the power reset check, using the name change support flag.
        /// </summary>
        private bool IsEditNamePossible() {
            bool button_name_enabled = _macListOfSelectedDevices.Count != 0;
            foreach (var d in _macListOfSelectedDevices) {
                if (d != null && _ipatDeviceManager.GetSupportsNameChange(d) == false) {
                    button_name_enabled = false;
                }
            }
            if (_checkFunctionAvailability == false) {
                button_name_enabled = true;
            }
            return button_name_enabled;
        }


        /// <summary>
        /// True only when at least one device is selected and no non-null entry reports active
        /// protocols. An empty selection gives false. There is no _checkFunctionAvailability
        /// override.
        /// </summary>
        private bool NoSelectedDeviceHasAnActivePlcConnection() {
            var result = _macListOfSelectedDevices.Count != 0;
            foreach (var mac in _macListOfSelectedDevices) {
                if (mac != null) {
                    if (_ipatDeviceManager.GetHasActiveProtocols(mac)) {
                        result = false;
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// Asks the device at its known IP whether it supports EtherNet/IP configuration, using a
        /// new EipCommunication each time. On a positive answer a partial IpatDevice carrying only
        /// that flag is added, and the buttons are rechecked. The cast needs identifier to be a
        /// PhysicalAddress. A null IP or a negative answer leaves the manager unchanged.
        /// </summary>
        private void CheckIfDeviceSupportsEthernetIpConfiguration(object identifier) {
            var ipAddress = _ipatDeviceManager.GetIpAddress(identifier);
            if (ipAddress != null) {
                var eipCommunication = new Brarivik.Protocols.EthernetIp.EipCommunication();
                var supportsEthernetIpConfiguration = eipCommunication.SupportsEthernetIpConfiguration(ipAddress);
                if (supportsEthernetIpConfiguration) {
                    var ipatDeviceToAdd = new IpatDevice {
                        Identifier = identifier,
                        MacAddress = (PhysicalAddress)identifier,
                        SupportsEthernetIpConfiguration = true
                    };
                    _ipatDeviceManager.Add(ipatDeviceToAdd);
                    CheckButtons();
                }
            }
        }


        private string GetProductVersionForTitleBar(string originalProductVersion) {
            var productVersionForTitleBar = originalProductVersion;
            try {
                var parts = originalProductVersion.Split('.');
                if (parts.Length == 4) {
                    productVersionForTitleBar = string.Join(".", parts.Take(3));
                }
            } catch (Exception ex) {
                log.Error("Failed to prepare product version.");
                log.Error(ex.ToString());
            }
            return productVersionForTitleBar;
        }


        /// <summary>
        /// The device is added even when its MAC or IP is missing. Only the log line depends on
        /// both being set.
        /// </summary>
        public void FoundNewDhcpDevice(object sender, DhcpDeviceEventArgs args) {
            if (args.DhcpDevice.MacAddress != null && args.DhcpDevice.IpAddress != null) {
                log.Debug($"Found DHCP device with MAC {args.DhcpDevice.MacAddress} and with IP = {args.DhcpDevice.IpAddress}");
            }
            _ipatDeviceManager.Add(args.DhcpDevice);
        }


        /// <summary>
        /// Sets or clears ARGEE write protection on all selected devices. It stops and informs the
        /// user if any device did not answer. It refuses outright if a device has an active PLC
        /// connection but no running ARGEE program. Otherwise it asks for PLC permission and a
        /// yes/no confirmation for the chosen direction. Each device then needs a valid login
        /// before SetLockState.
        /// </summary>
        private void BatchChangeArgeeLockState(bool newLockState) {
            var macListOfSelectedDevices = CopyMacAddressList(_macListOfSelectedDevices);
            CheckDevicesForActiveProtocols(macListOfSelectedDevices, out var ipAddressesOfDevicesWithActiveProtocols);
            // Any non-answering selected device ends the action with a message, before the
            // PLC-related results are used.
            var macAddressesOfDevicesNotAnswering = MacAddressesOfSelectedDevicesNotAnswering;
            var ipAddressesOfDevicesWithActiveProtocolsAndNotRunningArgeePrograms = GetDevicesWithActiveProtocolAndNoArgeeProgramRunning(ipAddressesOfDevicesWithActiveProtocols);
            if (macAddressesOfDevicesNotAnswering.Count > 0) {
                ShowDeviceDidNotAnswerMessage(macAddressesOfDevicesNotAnswering);
            } else if (ipAddressesOfDevicesWithActiveProtocolsAndNotRunningArgeePrograms.Count > 0) {
                ShowTotalRefuseDueToActivePlcConnectionMessage(ipAddressesOfDevicesWithActiveProtocolsAndNotRunningArgeePrograms);
            } else {
                // The whole active-protocol list is passed on. Every device in it runs an ARGEE
                // program here, because the branch above already handled those that do not.
                if (AskForPermissionToMakeChangesWhilePlcConnection(ipAddressesOfDevicesWithActiveProtocols)) {
                    // This default is always replaced by one of the two confirmation dialogs
                    // below.
                    DialogResult showMessageBoxAboutArgeeWriteProtectionResult = DialogResult.Yes;
                    if (!newLockState) {
                        showMessageBoxAboutArgeeWriteProtectionResult = ShowMessageBoxAboutRemovingArgeeWriteProtection();
                    } else {
                        showMessageBoxAboutArgeeWriteProtectionResult = ShowMessageBoxAboutSettingArgeeWriteProtection();
                    }
                    if (showMessageBoxAboutArgeeWriteProtectionResult == DialogResult.Yes) {
                        if (AllSelectedDevicesSupportArgee) {
                            List<IPAddress> ipAddressesOfWhichLockSettingFailed = new List<IPAddress>();
                            List<IPAddress> ipAddressesOfWhichLockSettingWorked = new List<IPAddress>();
                            List<IPAddress> ipAddressesOfWhichLockSettingFailedDueToLogin = new List<IPAddress>();
                            foreach (var macAddress in macListOfSelectedDevices) {
                                var networkAdapterIp = _ipatDeviceManager.GetNetworkAdapterIp(macAddress, true, false);
                                Brarivik.Argee.ArgeeCommunication argeeCommunication = _argeeCommunicationManager.ArgeeCommunications[networkAdapterIp];
                                var ipAddressOfDevice = _ipatDeviceManager.GetIpAddress(macAddress, true, false);
                                // AskForPassword is attached only for this login and detached
                                // right after it. Devices on the same adapter share one
                                // communication object, and leaving it attached would stack a
                                // further subscription on each pass.
                                argeeCommunication.NeedPasswordForArgeeDeviceEventHandler += AskForPassword;
                                Brarivik.Argee.ArgeeCommunication.TryToLoginResult tryToLoginResult = argeeCommunication
                                    .TryToLogIn(
                                        macAddress,
                                        ipAddressOfDevice,
                                        3); //if already logged in by other application -> error 12
                                argeeCommunication.NeedPasswordForArgeeDeviceEventHandler -= AskForPassword;
                                // Valid leads to SetLockState. Invalid and ErrorResponse count as
                                // failures. NoAnswer goes to a separate list. A result other than
                                // these four is added to no list and is never reported.
                                if (tryToLoginResult == Brarivik.Argee.ArgeeCommunication.TryToLoginResult.Valid) {
                                    bool setLockStateWorked = argeeCommunication.SetLockState(macAddress,
                                        ipAddressOfDevice, newLockState);
                                    if (setLockStateWorked) {
                                        ipAddressesOfWhichLockSettingWorked.Add(ipAddressOfDevice);
                                    } else {
                                        ipAddressesOfWhichLockSettingFailed.Add(ipAddressOfDevice);
                                    }
                                } else if (tryToLoginResult == Brarivik.Argee.ArgeeCommunication.TryToLoginResult.Invalid ||
                                           tryToLoginResult ==
                                           Brarivik.Argee.ArgeeCommunication.TryToLoginResult.ErrorResponse) {
                                    ipAddressesOfWhichLockSettingFailed.Add(ipAddressOfDevice);
                                } else if (tryToLoginResult ==
                                           Brarivik.Argee.ArgeeCommunication.TryToLoginResult.NoAnswer) {
                                    // A login that gets no answer is collected separately and
                                    // reported with the failures listed above.
                                    ipAddressesOfWhichLockSettingFailedDueToLogin.Add(ipAddressOfDevice);
                                }
                            }
                            // Devices that did not answer the login are appended after the other
                            // failures. If A failed to lock and B did not answer, the message
                            // lists "A, B".
                            ipAddressesOfWhichLockSettingFailed.AddRange(ipAddressesOfWhichLockSettingFailedDueToLogin);
                            var messageBoxAboutChangeWriteProtectionResult = new StringBuilder();
                            if (ipAddressesOfWhichLockSettingFailed.Count > 0) {
                                messageBoxAboutChangeWriteProtectionResult.AppendLine(
                                    _ipatHelpers.GetTranslation(
                                        "Failed to change the write protection for the following device(s):"));
                                messageBoxAboutChangeWriteProtectionResult.Append(
                                    string.Join(", ", ipAddressesOfWhichLockSettingFailed));
                            }
                            // The builder is non-empty only when something failed. A fully
                            // successful run shows no message and only refreshes the buttons.
                            if (messageBoxAboutChangeWriteProtectionResult.Length != 0) {
                                ShowMessageBox(messageBoxAboutChangeWriteProtectionResult.ToString(), MessageBoxIcon.Error);
                            }
                            CheckButtons();
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Keeps each active-protocol IP that has no running ARGEE program, and drops repeats. The
        /// input [A, A, B], with B running a program, gives [A].
        /// </summary>
        private List<IPAddress> GetDevicesWithActiveProtocolAndNoArgeeProgramRunning(List<IPAddress> ipAddressesOfDevicesWithActiveProtocols) {
            List<IPAddress> ipAddressesOfDevicesWithActiveProtocolsAndNotRunningArgeePrograms =
                new List<IPAddress>();
            var ipAddressesOfDevicesWithRunningArgeePrograms = IPsOfDevicesWithRunningArgeePrograms;
            foreach (var ip in ipAddressesOfDevicesWithActiveProtocols) {
                if (!ipAddressesOfDevicesWithRunningArgeePrograms.Contains(ip) &&
                    !ipAddressesOfDevicesWithActiveProtocolsAndNotRunningArgeePrograms.Contains(ip)) {
                    ipAddressesOfDevicesWithActiveProtocolsAndNotRunningArgeePrograms.Add(ip);
                }
            }
            return ipAddressesOfDevicesWithActiveProtocolsAndNotRunningArgeePrograms;
        }


        /// <summary>
        /// Returns the user's Yes or No. BatchChangeArgeeLockState goes on only on Yes.
        /// </summary>
        private DialogResult ShowMessageBoxAboutRemovingArgeeWriteProtection() {
            return this.ShowMessageBoxWithYesNoQuestion(
                _ipatHelpers.GetTranslation("Warning:" + Environment.NewLine +
                    "The write protection prevents the ARGEE program from being deleted, e. g. in case of a factory reset. It is strongly recommended to keep the write protection enabled if the program is not available as file. Do not turn off the device during this operation because it changes sensitive factory parameters." +
                    Environment.NewLine + Environment.NewLine +
                    "Do you really want to remove the program write protection?"));
        }


        /// <summary>
        /// Same as the removal warning, without the advice to keep protection when the program is
        /// not available as a file.
        /// </summary>
        private DialogResult ShowMessageBoxAboutSettingArgeeWriteProtection() {
            return this.ShowMessageBoxWithYesNoQuestion(
                _ipatHelpers.GetTranslation("Warning:" + Environment.NewLine +
                    "The write protection prevents the ARGEE program from being deleted, e. g. in case of a factory reset. Do not turn off the device during this operation because it changes sensitive factory parameters." +
                    Environment.NewLine + Environment.NewLine +
                    "Do you really want to activate the program write protection?"));
        }


        /// <summary>
        /// Sends the master enable or disable request to each selected device through its adapter's
        /// BEEP communication. On success, enabling starts a BEEP scan for that device. Disabling
        /// adds entries that mark the device as no longer master and each of its former slaves as
        /// no longer slave, with no master.
        /// </summary>
        private void MasterMode(bool enable) {
            foreach (var currentMacAddress in _macListOfSelectedDevices) {
                var networkAdapterIPadr = _ipatDeviceManager.GetNetworkAdapterIp(currentMacAddress, true, false);
                var beepCommunication = _beepCommunicationManager.BeepCommunications[networkAdapterIPadr];
                var currentDeviceIpAddress = _ipatDeviceManager.GetIpAddress(currentMacAddress, true, false);

                var masterMode = Brarivik.Features.BEEP.Communication.BeepCommunication.MasterMode.Enable;
                if (!enable) {
                    masterMode = Brarivik.Features.BEEP.Communication.BeepCommunication.MasterMode.Disable;
                }
                if (beepCommunication.TrySetMaster(currentMacAddress, currentDeviceIpAddress, masterMode)) {
                    if (enable) {
                        StartBeepScan(networkAdapterIPadr, currentMacAddress, currentDeviceIpAddress);
                    } else {
                        //add the master again
                        var deviceToAdd = new Brarivik.Features.BEEP.Communication.BeepDevice();
                        deviceToAdd.MacAddress = currentMacAddress;
                        deviceToAdd.IsMaster = false;
                        _ipatDeviceManager.Add(deviceToAdd);
                        //add slaves
                        foreach (var slavePhysicalAdr in
                            _ipatDeviceManager.GetAllSlavesFromMaster(currentMacAddress)) {
                            var deviceToAdd2 = new Brarivik.Features.BEEP.Communication.BeepDevice();
                            deviceToAdd2.MacAddress = slavePhysicalAdr;
                            deviceToAdd2.IsSlave = false;
                            deviceToAdd2.MasterMacAddress = null;
                            _ipatDeviceManager.Add(deviceToAdd2);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Asks each selected device to discover its slaves. For each device that accepted, it
        /// starts a new thread that waits 2 s for the slaves to answer and then queries master mode
        /// and slaves. Each thread uses the communication, MAC and IP of its own loop pass. The
        /// threads are not background threads, so they run to the end even if the form closes.
        /// </summary>
        private void DiscoveryBeepNetwork() {
            foreach (var currentMacAddress in _macListOfSelectedDevices) {
                var networkAdapterIPadr = _ipatDeviceManager.GetNetworkAdapterIp(currentMacAddress, true, false);
                var currentBeepCommunication = _beepCommunicationManager.BeepCommunications[networkAdapterIPadr];
                var currentDeviceIpAddress = _ipatDeviceManager.GetIpAddress(currentMacAddress, true, false);
                if (currentBeepCommunication.TryDiscoverSlaves(currentMacAddress, currentDeviceIpAddress)) {
                    var t = new Thread(() => {
                        //time waiting for discover answers of the slaves
                        Thread.Sleep(2000);
                        StartBeepScanRequests(currentBeepCommunication, currentMacAddress, currentDeviceIpAddress);
                    });
                    t.Start();
                }
            }
        }

        /// <summary>
        /// Opens the EtherNet/IP tool after the usual steps: no non-answering devices, PLC
        /// permission given, and the configuration warning for _macOfSelectedDevice confirmed. The
        /// tool receives the IPs of all selected devices, a language code and an optional caution
        /// text, and is shown modally.
        /// </summary>
        private void StartEipTool() {
            var macListOfSelectedDevices = CopyMacAddressList(_macListOfSelectedDevices);
            CheckDevicesForActiveProtocols(macListOfSelectedDevices, out var ipAddressesOfDevicesWithActiveProtocols);

            var macAddressesOfDevicesNotAnswering = MacAddressesOfSelectedDevicesNotAnswering;
            if (macAddressesOfDevicesNotAnswering.Count > 0) {
                ShowDeviceDidNotAnswerMessage(macAddressesOfDevicesNotAnswering);
            } else {
                if (AskForPermissionToMakeChangesWhilePlcConnection(ipAddressesOfDevicesWithActiveProtocols)) {
                    if (CheckAndShowWarningMessageBox(_ipatDeviceManager.GetEthernetIpConfigurationWarning(_macOfSelectedDevice))) {
                        // Only German maps to "de". Every other language id opens the tool in
                        // English.
                        string language = _ipatHelpers._languageId == (int)LanguageIds.German ? "de" : "en";

                        var ipAddressesOfDevices =
                            _macListOfSelectedDevices.Select(x => _ipatDeviceManager.GetIpAddress(x));

                        // The caution text is shown when a selected device has an active PLC
                        // connection, and also when nothing is selected, because that check
                        // returns false for an empty selection.
                        var plcConnectionText = NoSelectedDeviceHasAnActivePlcConnection()
                            ? string.Empty
                            : _ipatHelpers.GetTranslation("Caution: There is an active connection to a PLC.");

                        Form eipToolUiForm = new EipToolUI(ipAddressesOfDevices.ToList(),
                                                                    language,
                                                                    plcConnectionText);

                        eipToolUiForm.ShowInTaskbar = false;
                        eipToolUiForm.FormBorderStyle = FormBorderStyle.SizableToolWindow;
                        eipToolUiForm.ShowDialog();
                    }
                }
            }
        }


        /// <summary>
        /// Sends an IBTP factory reset to each selected device that supports it, or to all of them
        /// when _checkFunctionAvailability is false. Unlike network reset, there is no answer
        /// check, no PLC permission and no confirmation here.
        /// </summary>
        private void ButtonFactoryReset() {
            foreach (var currentMacAddress in _macListOfSelectedDevices) {
                var ip = _ipatDeviceManager.GetIpAddress(currentMacAddress);

                if (!_checkFunctionAvailability || _ipatDeviceManager.GetSupportsFactoryReset(currentMacAddress)) {
                    _ibtpCommunicationManager.IbtpCommunications[
                            _ipatDeviceManager.GetNetworkAdapterIp(currentMacAddress, true, false)]
                        .FactoryReset(currentMacAddress, ip);
                }
            }
        }


        /// <summary>
        /// Runs the same steps as the EtherNet/IP tool. It then shows the network reset warning and
        /// asks for a yes/no confirmation. After that it resets each supporting device over IBTP
        /// and shows the reset IP configuration for it.
        /// </summary>
        private void ButtonNetworkReset() {
            var macListOfSelectedDevices = CopyMacAddressList(_macListOfSelectedDevices);
            CheckDevicesForActiveProtocols(macListOfSelectedDevices, out var ipAddressesOfDevicesWithActiveProtocols);
            var macAddressesOfDevicesNotAnswering = MacAddressesOfSelectedDevicesNotAnswering;
            if (macAddressesOfDevicesNotAnswering.Count > 0) {
                ShowDeviceDidNotAnswerMessage(macAddressesOfDevicesNotAnswering);
            } else {
                if (AskForPermissionToMakeChangesWhilePlcConnection(ipAddressesOfDevicesWithActiveProtocols)) {
                    if (CheckAndShowWarningMessageBox(_ipatDeviceManager.GetNetworkResetWarning(_macOfSelectedDevice))) {
                        if (ShowMessageBoxWithYesNoQuestion(_ipatHelpers.GetTranslation("Reset the network configuration of all selected devices?")) == DialogResult.Yes) {
                            foreach (var macAddress in macListOfSelectedDevices) {
                                var ipAddress = _ipatDeviceManager.GetIpAddress(macAddress);
                                if (!_checkFunctionAvailability ||
                                    _ipatDeviceManager.GetSupportsNetworkReset(macAddress)) {
                                    _ibtpCommunicationManager.IbtpCommunications[
                                            _ipatDeviceManager.GetNetworkAdapterIp(macAddress, true, false)]
                                        .NetworkReset(macAddress, ipAddress);
                                    ShowResetIpConfiguration(macAddress, ipAddress);
                                }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Logs in to the device's ARGEE interface on its adapter, with password prompting enabled
        /// only for this one call. Valid and ErrorResponse both return true, and any other login
        /// result returns false.
        /// </summary>
        private bool CheckDeviceAndTryToLoginForFactoryReset(
            PhysicalAddress macOfSelectedDevice) {
            bool checkResult = false;
            var networkAdapterIp = _ipatDeviceManager.GetNetworkAdapterIp(macOfSelectedDevice, true, false);
            Brarivik.Argee.ArgeeCommunication argeeCommunication =
                _argeeCommunicationManager.ArgeeCommunications[networkAdapterIp];
            var ipOfDevice = _ipatDeviceManager.GetIpAddress(macOfSelectedDevice);
            argeeCommunication.NeedPasswordForArgeeDeviceEventHandler += AskForPassword;
            Brarivik.Argee.ArgeeCommunication.TryToLoginResult tryToLoginResult =
                argeeCommunication.TryToLogIn(macOfSelectedDevice, ipOfDevice, 3); //if already logged in by other application -> error 12
            argeeCommunication.NeedPasswordForArgeeDeviceEventHandler -= AskForPassword;
            if (tryToLoginResult == Brarivik.Argee.ArgeeCommunication.TryToLoginResult.Valid ||
                tryToLoginResult == Brarivik.Argee.ArgeeCommunication.TryToLoginResult.ErrorResponse) {
                checkResult = true;
            }

            return checkResult;
        }
    }
}
