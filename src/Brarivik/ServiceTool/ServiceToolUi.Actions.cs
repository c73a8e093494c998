using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Brarivik.Argee;
using Brarivik.Argee.ProgramDownload;
using Brarivik.Rfid.Hf.SetupTool;

namespace Brarivik.ServiceTool
{
    public partial class ServiceToolUi : Form
    {
        /// <summary>
        /// Starts a scan unless one is running: the IBTP scan request on every adapter and the
        /// DCP scan on its own thread. TimerScan ends the scan through ScanningFinished.
        /// </summary>
        private void SearchForDevices()
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(SearchForDevices));
                return;
            }
            if (_isScanning)
            {
                return;
            }
            _isScanning = true;
            _lastDeviceFoundDateTime = DateTime.Now;
            _scanStopwatch.Restart();
            UpdateAdapterCardList();
            if (_ibtpScanEnabled)
            {
                foreach (var ibtpCommunication in _ibtpCommunicationManager.IbtpCommunications)
                {
                    ibtpCommunication.Value.SendRequest();
                }
            }
            if (_dcpScanEnabled && _dcpAvailable)
            {
                _dcpScanForDevicesThread = new Thread(_dcpCommunication.ScanForDevices) { IsBackground = true };
                _dcpScanForDevicesThread.Start();
            }
            TimerScan.Start();
            CheckButtons();
            UpdateStatusLabel();
        }

        private List<PhysicalAddress> CopyMacAddressList(List<PhysicalAddress> macAddresses)
        {
            return new List<PhysicalAddress>(macAddresses);
        }

        /// <summary>
        /// Only devices that allow GOM reads report their active protocols.
        /// </summary>
        private CheckDeviceForActiveProtocolsResultEnum CheckDeviceForActiveProtocols(PhysicalAddress macAddress)
        {
            if (!_ipatDeviceManager.GetSupportsGomRead(macAddress))
            {
                return CheckDeviceForActiveProtocolsResultEnum.NotPossibleToReadOutInformation;
            }
            return _ipatDeviceManager.GetHasActiveProtocols(macAddress) ? CheckDeviceForActiveProtocolsResultEnum.HasActiveProtocols : CheckDeviceForActiveProtocolsResultEnum.NoActiveProtocols;
        }

        private void ShowDeviceDidNotAnswerMessage(List<PhysicalAddress> macAddresses)
        {
            ShowMessageBox(_ipatHelpers.GetTranslation("The following device(s) did not answer:") + Environment.NewLine + ReturnNumberedListOfDevicesWithMacAndIp(macAddresses));
        }

        private void ShowTotalRefuseDueToActivePlcConnectionMessage(List<IPAddress> ipAddresses)
        {
            ShowMessageBox(string.Format("{0} {1}{2}.", _ipatHelpers.GetTranslation("The Operation could not be executed for IP"), string.Join(", ", ipAddresses), _ipatHelpers.GetTranslation(" because there is an active connection to a PLC")));
        }

        /// <summary>
        /// Asks the user for the device password on the UI thread; an empty answer cancels.
        /// </summary>
        private void AskForPassword(object sender, NeedPasswordEventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => AskForPassword(sender, e)));
                return;
            }
            var password = Interaction.InputBox(string.Format(_ipatHelpers.GetTranslation("Password of the device with IP {0}:"), e.IpAddress), _messageBoxTitle, "");
            e.Password = password == "" ? null : password;
        }

        /// <summary>
        /// Shows the address that a reset gives the device, by the rule of
        /// ButtonLegacyFactoryResetClick.
        /// </summary>
        private void ShowResetIpConfiguration(PhysicalAddress macAddress, IPAddress ipAddress)
        {
            bool isDcpDevice = _ipatDeviceManager.GetIsDcpDevice(macAddress);
            IPAddress resetIpAddress = IPAddress.Parse(isDcpDevice ? "0.0.0.0" : "192.168.1.254");
            int? mode = _ipatDeviceManager.GetMode(macAddress);
            if (mode.HasValue && mode.Value >= 1 && mode.Value <= 254)
            {
                resetIpAddress = IPAddress.Parse("192.168.1." + ipAddress.GetAddressBytes()[3]);
            }
            _ipatDeviceManager.Add(new IpatDevice
            {
                Identifier = macAddress,
                MacAddress = macAddress,
                IpAddress = resetIpAddress,
                SubNetMask = IPAddress.Parse(isDcpDevice ? "0.0.0.0" : "255.255.255.0"),
                Gateway = IPAddress.Parse("0.0.0.0")
            });
        }

        private string RandomString(int length)
        {
            const string characters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            var random = new Random();
            return new string(Enumerable.Range(0, length).Select(i => characters[random.Next(characters.Length)]).ToArray());
        }

        private string ReturnNumberedListOfDevicesWithMacAndIp(List<PhysicalAddress> macAddresses)
        {
            var list = new StringBuilder();
            for (var i = 0; i < macAddresses.Count; i++)
            {
                list.AppendLine(string.Format("{0}. MAC: {1}, IP: {2}", i + 1, string.Join(":", macAddresses[i].GetAddressBytes().Select(b => b.ToString("X2"))), _ipatDeviceManager.GetIpAddress(macAddresses[i])));
            }
            return list.ToString();
        }

        /// <summary>
        /// A complete factory reset keeps a write-protected ARGEE program.
        /// </summary>
        private string GetArgeeResetRemarkText(PhysicalAddress macAddress)
        {
            if (macAddress != null && _ipatDeviceManager.GetIsArgeeRunning(macAddress) && _ipatDeviceManager.GetArgeeLockState(macAddress))
            {
                return _ipatHelpers.GetTranslation("The write-protected ARGEE program will be preserved.");
            }
            return _ipatHelpers.GetTranslation("A possibly running program will be removed.");
        }

        /// <summary>
        /// The complete factory reset where the device supports it, otherwise the legacy reset.
        /// </summary>
        private void ButtonCombinedFactoryReset()
        {
            if (!IsFactoryResetPossible())
            {
                ButtonLegacyFactoryResetClick();
                return;
            }
            var macAddress = _macOfSelectedDevice;
            var ipAddress = _ipatDeviceManager.GetIpAddress(macAddress);
            if (ConfirmChangeOfSelectedDevices(_ipatDeviceManager.GetFactoryResetWarning(macAddress), "Reset the device to factory settings?"))
            {
                if (CheckDeviceAndTryToLoginForFactoryReset(macAddress))
                {
                    ButtonFactoryReset();
                    ShowResetIpConfiguration(macAddress, ipAddress);
                }
                else
                {
                    ShowMessageBox(_ipatHelpers.GetTranslation("Login failed. The device was not reset."));
                }
            }
        }

        private void ButtonPowerResetClick()
        {
            var macListOfSelectedDevices = CopyMacAddressList(_macListOfSelectedDevices);
            if (ConfirmChangeOfSelectedDevices(_ipatDeviceManager.GetPowerResetWarning(_macOfSelectedDevice), "Reboot all selected devices?"))
            {
                foreach (var macAddress in macListOfSelectedDevices)
                {
                    if (!_checkFunctionAvailability || _ipatDeviceManager.GetSupportsPowerReset(macAddress))
                    {
                        _ibtpCommunicationManager.IbtpCommunications[_ipatDeviceManager.GetNetworkAdapterIp(macAddress, true, false)].PowerReset(macAddress, _ipatDeviceManager.GetIpAddress(macAddress));
                    }
                }
            }
        }

        private void SetClocks()
        {
            var macListOfSelectedDevices = CopyMacAddressList(_macListOfSelectedDevices);
            if (ConfirmChangeOfSelectedDevices(_ipatDeviceManager.GetSetClockWarning(_macOfSelectedDevice), "Set the clock of all selected devices to the current time?"))
            {
                foreach (var macAddress in macListOfSelectedDevices)
                {
                    if (!_checkFunctionAvailability || _ipatDeviceManager.GetSupportsSetClock(macAddress))
                    {
                        _ibtpCommunicationManager.IbtpCommunications[_ipatDeviceManager.GetNetworkAdapterIp(macAddress, true, false)].SetClock(macAddress, _ipatDeviceManager.GetIpAddress(macAddress), DateTime.Now);
                    }
                }
            }
        }

        /// <summary>
        /// The checks of ButtonNetworkReset: every selected device answers, the PLC question, the
        /// device's warning and the yes/no question.
        /// </summary>
        private bool ConfirmChangeOfSelectedDevices(string warning, string question)
        {
            return SelectedDevicesAnswerAndMayBeChanged() &&
                   CheckAndShowWarningMessageBox(warning) &&
                   ShowMessageBoxWithYesNoQuestion(_ipatHelpers.GetTranslation(question)) == DialogResult.Yes;
        }

        private bool SelectedDevicesAnswerAndMayBeChanged()
        {
            CheckDevicesForActiveProtocols(CopyMacAddressList(_macListOfSelectedDevices), out var ipAddressesOfDevicesWithActiveProtocols);
            var macAddressesOfDevicesNotAnswering = MacAddressesOfSelectedDevicesNotAnswering;
            if (macAddressesOfDevicesNotAnswering.Count > 0)
            {
                ShowDeviceDidNotAnswerMessage(macAddressesOfDevicesNotAnswering);
                return false;
            }
            return AskForPermissionToMakeChangesWhilePlcConnection(ipAddressesOfDevicesWithActiveProtocols);
        }

        private void DisableArgeeProgram()
        {
            List<PhysicalAddress> copiedMacListOfSelectedDevices = CopyMacAddressList(_macListOfSelectedDevices);
            Task.Factory.StartNew(delegate
            {
                SetArgeeProgramState(false, copiedMacListOfSelectedDevices, false);
            }, CancellationToken.None, TaskCreationOptions.PreferFairness, TaskScheduler.Default);
        }

        /// <summary>
        /// Logs into each device, enables or disables its ARGEE program and reads the ARGEE state
        /// again; devices that refused are listed. With askUser the user confirms first.
        /// </summary>
        private void SetArgeeProgramState(bool enable, List<PhysicalAddress> macAddresses, bool askUser)
        {
            var question = enable ? "Enable the ARGEE program of all selected devices?" : "Disable the ARGEE program of all selected devices?";
            if (askUser && ShowMessageBoxWithYesNoQuestion(_ipatHelpers.GetTranslation(question)) != DialogResult.Yes)
            {
                return;
            }
            var ipAddressesOfFailedDevices = new List<IPAddress>();
            foreach (var macAddress in macAddresses)
            {
                var networkAdapterIp = _ipatDeviceManager.GetNetworkAdapterIp(macAddress, true, false);
                var argeeCommunication = _argeeCommunicationManager.ArgeeCommunications[networkAdapterIp];
                var ipAddress = _ipatDeviceManager.GetIpAddress(macAddress, true, false);
                argeeCommunication.NeedPasswordForArgeeDeviceEventHandler += AskForPassword;
                var tryToLoginResult = argeeCommunication.TryToLogIn(macAddress, ipAddress, 3);
                argeeCommunication.NeedPasswordForArgeeDeviceEventHandler -= AskForPassword;
                if (tryToLoginResult != ArgeeCommunication.TryToLoginResult.Valid || !argeeCommunication.SetProgramState(macAddress, ipAddress, enable))
                {
                    ipAddressesOfFailedDevices.Add(ipAddress);
                }
                // Read again on this thread, so the buttons below follow the state read back.
                StartArgeeScanRequests(argeeCommunication, macAddress, ipAddress);
            }
            if (ipAddressesOfFailedDevices.Count > 0)
            {
                var failure = enable ? "Failed to enable the ARGEE program of the following device(s):" : "Failed to disable the ARGEE program of the following device(s):";
                ShowMessageBox(_ipatHelpers.GetTranslation(failure) + Environment.NewLine + string.Join(", ", ipAddressesOfFailedDevices));
            }
            CheckButtons();
        }

        /// <summary>
        /// Opens the ARGEE program download for the selected devices; devices with a program keep
        /// it unless existing programs may be overridden. The ARGEE state is read again after.
        /// </summary>
        private void StartArgeeProgramDownloadTool(DownloadMode downloadMode)
        {
            var macListOfSelectedDevices = CopyMacAddressList(_macListOfSelectedDevices);
            if (!SelectedDevicesAnswerAndMayBeChanged())
            {
                return;
            }
            var devices = new List<ArgeeDownloadDevice>();
            var ipAddressesOfKeptPrograms = new List<IPAddress>();
            foreach (var macAddress in macListOfSelectedDevices)
            {
                var ipAddress = _ipatDeviceManager.GetIpAddress(macAddress, true, false);
                if (downloadMode == DownloadMode.LoadProgram && !OverrideExistingArgeePrograms && _ipatDeviceManager.GetIsArgeeRunning(macAddress))
                {
                    ipAddressesOfKeptPrograms.Add(ipAddress);
                    continue;
                }
                devices.Add(new ArgeeDownloadDevice
                {
                    MacAddress = macAddress,
                    IpAddress = ipAddress,
                    ArgeeCommunication = _argeeCommunicationManager.ArgeeCommunications[_ipatDeviceManager.GetNetworkAdapterIp(macAddress, true, false)]
                });
            }
            if (ipAddressesOfKeptPrograms.Count > 0)
            {
                ShowMessageBox(_ipatHelpers.GetTranslation("The following device(s) keep their ARGEE program:") + Environment.NewLine + string.Join(", ", ipAddressesOfKeptPrograms), MessageBoxIcon.Information);
            }
            if (devices.Count > 0)
            {
                new ArgeeProgramDownloadForm(devices, downloadMode)
                {
                    StartPosition = FormStartPosition.CenterParent,
                    ShowInTaskbar = false
                }.ShowDialog(this);
                foreach (var device in devices)
                {
                    StartArgeeScan(_ipatDeviceManager.GetNetworkAdapterIp(device.MacAddress, true, false), device.MacAddress, device.IpAddress);
                }
            }
        }

        private void StartRfidHfReaderSetup()
        {
            if (_macOfSelectedDevice != null)
            {
                new HfReaderSetupForm(_ipatDeviceManager.GetIpAddress(_macOfSelectedDevice))
                {
                    StartPosition = FormStartPosition.CenterParent,
                    ShowInTaskbar = false
                }.ShowDialog(this);
            }
        }

        private void LogInternalDeviceList()
        {
            log.Debug(new IpatDevice().CsvHeader);
            foreach (var ipatDevice in _ipatDeviceManager.Devices.ToList())
            {
                log.Debug(ipatDevice.CsvRow);
            }
        }
    }
}
