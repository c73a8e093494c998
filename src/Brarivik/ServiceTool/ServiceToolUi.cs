using Microsoft.VisualBasic;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Brarivik.Argee;
using Brarivik.Argee.ProgramDownload;
using Brarivik.Features.BEEP.Communication;
using Brarivik.Common.Logging;
using Brarivik.Common.Logging.Log4Net;
using Brarivik.Common.Types;
using Brarivik.EthernetIpTool;
using Brarivik.Protocols.Dcp;
using Brarivik.Protocols.Dcp.Entities;
using Brarivik.Protocols.Dhcp.Server;
using Brarivik.Protocols.Ibtp;
using Brarivik.Protocols.Mtxp.Scan;
using Brarivik.ServiceTool.Properties;

namespace Brarivik.ServiceTool
{
    #region CLASS ServiceToolUi


    public partial class ServiceToolUi : Form
    {
        #region PRIVATE MEMBERS OF THE FORM


        /// <summary>
        /// IPAT helper methods (translations, address checks and the CSV import).
        /// </summary>
        private IpatHelpers _ipatHelpers = null;

        /// <summary>
        /// IP address whose web page a double click opens (set when an IP cell is clicked).
        /// </summary>
        private string _webserverIpAddressString = "";

        /// <summary>
        /// DHCP server object.
        /// </summary>
        private DhcpServer _dhcpServer = null;

        /// <summary>
        /// Column sorter of the list view.
        /// </summary>
        private ListViewColumnSorter _listViewColumnSorter;

        /// <summary>
        /// Object for DCP communication (SetAlias etc.).
        /// </summary>
        private DcpCommunication _dcpCommunication = null;

        /// <summary>
        /// MAC address of the currently selected device in the listView.
        /// </summary>
        private PhysicalAddress _macOfSelectedDevice = null;

        /// <summary>
        /// A scan is currently running.
        /// </summary>
        private bool _isScanning;

        /// <summary>
        /// DCP search is possible.
        /// </summary>
        private bool _dcpAvailable;

        /// <summary>
        /// Thread for the DCP device scan.
        /// </summary>
        private Thread _dcpScanForDevicesThread;

        /// <summary>
        /// Edit window.
        /// </summary>
        private EditForm _editForm;

        /// <summary>
        /// DHCP window.
        /// </summary>
        private DhcpForm _dhcpForm;

        /// <summary>
        /// UDP clients for communication.
        /// </summary>
        private UdpClientManager _udpClientManager;

        /// <summary>
        /// IBTP communications (one per network interface).
        /// </summary>
        private IbtpCommunicationManager _ibtpCommunicationManager;

        /// <summary>
        /// Scan scheduler for IBTP communication.
        /// </summary>
        private IbtpScanScheduler _ibtpScanScheduler;

        /// <summary>
        /// MTXP scans.
        /// </summary>
        private MtxpScanManager _mtxpScanManager;

        /// <summary>
        /// Scan scheduler for MTXP communication.
        /// </summary>
        private MtxpScanScheduler _mtxpScanScheduler;

        /// <summary>
        /// Stores the found IPAT devices.
        /// </summary>
        private IpatDeviceManager _ipatDeviceManager;

        /// <summary>
        /// ARGEE communications.
        /// </summary>
        private ArgeeCommunicationManager _argeeCommunicationManager;

        /// <summary>
        /// Scan scheduler for ARGEE communication.
        /// </summary>
        private ArgeeScanScheduler _argeeScanScheduler;

        /// <summary>
        /// BEEP communications.
        /// </summary>
        private BeepCommunicationManager _beepCommunicationManager;

        /// <summary>
        /// Scan scheduler for BEEP communication.
        /// </summary>
        private BeepScanScheduler _beepScanScheduler;

        private bool _hiddenFeatureMode;

        private bool _ipatIsShuttingDown;

        private bool _argeeProgramDownloaderWasCalledBefore;

        private ActivePlcConnectionForm _activePlcConnectionForm;

        private bool _bufferedPermissionToMakeChangesWhilePlcConnection;

        /// <summary>
        /// Scan automatically after start.
        /// </summary>
        private bool _autoScanAfterStartup;

        private bool _autoScanRunning;

        /// <summary>
        /// WinPcap warning is active.
        /// </summary>
        private bool _winPcapWarningActive;

        private bool _isDhcpServerActive;

        /// <summary>
        /// The main form is initialized.
        /// </summary>
        private bool _mainFormInitialized;

        private int _timerWinkTick;

        private System.ComponentModel.IContainer components;
        internal ListView _listView;
        internal ImageList ImageList1;
        internal ToolStripButton ButtonExit;
        internal ToolStripButton Button_DHCP;
        internal ToolStripSeparator ToolStripSeparator3;
        internal ToolStripMenuItem ButtonGerman;
        internal ToolStripMenuItem ButtonEnglish;
        internal ToolStripSplitButton ButtonLanguage;
        internal ToolStripMenuItem ButtonCopyMAC;
        internal ToolStripMenuItem ButtonCopyIP;
        internal ToolStripMenuItem ButtonCopyAll;
        internal ToolStripDropDownButton ButtonCopyMenu;
        internal ToolStripButton ButtonWink;
        internal ToolStripSeparator ToolStripSeparator1;
        internal ToolStripButton ButtonSearch;
        internal ToolStrip toolStripMenu;
        internal ToolStripSeparator ToolStripSeparator2;
        internal System.Windows.Forms.Timer TimerWink;
        internal Label Label_TestInfos;
        internal System.Windows.Forms.Timer TimerScan;
        internal ToolStripProgressBar ToolStripProgressBar_Scan;
        internal ToolStripStatusLabel ToolStripStatusLabel_Status;
        internal StatusStrip StatusBar;
        private ToolStripDropDownButton toolStripDropDownButton_Argee;
        private ToolStripMenuItem toolStripMenuItem_LockArgeeProgram;
        private ToolStripMenuItem toolStripMenuItem_LoadArgeeProgram;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripDropDownButton toolStripDropDownButton_Features;
        private ToolStripComboBox toolStripComboBox_IbtpOnOff;
        private ToolStripComboBox toolStripComboBox_MtxpOnOff;
        private ToolStripComboBox toolStripComboBox_DcpOnOff;
        private ToolStripButton ButtonEdit;
        internal ToolStripButton toolStripButton_ViewMode;
        private ToolStripButton toolStripButton_PortConfiguration;
        private TableLayoutPanel tableLayoutPanel_All;
        private ToolStripMenuItem toolStripMenuItem_UnlockArgeeProgram;
        private ToolStripComboBox toolStripComboBox_ArgeeOnOff;
        private ToolStripDropDownButton toolStripDropDownButton_Reset;
        private ToolStripMenuItem ToolStripMenuItem_PowerReset;
        private ToolStripMenuItem ToolStripMenuItem_NetworkReset;
        private ToolStripMenuItem ToolStripMenuItem_CompleteFactoryReset;
        private ToolStripMenuItem ToolStripMenuItem_LegacyFactoryReset;
        private ToolStripMenuItem toolStripMenuItem_DisableArgeeProgram;
        private ToolStripMenuItem enableARGEEProgramToolStripMenuItem;
        private ToolStripMenuItem readLoginStatusToolStripMenuItem_ReadLoginStatus;
        private ToolStripMenuItem loginToolStripMenuItem_Login;
        private ToolStripMenuItem ToolStripMenuItem_CombinedFactoryReset;
        private ToolStripMenuItem ToolStripMenuItem_SetClock;
        private TableLayoutPanel tableLayoutPanel_BrarivikHeader;
        private PictureBox pictureBox_BrarivikClaim;
        private PictureBox pictureBox_BrarivikLogo;
        private ToolStripSeparator toolStripSeparator_BeforeExit;
        private ToolStripComboBox toolStripComboBox_CheckFunctionAvailabilityOnOff;
        private ToolStripMenuItem toolStripMenuItem_DhcpServerListImport;
        private OpenFileDialog openFileDialog_DhcpServerListImport;
        private ToolStripMenuItem toolStripMenuItem_RfidHfReaderSetup;
        private ToolStripMenuItem logoutToolStripMenuItem_Logout;
        private ToolStripMenuItem ListToolStripMenuItem_LogInternalDeviceList;
        private ToolStripMenuItem ToolStripMenuItem_ShowActiveProtocols;
        private ToolStripMenuItem toolStripMenuItem_AutoScan;
        private ToolStripDropDownButton toolStripDropDownButton_Beep;
        private ToolStripMenuItem toolStripMenuItem_NetworkWink;
        private ToolStripMenuItem toolStripMenuItem_EnableMaster;
        private ToolStripMenuItem toolStripMenuItem_EraseScanlist;
        private ToolStripMenuItem toolStripMenuItem_Discovery;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripMenuItem toolStripMenuItem_IbtpTestForm;
        private ToolStripComboBox toolStripComboBox_BeepOnOff;
        private ToolStripMenuItem toolStripMenuItem_DisableMaster;
        private ToolStripDropDownButton toolStripMenuItem_Columns;
        private ToolStripMenuItem checkWinPcapOnStartToolStripMenuItem;
        private ToolStripMenuItem toolStripMenuItem_OverwriteArgeeProgram;

        /// <summary>
        /// Only devices known as IBTP devices are checked here. A selected device found only by
        /// DCP, DHCP or MTXP is never reported as not answering, so an empty result does not mean
        /// every selected device answered.
        /// </summary>
        private List<PhysicalAddress> MacAddressesOfSelectedDevicesNotAnswering
        {
            get
            {
                List<PhysicalAddress> macsOfSelectedDevicesNotAnswering = new List<PhysicalAddress>();

                // Check if every selected device is answering.
                foreach (PhysicalAddress physicalAddress in _macListOfSelectedDevices)
                {
                    // The presence check is only asked for IBTP devices, so devices from other
                    // protocols never trigger it.
                    if (_ipatDeviceManager.GetIsIbtpDevice(physicalAddress))
                    {
                        if (!IsIbtpDevicePresent(physicalAddress))
                        {
                            macsOfSelectedDevicesNotAnswering.Add(physicalAddress);
                        }
                    }

                }

                return macsOfSelectedDevicesNotAnswering;
            }
        }

        /// <summary>
        /// Returns each distinct IP address once, even when several selected MAC addresses map to
        /// the same IP. Devices without a known IP address are skipped.
        /// </summary>
        private List<IPAddress> IPsOfDevicesWithRunningArgeePrograms
        {
            get
            {
                List<IPAddress> ipAddresses = new List<IPAddress>();

                // Loop over all selected devices.
                foreach (PhysicalAddress physicalAddress in CopyMacAddressList(_macListOfSelectedDevices))
                {
                    // A null result means no usable IP address is known for this device, and the
                    // device is left out of the list.
                    IPAddress ipAddress = _ipatDeviceManager.GetIpAddress(physicalAddress, true, false);

                    if (ipAddress != null)
                    {
                        if (_ipatDeviceManager.GetIsArgeeRunning(physicalAddress))
                        {
                            // Stops the same IP from being added twice when two selected MACs
                            // share it. Without this check, a follow-up action could hit the same
                            // device twice.
                            if (!ipAddresses.Contains(ipAddress))
                            {
                                ipAddresses.Add(ipAddress);
                            }
                        }
                    }
                }

                return ipAddresses;
            }
        }

        /// <summary>
        /// A function that returns true if all selected devices are supporting ARGEE (some EtherNet/IP devices cannot support it).
        /// </summary>
        private bool AllSelectedDevicesSupportArgee
        {
            // The same pattern is used by all the "AllSelectedDevices…" properties below. Any one
            // selected device that fails the check makes the result false, and an empty selection
            // also gives false. If function-availability checking is switched off, the result is
            // true in every case, including an empty selection.
            get
            {
                // The flag starts as true, so one failing device is enough to clear it. The loop
                // does not stop early; later devices cannot set it back to true.
                bool functionPossible = true;
                foreach (PhysicalAddress physicalAddress in _macListOfSelectedDevices)
                {
                    if (!_ipatDeviceManager.GetIsArgeeDevice(physicalAddress))
                    {
                        functionPossible = false;
                    }
                }

                // With nothing selected, the loop would leave the flag at true. This check turns
                // that case into false.
                if (_macListOfSelectedDevices.Count == 0)
                {
                    functionPossible = false;
                }

                // Checked last on purpose. It overrides both a failing device and the
                // empty-selection rule.
                if (!_checkFunctionAvailability)
                {
                    functionPossible = true;
                }

                return functionPossible;
            }
        }

        /// <summary>
        /// A function that returns true if all selected devices are ARGEE unlocked.
        /// </summary>
        private bool AllSelectedDevicesAreArgeeUnlocked
        {
            get
            {
                bool functionPossible = true;
                foreach (PhysicalAddress physicalAddress in _macListOfSelectedDevices)
                {
                    // A locked device makes this property false. The Locked property below uses
                    // the opposite test, so a mixed selection makes both properties false.
                    if (_ipatDeviceManager.GetArgeeLockState(physicalAddress))
                    {
                        functionPossible = false;
                    }
                }

                if (_macListOfSelectedDevices.Count == 0)
                {
                    functionPossible = false;
                }

                if (!_checkFunctionAvailability)
                {
                    functionPossible = true;
                }

                return functionPossible;
            }
        }

        /// <summary>
        /// A function that returns true if all selected devices are ARGEE locked.
        /// </summary>
        private bool AllSelectedDevicesAreArgeeLocked
        {
            get
            {
                bool functionPossible = true;
                foreach (PhysicalAddress physicalAddress in _macListOfSelectedDevices)
                {
                    if (!_ipatDeviceManager.GetArgeeLockState(physicalAddress))
                    {
                        functionPossible = false;
                    }
                }

                if (_macListOfSelectedDevices.Count == 0)
                {
                    functionPossible = false;
                }

                if (!_checkFunctionAvailability)
                {
                    functionPossible = true;
                }

                return functionPossible;
            }
        }

        /// <summary>
        /// A function that returns true if all selected devices have a running ARGEE program.
        /// </summary>
        private bool AllSelectedDevicesHaveARunningArgeeProgram
        {
            get
            {
                bool functionPossible = true;
                foreach (PhysicalAddress physicalAddress in _macListOfSelectedDevices)
                {
                    if (!_ipatDeviceManager.GetIsArgeeRunning(physicalAddress))
                    {
                        functionPossible = false;
                    }
                }

                if (_macListOfSelectedDevices.Count == 0)
                {
                    functionPossible = false;
                }

                if (!_checkFunctionAvailability)
                {
                    functionPossible = true;
                }

                return functionPossible;
            }
        }

        /// <summary>
        /// A function that returns true if all selected devices support Beep.
        /// </summary>
        private bool AllSelectedDevicesSupportBeep
        {
            get
            {
                bool functionPossible = true;
                foreach (PhysicalAddress physicalAddress in _macListOfSelectedDevices)
                {
                    if (!_ipatDeviceManager.GetIsBeepDevice(physicalAddress))
                    {
                        functionPossible = false;
                    }
                }

                if (_macListOfSelectedDevices.Count == 0)
                {
                    functionPossible = false;
                }

                if (!_checkFunctionAvailability)
                {
                    functionPossible = true;
                }

                return functionPossible;
            }
        }

        /// <summary>
        /// A function that returns true if all selected devices are Beep Masters.
        /// </summary>
        private bool AllSelectedDevicesAreBeepMaster
        {
            get
            {
                bool functionPossible = true;
                foreach (PhysicalAddress physicalAddress in _macListOfSelectedDevices)
                {
                    if (!_ipatDeviceManager.GetIsBeepMasterDevice(physicalAddress))
                    {
                        functionPossible = false;
                    }
                }

                if (_macListOfSelectedDevices.Count == 0)
                {
                    functionPossible = false;
                }

                if (!_checkFunctionAvailability)
                {
                    functionPossible = true;
                }

                return functionPossible;
            }
        }

        /// <summary>
        /// A function that returns true if all selected devices are Beep Slaves.
        /// </summary>
        private bool AllSelectedDevicesAreBeepSlave
        {
            get
            {
                bool functionPossible = true;
                foreach (PhysicalAddress physicalAddress in _macListOfSelectedDevices)
                {
                    if (!_ipatDeviceManager.GetIsBeepSlaveDevice(physicalAddress))
                    {
                        functionPossible = false;
                    }
                }

                if (_macListOfSelectedDevices.Count == 0)
                {
                    functionPossible = false;
                }

                if (!_checkFunctionAvailability)
                {
                    functionPossible = true;
                }

                return functionPossible;
            }
        }

        /// <summary>
        /// A function that returns true if all selected devices are Beep Slaves or Masters.
        /// </summary>
        private bool AllSelectedDevicesAreBeepSlaveOrMaster
        {
            get
            {
                bool functionPossible = true;
                foreach (PhysicalAddress physicalAddress in _macListOfSelectedDevices)
                {
                    // A device passes if it is a master or a slave. The property is false only
                    // when some device is neither.
                    if (!_ipatDeviceManager.GetIsBeepMasterDevice(physicalAddress) && !_ipatDeviceManager.GetIsBeepSlaveDevice(physicalAddress))
                    {
                        functionPossible = false;
                    }
                }

                if (_macListOfSelectedDevices.Count == 0)
                {
                    functionPossible = false;
                }

                if (!_checkFunctionAvailability)
                {
                    functionPossible = true;
                }

                return functionPossible;
            }
        }

        /// <summary>
        /// A function that returns true if all selected devices support EtherNet/IP configuration.
        /// </summary>
        private bool AllSelectedDevicesSupportEipConfiguration
        {
            get
            {
                bool functionPossible = true;
                foreach (PhysicalAddress physicalAddress in _macListOfSelectedDevices)
                {
                    if (!_ipatDeviceManager.GetSupportsEthernetIpConfiguration(physicalAddress))
                    {
                        functionPossible = false;
                    }
                }

                if (_macListOfSelectedDevices.Count == 0)
                {
                    functionPossible = false;
                }

                if (!_checkFunctionAvailability)
                {
                    functionPossible = true;
                }

                return functionPossible;
            }
        }

        /// <summary>
        /// A function that returns true if ALL selected devices are only DHCP devices.
        /// </summary>
        private bool AllSelectedDevicesAreDhcpDevicesOnly
        {
            get
            {
                bool functionPossible = true;
                foreach (PhysicalAddress physicalAddress in _macListOfSelectedDevices)
                {
                    // "DHCP only" means the device was seen by DHCP and by neither DCP nor IBTP. A
                    // device also found by either of those protocols fails the check.
                    if (!_ipatDeviceManager.GetIsDhcpDevice(physicalAddress) || _ipatDeviceManager.GetIsDcpDevice(physicalAddress) || _ipatDeviceManager.GetIsIbtpDevice(physicalAddress))
                    {
                        functionPossible = false;
                    }
                }

                if (_macListOfSelectedDevices.Count == 0)
                {
                    functionPossible = false;
                }

                if (!_checkFunctionAvailability)
                {
                    functionPossible = true;
                }

                return functionPossible;
            }
        }

        /// <summary>
        /// It is possible to download the ARGEE program?
        /// </summary>
        private bool IsArgeeProgramDownloadPossible
        {
            get
            {
                // A download needs every selected device to support ARGEE, to have no IP conflict
                // and to be unlocked. A non-ARGEE device is rejected before its conflict or lock
                // state is looked at.
                bool functionPossible = true;
                foreach (PhysicalAddress physicalAddress in _macListOfSelectedDevices)
                {
                    if (!_ipatDeviceManager.GetIsArgeeDevice(physicalAddress))
                    {
                        functionPossible = false;
                    }
                    else
                    {
                        // Either an IP conflict or a locked program blocks the download for the
                        // whole selection.
                        if (_ipatDeviceManager.GetHasIpConflict(physicalAddress) || _ipatDeviceManager.GetArgeeLockState(physicalAddress))
                        {
                            functionPossible = false;
                        }
                    }
                }

                if (_macListOfSelectedDevices.Count == 0)
                {
                    functionPossible = false;
                }

                // Even here, switching off function-availability checking allows the download
                // regardless of conflict or lock state.
                if (!_checkFunctionAvailability)
                {
                    functionPossible = true;
                }

                return functionPossible;
            }
        }


        /// <summary>
        /// Scan for Modbus spy devices via UDP unicast.
        /// </summary>
        private bool _mtxpScanEnabled = false;


        #endregion

        #region PRIVATE METHODS OF THE FORM


        /// <summary>
        /// Call needed methods to initialize the Ip address tool.
        /// </summary>
        private void InitializeIpAddressTool()
        {
            // Logging is set up first so that the debug output from all later steps goes to the
            // configured log.
            SetupLog4Net(@"log4netConfig.xml");

            // Define/initialize function class.
            _ipatHelpers = IpatHelpers.HelpersInstance;

            // Set language based on last saved settings.
            _ipatHelpers._languageId = Settings.Default.LanguageId;

            // Use expert mode (use functions that need special knowledge).
            _expertMode = Settings.Default.ExpertMode;

            // Scan automatically after start.
            _autoScanAfterStartup = Settings.Default.AutoScanAfterStartup;

            // Show infos for testing.
            log.Debug("System.Globalization.CultureInfo.CurrentCulture.LCID = " + (CultureInfo.InstalledUICulture.LCID & 0xFF));

            // Create new edit window.
            _editForm = new EditForm();
            _dhcpForm = new DhcpForm();

            // Instantiate UDP clients for communication.
            _udpClientManager = new UdpClientManager(NetworkInterface.GetAllNetworkInterfaces());

            // Create Ipat device manager to store found IPAT devices.
            _ipatDeviceManager = new IpatDeviceManager();
            // Subscribed before any scan starts, so no found device is missed by the view.
            _ipatDeviceManager.ViewDeviceFoundEventHandler += this.FoundViewDevice;

            SetupColumns();

            // Update StatusLabel.
            SetTextOfToolStripStatusLabel("", Color.Black, true, 270);

            // Create object for DCP communication.
            _dcpCommunication = new DcpCommunication
            {
                // Call FoundNewDevice method when a new device was found.
                FoundNewDevice = FoundNewDcpDevice,

                // Function for setting a status.
                StatusDelegate = ReportDcpStatusCallback,

                // Time in ms to wait for answer.
                ScanTime = _scanTime
            };

            CheckWinPcapInstalled();

            // WinPcap initialization and the auto scan run on a background task so the form keeps
            // starting up. The task polls every 100 ms until the main form reports it is
            // initialized. Without that wait, the auto scan could add devices to a view that does
            // not exist yet, and the WinPcap status would be written from this thread into controls
            // the UI thread is still building.
            Task.Factory.StartNew(() =>
                {
                    // Wait until the main form is initialized.
                    while (!_mainFormInitialized)
                        Task.Delay(100).Wait();

                    // Initialize WinPcap for DCP communication.
                    InitializeWinPcap();

                    // Scan for devices after automatic start-up.
                    StartAutoScan();
                },
                CancellationToken.None,
                TaskCreationOptions.PreferFairness,
                TaskScheduler.Default);

            // Instantiate IBTP communications (one per network interface) in a list.
            _ibtpCommunicationManager = new IbtpCommunicationManager(_udpClientManager.UdpClients);

            // Check if there is a network adapter available that is suitable for IBTP communication.
            CheckIfIbtpIsPossible();

            // Call events for found IBTP devices. 
            SetEventsAndSettingsForIbtpCommunications();

            // Create scan scheduler for IBTP communication to stop multicast spam.
            _ibtpScanScheduler = new IbtpScanScheduler();

            // Prepare MTXP scan.
            _mtxpScanManager = new MtxpScanManager(NetworkInterface.GetAllNetworkInterfaces());
            // The MTXP scheduler only gets jobs from FoundNewIbtpDevice. MTXP is used as a
            // follow-up query, not as its own broadcast.
            _mtxpScanScheduler = new MtxpScanScheduler();
            _mtxpScanScheduler.FoundNewMtxpDeviceEventHandler += this.FoundNewMtxpDevice;

            // Prepare DHCP server.
            _dhcpServer = new DhcpServer();
            // Subscribed before the server can be started, so devices requesting an address are
            // listed from the first request.
            _dhcpServer.FoundNewDhcpDeviceEventHandler += this.FoundNewDhcpDevice;

            // Instantiate ARGEE communications.
            _argeeCommunicationManager = new ArgeeCommunicationManager(_ibtpCommunicationManager.IbtpCommunications);

            // Call events for found ARGEE devices. 
            SetEventsForArgeeCommunications();

            // Create scan scheduler for ARGEE communication to stop scan spam.
            _argeeScanScheduler = new ArgeeScanScheduler();

            // Instantiate BEEP communications.
            _beepCommunicationManager = new BeepCommunicationManager(_ibtpCommunicationManager.IbtpCommunications);

            // Call events for found BEEP devices. 
            SetEventsForBeepCommunications();

            // Create scan scheduler for BEEP communication to stop scan spam.
            _beepScanScheduler = new BeepScanScheduler();
        }

        /// <summary>
        /// (Re-) Initialize WinPcap.
        /// </summary>
        private void InitializeWinPcap()
        {
            // With no DCP object, nothing is initialized and the DCP availability flag keeps its
            // previous value. The status label is still updated below.
            if (_dcpCommunication != null)
            {
                // Initialize WinPcap for DCP communication.
                InitializeResult initializeResult = _dcpCommunication.InitializeWinPcap();

                // Get result.
                if (initializeResult != InitializeResult.Ok)
                {
                    // WinPcap warning is active.
                    _winPcapWarningActive = true;

                    // Any result other than Ok sets the warning flag, even one not named in this
                    // switch. Such a result shows no text here.
                    switch (initializeResult)
                    {
                        case InitializeResult.WinPcapNotInstalled:
                            SetTextOfToolStripStatusLabel(_ipatHelpers.GetTranslation("It is not possible to search for Profinet devices because WinPcap seems to be not installed."), Color.Red, true, 270);
                            break;
                        case InitializeResult.WinPcapNotRunning:
                            SetTextOfToolStripStatusLabel(_ipatHelpers.GetTranslation("It is not possible to search for Profinet devices because WinPcap could not be started."), Color.Red, true, 270);
                            break;
                        // An unknown failure shows the same message as "not running", so the user
                        // sees one reason for both cases.
                        case InitializeResult.UnknownFailure:
                            SetTextOfToolStripStatusLabel(_ipatHelpers.GetTranslation("It is not possible to search for Profinet devices because WinPcap could not be started."), Color.Red, true, 270);
                            break;
                    }
                }

                // Save flag if DCP search is possible.
                _dcpAvailable = _dcpCommunication.WinPcapAvailable;
            }

            // Runs even when the DCP object is null, so the label always matches the current
            // flags.
            UpdateStatusLabel();
        }

        /// <summary>
        /// Call needed events for ARGEE communications.
        /// </summary>
        private void SetEventsForArgeeCommunications()
        {
            foreach (var argeeCommunication in _argeeCommunicationManager.ArgeeCommunications)
            {
                // Removing before adding keeps exactly one subscription per object. These Set…
                // methods run again after the adapter list is refreshed, and without the removal,
                // objects that were kept would fire each handler twice.
                argeeCommunication.Value.FoundNewArgeeDeviceEventHandler -= this.FoundNewArgeeDevice;
                argeeCommunication.Value.FoundNewArgeeDeviceEventHandler += this.FoundNewArgeeDevice;

                argeeCommunication.Value.ErrorMessagesEventHandler -= this.ShowErrorMessages;
                argeeCommunication.Value.ErrorMessagesEventHandler += this.ShowErrorMessages;
            }
        }

        /// <summary>
        /// Call needed events for Beep communications.
        /// </summary>
        private void SetEventsForBeepCommunications()
        {
            foreach (var beepCommunication in _beepCommunicationManager.BeepCommunications)
            {
                beepCommunication.Value.FoundNewBeepDeviceEventHandler -= this.FoundNewBeepDevice;
                beepCommunication.Value.FoundNewBeepDeviceEventHandler += this.FoundNewBeepDevice;

                beepCommunication.Value.ErrorMessagesEventHandler -= this.ShowErrorMessages;
                beepCommunication.Value.ErrorMessagesEventHandler += this.ShowErrorMessages;
            }
        }

        /// <summary>
        /// Call needed events and settings for IBTP communications.
        /// </summary>
        private void SetEventsAndSettingsForIbtpCommunications()
        {
            foreach (var iBTPCommunication in _ibtpCommunicationManager.IbtpCommunications)
            {
                iBTPCommunication.Value.FoundNewIbtpDeviceEventHandler -= this.FoundNewIbtpDevice;
                iBTPCommunication.Value.FoundNewIbtpDeviceEventHandler += this.FoundNewIbtpDevice;

                iBTPCommunication.Value.ErrorMessagesEventHandler -= this.ShowErrorMessages;
                iBTPCommunication.Value.ErrorMessagesEventHandler += this.ShowErrorMessages;

                // Copies the current logging choice into each communication. This happens every
                // time the events are set again, so refreshed communications follow the current
                // setting.
                iBTPCommunication.Value.LogTimeCriticalParts = LogTimeCriticalParts;

                // Runs inside the loop, so each pass sets the language on every IBTP
                // communication, not only the current one.
                SetLanguageForIbtpCommunications();
            }
        }

        /// <summary>
        /// Call needed language settings for IBTP communications.
        /// </summary>
        private void SetLanguageForIbtpCommunications()
        {
            foreach (var iBTPCommunication in _ibtpCommunicationManager.IbtpCommunications)
            {
                // Only German and English are mapped. Any other language ID leaves the
                // communication's language unchanged.
                if (_ipatHelpers._languageId == (int)LanguageIds.German)
                {
                    iBTPCommunication.Value.Language = "de";
                }
                if (_ipatHelpers._languageId == (int)LanguageIds.English)
                {
                    iBTPCommunication.Value.Language = "en";
                }
            }
        }

        /// <summary>
        /// Update the UDP client list with currently active network adapters and set needed events.
        /// </summary>
        private void UpdateAdapterCardList()
        {
            // The order matters. The UDP clients are updated first, then the IBTP communications
            // built on them, then the ARGEE and BEEP communications built on the IBTP ones. Events
            // are set again after each step because the lists may hold new objects.
            if (_ibtpScanEnabled)
            {
                // Update UDP client list.
                _udpClientManager.UpdateUdpClientList(NetworkInterface.GetAllNetworkInterfaces());

                // Update IBTP communication list.
                _ibtpCommunicationManager.UpdateIbtpCommunicationList(_udpClientManager.UdpClients);

                // Set events again (the objects have changed).
                SetEventsAndSettingsForIbtpCommunications();

                // Update ARGEE communication list.
                _argeeCommunicationManager.UpdateArgeeCommunicationList(_ibtpCommunicationManager.IbtpCommunications);

                // Set events again (the objects have changed)
                SetEventsForArgeeCommunications();

                // Update BEEP communication list.
                _beepCommunicationManager.UpdateBeepCommunicationList(_ibtpCommunicationManager.IbtpCommunications);

                // Set events again (the objects have changed)
                SetEventsForBeepCommunications();
            }

            // DCP is set up again only if WinPcap was available before. A failed first start is
            // not retried here.
            if (_dcpAvailable)
            {
                // Initialize WinPcap.
                _dcpCommunication.InitializeWinPcap();

                // Open all network cards with an instance of WinPcap for searching devices that use DCP,
                _dcpCommunication.OpenAllNetworkCards();
            }
        }

        /// <summary>
        /// Check if IBTP is possible in general (at least one good network adapter is available).
        /// </summary>
        private void CheckIfIbtpIsPossible()
        {
            // With no usable adapter, IBTP scanning is switched off for good, and an error is
            // shown through the DCP status path.
            if (_ibtpCommunicationManager.NumberOfIbtpCommunications == 0)
            {
                // Show warning.
                List<DcpStatus> statusList = new List<DcpStatus>
                {
                    new DcpStatus("",_ipatHelpers.GetTranslation("No free network adapter found to scan for devices."), StatusSeverity.Error)
                };

                ReportDcpStatusCallback(statusList);

                _ibtpScanEnabled = false;
            }
        }

        /// <summary>
        /// Setting log4net with configuration file.
        /// </summary>
        /// <param name="filePath">Configuration file .</param>
        private void SetupLog4Net(string filePath)
        {
            // A missing config file only writes an error to the log; startup goes on.
            if (Log4NetLogger.SetupLog4Net(filePath))
            {
                log.Debug("log4net configuration file set to " + filePath);
            }
            else
            {
                log.Error("log4net configuration file " + filePath + " does not exist.");
            }
        }

        /// <summary>
        /// Add exception to windows firewall rule if needed.
        /// </summary>
        private void CheckFirewallSettings()
        {
            // Set only when a rule is needed and adding it fails. An exception while checking or
            // adding is only logged at debug level, and no message is shown in that case.
            bool needAdminForFirewall = false;

            try
            {
                if (NeedToSetFirewallSettings())
                {
                    // A false result is taken to mean administrator rights are missing, which is
                    // what the message below tells the user.
                    if (!Firewall.AddAppCurFW(_firewallRuleName))
                    {
                        needAdminForFirewall = true;
                    }
                    else
                    {
                        log.Debug("Firewall rule '" + _firewallRuleName + "' addded to Windows firewall.");
                    }
                }
            }
            catch (Exception ex)
            {
                log.Debug(ex.ToString());
            }


            if (needAdminForFirewall)
            {
                // Shown after the try block, so a failed add is reported to the user even though
                // errors in the check itself are not.
                ShowMessageBox(_ipatHelpers.GetTranslation("Windows Firewall may block ObriTo. Please start again with administrator rights to automatically set proper firewall settings."), MessageBoxIcon.Error);
            }

        }

        /// <summary>
        /// Check if we need to set some windows firewall settings for better operation.
        /// </summary>
        /// <returns>Necessity of setting firewall rules.</returns>
        private bool NeedToSetFirewallSettings()
        {
            // Any exception while reading the firewall state leaves this at false, so no rule is
            // attempted.
            bool returnValue = false;

            try
            {
                // Is Windows firewall active?
                if (Firewall.ReturnFirewallState)
                {
                    // Send information.
                    log.Debug("Windows firewall is active.");

                    // A rule is needed only when the firewall is active and no active rule with
                    // this name exists.
                    if (!Firewall.ExistsActiveRuleWithName(_firewallRuleName))
                    {
                        // Reset return value.
                        returnValue = true;
                    }
                    else
                    {
                        // Send information.
                        log.Debug("Firewall rule '" + _firewallRuleName + "' exists in Windows firewall.");
                    }
                }
                else
                {
                    // Send information.
                    log.Debug("Windows firewall is not active.");
                }

            }
            catch (Exception ex)
            {
                log.Debug(ex.ToString());
            }

            return returnValue;
        }


        #endregion
        #region 3rd PARTY EVENTS



        /// <summary>
        /// Called, if new Ibtp device is found.
        /// </summary>
        /// <param name="sender">Object that generates the event.</param>
        /// <param name="args">Arguments containing found device.</param>
        public void FoundNewIbtpDevice(object sender, IbtpDeviceEventArgs args)
        {
            // Set time to know when the last device was found.
            _lastDeviceFoundDateTime = DateTime.Now;

            // Update list of devices.
            _ipatDeviceManager.Add(args.IbtpDevice);

            // Check if type could not be retrieved via IBTP.
            if (args.IbtpDevice.Type == "" || args.IbtpDevice.Version == null)
            {
                // The MTXP lookup is a fallback for devices whose type or version IBTP did not
                // deliver. It runs only if MTXP scanning is on and an MTXP scan exists for the
                // adapter the device was seen on.
                if (_mtxpScanEnabled)
                {
                    // The scans are keyed by adapter IP. An adapter without an MTXP scan simply
                    // gets no job.
                    if (_mtxpScanManager.MtxpScans.ContainsKey(args.IbtpDevice.NetworkAdapterIp))
                    {
                        MtxpScan mtxpScan = _mtxpScanManager.MtxpScans[args.IbtpDevice.NetworkAdapterIp];

                        // The job goes through the scheduler rather than being sent at once. This
                        // spaces out the requests when many devices are found together.
                        _mtxpScanScheduler.AddJob(mtxpScan, args.IbtpDevice.MacAddress, args.IbtpDevice.IpAddress);
                    }
                }
            }

            // Check if device supports reading GOMs via UDP.
            if (_argeeScanEnabled && args.IbtpDevice.SupportsGomRead && args.IbtpDevice.SupportsGomWrite)
            {
                // Per-device debug lines are written only when time-critical logging is on,
                // because this handler runs once for every found device.
                if (LogTimeCriticalParts)
                {
                    log.Debug("Start ARGEE Scan for MAC = " + args.IbtpDevice.MacAddress + ", IP = " + args.IbtpDevice.IpAddress);
                }
                // Needs both GOM read and GOM write support. A device supporting only one of them
                // gets no ARGEE scan.
                StartArgeeScan(args.IbtpDevice.NetworkAdapterIp, args.IbtpDevice.MacAddress, args.IbtpDevice.IpAddress);
            }

            // Check if device supports reading GOMs via UDP.
            if (_beepScanEnabled && args.IbtpDevice.SupportsGomRead && args.IbtpDevice.SupportsGomWrite)
            {
                if (LogTimeCriticalParts)
                {
                    log.Debug("Start BEEP Scan for MAC = " + args.IbtpDevice.MacAddress + ", IP = " + args.IbtpDevice.IpAddress);
                }
                StartBeepScan(args.IbtpDevice.NetworkAdapterIp, args.IbtpDevice.MacAddress, args.IbtpDevice.IpAddress);
            }


            // Check if device supports reading GOMs via UDP.
            if (_activeProtocolScanEnabled && args.IbtpDevice.SupportsGomRead && args.IbtpDevice.SupportsGomWrite)
            {
                // Check if the protocols are not set yet.
                if (args.IbtpDevice.HasActiveProtocols == null)
                {
                    // The communication is looked up by the adapter IP the device was seen on. The
                    // active-protocol request goes out through that same adapter.
                    IbtpCommunication ibtpCommunication = _ibtpCommunicationManager.IbtpCommunications[args.IbtpDevice.NetworkAdapterIp];

                    log.Debug(DateTime.Now.ToLongTimeString() + " Add IBTP ACTIVE PROTOCOL scan job for IP = " + args.IbtpDevice.IpAddress);
                    _ibtpScanScheduler.AddJob(ibtpCommunication, args.IbtpDevice.MacAddress, args.IbtpDevice.IpAddress);
                }
            }
        }

        /// <summary>
        /// Starts a thread for asking ARGEE properties via Isp read.
        /// </summary>
        /// <param name="networkAdapterIp">The ip of the network adapter</param>
        /// <param name="macAddress">The mac address.</param>
        /// <param name="ipAddress">The ip address.</param>
        private void StartArgeeScan(IPAddress networkAdapterIp, PhysicalAddress macAddress, IPAddress ipAddress)
        {
            // Looked up on the calling thread. The scan thread then uses this one object even if
            // the lists are refreshed meanwhile.
            ArgeeCommunication currentArgeeCommunication = _argeeCommunicationManager.ArgeeCommunications[networkAdapterIp];

            // One new thread per found device. The requests below sleep between steps, and running
            // them here keeps that wait off the thread that raised the found-device event.
            System.Threading.Thread argeeCheckThread = new System.Threading.Thread(() => StartArgeeScanRequests(currentArgeeCommunication, macAddress, ipAddress));
            argeeCheckThread.Start();
        }

        /// <summary>
        /// Perform needed requests for scan.
        /// </summary>
        /// <param name="argeeCommunication">The ARGEE communication from the connected network interface.</param>
        /// <param name="macAddress">The mac address of the device.</param>
        /// <param name="ipAddress">The ip address of the device.</param>
        private void StartArgeeScanRequests(ArgeeCommunication argeeCommunication, PhysicalAddress macAddress, IPAddress ipAddress)
        {
            if (LogTimeCriticalParts)
            {
                log.Debug("Start ARGEE Scan thread started for MAC = " + macAddress + ", IP = " + ipAddress);
            }

            // The program doesn't have to wait until it is performed.
            bool dummy;

            // Ask if we need a password to read and unlock the ARGEE program.
            argeeCommunication.TryIsLocked(macAddress, ipAddress, out dummy);

            // The requests are sent one after another, 50 ms apart, so one device's ARGEE scan
            // takes at least 250 ms. All replies arrive through FoundNewArgeeDevice.
            Thread.Sleep(50);

            // Ask the state of the program (running, stopped, etc.).
            argeeCommunication.GetProgramState(macAddress, ipAddress);

            Thread.Sleep(50);

            // Ask ARGEE project title.
            String argeeProjectTitle;
            argeeCommunication.TryGetArgeeProjectTitle(macAddress, ipAddress, out argeeProjectTitle);

            Thread.Sleep(50);

            // Ask program version.
            String programVersion;
            argeeCommunication.TryGetArgeeProgramVersion(macAddress, ipAddress, out programVersion);

            Thread.Sleep(50);

            // Ask ARGEE kernel version.
            Version argeeKernelVersion;
            argeeCommunication.TryGetArgeeKernelVersion(macAddress, ipAddress, out argeeKernelVersion);

            Thread.Sleep(50);

            // Ask ARGEE kernel version (of new devices).
            Version argeeKernelVersionNew;
            // Both kernel-version requests are sent, so the version is read whichever of the two
            // request types the device supports.
            argeeCommunication.TryGetArgeeKernelVersionNew(macAddress, ipAddress, out argeeKernelVersionNew);

        }

        /// <summary>
        /// Starts a thread for asking BEEP properties via Isp read.
        /// </summary>
        /// <param name="networkAdapterIp">The ip of the network adapter</param>
        /// <param name="macAddress">The mac address.</param>
        /// <param name="ipAddress">The ip address.</param>
        private void StartBeepScan(IPAddress networkAdapterIp, PhysicalAddress macAddress, IPAddress ipAddress)
        {
            // As with ARGEE, the communication is fixed per adapter before the thread starts.
            Brarivik.Features.BEEP.Communication.BeepCommunication currentBeepCommunication = _beepCommunicationManager.BeepCommunications[networkAdapterIp];

            // One thread per device keeps the BEEP requests off the calling thread, the same way
            // as the ARGEE scan.
            System.Threading.Thread beepCheckThread = new System.Threading.Thread(() => StartBeepScanRequests(currentBeepCommunication, macAddress, ipAddress));
            beepCheckThread.Start();
        }


        #endregion
    }

    #endregion
}
