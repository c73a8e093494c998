/*
 * Shows a dialog for changing the name, IP address, subnet mask and gateway of one or more
 * selected devices, and holds the values the user entered. The caller fills it through
 * InitEditForm with the selected device configurations and with the addresses and names already in
 * use. After that, each text change runs CheckInputs. CheckInputs compares the input with the old
 * values, validates the name and network settings, and enables the write button only when a valid
 * change exists. Writing stores the parsed values in public fields and closes the dialog, and
 * ChangedIpConfigurationList then builds a new configuration for each selected device.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using log4net;
using Brarivik.Protocols.Dcp;
using static System.Math;

namespace Brarivik.ServiceTool {
    public class EditForm : Form {
        #region Fields

        private static readonly ILog _log = LogManager.GetLogger(typeof(EditForm));

        /// <summary>
        /// Shared helper instance that supplies translations, address-mode names, byte conversions
        /// and the name and network validation used below.
        /// </summary>
        private IpatHelpers _ipathelpers;
        /// <summary>
        /// When true, TextBox_Ip holds only the first three segments and Label_LastIpSegment
        /// supplies the dot and last segment, so every reader of the IP joins the two texts.
        /// </summary>
        private bool _isRotaryMode = false;
        private bool _isIpConfigurationChanged = false;

        /// <summary>
        /// Its Count chooses the single- or multi-device path in InitEditForm, ButtonWriteClick,
        /// ChangedIpConfigurationList and the range checks.
        /// </summary>
        private List<IpConfigurationDevice> _ipConfigurationsOfSelectedDevices;


        // Anlagenweit benutzte IP-Adressen
        private List<IPAddress> _allIpAddresses = new List<IPAddress>();
        /// <summary>
        /// Used only as autocomplete suggestions for the matching text boxes.
        /// </summary>
        private List<IPAddress> _allSubNetMaskIpAddresses = new List<IPAddress>();
        private List<IPAddress> _allGatewayAddresses = new List<IPAddress>();
        private List<string> _allDeviceNames = new List<string>();

        /// <summary>
        /// Preset to a selected device's values by InitEditForm and overwritten by
        /// ButtonWriteClick, so after a cancel they still hold the device values.
        /// </summary>
        public IPAddress NewIpAddress = null;
        public IPAddress NewSubnetMask = null;
        public IPAddress NewGateway = null;
        /// <summary>
        /// Compared by their string form with the text boxes in CheckInputs; a null here switches
        /// CheckInputs to its second branch.
        /// </summary>
        private IPAddress _oldIpAddress = null;
        private IPAddress _oldSubnetMask = null;
        private IPAddress _oldGateway = null;
        private string _oldName = string.Empty;

        private bool _isEditIpPossible;

        private bool _isSubmitIpAllowed = false;
        private bool _isSubmitNameAllowed = false;
        /// <summary>
        /// Keeps the TextChanged handlers from running CheckInputs while InitEditForm is still
        /// filling the boxes with half-set state.
        /// </summary>
        private bool _formInitialized = false;

        private IContainer components = null;
        internal GroupBox GroupBox_IpSettings;
        internal CheckBox CheckBox_SetIpTemporary;
        internal Label Label_LastIpSegment;
        internal TextBox TextBox_Gateway;
        internal Label Label_Gateway;
        internal TextBox TextBox_SubnetMask;
        internal Label Label_SubnetMask;
        internal TextBox TextBox_Ip;
        internal Label Label_Ip;
        internal TextBox TextBox_Mac;
        internal Label Label_Mac;
        internal Button Button_Cancel;
        internal Button Button_Write;
        internal TextBox TextBox_NewName;
        private GroupBox groupBox_NameChange;
        private Label label_StatusMessage;
        private GroupBox groupBox_StatusMessage;
        
        /// <summary>
        /// Win32 call whose result is negative while the given key is held down; the KeyDown
        /// handler uses it for Return.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern short GetKeyState(Keys key);

        #endregion

        #region Properties
        /// <summary>
        /// Recomputed by CheckInputs on every edit and cleared by InitEditForm and by cancelling.
        /// </summary>
        public bool IsIpConfigurationChanged {
            get { return _isIpConfigurationChanged; }
            set { _isIpConfigurationChanged = value; }
        }

        /// <summary>
        /// Inverse of the checkbox, so an unchecked box means the change is meant to be permanent.
        /// </summary>
        internal bool PermanentChangeSelected {
            get { return !CheckBox_SetIpTemporary.Checked; }
        }

        /// <summary>
        /// Set by CheckInputs while typing and by ButtonWriteClick, and cleared by cancelling and
        /// by InitEditForm.
        /// </summary>
        public bool IsNameChanged { get; set; }

        public string NewName { get; set; } = "";

        #endregion

        #region Constructor

        /// <summary>
        /// Only builds the controls and fetches the helper. InitEditForm must run before the form
        /// is used, since later code dereferences the device list.
        /// </summary>
        public EditForm() {
            InitializeComponent();
            _ipathelpers = IpatHelpers.HelpersInstance;
        }
        #endregion

        #region Methods
        #region GUI interaction

        private void Button_Cancel_Click(object sender, EventArgs e) {
            ButtonCancelClick();
        }

        /// <summary>
        /// Clears both change flags before closing, so a caller reading them after a cancel sees no
        /// change.
        /// </summary>
        public void ButtonCancelClick() {
            _isIpConfigurationChanged = false;
            IsNameChanged = false;
            Close();
        }

        /// <summary>
        /// KeyPreview is set in the designer, so this handler sees keys before the focused control
        /// does.
        /// </summary>
        private void EditIpForm_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Escape) {
                ButtonCancelClick();
            } else if (e.KeyCode == Keys.Return) {
                // Return writes only while the button is enabled, which CheckInputs controls.
                if (Button_Write.Enabled == true) {
                    // Only Return, no modifiers
                    if (e.KeyData == Keys.Return) {
                        // A negative value means Return is down at the moment of the event.
                        if (GetKeyState(Keys.Return) < 0) {
                            ButtonWriteClick();
                        }
                    }
                }
            } else if (e.KeyCode == Keys.F2) {
                // F2 jumps to the IP box. In rotary mode it selects the whole prefix; otherwise it
                // selects only the last segment.
                if (GroupBox_IpSettings.Enabled) {
                    ActiveControl = TextBox_Ip;
                    if (_isRotaryMode) {
                        TextBox_Ip.SelectAll();
                    } else {
                        SelectLastSegment(TextBox_Ip);
                    }
                }
            }
        }

        private void InitializeLanguage() {
            groupBox_NameChange.Text = _ipathelpers.GetTranslation("Device name") + ":";
            Label_Mac.Text = _ipathelpers.GetTranslation("MAC address");
            // With several devices the entered address is where numbering starts, so the label
            // says "start address".
            Label_Ip.Text = (_ipConfigurationsOfSelectedDevices.Count == 1) ? _ipathelpers.GetTranslation("IP address") : _ipathelpers.GetTranslation("IP start address");
            Label_SubnetMask.Text = _ipathelpers.GetTranslation("Netmask");
            Label_Gateway.Text = _ipathelpers.GetTranslation("Gateway");
            Text = _ipathelpers.GetTranslation("Change device configuration");
            Button_Write.Text = _ipathelpers.GetTranslation("Set in device");
            Button_Cancel.Text = _ipathelpers.GetTranslation("Cancel");
            if (_isRotaryMode) {
                GroupBox_IpSettings.Text = _ipathelpers.GetTranslation("IP configuration (ROTARY mode)");
            } else {
                GroupBox_IpSettings.Text = _ipathelpers.GetTranslation("IP configuration");
            }
            CheckBox_SetIpTemporary.Text = _ipathelpers.GetTranslation("Set IP configuration temporarily");
            groupBox_StatusMessage.Text = _ipathelpers.GetTranslation("Status messages") + ":";
        }

        private void Button_Write_Click(object sender, EventArgs e) {
            ButtonWriteClick();
        }

        /// <summary>
        /// In rotary mode the label text is appended, e.g. "10.0.5" plus ".17" parses as 10.0.5.17.
        /// IPAddress.Parse throws FormatException on text that is not an address.
        /// </summary>
        public void ButtonWriteClick() {
            NewIpAddress = IPAddress.Parse(_isRotaryMode ? TextBox_Ip.Text + Label_LastIpSegment.Text : TextBox_Ip.Text);
            NewSubnetMask = IPAddress.Parse(TextBox_SubnetMask.Text);
            NewGateway = IPAddress.Parse(TextBox_Gateway.Text);

            // A new name is taken only when exactly one device is selected and its name differs
            // from the box.
            if ((_ipConfigurationsOfSelectedDevices.Count == 1) & (_ipConfigurationsOfSelectedDevices[0].Name != TextBox_NewName.Text)) {
                NewName = TextBox_NewName.Text;
                IsNameChanged = true;
            }
            Close();
        }

        /// <summary>
        /// Picks red for errors and black otherwise, then shows the message.
        /// </summary>
        private void SetStatusMessage(Label label, string message, bool isError) {
            if (isError) {
                label.ForeColor = Color.Red;
            } else {
                label.ForeColor = Color.Black;
            }
            label.Text = message;
        }
        #endregion
        #region Editform functions
        /// <summary>
        /// Resets the shared state, then fills the controls either from the single device or from
        /// what all the selected devices have in common. It sets up suggestions and finally enables
        /// validation on text changes.
        /// </summary>
        public void InitEditForm(List<IpConfigurationDevice> ipConfigurationsOfSelectedDevices, List<IPAddress> allIpAddresses, List<IPAddress> allSubNetMaskIpAddresses, List<IPAddress> allGatewayAddresses, List<string> allDeviceNames, bool isEditIpPossible) {
            // The form is reused, so an earlier opening must not count while this one is filled.
            _formInitialized = false;
            _oldName = string.Empty;
            _isIpConfigurationChanged = false;
            _allIpAddresses = allIpAddresses;
            _allSubNetMaskIpAddresses = allSubNetMaskIpAddresses;
            _allGatewayAddresses = allGatewayAddresses;
            _ipConfigurationsOfSelectedDevices = ipConfigurationsOfSelectedDevices;
            _allDeviceNames = allDeviceNames;
            IsNameChanged = false;
            _isEditIpPossible = isEditIpPossible;
            // With editing not possible, the whole IP group is disabled, but the name box can
            // still be used.
            GroupBox_IpSettings.Enabled = _isEditIpPossible;
            label_StatusMessage.Text = "";

            IpConfigurationDevice configuration;

            if (_ipConfigurationsOfSelectedDevices.Count == 1) {
                // Single selection
                configuration = _ipConfigurationsOfSelectedDevices[0];
                TextBox_NewName.Text = configuration.Name;
                _oldName = configuration.Name;
                TextBox_NewName.AutoCompleteCustomSource.Clear();
                TextBox_NewName.AutoCompleteCustomSource.AddRange(_allDeviceNames.ToArray());
                // Only DCP devices get the name box and focus on it; for others the name group is
                // disabled and focus goes to the IP box.
                if (configuration.IsDcpDevice) {
                    TextBox_NewName.SelectAll();
                    ActiveControl = TextBox_NewName;
                    groupBox_NameChange.Enabled = true;
                } else {
                    ActiveControl = TextBox_Ip;
                    groupBox_NameChange.Enabled = false;
                }
                // Each MAC byte becomes two upper-case hex digits joined by colons, e.g. bytes
                // 0x0A and 0xFF give "0A:FF".
                TextBox_Mac.Text = string.Join(":", configuration.MacAddress.GetAddressBytes().Select(b => b.ToString("X2")));
                // Rotary mode depends only on the helper's name for the device's address mode.
                _isRotaryMode = (_ipathelpers.AddrModeString(configuration.Modus) == "ROTARY");
                _oldIpAddress = configuration.IpAddress;
                _oldGateway = configuration.Gateway;
                _oldSubnetMask = configuration.SubNetMask;

                if (_isRotaryMode) {
                    // The narrower box leaves room for the last-segment label. At a factor of 1.5
                    // the width becomes 105.
                    TextBox_Ip.Width = Convert.ToInt16(Floor(70 * GetDpiScalingFactor()));
                    Label_LastIpSegment.Visible = true;
                    if (configuration.IpAddress != null) {
                        const string rotaryModeTextBoxSeparator = ".";
                        string[] ipBytes = configuration.IpAddress.ToString().Split('.');
                        // Splits the dotted text into four parts. The last part goes to the label with its dot,
                        // since the switches fix it.
                        Label_LastIpSegment.Text = rotaryModeTextBoxSeparator + ipBytes[3];
                        TextBox_Ip.Text = string.Join(rotaryModeTextBoxSeparator, ipBytes.Take(3));
                    }
                    TextBox_Ip.SelectAll();
                } else {
                    TextBox_Ip.Width = Convert.ToInt16(Floor(100 * GetDpiScalingFactor()));
                    Label_LastIpSegment.Visible = false;
                    // A device without an address is shown as 0.0.0.0.
                    TextBox_Ip.Text = configuration.IpAddress != null ? configuration.IpAddress.ToString() : "0.0.0.0";
                    SelectLastSegment(TextBox_Ip);
                }
                if (configuration.SubNetMask != null) TextBox_SubnetMask.Text = configuration.SubNetMask.ToString();
                if (configuration.Gateway != null) TextBox_Gateway.Text = configuration.Gateway.ToString();
                NewIpAddress = configuration.IpAddress;
                NewSubnetMask = configuration.SubNetMask;
                NewGateway = configuration.Gateway;

                // Setting the IP temporarily is offered only for a DCP device.
                CheckBox_SetIpTemporary.Enabled = configuration.IsDcpDevice;
                // Stays off until CheckInputs finds a valid change.
                Button_Write.Enabled = false;
            } else if ((_ipConfigurationsOfSelectedDevices.Count > 1)) {
                // Multiple selection
                configuration = _ipConfigurationsOfSelectedDevices[0];
                TextBox_NewName.Text = "";
                TextBox_Mac.Text = _ipathelpers.GetTranslation("multiple");
                // Rotary mode holds for a selection only if every device reports ROTARY; a single
                // other mode turns it off.
                _isRotaryMode = true;

                List<IPAddress> ips = new List<IPAddress>();
                foreach (IpConfigurationDevice ipConfiguration in _ipConfigurationsOfSelectedDevices) {
                    ips.Add(ipConfiguration.IpAddress);
                    if (_ipathelpers.AddrModeString(ipConfiguration.Modus) != "ROTARY") {
                        _isRotaryMode = false;
                    }
                }

                // IPAddress.None is not null, so CheckInputs takes its first branch and compares
                // the boxes with that address's text.
                _oldIpAddress = IPAddress.None;
                _oldGateway = IPAddress.None;
                _oldSubnetMask = IPAddress.None;

                if (_isRotaryMode) {
                    Label_LastIpSegment.Visible = true;
                    TextBox_Ip.Width = Convert.ToInt16(Floor(70 * GetDpiScalingFactor()));
                    const string rotaryModeTextBoxSeparator = ".";
                    // The label takes the first device's last segment, so this path needs that
                    // device to have an address.
                    string[] ipBytes = configuration.IpAddress.ToString().Split('.');
                    Label_LastIpSegment.Text = rotaryModeTextBoxSeparator + ipBytes[3];
                    // The prefix is filled in only when all selected addresses share their first
                    // three bytes; otherwise the box starts empty.
                    if (AreIpSegmentsTheSame(ips, new byte[] {0, 1, 2})) {
                        TextBox_Ip.Text = String.Join(rotaryModeTextBoxSeparator, ipBytes.Take(3));
                    } else {
                        TextBox_Ip.Text = "";
                    }
                    TextBox_Ip.SelectAll();
                } else {
                    TextBox_Ip.Width = Convert.ToInt16(Floor(100 * GetDpiScalingFactor()));
                    Label_LastIpSegment.Visible = false;
                    TextBox_Ip.Text = "";
                    SelectLastSegment(TextBox_Ip);
                }
                ActiveControl = TextBox_Ip;
                groupBox_NameChange.Enabled = false;

                // Becomes false as soon as any selected device is not a DCP device.
                bool isDcpDevice = true;
                List<IPAddress> subnetMasks = new List<IPAddress>();
                List<IPAddress> gateways = new List<IPAddress>();

                foreach (var selectedDevice in ipConfigurationsOfSelectedDevices) {
                    if (selectedDevice.SubNetMask != null) subnetMasks.Add(selectedDevice.SubNetMask);
                    if (selectedDevice.Gateway != null) gateways.Add(selectedDevice.Gateway);
                    if (!selectedDevice.IsDcpDevice) isDcpDevice = false;
                }
                // The mask is filled in only if every non-null mask matches in all four bytes,
                // e.g. two devices with 255.255.255.0.
                if (subnetMasks.Count > 0 && AreIpSegmentsTheSame(subnetMasks, new byte[] {0, 1, 2, 3}))
                    TextBox_SubnetMask.Text = subnetMasks[0].ToString();
                else
                    TextBox_SubnetMask.Text = "";

                if (gateways.Count > 0 && AreIpSegmentsTheSame(gateways, new byte[] {0, 1, 2, 3}))
                    TextBox_Gateway.Text = gateways[0].ToString();
                else
                    TextBox_Gateway.Text = "";

                CheckBox_SetIpTemporary.Enabled = isDcpDevice;
                // The preset result values come from the first selected device.
                NewIpAddress = configuration.IpAddress;
                NewSubnetMask = configuration.SubNetMask;
                NewGateway = configuration.Gateway;
            }

            // The temporary option is unchecked on every opening, so the default is a permanent
            // change.
            CheckBox_SetIpTemporary.Checked = false;

            //Init language
            InitializeLanguage();

            if (_isRotaryMode) {
                // In rotary mode suggestions have three segments to match what the box holds.
                FillTextboxSuggestionsWithIps(TextBox_Ip, _allIpAddresses, 3, "192.168.1.1");
            } else {
                FillTextboxSuggestionsWithIps(TextBox_Ip, _allIpAddresses, 4, "192.168.1.1");
            }
            FillTextboxSuggestionsWithIps(TextBox_SubnetMask, _allSubNetMaskIpAddresses, 4, "255.255.255.0");
            FillTextboxSuggestionsWithIps(TextBox_Gateway, _allGatewayAddresses, 4, "192.168.1.1");

            // From here on, each text change runs CheckInputs.
            _formInitialized = true;
        }

        private void TextBox_NewName_KeyPress(object sender, KeyPressEventArgs e) {
            TextBoxNewNameKeyPress(sender, e);
        }

        /// <summary>
        /// Character 13 is carriage return, so pressing Return in the name box writes at once.
        /// </summary>
        public void TextBoxNewNameKeyPress(object sender, KeyPressEventArgs e) {
            if (e.KeyChar == Convert.ToChar(13)) {
                ButtonWriteClick();
            }
        }

        private bool AreIpSegmentsTheSame(List<IPAddress> ipAddresses, byte[] segmentIndices) {
            bool areIpsTheSame = true;
            if (ipAddresses.Count > 0) {
                byte[] firstIpBytes = ipAddresses[0].GetAddressBytes();
                foreach (IPAddress ipAddress in ipAddresses) {
                    byte[] ipBytes = ipAddress.GetAddressBytes();
                    foreach (byte segment in segmentIndices) {
                        if (firstIpBytes[segment] != ipBytes[segment]) {
                            areIpsTheSame = false;
                            break;
                        }
                    }
                    if (!areIpsTheSame) break;
                }
            }
            return areIpsTheSame;
        }

        /// <summary>
        /// Replaces the box's suggestions with the given addresses, either in full or cut to the
        /// first three segments.
        /// </summary>
        private void FillTextboxSuggestionsWithIps(TextBox textBox, List<IPAddress> suggestedIPs, int numberOfSegments,
            string fallbackValue) {
            textBox.AutoCompleteCustomSource.Clear();
            foreach (IPAddress suggestedIp in suggestedIPs) {
                if (numberOfSegments == 4) {
                    textBox.AutoCompleteCustomSource.Add(suggestedIp.ToString());
                } else {
                    // Only the first three segments are offered for edit
                    List<byte> ipBytesList = new List<byte>();
                    ipBytesList.AddRange(suggestedIp.GetAddressBytes());
                    textBox.AutoCompleteCustomSource.Add(string.Join(".", ipBytesList.GetRange(0, 3)));
                }
            }

            // With nothing to suggest, the fallback keeps the list from being empty.
            if ((textBox.AutoCompleteCustomSource.Count == 0) && fallbackValue != "") {
                textBox.AutoCompleteCustomSource.Add(fallbackValue);
            }

            if ((textBox.AutoCompleteCustomSource.Count == 1) && (suggestedIPs.Count == 1) &&
                suggestedIPs[0].Equals(IPAddress.Any)) {
                textBox.AutoCompleteCustomSource.Add(fallbackValue);
            }
        }

        /// <summary>
        /// Select the last part of the IP address
        /// </summary>
        /// <param name="textBox">Control containing the IP address.</param>
        private void SelectLastSegment(TextBox textBox) {
            int index = textBox.Text.LastIndexOf('.');
            if (index > 0) {
                textBox.Select(index + 1, textBox.Text.Length - index);
            }
        }
        internal List<IpConfigurationDevice> ChangedIpConfigurationList {
            get {
                var ipConfigurations = new List<IpConfigurationDevice>();
                if (_ipConfigurationsOfSelectedDevices.Count == 1) {
                    // Single device selection
                    IpConfigurationDevice configuration = new IpConfigurationDevice();
                    configuration.Identifier = _ipConfigurationsOfSelectedDevices[0].Identifier;
                    configuration.MacAddress = _ipConfigurationsOfSelectedDevices[0].MacAddress;
                    // An address that does not parse leaves IpAddress unset, while the mask and
                    // gateway below throw FormatException on bad text.
                    if (TryToGetNewIpFromTextBoxes(out IPAddress newIpAddress)) {
                        configuration.IpAddress = newIpAddress;
                    }
                    configuration.SubNetMask = IPAddress.Parse(TextBox_SubnetMask.Text);
                    configuration.Gateway = IPAddress.Parse(TextBox_Gateway.Text);
                    ipConfigurations.Add(configuration);
                } else {
                    uint index = 0;
                    foreach (var ipConfiguration in _ipConfigurationsOfSelectedDevices) {
                        IpConfigurationDevice configuration = new IpConfigurationDevice {
                            Identifier = ipConfiguration.Identifier,
                            MacAddress = ipConfiguration.MacAddress
                        };
                        if (_isRotaryMode) {
                            configuration.IpAddress = UpdateFirstThreeSegments(ipConfiguration.IpAddress);
                        } else {
                            if (TryToGetNewIpFromTextBoxes(out IPAddress newIpAddress, index)) {
                                configuration.IpAddress = newIpAddress;
                            }
                        }
                        configuration.SubNetMask = IPAddress.Parse(TextBox_SubnetMask.Text);
                        configuration.Gateway = IPAddress.Parse(TextBox_Gateway.Text);
                        ipConfigurations.Add(configuration);
                        index++;
                    }
                }
                return ipConfigurations;
            }
        }
        private IPAddress UpdateFirstThreeSegments(IPAddress currentIpAddress) {
            IPAddress newIpAddress = null;
            if (TryToGetNewIpFromTextBoxes(out IPAddress freshIpAddress)) {
                byte[] freshIpBytes = freshIpAddress.GetAddressBytes();
                byte[] currentIpBytes = currentIpAddress.GetAddressBytes();
                freshIpBytes[3] = currentIpBytes[3];
                newIpAddress = new IPAddress(freshIpBytes);
            }
            return newIpAddress;
        }

        private bool TryToGetNewIpFromTextBoxes(out IPAddress newIpAddress) {
            return TryToGetNewIpFromTextBoxes(out newIpAddress, 0);
        }

        /// <summary>
        /// Reads the address from the boxes, adding the label in rotary mode. With a non-zero
        /// increment, the bytes are turned into a number through the helper's swap and conversion,
        /// raised by the increment and turned back.
        /// </summary>
        private bool TryToGetNewIpFromTextBoxes(out IPAddress newIpAddress, uint increment) {
            newIpAddress = null;
            if (IPAddress.TryParse(_isRotaryMode ? TextBox_Ip.Text + Label_LastIpSegment.Text : TextBox_Ip.Text, out newIpAddress)) {
                if (increment > 0) {
                    byte[] ipAddressBytes = _ipathelpers.SwapIpByteArray(newIpAddress.GetAddressBytes());
                    uint addressAsValue = _ipathelpers.ByteArrayToUInt32(ipAddressBytes);
                    addressAsValue += increment;
                    ipAddressBytes = _ipathelpers.SwapIpByteArray(_ipathelpers.UInt32ToByteArray(addressAsValue));
                    newIpAddress = new IPAddress(ipAddressBytes);
                }
            }
            // TryParse leaves the address null on failure, so this reports whether parsing worked.
            return (newIpAddress != null);
        }
        /// <summary>
        /// Stops at the first duplicate. An address equal to the device's own one is not counted,
        /// so a device keeping its own address does not collide with itself.
        /// </summary>
        private bool CheckIpRange(out List<string> checkIpRangeErrorMessages) {
            // Starts true and becomes false on a duplicate or on a range failure.
            bool checkIpRange = true;
            checkIpRangeErrorMessages = new List<string>();
            uint index = 0;

            foreach (var ipConfiguration in _ipConfigurationsOfSelectedDevices) {
                IPAddress newIpAddress;
                if (_isRotaryMode) {
                    newIpAddress = UpdateFirstThreeSegments(ipConfiguration.IpAddress);
                } else {
                    TryToGetNewIpFromTextBoxes(out newIpAddress, index);
                }
                // A device's new address counts as a duplicate only if it differs from the
                // device's own address and appears in the list of all addresses.
                if ((newIpAddress != null) && (!newIpAddress.Equals(ipConfiguration.IpAddress)) &&
                    _allIpAddresses.Contains(newIpAddress)) {
                    checkIpRangeErrorMessages.Add(_ipathelpers.GetTranslation("IP address") + " " + newIpAddress +
                                                  _ipathelpers.GetTranslation(" already exists"));
                    checkIpRange = false;
                }
                index++;
                if (!checkIpRange)
                    break;
            }
            // The range check runs even after a duplicate, and its messages are appended.
            if (!CheckIfSetOfIPsFitsInRange(out List<string> checkIfSetOfIpsFitsInRangeErrorMessages)) {
                checkIpRangeErrorMessages.AddRange(checkIfSetOfIpsFitsInRangeErrorMessages);
                checkIpRange = false;
            }
            return checkIpRange;
        }
        private bool CheckIfSetOfIPsFitsInRange(out List<string> errorMessages) {
            bool fitsInRange = true;
            errorMessages = new List<string>();
            if (IPAddress.TryParse(TextBox_SubnetMask.Text, out IPAddress subnetMask)) {
                if (TryToGetNewIpFromTextBoxes(out IPAddress ipBegin)) {
                    if (subnetMask.Equals(IPAddress.Parse("255.255.255.0")) &&
                        ipBegin.GetAddressBytes()[3] + _ipConfigurationsOfSelectedDevices.Count > 255) {
                        errorMessages.Add(_ipathelpers.GetTranslation("Insufficient IP range."));
                        fitsInRange = false;
                    }
                }
            }
            return fitsInRange;
        }
        /// <summary>
        /// Like the three handlers below, it validates only after InitEditForm has finished.
        /// </summary>
        private void TextBox_NewName_TextChanged(object sender, EventArgs e) {
            if(_formInitialized)
                CheckInputs();
        }

        private void TextBox_Gateway_TextChanged(object sender, EventArgs e) {
            if(_formInitialized)
                CheckInputs();
        }

        private void TextBox_SubnetMask_TextChanged(object sender, EventArgs e) {
            if(_formInitialized)
                CheckInputs();
        }

        private void TextBox_Ip_TextChanged(object sender, EventArgs e) {
            if(_formInitialized)
                CheckInputs();
        }

        /// <summary>
        /// Works out what changed, validates the name and the network settings, shows the messages,
        /// and enables writing when everything valid has changed.
        /// </summary>
        private void CheckInputs() {
            IsNameChanged = _oldName != TextBox_NewName.Text;
            if ((_oldIpAddress != null) & (_oldGateway != null) & (_oldSubnetMask != null)) {
                _isIpConfigurationChanged = ((_oldIpAddress.ToString() != TextBox_Ip.Text) | (_oldGateway.ToString() != TextBox_Gateway.Text) | (_oldSubnetMask.ToString() != TextBox_SubnetMask.Text));
            } else if (((_oldIpAddress == null) & (TextBox_Ip.Text != "")) | ((_oldGateway == null) & (TextBox_Gateway.Text != "")) | ((_oldSubnetMask == null) & (TextBox_SubnetMask.Text != ""))) {
                _isIpConfigurationChanged = true;
            } else {
                _isIpConfigurationChanged = false;
            }

            List<string> statusMessages = new List<string>();
            if (IsNameChanged) {
                bool nameIsValid = true;
                // An empty name skips the name check and is allowed.
                if (TextBox_NewName.Text != "") {
                    nameIsValid = _ipathelpers.DcpNameCheck(TextBox_NewName.Text, out statusMessages);
                }

                // An empty name is accepted without a check.
                _isSubmitNameAllowed = string.IsNullOrEmpty(TextBox_NewName.Text) | nameIsValid;

            } else {
                _isSubmitNameAllowed = true;
            }
            if (_isIpConfigurationChanged) {
                // Check validiy of new IP settings
                _isSubmitIpAllowed = true;
                string errorMessage = "";
                // The helper receives the full address text and the device count; any message it
                // returns also blocks submitting.
                _isSubmitIpAllowed = _ipathelpers.IsNetworkConfigurationOk(_isRotaryMode ? TextBox_Ip.Text + Label_LastIpSegment.Text : TextBox_Ip.Text, TextBox_SubnetMask.Text, TextBox_Gateway.Text, _ipConfigurationsOfSelectedDevices.Count, ref errorMessage);
                if (errorMessage != "") {
                    statusMessages.Add(errorMessage);
                    _isSubmitIpAllowed = false;
                }
                // Duplicate and range failures are combined with the helper's result, so any one
                // of them blocks submitting.
                _isSubmitIpAllowed &= CheckIpRange(out List<string> statusMessagesCheckIpRange);
                statusMessages.AddRange(statusMessagesCheckIpRange);

            } else {
                _isSubmitIpAllowed = true;
            }
            // Messages are joined line by line and always shown in red.
            SetStatusMessage(label_StatusMessage, String.Join("\r\n", statusMessages), true);
            // Writing needs a valid name, valid IP settings and at least one real change.
            Button_Write.Enabled = _isSubmitIpAllowed & _isSubmitNameAllowed & (IsNameChanged | _isIpConfigurationChanged);
        }
        private void TextBox_SubnetMask_Enter(object sender, EventArgs e) {
            TextBox_SubnetMask.SelectAll();
        }

        private void TextBox_Gateway_Enter(object sender, EventArgs e) {
            if (TextBox_Gateway.Text == "0.0.0.0") {
                TextBox_Gateway.SelectAll();
            } else {
                SelectLastSegment(TextBox_Gateway);
            }
        }
        /// <summary>
        /// The factor is relative to the 96 DPI baseline, e.g. 120 DPI gives 1.25, so a width of 70
        /// becomes Floor(87.5) = 87.
        /// </summary>
        private double GetDpiScalingFactor() {
            using (Graphics graphics = CreateGraphics()) {
                return graphics.DpiX / 96.0;
            }
        }
        #endregion
        #endregion

        #region Designer

        /// <summary>
        /// Disposes the designer's component container along with the form.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and lays out the controls. It wires the handlers, sets Write and Cancel as accept
        /// and cancel buttons with OK and Cancel dialog results, and turns on KeyPreview for the
        /// KeyDown handler.
        /// </summary>
        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(EditForm));
            this.GroupBox_IpSettings = new GroupBox();
            this.CheckBox_SetIpTemporary = new CheckBox();
            this.Label_LastIpSegment = new Label();
            this.TextBox_Gateway = new TextBox();
            this.Label_Gateway = new Label();
            this.TextBox_SubnetMask = new TextBox();
            this.Label_SubnetMask = new Label();
            this.TextBox_Ip = new TextBox();
            this.Label_Ip = new Label();
            this.TextBox_Mac = new TextBox();
            this.Label_Mac = new Label();
            this.Button_Cancel = new Button();
            this.Button_Write = new Button();
            this.TextBox_NewName = new TextBox();
            this.groupBox_NameChange = new GroupBox();
            this.label_StatusMessage = new Label();
            this.groupBox_StatusMessage = new GroupBox();
            this.GroupBox_IpSettings.SuspendLayout();
            this.groupBox_NameChange.SuspendLayout();
            this.groupBox_StatusMessage.SuspendLayout();
            this.SuspendLayout();
            // 
            // GroupBox_IpSettings
            // 
            this.GroupBox_IpSettings.Controls.Add(this.CheckBox_SetIpTemporary);
            this.GroupBox_IpSettings.Controls.Add(this.Label_LastIpSegment);
            this.GroupBox_IpSettings.Controls.Add(this.TextBox_Gateway);
            this.GroupBox_IpSettings.Controls.Add(this.Label_Gateway);
            this.GroupBox_IpSettings.Controls.Add(this.TextBox_SubnetMask);
            this.GroupBox_IpSettings.Controls.Add(this.Label_SubnetMask);
            this.GroupBox_IpSettings.Controls.Add(this.TextBox_Ip);
            this.GroupBox_IpSettings.Controls.Add(this.Label_Ip);
            this.GroupBox_IpSettings.Controls.Add(this.TextBox_Mac);
            this.GroupBox_IpSettings.Controls.Add(this.Label_Mac);
            this.GroupBox_IpSettings.Location = new Point(8, 74);
            this.GroupBox_IpSettings.Name = "GroupBox_IpSettings";
            this.GroupBox_IpSettings.Size = new Size(261, 158);
            this.GroupBox_IpSettings.TabIndex = 9;
            this.GroupBox_IpSettings.TabStop = false;
            this.GroupBox_IpSettings.Text = "IP Properties";
            // 
            // CheckBox_SetIpTemporary
            // 
            this.CheckBox_SetIpTemporary.Location = new Point(15, 129);
            this.CheckBox_SetIpTemporary.Name = "CheckBox_SetIpTemporary";
            this.CheckBox_SetIpTemporary.Size = new Size(222, 25);
            this.CheckBox_SetIpTemporary.TabIndex = 5;
            this.CheckBox_SetIpTemporary.Text = "Set IP configuration temporarily";
            this.CheckBox_SetIpTemporary.UseVisualStyleBackColor = true;
            // 
            // Label_LastIpSegment
            // 
            this.Label_LastIpSegment.AutoSize = true;
            this.Label_LastIpSegment.Location = new Point(209, 41);
            this.Label_LastIpSegment.Name = "Label_LastIpSegment";
            this.Label_LastIpSegment.Size = new Size(28, 13);
            this.Label_LastIpSegment.TabIndex = 15;
            this.Label_LastIpSegment.Text = ".255";
            this.Label_LastIpSegment.Visible = false;
            // 
            // TextBox_Gateway
            // 
            this.TextBox_Gateway.AutoCompleteMode = AutoCompleteMode.Suggest;
            this.TextBox_Gateway.AutoCompleteSource = AutoCompleteSource.CustomSource;
            this.TextBox_Gateway.Location = new Point(137, 96);
            this.TextBox_Gateway.Name = "TextBox_Gateway";
            this.TextBox_Gateway.Size = new Size(100, 20);
            this.TextBox_Gateway.TabIndex = 4;
            this.TextBox_Gateway.TextChanged += new EventHandler(this.TextBox_Gateway_TextChanged);
            this.TextBox_Gateway.Enter += new EventHandler(this.TextBox_Gateway_Enter);
            // 
            // Label_Gateway
            // 
            this.Label_Gateway.AutoSize = true;
            this.Label_Gateway.Location = new Point(134, 80);
            this.Label_Gateway.Name = "Label_Gateway";
            this.Label_Gateway.Size = new Size(55, 13);
            this.Label_Gateway.TabIndex = 14;
            this.Label_Gateway.Text = "(Gateway)";
            // 
            // TextBox_SubnetMask
            // 
            this.TextBox_SubnetMask.AutoCompleteCustomSource.AddRange(new string[] { "255.255.255.0" });
            this.TextBox_SubnetMask.AutoCompleteMode = AutoCompleteMode.Suggest;
            this.TextBox_SubnetMask.AutoCompleteSource = AutoCompleteSource.CustomSource;
            this.TextBox_SubnetMask.Location = new Point(15, 96);
            this.TextBox_SubnetMask.Name = "TextBox_SubnetMask";
            this.TextBox_SubnetMask.Size = new Size(100, 20);
            this.TextBox_SubnetMask.TabIndex = 3;
            this.TextBox_SubnetMask.TextChanged += new EventHandler(this.TextBox_SubnetMask_TextChanged);
            this.TextBox_SubnetMask.Enter += new EventHandler(this.TextBox_SubnetMask_Enter);
            // 
            // Label_SubnetMask
            // 
            this.Label_SubnetMask.AutoSize = true;
            this.Label_SubnetMask.Location = new Point(12, 80);
            this.Label_SubnetMask.Name = "Label_SubnetMask";
            this.Label_SubnetMask.Size = new Size(75, 13);
            this.Label_SubnetMask.TabIndex = 13;
            this.Label_SubnetMask.Text = "(Subnet mask)";
            // 
            // TextBox_Ip
            // 
            this.TextBox_Ip.AutoCompleteCustomSource.AddRange(new string[] { "192.168.1." });
            this.TextBox_Ip.AutoCompleteMode = AutoCompleteMode.Suggest;
            this.TextBox_Ip.AutoCompleteSource = AutoCompleteSource.CustomSource;
            this.TextBox_Ip.Location = new Point(137, 38);
            this.TextBox_Ip.Name = "TextBox_Ip";
            this.TextBox_Ip.Size = new Size(100, 20);
            this.TextBox_Ip.TabIndex = 2;
            this.TextBox_Ip.TextChanged += new EventHandler(this.TextBox_Ip_TextChanged);
            // 
            // Label_Ip
            // 
            this.Label_Ip.AutoSize = true;
            this.Label_Ip.Location = new Point(134, 22);
            this.Label_Ip.Name = "Label_Ip";
            this.Label_Ip.Size = new Size(23, 13);
            this.Label_Ip.TabIndex = 11;
            this.Label_Ip.Text = "(IP)";
            // 
            // TextBox_Mac
            // 
            this.TextBox_Mac.BackColor = SystemColors.InactiveCaption;
            this.TextBox_Mac.Location = new Point(15, 38);
            this.TextBox_Mac.Name = "TextBox_Mac";
            this.TextBox_Mac.ReadOnly = true;
            this.TextBox_Mac.Size = new Size(100, 20);
            this.TextBox_Mac.TabIndex = 9;
            this.TextBox_Mac.TabStop = false;
            // 
            // Label_Mac
            // 
            this.Label_Mac.AutoSize = true;
            this.Label_Mac.Location = new Point(12, 22);
            this.Label_Mac.Name = "Label_Mac";
            this.Label_Mac.Size = new Size(83, 13);
            this.Label_Mac.TabIndex = 7;
            this.Label_Mac.Text = "(MAC-Addresse)";
            // 
            // Button_Cancel
            // 
            this.Button_Cancel.BackColor = SystemColors.Control;
            this.Button_Cancel.DialogResult = DialogResult.Cancel;
            this.Button_Cancel.Location = new Point(145, 368);
            this.Button_Cancel.Margin = new Padding(15, 3, 3, 3);
            this.Button_Cancel.Name = "Button_Cancel";
            this.Button_Cancel.Size = new Size(100, 24);
            this.Button_Cancel.TabIndex = 7;
            this.Button_Cancel.Text = "Cancel";
            this.Button_Cancel.UseVisualStyleBackColor = true;
            this.Button_Cancel.Click += new EventHandler(this.Button_Cancel_Click);
            // 
            // Button_Write
            // 
            this.Button_Write.BackColor = SystemColors.Control;
            this.Button_Write.DialogResult = DialogResult.OK;
            this.Button_Write.Location = new Point(23, 368);
            this.Button_Write.Margin = new Padding(25, 3, 3, 3);
            this.Button_Write.Name = "Button_Write";
            this.Button_Write.Size = new Size(100, 24);
            this.Button_Write.TabIndex = 6;
            this.Button_Write.Text = "Write to device";
            this.Button_Write.UseVisualStyleBackColor = true;
            this.Button_Write.Click += new EventHandler(this.Button_Write_Click);
            // 
            // TextBox_NewName
            // 
            this.TextBox_NewName.AutoCompleteMode = AutoCompleteMode.Suggest;
            this.TextBox_NewName.AutoCompleteSource = AutoCompleteSource.CustomSource;
            this.TextBox_NewName.Location = new Point(6, 21);
            this.TextBox_NewName.Name = "TextBox_NewName";
            this.TextBox_NewName.Size = new Size(244, 20);
            this.TextBox_NewName.TabIndex = 1;
            this.TextBox_NewName.TextChanged += new EventHandler(this.TextBox_NewName_TextChanged);
            this.TextBox_NewName.KeyPress += new KeyPressEventHandler(this.TextBox_NewName_KeyPress);
            // 
            // groupBox_NameChange
            // 
            this.groupBox_NameChange.AutoSize = true;
            this.groupBox_NameChange.Controls.Add(this.TextBox_NewName);
            this.groupBox_NameChange.Location = new Point(8, 8);
            this.groupBox_NameChange.Name = "groupBox_NameChange";
            this.groupBox_NameChange.Size = new Size(261, 60);
            this.groupBox_NameChange.TabIndex = 8;
            this.groupBox_NameChange.TabStop = false;
            this.groupBox_NameChange.Text = "Device name";
            // 
            // label_StatusMessage
            // 
            this.label_StatusMessage.Location = new Point(6, 25);
            this.label_StatusMessage.Name = "label_StatusMessage";
            this.label_StatusMessage.Size = new Size(244, 88);
            this.label_StatusMessage.TabIndex = 2;
            this.label_StatusMessage.Text = "Status message name";
            // 
            // groupBox_StatusMessage
            // 
            this.groupBox_StatusMessage.Controls.Add(this.label_StatusMessage);
            this.groupBox_StatusMessage.Location = new Point(8, 238);
            this.groupBox_StatusMessage.Name = "groupBox_StatusMessage";
            this.groupBox_StatusMessage.Size = new Size(261, 119);
            this.groupBox_StatusMessage.TabIndex = 17;
            this.groupBox_StatusMessage.TabStop = false;
            this.groupBox_StatusMessage.Text = "[Status message]";
            // 
            // EditForm
            // 
            this.AcceptButton = this.Button_Write;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.Button_Cancel;
            this.ClientSize = new Size(277, 402);
            this.Controls.Add(this.groupBox_StatusMessage);
            this.Controls.Add(this.GroupBox_IpSettings);
            this.Controls.Add(this.groupBox_NameChange);
            this.Controls.Add(this.Button_Write);
            this.Controls.Add(this.Button_Cancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditForm";
            this.Padding = new Padding(5);
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "EditIpForm";
            this.KeyDown += new KeyEventHandler(this.EditIpForm_KeyDown);
            this.GroupBox_IpSettings.ResumeLayout(false);
            this.GroupBox_IpSettings.PerformLayout();
            this.groupBox_NameChange.ResumeLayout(false);
            this.groupBox_NameChange.PerformLayout();
            this.groupBox_StatusMessage.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
