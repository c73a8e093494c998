/*
 * Keeps one flat list of device records gathered from several discovery protocols, and answers
 * questions about a device by merging the records that share an Identifier. The Add overloads
 * convert a protocol-specific device through DeviceConverter, check it and append it under
 * _lockForFindAll. They then raise ViewDeviceFoundEventHandler with a ViewDevice that
 * GetViewDevice builds from every record whose Identifier equals the new device's MAC address.
 * Query methods collect the matching records, mostly through the locked
 * GetAllIpatDevicesWithIdentifier, and fold them in insertion order. For most values the last
 * record that carries one wins, while flags such as GetIsIbtpDevice or GetSupportsWink become true
 * when any record sets them. UniqueIdentifiers drives the list-wide queries and the IP and MAC
 * conflict checks.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Linq;
using log4net;
using Brarivik.Common.Types;
using Brarivik.Protocols.Ibtp;
using Brarivik.Protocols.Dcp.Entities;
using Brarivik.Protocols.Dhcp.Server;
using Brarivik.Protocols.Mtxp.Scan;
using Brarivik.Argee;
using Brarivik.Features.BEEP.Communication;
using Brarivik.ServiceTool.Properties;

namespace Brarivik.ServiceTool
{
    /// <summary>
    /// One physical device can have several records here, one per protocol reply, all sharing an
    /// Identifier. Nothing is merged on insert: merging happens on every query, so the order of
    /// _devices decides which record's value is reported.
    /// </summary>
    internal class IpatDeviceManager
    {
        private static ILog log = LogManager.GetLogger(typeof(IpatDeviceManager));

        /// <summary>
        /// Created once in the constructor and used by every Add overload except the IpatDevice one
        /// to turn a protocol object into an IpatDevice record.
        /// </summary>
        private DeviceConverter _deviceConverter;
        /// <summary>
        /// Records only grow through AddIpatDevice and only shrink through Reset. Insertion order
        /// matters, because many getters below keep the value of the last matching record.
        /// </summary>
        private List<IpatDevice> _devices;
        /// <summary>
        /// Taken from IpatHelpers.HelpersInstance rather than created here, and used only for
        /// address-mode text and translated labels in GetViewDevice.
        /// </summary>
        private IpatHelpers _ipatHelpers;

        /// <summary>
        /// AddressModeRestore (0) is also the value GetMode returns when no record for a device
        /// carries a mode. The other mode constants are not read anywhere in this class.
        /// </summary>
        public const int AddressModeRestore = 0;
        public const int AddressModeBootp = 300;
        public const int AddressModeDhcp = 400;
        public const int AddressModePgm = 500;
        public const int AddressModeEipPgmDhcp = 600;
        public const int AddressModeProfinet = 700;

        /// <summary>
        /// Raised once per Add call, after the record is stored, with the view merged from all
        /// records known so far for that MAC address. It is not raised if AddIpatDevice throws.
        /// </summary>
        public event ViewDeviceFoundEventDelegate ViewDeviceFoundEventHandler;

        /// <summary>
        /// Hands out the same List instance that the manager writes to, not a copy. A caller sees
        /// later adds and a Reset, and enumerating it does not take _lockForFindAll.
        /// </summary>
        public List<IpatDevice> Devices
        {
            get { return _devices; }
        }

        // Used to avoid InvalidOperationExceptions during enumeration of the _devices List
        private Object _lockForFindAll = new Object();

        /// <summary>
        /// The list starts empty, so every getter returns its default (null, "", false, MinValue)
        /// until the first Add.
        /// </summary>
        internal IpatDeviceManager()
        {
            _deviceConverter = new DeviceConverter();
            _devices = new List<IpatDevice>();
            _ipatHelpers = IpatHelpers.HelpersInstance;
        }

        /// <summary>
        /// Clearing under the same lock as AddIpatDevice and the locked FindAll calls keeps a reset
        /// from interleaving with an add or a snapshot. Records removed here no longer count for
        /// conflicts or merged views.
        /// </summary>
        internal void Reset()
        {
            lock (_lockForFindAll)
            {
                _devices.Clear();
            }
        }

        /// <summary>
        /// Stores the record unchanged, with no conversion. The event view is then looked up with
        /// the record's MacAddress as identifier, so it merges only records whose Identifier equals
        /// that MAC value.
        /// </summary>
        internal void Add(IpatDevice ipatDevice)
        {
            AddIpatDevice(ipatDevice);

            if (ViewDeviceFoundEventHandler != null)
            {
                ViewDeviceFoundEventHandler(this, new ViewDeviceFoundEventArgs(GetViewDevice(ipatDevice.MacAddress)));
            }
        }

        /// <summary>
        /// The view is looked up with the MAC from the IBTP object, not from the converted record.
        /// If the converter returns null, AddIpatDevice throws before the event is raised.
        /// </summary>
        internal void Add(IbtpDevice ibtpDevice)
        {
            AddIpatDevice(_deviceConverter.ConvertIbtpDeviceToDevice(ibtpDevice));
            
            if (ViewDeviceFoundEventHandler != null)
            {
                ViewDeviceFoundEventHandler(this, new ViewDeviceFoundEventArgs(GetViewDevice(ibtpDevice.MacAddress)));
            }
        }

        /// <summary>
        /// Same pattern as the IBTP overload: convert, store, then raise the event for the DCP
        /// device's MAC.
        /// </summary>
        internal void Add(DcpDevice dcpDevice)
        {
            AddIpatDevice(_deviceConverter.ConvertDcpDeviceToDevice(dcpDevice));
            
            if (ViewDeviceFoundEventHandler != null)
            {
                ViewDeviceFoundEventHandler(this, new ViewDeviceFoundEventArgs(GetViewDevice(dcpDevice.MacAddress)));
            }
        }

        /// <summary>
        /// A DHCP record is merged like the others. GetViewDevice gives DHCP records with no
        /// address data a special all-zero treatment.
        /// </summary>
        internal void Add(DhcpDevice dhcpDevice)
        {
            AddIpatDevice(_deviceConverter.ConvertDhcpDeviceToDevice(dhcpDevice));

            if (ViewDeviceFoundEventHandler != null)
            {
                ViewDeviceFoundEventHandler(this, new ViewDeviceFoundEventArgs(GetViewDevice(dhcpDevice.MacAddress)));
            }
        }

        /// <summary>
        /// MTXP records add no entry to the protocol list in GetViewDevice, but their Type is used
        /// when no IBTP or DCP record supplied one.
        /// </summary>
        internal void Add(MtxpDevice mtxpDevice)
        {
            AddIpatDevice(_deviceConverter.ConvertMtxpDeviceToDevice(mtxpDevice));

            if (ViewDeviceFoundEventHandler != null)
            {
                ViewDeviceFoundEventHandler(this, new ViewDeviceFoundEventArgs(GetViewDevice(mtxpDevice.MacAddress)));
            }
        }

        /// <summary>
        /// Argee state (running, locked, title, versions) from this record feeds the Argee column
        /// built in GetViewDevice.
        /// </summary>
        internal void Add(ArgeeDevice argeeDevice)
        {
            AddIpatDevice(_deviceConverter.ConvertArgeeDeviceToDevice(argeeDevice));

            if (ViewDeviceFoundEventHandler != null)
            {
                ViewDeviceFoundEventHandler(this, new ViewDeviceFoundEventArgs(GetViewDevice(argeeDevice.MacAddress)));
            }
        }

        /// <summary>
        /// BEEP master/slave state from this record feeds the Beep column and the master/slave
        /// getters.
        /// </summary>
        internal void Add(BeepDevice beepDevice)
        {
            AddIpatDevice(_deviceConverter.ConvertBeepDeviceToDevice(beepDevice));

            if (ViewDeviceFoundEventHandler != null)
            {
                ViewDeviceFoundEventHandler(this, new ViewDeviceFoundEventArgs(GetViewDevice(beepDevice.MacAddress)));
            }
        }

        /// <summary>
        /// Null checks run before the try block, so a null record, Identifier or MacAddress throws
        /// to the caller. Any exception inside the try, whether from logging or from the list add,
        /// is only logged as Fatal. Because of that the Add overload still goes on to raise its
        /// event.
        /// </summary>
        private void AddIpatDevice(IpatDevice ipatDevice)
        {
            if (ipatDevice != null)
            {
                if (ipatDevice.Identifier == null)
                {
                    throw new Exception("ipatDevice with Identifier == null is not allowed!");
                }
                else if (ipatDevice.MacAddress == null)
                {
                    throw new Exception("ipatDevice with MacAddress == null is not allowed!");
                }

                try
                {
                    // The log line is built only when the LogTimeCriticalParts setting is on, so
                    // normal runs skip the string work.
                    if (Settings.Default.LogTimeCriticalParts)
                    {
                        string logMessage = "Added IPAT device with MAC = ";

                        if (ipatDevice.MacAddress != null)
                        {
                            logMessage += ipatDevice.MacAddress.ToString();
                        }
                        else
                        {
                            logMessage += "NULL";
                        }
                        logMessage += " with IP = ";

                        // The IP address may legitimately be null here, for example for a record
                        // that has no address yet, so it is logged as "NULL" instead of
                        // dereferenced.
                        if (ipatDevice.IpAddress != null)
                        {
                            logMessage += ipatDevice.IpAddress.ToString();
                        }
                        else
                        {
                            logMessage += "NULL";
                        }

                        log.Info(logMessage);
                    }

                    // Devices are reported from several threads at once; unguarded adds lose records.
                    lock (_lockForFindAll)
                    {
                        _devices.Add(ipatDevice);
                    }
                }
                catch (Exception ex)
                {
                    // A failure here leaves the record out of _devices, but the caller is not
                    // told. The following GetViewDevice call then merges only the records that did
                    // get stored.
                    log.Fatal(ex.ToString());
                }
            }
            else
            {
                throw new Exception("Adding null as ipatDevice is not allowed!");
            }
        }

        /// <summary>
        /// Returns a new list built by FindAll under the lock, so callers can loop over it without
        /// holding the lock while other threads keep adding. Records keep insertion order, which
        /// the "last one wins" getters depend on. An identifier with no records gives an empty
        /// list, not null.
        /// </summary>
        internal List<IpatDevice> GetAllIpatDevicesWithIdentifier(object identifier)
        {
            List<IpatDevice> ipatDevices;

            lock (_lockForFindAll)
            {
                ipatDevices = _devices.FindAll(x => (
                    x != null && 
                    x.Identifier != null && 
                    x.Identifier.Equals(identifier)
                ));
            }

            return ipatDevices;
        }

        /// <summary>
        /// Walks _devices from the end, so the result is ordered newest first, and Contains (which
        /// uses Equals) drops repeats. Example: records added with identifiers A, B, A, C give [C,
        /// A, B]. A new list is built on every access, so callers that loop over it pay a full scan
        /// each time.
        /// </summary>
        internal List<object> UniqueIdentifiers
        {
            get
            {
                List<object> uniqueIdentifiers = new List<object>();

                for (int i = (_devices.Count - 1); i >= 0; i--)
                {
                    if ((_devices[i] != null) && (!uniqueIdentifiers.Contains(_devices[i].Identifier)))
                    {
                        uniqueIdentifiers.Add(_devices[i].Identifier);
                    }
                }

                return uniqueIdentifiers;
            }
        }

        /// <summary>
        /// Folds every record of one identifier into a single row for display. Scalar fields (MAC,
        /// IP, mask, gateway, version, mode) take the last non-empty value. Type follows an IBTP,
        /// then DCP, then MTXP priority. Protocol names and adapter IPs are collected without
        /// repeats, and the boolean flags turn on if any record sets them. After the loop come the
        /// all-zero IP display rule, the conflict checks and the Argee and Beep texts.
        /// </summary>
        internal ViewDevice GetViewDevice(object identifier)
        {
            ViewDevice viewDevice = new ViewDevice();

            // Find all IpatDevices with same identifier
            List<IpatDevice> ipatDevices = GetAllIpatDevicesWithIdentifier(identifier);

            List<IPAddress> ipAddressList = new List<IPAddress>();
            List<PhysicalAddress> macAddressList = new List<PhysicalAddress>();
            List<object> identifierList = new List<object>();
            List<string> networkAdapterList = new List<string>();
            List<string> protocolList = new List<string>();

            bool isIbtpDevice = false;
            bool isDcpDevice = false;

            // Both start at IPAddress.Any and take the IP of the last IBTP or DCP record, even if
            // that IP is null. They are used only for HasInvalidIpAddress after the loop.
            var ibtpIpAddress = IPAddress.Any;
            var dcpIpAddress = IPAddress.Any;
            bool isArgeeRunning = false;
            bool isArgeeLocked = false;
            string argeeName = "";
            // Defaults used when no Argee record supplies a value: an empty Version has Major 0,
            // and -1 marks "no program version".
            Version argeeKernelVersion = new Version();
            int argeeVersion = -1;
            bool isBeepMaster = false;
            bool isBeepSlave = false;
            string beepMasterIp = "";
            // -1 marks "no slave ID reported"; the Beep text then omits the number after "S:".
            int beepSlaveId = -1;

            // Records are visited in insertion order, so for each field set inside the loop the
            // last record that has a value decides what the view shows.
            foreach (IpatDevice iD in ipatDevices)
            {
                if (iD.IsIbtpDevice)
                {
                    ibtpIpAddress = iD.IpAddress;
                }
                if (iD.IsDcpDevice)
                {
                    dcpIpAddress = iD.IpAddress;
                }

                identifierList.Add(iD.Identifier);

                if (iD.MacAddress != null)
                {
                    // Formats the MAC as upper-case two-digit hex pairs joined by colons. For
                    // example, bytes 0x00, 0x1A, 0x2B give "00:1A:2B".
                    viewDevice.MacAddress = String.Join(":", iD.MacAddress.GetAddressBytes().Select(b => b.ToString("X2")));
                    macAddressList.Add(iD.MacAddress);
                }
                if (iD.IsDcpDevice)
                {
                    viewDevice.Name = iD.Name;
                }
                
                if (iD.IpAddress != null)
                {
                    viewDevice.IpAddress = iD.IpAddress.ToString();
                    ipAddressList.Add(iD.IpAddress);
                }
                if (iD.SubNetMask != null)
                {
                    viewDevice.SubNetMask = iD.SubNetMask.ToString();
                }
                if (iD.Gateway != null)
                {
                    viewDevice.Gateway = iD.Gateway.ToString();
                }

                if (iD.IsDhcpDevice)
                {
                    if (iD.IpAddress == null || iD.IpAddress.Equals(IPAddress.Any))
                    {
                        if (iD.Gateway == null || iD.Gateway.Equals(IPAddress.Any))
                        {
                            if (iD.SubNetMask == null || iD.SubNetMask.Equals(IPAddress.Any))
                            {
                                viewDevice.IpAddress = "0.0.0.0";
                                viewDevice.Gateway = "0.0.0.0";
                                viewDevice.SubNetMask = "0.0.0.0";
                            }
                        }
                    }
                }
                // Only a non-empty mode text replaces Modus, so a record without a mode does not
                // blank a mode shown by an earlier record.
                if (_ipatHelpers.AddrModeString(iD.Modus) != "")
                {
                    viewDevice.Modus = _ipatHelpers.AddrModeString(iD.Modus);
                }

                if (iD.IsArgeeDevice)
                {
                    viewDevice.IsArgeeDevice = true;
                    if (iD.IsArgeeRunning.HasValue)
                    {
                        isArgeeRunning = (bool) iD.IsArgeeRunning;
                    }
                    if (iD.IsArgeeLocked.HasValue)
                    {
                        isArgeeLocked = (bool) iD.IsArgeeLocked;
                    }
                    // An empty title and a program version of 0 are treated as "not reported", so
                    // they do not overwrite values taken from an earlier Argee record.
                    if (iD.ArgeeProgramTitle != "")
                    {
                        argeeName = iD.ArgeeProgramTitle;
                    }
                    if (iD.ArgeeKernelVersion != null)
                    {
                        argeeKernelVersion = iD.ArgeeKernelVersion;
                    }
                    if (iD.ArgeeProgramVersion != 0)
                    {
                        argeeVersion = iD.ArgeeProgramVersion;
                    }
                }
                if (iD.IsBeepDevice)
                {
                    viewDevice.IsBeepDevice = true;
                    if (iD.IsBeepMaster.HasValue)
                    {
                        isBeepMaster = (bool) iD.IsBeepMaster;
                    }
                    if (iD.IsBeepSlave.HasValue)
                    {
                        isBeepSlave = (bool) iD.IsBeepSlave;
                        // The master's IP is found by using BeepMasterMacAddress as an identifier
                        // in GetIpAddress. If it is null or no record matches, GetIpAddress
                        // returns null and beepMasterIp stays empty.
                        IPAddress ip = GetIpAddress(iD.BeepMasterMacAddress);
                        if (ip != null)
                        {
                            beepMasterIp = ip.ToString();
                        }
                    }
                    if (iD.BeepSlaveId.HasValue)
                    {
                        beepSlaveId = (int) iD.BeepSlaveId;
                    }
                }

                // Type priority depends on record order. With DCP ("X") then IBTP ("Y") the view
                // shows "Y", and with IBTP then DCP it also shows "Y", because the DCP branch
                // skips once isIbtpDevice is set. An MTXP type is kept only if no IBTP or DCP type
                // came earlier, and a later IBTP or DCP record still overwrites it.
                if (iD.Type != "")
                {
                    if (iD.IsIbtpDevice)
                    {
                        isIbtpDevice = true;
                        viewDevice.Type = iD.Type;
                    }
                    else if (iD.IsDcpDevice)
                    {
                        isDcpDevice = true;
                        if (!isIbtpDevice)
                        {
                            viewDevice.Type = iD.Type;
                        }
                    }
                    else if (iD.IsMtxpDevice)
                    {
                        if (!isIbtpDevice & !isDcpDevice)
                        {
                            viewDevice.Type = iD.Type;
                        }
                    }
                }

                if (iD.Version != null)
                {
                    viewDevice.Version = iD.Version.ToString();
                }

                // Adapter IPs are compared as strings so the same adapter reported by several
                // protocols is listed once.
                if (iD.NetworkAdapterIp != null)
                {
                    if (!networkAdapterList.Contains(iD.NetworkAdapterIp.ToString()))
                    {
                        networkAdapterList.Add(iD.NetworkAdapterIp.ToString());
                    }
                }

                // Only DCP, IBTP ("Brarivik") and DHCP records add a protocol name. MTXP, Argee
                // and BEEP records contribute none.
                if (iD.IsDcpDevice)
                {
                    if (!protocolList.Contains("DCP"))
                    {
                        protocolList.Add("DCP");
                    }
                    viewDevice.IsDcpDevice = true;
                }
                if (iD.IsIbtpDevice)
                {
                    if (!protocolList.Contains("Brarivik"))
                    {
                        protocolList.Add("Brarivik");
                    }
                    viewDevice.IsIbtpDevice = true;
                }
                if (iD.IsDhcpDevice)
                {
                    if (!protocolList.Contains("DHCP"))
                    {
                        protocolList.Add("DHCP");
                    }
                    viewDevice.IsDhcpDevice = true;
                }


                if (iD.IsBrarivikDevice)
                {
                    viewDevice.IsBrarivikDevice = true;
                }
            }

            // True only when the device was seen by both IBTP and DCP and the last record of each
            // reported exactly 0.0.0.0. A null IP on either side does not equal IPAddress.Any, so
            // it leaves this false.
            viewDevice.HasInvalidIpAddress = Equals(dcpIpAddress, IPAddress.Any) && Equals(ibtpIpAddress, IPAddress.Any) && viewDevice.IsIbtpDevice && viewDevice.IsDcpDevice;

            viewDevice.NetworkAdapterIp = String.Join(", ", networkAdapterList);

            // The protocols are sorted so that the text does not depend on the order in which the
            // protocols answered. For example, DHCP, DCP and Brarivik give "Brarivik, DCP, DHCP".
            protocolList.Sort();
            // An empty protocolList gives an empty string.
            viewDevice.Protocol = String.Join(", ", protocolList);

            if (viewDevice.IsIbtpDevice && viewDevice.IsDcpDevice && viewDevice.IsBrarivikDevice)
            {
                if (viewDevice.IpAddress == "192.168.1.254" || viewDevice.IpAddress == "0.0.0.0")
                {
                    if (viewDevice.SubNetMask == "255.255.255.0" || viewDevice.SubNetMask == "0.0.0.0")
                    {
                        if (viewDevice.Gateway == "0.0.0.0")
                        {
                            viewDevice.IpAddress = "0.0.0.0";
                            viewDevice.SubNetMask = "0.0.0.0";
                        }
                    }
                }
            }

            // Check IP and MAC for duplicates
            viewDevice.HasIpConflict = this.GetHasIpConflict(identifier);
            // Both checks compare this identifier against other identifiers only. Several records
            // of the same device with the same IP or MAC never count as a conflict.
            viewDevice.HasMacConflict = this.GetHasMacConflict(identifier);
            // A running Argee program adds "A" to the mode text: an empty Modus becomes "A", and a
            // non-empty one gets ", A" appended.
            if (isArgeeRunning) {
                if (viewDevice.Modus == "") {
                    viewDevice.Modus += "A";
                } else {
                    viewDevice.Modus += ", A";
                }
            }
            

            if (viewDevice.IsArgeeDevice)
            {
                viewDevice.ArgeeKernelVersion = argeeKernelVersion;
                if (isArgeeRunning)
                {
                    
                    // A program version is shown only for kernel major version 3 or higher with a
                    // reported version above 0. Otherwise the text is "2". For example, kernel 3.1
                    // with version 5 shows "5", while kernel 2.4 or no kernel version (Major 0)
                    // shows "2".
                    if (argeeKernelVersion.Major >= 3 && argeeVersion > 0)
                    {
                        viewDevice.ArgeeProgramVersion = argeeVersion.ToString();
                    }
                    else
                    {
                        viewDevice.ArgeeProgramVersion = "2";
                    }
                    // The Argee column is built from translated words: running or supported, then
                    // the program title after ": " if one was reported, then ", locked" when
                    // locked.
                    if (isArgeeLocked)
                    {
                        if (argeeName != "")
                        {
                            viewDevice.Argee = _ipatHelpers.GetTranslation("running") + ": " + argeeName + ", " + _ipatHelpers.GetTranslation("locked");
                        } 
                        else
                        {
                            viewDevice.Argee = _ipatHelpers.GetTranslation("running") + ", " + _ipatHelpers.GetTranslation("locked");
                        }
                    }
                    else
                    {
                        if (argeeName != "")
                        {
                            viewDevice.Argee = _ipatHelpers.GetTranslation("running") + ": " + argeeName;
                        }
                        else
                        {
                            viewDevice.Argee = _ipatHelpers.GetTranslation("running");
                        }
                    }
                }
                else
                {
                    if (isArgeeLocked)
                    {
                        viewDevice.Argee = _ipatHelpers.GetTranslation("supported") + ", " + _ipatHelpers.GetTranslation("locked");
                    }
                    else
                    {
                        viewDevice.Argee = _ipatHelpers.GetTranslation("supported");
                    }
                }
            }
            else
            {
                // "-" marks devices where no record was an Argee device, the same placeholder as
                // the Beep column uses.
                viewDevice.Argee = "-";
            }

            // The master flag wins over the slave flag. A master shows "M:" and its own IP. A
            // slave shows "M:" with the master's IP, then ", S:" with the slave ID as two digits,
            // for example "M: <master IP>, S: 03". A BEEP device with neither flag set shows the
            // translated "supported".
            if (viewDevice.IsBeepDevice)
            {
                if (isBeepMaster || isBeepSlave)
                {
                    if (isBeepMaster)
                    {
                        viewDevice.Beep = "M:";
                        if (!String.IsNullOrEmpty(viewDevice.IpAddress))
                        {
                            viewDevice.Beep += " " + viewDevice.IpAddress;
                        }
                    }
                    else
                    {
                        viewDevice.Beep = "M:";
                        if (!String.IsNullOrEmpty(beepMasterIp))
                        {
                            viewDevice.Beep += " " + beepMasterIp;
                        }
                        viewDevice.Beep += ", S:";
                        if (beepSlaveId != -1)
                        {
                            viewDevice.Beep += " " + beepSlaveId.ToString("D2");
                        }
                    }
                }
                else
                {
                    viewDevice.Beep = _ipatHelpers.GetTranslation("supported");
                }
            }
            else
            {
                viewDevice.Beep = "-";
            }

            return viewDevice;
        }

        /// <summary>
        /// The device's own IP is the last non-null IP among its records. It is compared with the
        /// IP of every other identifier and stops at the first match. With no own IP the result is
        /// false. Each GetIpAddress call scans the whole list, so the cost grows with identifiers
        /// times records.
        /// </summary>
        internal bool GetHasIpConflict(object identifier)
        {
            bool hasConflict = false;

            IPAddress ownIpAddress = GetIpAddress(identifier);

            foreach (object tempIdentifier in UniqueIdentifiers)
            {
                if (!tempIdentifier.Equals(identifier))
                {
                    IPAddress tempIpAddress = GetIpAddress(tempIdentifier);
                    if (tempIpAddress != null)
                    {
                        if (ownIpAddress != null && ownIpAddress.Equals(tempIpAddress))
                        {
                            hasConflict = true;
                            break;
                        }
                    }
                }
            }

            return hasConflict;
        }

        /// <summary>
        /// Uses the MAC of the first record of each identifier, so only two different identifiers
        /// reporting the same MAC count as a conflict. If the device has no records, ownAddress is
        /// null and the result is false.
        /// </summary>
        internal bool GetHasMacConflict(object identifier)
        {
            bool hasConflict = false;

            PhysicalAddress ownAddress = GetMacAddress(identifier);

            if (ownAddress != null)
            {
                foreach (object tempIdentifier in UniqueIdentifiers)
                {
                    if (!tempIdentifier.Equals(identifier) && GetMacAddress(tempIdentifier) != null)
                    {
                        if (ownAddress.Equals(GetMacAddress(tempIdentifier)))
                        {
                            hasConflict = true;
                            break;
                        }
                    }
                }
            }

            return hasConflict;
        }

        /// <summary>
        /// True if any record of the identifier came from IBTP; false for an unknown identifier.
        /// The following Is-getters work the same way for their own flag.
        /// </summary>
        internal bool GetIsIbtpDevice(object identifier)
        {
            List<IpatDevice> ipatDevices = GetAllIpatDevicesWithIdentifier(identifier);
            bool isIbtpDevice = false;

            foreach (IpatDevice iD in ipatDevices)
            {
                if (iD.IsIbtpDevice)
                {
                    isIbtpDevice = true;
                }
            }

            return isIbtpDevice;
        }

        internal bool GetIsDcpDevice(object identifier)
        {
            List<IpatDevice> ipatDevices = GetAllIpatDevicesWithIdentifier(identifier);
            bool isDcpDevice = false;

            foreach (IpatDevice iD in ipatDevices)
            {
                if (iD.IsDcpDevice)
                {
                    isDcpDevice = true;
                }
            }

            return isDcpDevice;
        }

        internal bool GetIsDhcpDevice(object identifier) {
            List<IpatDevice> ipatDevices = GetAllIpatDevicesWithIdentifier(identifier);
            bool isDhcpDevice = false;

            foreach (IpatDevice iD in ipatDevices) {
                if (iD.IsDhcpDevice) {
                    isDhcpDevice = true;
                }
            }

            return isDhcpDevice;
        }

        internal bool GetIsArgeeDevice(object identifier)
        {
            List<IpatDevice> ipatDevices = GetAllIpatDevicesWithIdentifier(identifier);
            bool isArgeeDevice = false;

            foreach (IpatDevice iD in ipatDevices)
            {
                if (iD.IsArgeeDevice)
                {
                    isArgeeDevice = true;
                }
            }

            return isArgeeDevice;
        }

        internal bool GetIsBeepDevice(object identifier)
        {
            List<IpatDevice> ipatDevices = GetAllIpatDevicesWithIdentifier(identifier);
            bool isBeepDevice = false;

            foreach (IpatDevice iD in ipatDevices)
            {
                if (iD.IsBeepDevice)
                {
                    isBeepDevice = true;
                }
            }

            return isBeepDevice;
        }

        /// <summary>
        /// Unlike the plain Is-getters, the last BEEP record that reports a master value decides,
        /// so a later record can switch the answer back to false.
        /// </summary>
        internal bool GetIsBeepMasterDevice(object identifier)
        {
            List<IpatDevice> ipatDevices = GetAllIpatDevicesWithIdentifier(identifier);
            bool isBeepMasterDevice = false;

            foreach (IpatDevice iD in ipatDevices)
            {
                if (iD.IsBeepDevice)
                {
                    if (iD.IsBeepMaster.HasValue)
                    {
                        isBeepMasterDevice = (bool) iD.IsBeepMaster;
                    }
                }
            }

            return isBeepMasterDevice;
        }

        /// <summary>
        /// Same last-value rule as GetIsBeepMasterDevice, applied to the slave flag.
        /// </summary>
        internal bool GetIsBeepSlaveDevice(object identifier)
        {
            List<IpatDevice> ipatDevices = GetAllIpatDevicesWithIdentifier(identifier);
            bool isBeepSlaveDevice = false;

            foreach (IpatDevice iD in ipatDevices)
            {
                if (iD.IsBeepDevice)
                {
                    if (iD.IsBeepSlave.HasValue)
                    {
                        isBeepSlaveDevice = (bool) iD.IsBeepSlave;
                    }
                }
            }

            return isBeepSlaveDevice;
        }

        /// <summary>
        /// Returns the master MAC from the last BEEP record that reports itself as a slave, or null
        /// if none does.
        /// </summary>
        internal PhysicalAddress GetBeepMasterMacAddressFromSlave(object identifier)
        {
            List<IpatDevice> ipatDevices = GetAllIpatDevicesWithIdentifier(identifier);
            PhysicalAddress physicalAddress = null;

            foreach (IpatDevice iD in ipatDevices)
            {
                if (iD.IsBeepDevice)
                {
                    if (iD.IsBeepSlave.HasValue)
                    {
                        if (iD.IsBeepSlave == true)
                        {
                            physicalAddress = iD.BeepMasterMacAddress;
                        }
                    }
                }
            }

            return physicalAddress;
        }

        /// <summary>
        /// Matches records by their master MAC rather than by Identifier, and returns one MAC per
        /// matching record. A slave reported by several protocols can therefore appear more than
        /// once. An empty list means no record names this master.
        /// </summary>
        internal List<PhysicalAddress> GetAllSlavesFromMaster(PhysicalAddress masterMacAddress)
        {
            List<IpatDevice> ipatDevices;

            List<PhysicalAddress> physicalAddresses = new List<PhysicalAddress>();

            lock (_lockForFindAll)
            {
                ipatDevices = _devices.FindAll(x => (
                    x != null && 
                    x.Identifier != null && 
                    x.BeepMasterMacAddress != null && 
                    x.BeepMasterMacAddress.Equals(masterMacAddress)
                ));
            }

            foreach (IpatDevice iD in ipatDevices)
            {
                physicalAddresses.Add(iD.MacAddress);
            }

            return physicalAddresses;
        }

        /// <summary>
        /// Takes the MAC of the first record only. Records stored through AddIpatDevice always have
        /// a non-null MAC, so null here means the identifier has no records.
        /// </summary>
        internal PhysicalAddress GetMacAddress(object identifier)
        {
            PhysicalAddress address = null;
            List<IpatDevice> ipatDeviceWithIdentifier = this.GetAllIpatDevicesWithIdentifier(identifier);

            if (ipatDeviceWithIdentifier.Count > 0)
            {
                address = ipatDeviceWithIdentifier[0].MacAddress;
            }

            return address;
        }

        /// <summary>
        /// Searches records from every protocol that have an IP.
        /// </summary>
        internal IPAddress GetIpAddress(object identifier)
        {
            return GetIpAddress(identifier, true, true);
        }

        /// <summary>
        /// The two flags pick the records to search: both true takes any record with an IP, and one
        /// true limits it to DCP or IBTP records. Both false runs no branch, so the list stays
        /// empty and the result is null. A null identifier or an empty _devices also gives null. Of
        /// the matches, the last record in insertion order decides.
        /// </summary>
        internal IPAddress GetIpAddress(object identifier, bool searchForIbtpIpAddresses, bool searchForDcpIpAddresses)
        {
            IPAddress ipAddress = null;

            List<IpatDevice> ipatDeviceList = new List<IpatDevice>();

            // Only try to find the IP address if the input parameters are valid
            if ( (identifier != null) && (_devices != null) && (_devices.Count > 0) )
            {
                lock (_lockForFindAll)
                {
                    // Search all IP addresses
                    if (searchForIbtpIpAddresses && searchForDcpIpAddresses)
                    {
                        ipatDeviceList = _devices.FindAll(x => (
                            x != null && 
                            x.Identifier != null && 
                            x.Identifier.Equals(identifier)  && 
                            x.IpAddress != null
                        ));
                    }
                    else if (!searchForIbtpIpAddresses && searchForDcpIpAddresses)
                    {
                        ipatDeviceList = _devices.FindAll(x => (
                            x != null && 
                            x.Identifier != null && 
                            x.Identifier.Equals(identifier) && 
                            x.IpAddress != null && 
                            x.IsDcpDevice
                        ));
                    }
                    else if (searchForIbtpIpAddresses && !searchForDcpIpAddresses)
                    {
                        ipatDeviceList = _devices.FindAll(x => (
                            x != null && 
                            x.Identifier != null && 
                            x.Identifier.Equals(identifier) && 
                            x.IpAddress != null && 
                            x.IsIbtpDevice
                        ));
                    }
                }

                // Get the last found IP address
                foreach (IpatDevice iD in ipatDeviceList)
                {
                    ipAddress = iD.IpAddress;
                }
            }

            return ipAddress;
        }

        /// <summary>
        /// Returns null when no record of the identifier has a gateway.
        /// </summary>
        internal IPAddress GetGateway(object identifier)
        {
            IPAddress gateway = null;
            List<IpatDevice> allMatchingDevices = _devices.FindAll(
                x => ( x != null && x.Identifier != null && x.Identifier.Equals(identifier) && x.Gateway != null )
            );

            // If more than one device with the same identifier has a gateway, this gives the last of them as return value
            foreach (IpatDevice iD in allMatchingDevices)
            {
                gateway = iD.Gateway;
            }

            return gateway;
        }

        /// <summary>
        /// Same rule as GetGateway for the subnet mask: the last record with one wins, and null if
        /// none has one.
        /// </summary>
        internal IPAddress GetSubNetMask(object identifier)
        {
            IPAddress subNetMask = null;
            List<IpatDevice> allMatchingDevices = _devices.FindAll(
                x => ( x != null && x.Identifier != null && x.Identifier.Equals(identifier) && x.SubNetMask != null )
            );

            // If more than one device with the same identifier has a SubNetMask, this gives the last of them as return value
            foreach (IpatDevice iD in allMatchingDevices)
            {
                subNetMask = iD.SubNetMask;
            }

            return subNetMask;
        }

        /// <summary>
        /// Both protocol flags must match exactly. For example, isIbtpDevice true and isDcpDevice
        /// false selects only records that are IBTP and not DCP, so a record flagged as both is
        /// skipped. The last matching record decides. If none matches, a warning is logged and null
        /// is returned.
        /// </summary>
        internal IPAddress GetNetworkAdapterIp(object identifier, bool isIbtpDevice, bool isDcpDevice)
        {
            IPAddress networkAdapterIp = null;

            var iDs = _devices.FindAll(x => (
                x != null && x.Identifier != null && 
                x.Identifier.Equals(identifier) && 
                x.IsIbtpDevice == isIbtpDevice &&
                x.IsDcpDevice == isDcpDevice &&
                x.NetworkAdapterIp != null)
            );

            if (iDs.Any())
            {
                networkAdapterIp = iDs.LastOrDefault()?.NetworkAdapterIp;
            }

            if (networkAdapterIp == null)
            {
                log.Warn($"No network adapter found for identifier = {identifier}, isIbtpDevice = {isIbtpDevice}, isDcpDevice = {isDcpDevice}");
            }

            return networkAdapterIp;
        }

        /// <summary>
        /// Uses the first record's Type, with no IBTP or DCP priority, so this can differ from the
        /// Type shown by GetViewDevice.
        /// </summary>
        internal String GetType(object identifier)
        {
            String type = "";
            List<IpatDevice> ipatDevices = GetAllIpatDevicesWithIdentifier(identifier);

            if (ipatDevices.Count > 0)
            {
                type = ipatDevices[0].Type;
            }

            return type;
        }

        /// <summary>
        /// Starts at AddressModeRestore and takes the last record that has a mode, so the result is
        /// never null even though the return type is nullable.
        /// </summary>
        internal int? GetMode(object identifier)
        {
            int? mode = AddressModeRestore;
            List<IpatDevice> ipatDeviceWithIdentifier = GetAllIpatDevicesWithIdentifier(identifier);

            foreach (IpatDevice iD in ipatDeviceWithIdentifier)
            {
                if (iD.Modus.HasValue)
                {
                    mode = iD.Modus;
                }
            }

            return mode;
        }

        /// <summary>
        /// Only DCP records supply a name, and the last one wins. A device without a DCP record
        /// gives "".
        /// </summary>
        internal string GetName(object identifier)
        {
            String name = "";
            List<IpatDevice> ipatDevices = GetAllIpatDevicesWithIdentifier(identifier);

            // Prefer the DCP name
            foreach (IpatDevice iD in ipatDevices)
            {
                if (iD.IsDcpDevice)
                {
                    name = iD.Name;
                }
            }

            return name;
        }

        internal bool GetIsBrarivikDevice(object identifier)
        {
            List<IpatDevice> ipatDevices = GetAllIpatDevicesWithIdentifier(identifier);
            bool isBrarivikDevice = false;

            foreach (IpatDevice iD in ipatDevices)
            {
                if (iD.IsBrarivikDevice)
                {
                    isBrarivikDevice = true;
                }
            }

            return isBrarivikDevice;
        }

        /// <summary>
        /// Takes one IP per identifier (the last non-null one) and keeps each address once by
        /// IPAddress.Equals. The order follows UniqueIdentifiers, newest identifier first.
        /// </summary>
        internal List<IPAddress> GetAllIpAddresses()
        {
            List<IPAddress> allIpAddresses = new List<IPAddress>();

            // Make sure every IP address is used only once
            foreach (object tempIdentifier in UniqueIdentifiers)
            {
                IPAddress ipAddress = GetIpAddress(tempIdentifier);
                if ((ipAddress != null) && (!allIpAddresses.Contains(ipAddress)))
                {
                    allIpAddresses.Add(ipAddress);
                }
            }

            return allIpAddresses;
        }

        /// <summary>
        /// Same approach as GetAllIpAddresses, with one mask per identifier; GetSubNetMask is
        /// called a second time for the value that gets added.
        /// </summary>
        internal List<IPAddress> GetAllSubNetMasks()
        {
            List<IPAddress> allSubNetMasks = new List<IPAddress>();

            // Make sure every SubNetMask is used only once
            foreach (object tempIdentifier in UniqueIdentifiers)
            {
                IPAddress subNetMask = GetSubNetMask(tempIdentifier);
                if ((subNetMask != null) && (!allSubNetMasks.Contains(subNetMask)))
                {
                    allSubNetMasks.Add(GetSubNetMask(tempIdentifier));
                }
            }

            return allSubNetMasks;
        }

        internal List<IPAddress> GetAllGatewayAddresses()
        {
            List<IPAddress> allGatewayAddresses = new List<IPAddress>();

            // Make sure every Gateway address is used only once
            foreach (object tempIdentifier in UniqueIdentifiers)
            {
                IPAddress gateway = GetGateway(tempIdentifier);
                if ((gateway != null) && (!allGatewayAddresses.Contains(gateway)))
                {
                    allGatewayAddresses.Add(gateway);
                }
            }

            return allGatewayAddresses;
        }

        /// <summary>
        /// Unlike the address lists, there is no empty check, so devices without a DCP name add ""
        /// once.
        /// </summary>
        internal List<String> GetAllNames()
        {
            List<String> allNames = new List<String>();

            // Make sure every name is used only once
            foreach (object tempIdentifier in UniqueIdentifiers)
            {
                String name = GetName(tempIdentifier);
                if (!allNames.Contains(name))
                {
                    allNames.Add(name);
                }
            }

            return allNames;
        }

        /// <summary>
        /// True if any record of the identifier supports the legacy factory reset. The other
        /// Supports getters with plain bool flags below work the same way.
        /// </summary>
        internal bool GetSupportsLegacyFactoryReset(object identifier)
        {
            List<IpatDevice> ipatDeviceWithIdentifier = GetAllIpatDevicesWithIdentifier(identifier);
            bool supportsLegacyFactoryReset = false;

            foreach (IpatDevice iD in ipatDeviceWithIdentifier)
            {
                if (iD.SupportsLegacyFactoryReset)
                {
                    supportsLegacyFactoryReset = true;
                }
            }

            return supportsLegacyFactoryReset;
        }

        /// <summary>
        /// Takes the last non-empty warning, so a record without a warning does not clear one
        /// reported earlier. The other Warning getters below use the same rule.
        /// </summary>
        internal String GetLegacyFactoryResetWarning(object identifier)
        {
            List<IpatDevice> ipatDeviceWithIdentifier = GetAllIpatDevicesWithIdentifier(identifier);
            String legacyFactoryResetWarning = "";

            foreach (IpatDevice iD in ipatDeviceWithIdentifier)
            {
                if (iD.LegacyFactoryResetWarning != "")
                {
                    legacyFactoryResetWarning = iD.LegacyFactoryResetWarning;
                }
            }

            return legacyFactoryResetWarning;
        }

        internal bool GetSupportsFactoryReset(object identifier)
        {
            List<IpatDevice> ipatDeviceWithIdentifier = GetAllIpatDevicesWithIdentifier(identifier);
            bool supportsFactoryReset = false;

            foreach (IpatDevice iD in ipatDeviceWithIdentifier)
            {
                if (iD.SupportsFactoryReset)
                {
                    supportsFactoryReset = true;
                }
            }

            return supportsFactoryReset;
        }

        internal String GetFactoryResetWarning(object identifier)
        {
            List<IpatDevice> ipatDeviceWithIdentifier = GetAllIpatDevicesWithIdentifier(identifier);
            String factoryResetWarning = "";

            foreach (IpatDevice iD in ipatDeviceWithIdentifier)
            {
                if (iD.FactoryResetWarning != "")
                {
                    factoryResetWarning = iD.FactoryResetWarning;
                }
            }

            return factoryResetWarning;
        }

        internal bool GetSupportsNetworkReset(object identifier)
        {
            List<IpatDevice> ipatDeviceWithIdentifier = GetAllIpatDevicesWithIdentifier(identifier);
            bool supportsNetworkReset = false;

            foreach (IpatDevice iD in ipatDeviceWithIdentifier)
            {
                if (iD.SupportsNetworkReset)
                {
                    supportsNetworkReset = true;
                }
            }

            return supportsNetworkReset;
        }

        internal String GetNetworkResetWarning(object identifier)
        {
            List<IpatDevice> ipatDeviceWithIdentifier = GetAllIpatDevicesWithIdentifier(identifier);
            String networkResetWarning = "";

            foreach (IpatDevice iD in ipatDeviceWithIdentifier)
            {
                if (iD.NetworkResetWarning != "")
                {
                    networkResetWarning = iD.NetworkResetWarning;
                }
            }

            return networkResetWarning;
        }

        internal bool GetSupportsPowerReset(object identifier)
        {
            List<IpatDevice> ipatDeviceWithIdentifier = GetAllIpatDevicesWithIdentifier(identifier);
            bool supportsPowerReset = false;

            foreach (IpatDevice iD in ipatDeviceWithIdentifier)
            {
                if (iD.SupportsPowerReset)
                {
                    supportsPowerReset = true;
                }
            }

            return supportsPowerReset;
        }

        internal String GetPowerResetWarning(object identifier)
        {
            List<IpatDevice> ipatDeviceWithIdentifier = GetAllIpatDevicesWithIdentifier(identifier);
            String powerResetWarning = "";

            foreach (IpatDevice iD in ipatDeviceWithIdentifier)
            {
                if (iD.PowerResetWarning != "")
                {
                    powerResetWarning = iD.PowerResetWarning;
                }
            }

            return powerResetWarning;
        }

        /// <summary>
        /// Setting the clock requires a single record that is Multiprotokoll, programmable and a
        /// Brarivik device at once. The three conditions are not combined across records.
        /// </summary>
        internal bool GetSupportsSetClock(object identifier)
        {
            // The three conditions are checked on each record separately, so the result is true
            // only if one record meets all of them.
            List<IpatDevice> ipatDeviceWithIdentifier = GetAllIpatDevicesWithIdentifier(identifier);
            bool supportsSetClock = false;

            foreach (IpatDevice iD in ipatDeviceWithIdentifier)
            {
                if (iD.ProtocolFromGatewayId == CommonEnums.ProtocolsEnum.Multiprotokoll && iD.IsProgrammableFromGatewayId && iD.IsBrarivikDevice)
                {
                    supportsSetClock = true;
                }
            }

            return supportsSetClock;
        }

        internal String GetSetClockWarning(object identifier)
        {
            List<IpatDevice> ipatDeviceWithIdentifier = GetAllIpatDevicesWithIdentifier(identifier);
            String setClockWarning = "";

            foreach (IpatDevice iD in ipatDeviceWithIdentifier)
            {
                if (iD.SetClockWarning != "")
                {
                    setClockWarning = iD.SetClockWarning;
                }
            }

            return setClockWarning;
        }

        /// <summary>
        /// The last record that reports a lock state decides, so a later "unlocked" report
        /// overrides an earlier "locked" one.
        /// </summary>
        internal bool GetArgeeLockState(object identifier)
        {
            List<IpatDevice> ipatDeviceWithIdentifier = GetAllIpatDevicesWithIdentifier(identifier);
            bool isArgeeLocked = false;

            foreach (IpatDevice iD in ipatDeviceWithIdentifier)
            {
                if (iD.IsArgeeLocked.HasValue)
                {
                    isArgeeLocked = (bool) iD.IsArgeeLocked;
                }
            }

            return isArgeeLocked;
        }

        internal bool GetIsArgeeRunning(object identifier)
        {
            List<IpatDevice> ipatDeviceWithIdentifier = GetAllIpatDevicesWithIdentifier(identifier);
            bool isArgeeRunning = false;

            foreach (IpatDevice iD in ipatDeviceWithIdentifier)
            {
                if (iD.IsArgeeRunning.HasValue)
                {
                    isArgeeRunning = (bool) iD.IsArgeeRunning;
                }
            }

            return isArgeeRunning;
        }

        /// <summary>
        /// The last record that reports a value decides, not any record, so this can end up false
        /// even if an earlier record reported true.
        /// </summary>
        internal bool GetHasActiveProtocols(object identifier)
        {
            List<IpatDevice> ipatDeviceWithIdentifier = GetAllIpatDevicesWithIdentifier(identifier);
            bool hasActiveProtocols = false;

            foreach (IpatDevice iD in ipatDeviceWithIdentifier)
            {
                if (iD.HasActiveProtocols.HasValue)
                {
                    hasActiveProtocols = (bool) iD.HasActiveProtocols;
                }
            }

            return hasActiveProtocols;
        }

        /// <summary>
        /// The last record whose value is not None decides. None is returned only when no record
        /// reports any active protocol.
        /// </summary>
        internal CommonEnums.ActiveProtocolsType GetActiveProtocols(object identifier)
        {
            List<IpatDevice> ipatDeviceWithIdentifier = GetAllIpatDevicesWithIdentifier(identifier);
            CommonEnums.ActiveProtocolsType activeProtocols = CommonEnums.ActiveProtocolsType.None;

            foreach (IpatDevice iD in ipatDeviceWithIdentifier)
            {
                if (iD.ActiveProtocols != CommonEnums.ActiveProtocolsType.None)
                {
                    activeProtocols = iD.ActiveProtocols;
                }
            }

            return activeProtocols;
        }

        /// <summary>
        /// Nullable flag with the last-value rule: the last record that reports a value decides, so
        /// a later false overrides an earlier true.
        /// </summary>
        internal bool GetSupportsIpConfigurationChange(object identifier)
        {
            List<IpatDevice> ipatDeviceWithIdentifier = GetAllIpatDevicesWithIdentifier(identifier);
            bool supportsIpConfigurationChange = false;

            foreach (IpatDevice iD in ipatDeviceWithIdentifier)
            {
                if (iD.SupportsIpConfigurationChange.HasValue)
                {
                    supportsIpConfigurationChange = (bool) iD.SupportsIpConfigurationChange;
                }
            }

            return supportsIpConfigurationChange;
        }

        internal String GetIpConfigurationChangeWarning(object identifier)
        {
            List<IpatDevice> ipatDeviceWithIdentifier = GetAllIpatDevicesWithIdentifier(identifier);
            String ipConfigurationChangeWarning = "";

            foreach (IpatDevice iD in ipatDeviceWithIdentifier)
            {
                if (iD.IpConfigurationChangeWarning != "")
                {
                    ipConfigurationChangeWarning = iD.IpConfigurationChangeWarning;
                }
            }

            return ipConfigurationChangeWarning;
        }

        /// <summary>
        /// Same last-value rule as GetSupportsIpConfigurationChange, for name changes.
        /// </summary>
        internal bool GetSupportsNameChange(object identifier)
        {
            List<IpatDevice> ipatDeviceWithIdentifier = GetAllIpatDevicesWithIdentifier(identifier);
            bool supportsNameChange = false;

            foreach (IpatDevice iD in ipatDeviceWithIdentifier)
            {
                if (iD.SupportsNameChange.HasValue)
                {
                    supportsNameChange = (bool) iD.SupportsNameChange;
                }
            }

            return supportsNameChange;
        }

        internal String GetNameChangeWarning(object identifier)
        {
            List<IpatDevice> ipatDeviceWithIdentifier = GetAllIpatDevicesWithIdentifier(identifier);
            String nameChangeWarning = "";

            foreach (IpatDevice iD in ipatDeviceWithIdentifier)
            {
                if (iD.NameChangeWarning != "")
                {
                    nameChangeWarning = iD.NameChangeWarning;
                }
            }

            return nameChangeWarning;
        }

        /// <summary>
        /// Same last-value rule again, for the Ethernet/IP configuration flag.
        /// </summary>
        internal bool GetSupportsEthernetIpConfiguration(object identifier)
        {
            List<IpatDevice> ipatDeviceWithIdentifier = GetAllIpatDevicesWithIdentifier(identifier);
            bool supportsEthernetIpConfiguration = false;

            foreach (IpatDevice iD in ipatDeviceWithIdentifier)
            {
                if (iD.SupportsEthernetIpConfiguration.HasValue)
                {
                    supportsEthernetIpConfiguration = (bool) iD.SupportsEthernetIpConfiguration;
                }
            }

            return supportsEthernetIpConfiguration;
        }

        internal string GetEthernetIpConfigurationWarning(object identifier)
        {
            List<IpatDevice> ipatDeviceWithIdentifier = GetAllIpatDevicesWithIdentifier(identifier);
            String ethernetIpConfigurationWarning = "";

            foreach (IpatDevice iD in ipatDeviceWithIdentifier)
            {
                if (iD.EthernetIpConfigurationWarning != "")
                {
                    ethernetIpConfigurationWarning = iD.EthernetIpConfigurationWarning;
                }
            }

            return ethernetIpConfigurationWarning;
        }

        /// <summary>
        /// Plain bool flag, so any record that supports wink makes this true.
        /// </summary>
        internal bool GetSupportsWink(object identifier)
        {
            List<IpatDevice> ipatDeviceWithIdentifier = GetAllIpatDevicesWithIdentifier(identifier);
            bool supportsWink = false;

            foreach (IpatDevice iD in ipatDeviceWithIdentifier)
            {
                if (iD.SupportsWink)
                {
                    supportsWink = true;
                }
            }

            return supportsWink;
        }
        
        internal bool GetSupportsGomRead(object identifier)
        {
            List<IpatDevice> ipatDeviceWithIdentifier = GetAllIpatDevicesWithIdentifier(identifier);
            bool supportsGomRead = false;

            foreach (IpatDevice iD in ipatDeviceWithIdentifier)
            {
                if (iD.SupportsGomRead)
                {
                    supportsGomRead = true;
                }
            }

            return supportsGomRead;
        }

        internal bool GetSupportsGomWrite(object identifier)
        {
            List<IpatDevice> ipatDeviceWithIdentifier = GetAllIpatDevicesWithIdentifier(identifier);
            bool supportsGomWrite = false;

            foreach (IpatDevice iD in ipatDeviceWithIdentifier)
            {
                if (iD.SupportsGomWrite)
                {
                    supportsGomWrite = true;
                }
            }

            return supportsGomWrite;
        }

        internal String GetWinkWarning(object identifier)
        {
            List<IpatDevice> ipatDeviceWithIdentifier = GetAllIpatDevicesWithIdentifier(identifier);
            String winkWarning = "";

            foreach (IpatDevice iD in ipatDeviceWithIdentifier)
            {
                if (iD.WinkWarning != "")
                {
                    winkWarning = iD.WinkWarning;
                }
            }

            return winkWarning;
        }

        /// <summary>
        /// Finds the newest ReceivedDateTime across the identifier's records, starting from
        /// DateTime.MinValue. It returns false, with MinValue in the out value, when the identifier
        /// has no records.
        /// </summary>
        internal bool TryGetDateTimeOfLastMessage(object identifier, out DateTime dateTimeOfLastMessage)
        {
            List<IpatDevice> ipatDeviceWithIdentifier = this.GetAllIpatDevicesWithIdentifier(identifier);
            dateTimeOfLastMessage = DateTime.MinValue;

            foreach (IpatDevice iD in ipatDeviceWithIdentifier)
            {
                if (dateTimeOfLastMessage.CompareTo(iD.ReceivedDateTime) <= 0)
                {
                    dateTimeOfLastMessage = iD.ReceivedDateTime;
                }
            }

            return (ipatDeviceWithIdentifier.Count > 0);
        }
    }
}
