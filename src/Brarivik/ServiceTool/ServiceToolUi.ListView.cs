/*
 * Fills and maintains the form's device list: column definitions kept in _columns become headers,
 * are translated and are shown or hidden, and each reported ViewDevice becomes or updates one row.
 * The Id of every column definition doubles as the index into both _listView.Columns and each
 * row's SubItems, so the definitions, the headers and the subitems built by
 * ConvertViewDeviceIntoListViewItem must stay in the same order. A row's MAC text is the key used
 * to find the row again, to look its device up in _ipatDeviceManager and to record the selection.
 * UpdateListViewWithViewDevice, and UpdateAllListViewItems unless shutting down, re-run themselves
 * on the UI thread through Invoke when called from another thread. SetupColumns must fill _columns
 * before InitializeListView creates the headers, and headers must carry translated text before
 * ShowExpertColumns searches them by that text.
 */
using log4net.Core;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Brarivik.Common.Types;
using Brarivik.Protocols.Dcp.Entities;
using Brarivik.ServiceTool.Properties;
using Brarivik.EthernetIpTool;

namespace Brarivik.ServiceTool
{
    public partial class ServiceToolUi : Form
    {
        // Members
        // --------------------------------------------------------
        // Static members

        private static readonly Common.Logging.ILog log = Common.Logging.LogManager.GetLogger(typeof(ServiceToolUi));

        /// <summary>
        /// Location where the last tooltip was shown. _listView_MouseMove returns early while the
        /// pointer stays there, so repeated move events at one spot do not show the tooltip again.
        /// It is only updated after a tooltip has actually been shown.
        /// </summary>
        private Point LastMousePos { get; set; }

        /// <summary>
        /// Underlined copy of the list font, created on first use in
        /// ConvertViewDeviceIntoListViewItem and then shared by the IP cells of every row.
        /// </summary>
        private Font _selectionFontUnderline;

        // Delegates
        // delegate members --> MemberName + "Delegate"
        public delegate void AddDeviceToListViewDelegateCallback(IpatDevice currentDevice);

        // Enums
        // enum members --> MemberName + "Enum"
        private enum CheckDeviceForActiveProtocolsResultEnum
        {
            /// <summary>
            /// NotSet is the first member and so the value a field of this enum holds before
            /// anything is assigned to it.
            /// </summary>
            NotSet,
            HasActiveProtocols,
            NoActiveProtocols,
            Failure,
            NoAnswer,
            NotPossibleToReadOutInformation
        }

        /// <summary>
        /// Fills _columns with one definition per list column. Id is the position the header gets
        /// when CreateListViewColumnsWithHeadings adds the entries one by one, and later code uses
        /// it as an index into Columns and SubItems, so the Ids run 0 to 14 without gaps in the
        /// order added. TextId is the key handed to GetTranslation, and TextWidth is the starting
        /// header width.
        /// </summary>
        private void SetupColumns()
        {
            // The number column gets a fixed width of 40 instead of a width measured from sample
            // text.
            _columns.Add("nr", new ColumnDefinition
            {
                Id = 0,
                Key = "nr",
                TextId = "No",
                TextWidth = 40
            });
            // The width is measured from a sample MAC of six two-character groups joined by
            // colons, the widest form a MAC in this column takes.
            _columns.Add("mac", new ColumnDefinition
            {
                Id = 1,
                Key = "mac",
                TextId = "MAC address",
                TextWidth = GetTextWidth("AA:AA:AA:AA:AA:AA")
            });
            _columns.Add("name", new ColumnDefinition
            {
                Id = 2,
                Key = "name",
                TextId = "Name",
                TextWidth = GetTextWidth("Device name")
            });
            // A dotted sample address gives the width for the address-like columns; the same
            // sample is reused for netmask, gateway, version and adapter.
            _columns.Add("ip", new ColumnDefinition
            {
                Id = 3,
                Key = "ip",
                TextId = "IP address",
                TextWidth = GetTextWidth("55.55.55.55")
            });
            _columns.Add("subnetmask", new ColumnDefinition
            {
                Id = 4,
                Key = "subnetmask",
                TextId = "Netmask",
                TextWidth = GetTextWidth("55.55.55.55")
            });
            _columns.Add("gateway", new ColumnDefinition
            {
                Id = 5,
                Key = "gateway",
                TextId = "Gateway",
                TextWidth = GetTextWidth("55.55.55.55")
            });
            _columns.Add("modus", new ColumnDefinition
            {
                Id = 6,
                Key = "modus",
                TextId = "Mode",
                TextWidth = GetTextWidth("ROTARY")
            });
            _columns.Add("type", new ColumnDefinition
            {
                Id = 7,
                Key = "type",
                TextId = "Device",
                TextWidth = GetTextWidth("DEVICE0000000")
            });
            _columns.Add("version", new ColumnDefinition
            {
                Id = 8,
                Key = "version",
                TextId = "Version",
                TextWidth = GetTextWidth("55.55.55.55")
            });
            _columns.Add("adapter", new ColumnDefinition
            {
                Id = 9,
                Key = "adapter",
                TextId = "Adapter",
                TextWidth = GetTextWidth("55.55.55.55")
            });
            _columns.Add("argee", new ColumnDefinition
            {
                Id = 10,
                Key = "argee",
                TextId = "ARGEE",
                TextWidth = GetTextWidth("ARGEE")
            });
            _columns.Add("argeeProgramVersion", new ColumnDefinition
            {
                Id = 11,
                Key = "argeeProgramVersion",
                TextId = "Program version",
                TextWidth = GetTextWidth("Program version")
            });
            _columns.Add("argeeKernelVersion", new ColumnDefinition
            {
                Id = 12,
                Key = "argeeKernelVersion",
                TextId = "Kernel version",
                TextWidth = GetTextWidth("Kernel version")
            });
            _columns.Add("beep", new ColumnDefinition
            {
                Id = 13,
                Key = "beep",
                TextId = "BEEP",
                TextWidth = GetTextWidth("BEEP")
            });
            // The header text key here is a comma-separated pair, and it is also what the column
            // displays until UpdateListViewColumnsLanguage replaces it.
            _columns.Add("protocol", new ColumnDefinition
            {
                Id = 14,
                Key = "protocol",
                TextId = "Brarivik, DCP",
                TextWidth = GetTextWidth("Brarivik, DCP")
            });
        }

        /// <summary>
        /// Wires the sorter, event handlers and images to _listView, then builds and translates the
        /// headers and applies the visibility rules. The calls at the end are ordered: headers must
        /// exist before they are indexed by Id and translated, and translated text must be in place
        /// before UpdateColumnVisibility looks up the expert columns by that text.
        /// </summary>
        private void InitializeListView()
        {
            _listViewColumnSorter = new ListViewColumnSorter();

            _listView.ListViewItemSorter = _listViewColumnSorter;

            _listView.MouseMove += _listView_MouseMove;
            _listView.ColumnWidthChanging += _listView_ColumnWidthChanging;
            // 99 is beyond the 15 defined column indices, so at start no column counts as the sort
            // column. The first click on any header therefore takes the ascending branch in
            // LvColumnClick, and ResizeListViewColumns adds no room for a sort arrow.
            _listViewColumnSorter.SortColumn = 99;
            _listView.SmallImageList = ImageList1;
            _listView.LargeImageList = ImageList1;
            _listView.StateImageList = ImageList1;
            for (var i = 0; i <= _listView.Columns.Count - 1; i++)
            {
                _listView.Columns[i].ImageKey = "";
            }

            StatusBar.Items.Add("");

            // Headers must exist first, because UpdateListViewColumnsLanguage writes to
            // Columns[Id] and would fail on an index that is not there yet.
            CreateListViewColumnsWithHeadings();
            UpdateListViewColumnsLanguage();
            UpdateDropDownColumnsLanguage();

            // Runs last, because ShowExpertColumns finds the expert columns by their translated
            // header text.
            UpdateColumnVisibility(_expertMode);
        }


        /// <summary>
        /// Settings.Default.HiddenColumns holds comma-separated column indices. Dragging the border
        /// of a listed column is cancelled and the width is held at its current value, so a hidden
        /// column cannot be pulled open by hand. Matching is on whole entries: with "3,10" stored,
        /// columns 3 and 10 are locked, but column 1 is not.
        /// </summary>
        private void _listView_ColumnWidthChanging(object sender, ColumnWidthChangingEventArgs e)
        {
            var hiddenColumns = Settings.Default.HiddenColumns.Split(',').ToList();

            if (hiddenColumns.Contains(e.ColumnIndex.ToString()))
            {
                e.NewWidth = _listView.Columns[e.ColumnIndex].Width;
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Handles mouse move of the listview. Shows a tooltip, if there is any for columns. (Used for IP text)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _listView_MouseMove(object sender, MouseEventArgs e)
        {
            // Mouse moves that do not change the position would otherwise show the same tooltip
            // again and again.
            if (LastMousePos == e.Location)
            {
                return;
            }

            var item = _listView.GetItemAt(e.X, e.Y);
            if (item != null)
            {
                // Only IP cells of devices with an invalid or conflicting address get a Tag, set
                // in ConvertViewDeviceIntoListViewItem, so every other cell returns here without
                // showing a tooltip.
                var tag = item.GetSubItemAt(e.X, e.Y).Tag;
                if (string.IsNullOrEmpty(tag?.ToString()))
                {
                    return;
                }

                // The Tag holds English text that serves as the translation key. The tooltip
                // appears at the cursor for 1500 ms.
                _toolTip.Show(_ipatHelpers.GetTranslation(tag.ToString()), item.ListView, e.X, e.Y, 1500);
                LastMousePos = e.Location;
            }
        }

        /// <summary>
        /// Adds one header per definition. With this overload of Add the first argument becomes the
        /// header text, so each header briefly shows its key until UpdateListViewColumnsLanguage
        /// sets the translation. The definition is stored in the header's Tag so that
        /// UpdateDropDownColumnsLanguage can read TextId back from it.
        /// </summary>
        private void CreateListViewColumnsWithHeadings()
        {
            foreach (var columnItem in _columns)
            {
                var columnHeader = _listView.Columns.Add(columnItem.Key, columnItem.Value.TextWidth, HorizontalAlignment.Left);
                columnHeader.Tag = columnItem.Value;
            }
        }

        /// <summary>
        /// Writes the translation of each TextId into the header at index Id, which relies on Id
        /// matching the position the header was added at.
        /// </summary>
        private void UpdateListViewColumnsLanguage()
        {
            foreach (var columnItem in _columns)
            {
                var localizedText = _ipatHelpers.GetTranslation(columnItem.Value.TextId);
                _listView.Columns[columnItem.Value.Id].Text = localizedText;
            }
        }

        private void UpdateDropDownColumnsLanguage()
        {
            // Workaround: damit die Bezeichnung im Spaltenmenu übersetzt wird, muss der bisher versteckte Text in den ToolStripMenuItem Controls gesetzt werden. 
            // Top-Level-Menus (File;Edit usw.) aktualisieren nur die Texte
            foreach (var item in toolStripMenuItem_Columns.DropDownItems.OfType<ToolStripMenuItem>())
            {
                // Menu items without a ColumnHeader in their Tag, or whose header holds no
                // ColumnDefinition, keep their current text.
                if (item.Tag is ColumnHeader column)
                {
                    if (column.Tag is ColumnDefinition colDef)
                    {
                        item.Text = _ipatHelpers.GetTranslation(colDef.TextId);
                    }
                }
            }
        }

        /// <summary>
        /// Adds up the widths of all columns. Columns hidden by SetColumnVisibility have width 0
        /// and add nothing to the total.
        /// </summary>
        private int WidthOfAllListViewColumns(ListView listview)
        {
            var width = 0;
            for (var i = 0; i <= _listView.Columns.Count - 1; i++)
            {
                width = width + listview.Columns[i].Width;
            }

            return width;
        }

        /// <summary>
        /// Refreshes every row from the current data in _ipatDeviceManager. When called from
        /// another thread it re-runs itself on the UI thread through Invoke, which blocks until the
        /// refresh is done; once _ipatIsShuttingDown is set, that marshalling step is skipped.
        /// </summary>
        private void UpdateAllListViewItems()
        {
            if (!_ipatIsShuttingDown)
            {
                if (InvokeRequired)
                {
                    Invoke(new MethodInvoker(delegate
                    {
                        UpdateAllListViewItems();
                    }));
                    return;
                }
            }

            foreach (ListViewItem item in _listView.Items)
            {
                // PhysicalAddress.Parse is given the hyphen form of the MAC, so a cell reading
                // AA:BB:CC:DD:EE:FF is parsed as AA-BB-CC-DD-EE-FF.
                var macOfDevice = item.SubItems[_columns["mac"].Id].Text.Replace(":", "-");
                PhysicalAddress device = null;
                try
                {
                    device = PhysicalAddress.Parse(macOfDevice);
                }
                catch
                {
                    // A row whose MAC text does not parse is logged and left unchanged, and the
                    // loop moves on to the next row.
                    log.Error("Parsing '" + macOfDevice + "' failed.");
                }

                if (device != null)
                {
                    var viewDevice = _ipatDeviceManager.GetViewDevice(device);
                    // The existing row is rewritten in place, so it keeps its number in the first
                    // column.
                    ConvertViewDeviceIntoListViewItem(viewDevice, item);
                }
            }
        }

        /// <summary>
        /// Updates or adds a ListViewItem in the ListView for the given device
        /// </summary>
        /// <remarks>
        /// If the device isn't already in the list, it will be added.
        /// If it is already in the list, it will be updated.
        /// </remarks>
        internal void UpdateListViewWithViewDevice(ViewDevice viewDevice)
        {
            if (InvokeRequired)
            {
                try
                {
                    // Invoke blocks until the UI thread has run the delegate.
                    // InvalidOperationException (ObjectDisposedException among them) is caught because
                    // the window handle may already be destroyed, or the form disposed, when a
                    // background thread reports a device.
                    if (this != null)
                    {
                        Invoke(new MethodInvoker(delegate
                        {
                            // These conditions are checked again on the UI thread, because
                            // shutdown may have begun between the time the delegate was queued and
                            // the time it runs.
                            if ((!_ipatIsShuttingDown) & (viewDevice != null) & (this != null))
                            {
                                // This call already runs on the UI thread, so it takes the else
                                // branch below.
                                UpdateListViewWithViewDevice(viewDevice);
                            }
                        }));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    log.Error("InvalidOperationException found");
                    log.Error(ex.ToString());
                }
            }
            else
            {
                // viewDevice must not be null on this path, because its MAC is read straight away;
                // only the invoked path above checks it. Missing IP, netmask or gateway values are
                // logged as NULL.
                var msg = "UpdateListViewWithViewDevice: MAC = ";
                msg += viewDevice.MacAddress;
                msg += ", IP = ";
                if (viewDevice.IpAddress != null)
                {
                    msg += viewDevice.IpAddress;
                }
                else
                {
                    msg += "NULL";
                }

                msg += ", Subnetmask = ";
                if (viewDevice.SubNetMask != null)
                {
                    msg += viewDevice.SubNetMask;
                }
                else
                {
                    msg += "NULL";
                }

                msg += ", Gateway = ";
                if (viewDevice.Gateway != null)
                {
                    msg += viewDevice.Gateway;
                }
                else
                {
                    msg += "NULL";
                }

                log.Debug(msg);

                // Looks for the row whose MAC cell equals viewDevice.MacAddress by an exact string
                // comparison and stops at the first match. lviTmp is only used when a match is
                // found.
                var foundItem = false;
               
                var lviTmp = new ListViewItem();
                foreach (ListViewItem item in _listView.Items)
                {
                    if (item.SubItems[_columns["mac"].Id].Text == viewDevice.MacAddress)
                    {
                        lviTmp = item;
                        foundItem = true;

                        break;
                    }
                }

                // An existing row is rewritten in place and keeps its number; an unknown MAC gets
                // a new row.
                if (foundItem)
                {
                    // Update item in ListView                     
                    ConvertViewDeviceIntoListViewItem(viewDevice, lviTmp);
                }
                else
                {
                    // Add new device to ListView 
                    var listViewItem = new ListViewItem();
                    // A fresh item has an empty first cell, so ConvertViewDeviceIntoListViewItem
                    // numbers it Items.Count + 1 before it is added. With 4 rows in the list, the
                    // new row becomes number 5.
                    ConvertViewDeviceIntoListViewItem(viewDevice, listViewItem);
                    _listView.Items.Add(listViewItem);
                }

                // The status label is refreshed only while the DHCP server is not active.
                if (!_isDhcpServerActive)
                {
                    UpdateStatusLabel();
                }
            }

        }

        /// <summary>
        /// Rebuilds every cell of listViewItem from currentViewDevice and sets its icon and
        /// colours. The row number is read before the cells are cleared, so an existing row keeps
        /// its number while a new row receives Items.Count + 1.
        /// </summary>
        internal void ConvertViewDeviceIntoListViewItem(ViewDevice currentViewDevice, ListViewItem listViewItem)
        {

            listViewItem.ToolTipText = "This device has an invalid IP address.!!!";
            // The number is read before SubItems.Clear, which would otherwise discard it.
            var deviceNrString = listViewItem.SubItems[_columns["nr"].Id].Text;
            var deviceNr = _listView.Items.Count + 1;
            if (deviceNrString != "")
            {
                try
                {
                    // Text that is not numeric or lies outside the Int16 range throws. The
                    // exception is logged and the default from above is kept; for example "7"
                    // gives 7, while "abc" leaves Items.Count + 1.
                    deviceNr = Convert.ToInt16(deviceNrString);
                }
                catch
                {
                    log.Error("Failed to convert DeviceNr from column nr");
                }
            }

            listViewItem.SubItems.Clear();
            // nr  mac  name  ip  subnetmask  gateway  modus	Device	Version	 adapter ARGEE BEEP

            listViewItem.UseItemStyleForSubItems = false;
            ListViewItem.ListViewSubItem newSubItem;

            // The underlined font is created once and reused for every row, so a new Font is not
            // made on each call.
            var SelectionfontUnderline = _selectionFontUnderline ?? (_selectionFontUnderline = new Font(_listView.Font.FontFamily, _listView.Font.Size, FontStyle.Underline));

            // Brarivik devices get the favicon from the image list; any other device gets no
            // image.
            if (currentViewDevice.IsBrarivikDevice)
            {
                listViewItem.ImageKey = "Brarivik-Favicon_16x16_2015.ico";
            }
            else
            {
                listViewItem.ImageKey = "";
            }

            // Each pass appends the cell for the column whose Id equals i, so the cells come out
            // in Id order. That order is why the Ids must run 0, 1, 2 and so on without gaps; a
            // value of i that matches no Id adds nothing.
            for (var i = 0; i <= _columns.Count; i++)
            {
                if (i == _columns["nr"].Id)
                {
                    // The number goes into the first cell, which exists after the clear, instead
                    // of being appended with Add.
                    listViewItem.SubItems[i].Text = deviceNr.ToString();
                }

                else if (i == _columns["mac"].Id)
                {
                    newSubItem = listViewItem.SubItems.Add(currentViewDevice.MacAddress);
                    // A MAC shared with another device is marked with an orange-red background.
                    newSubItem.BackColor = currentViewDevice.HasMacConflict ? Color.OrangeRed : Color.White;
                }

                else if (i == _columns["name"].Id)
                {
                    listViewItem.SubItems.Add(currentViewDevice.Name);
                }

                else if (i == _columns["ip"].Id)
                {
                    // A valid IP is drawn as blue underlined text. An invalid address takes
                    // priority over a conflict, and either case gets black plain text, an
                    // orange-red background and a Tag. _listView_MouseMove translates that Tag and
                    // shows it as a tooltip.
                    newSubItem = listViewItem.SubItems.Add(currentViewDevice.IpAddress);
                    newSubItem.ForeColor = Color.Blue;
                    newSubItem.Font = SelectionfontUnderline;
                    if (currentViewDevice.HasInvalidIpAddress)
                    {
                        newSubItem.BackColor = Color.OrangeRed;
                        newSubItem.ForeColor = Color.Black;
                        newSubItem.Font = _listView.Font;
                        newSubItem.Tag = "Invalid IP address. Non of available communication protocols provides legal IP address for this device.";
                    }
                    else if (currentViewDevice.HasIpConflict)
                    {
                        newSubItem.BackColor = Color.OrangeRed;
                        newSubItem.ForeColor = Color.Black;
                        newSubItem.Font = _listView.Font;
                        newSubItem.Tag = "Conflicted IP addresses. Multiple devices have the same address";
                    }
                    else
                    {
                        newSubItem.BackColor = Color.White;
                    }
                }

                else if (i == _columns["subnetmask"].Id)
                {
                    listViewItem.SubItems.Add(currentViewDevice.SubNetMask);
                }

                else if (i == _columns["gateway"].Id)
                {
                    listViewItem.SubItems.Add(currentViewDevice.Gateway);

                }

                else if (i == _columns["modus"].Id)
                {
                    listViewItem.SubItems.Add(currentViewDevice.Modus);
                }

                else if (i == _columns["type"].Id)
                {
                    listViewItem.SubItems.Add(currentViewDevice.Type);
                }

                else if (i == _columns["version"].Id)
                {
                    listViewItem.SubItems.Add(currentViewDevice.Version);
                }

                else if (i == _columns["adapter"].Id)
                {
                    listViewItem.SubItems.Add(currentViewDevice.NetworkAdapterIp);
                }

                else if (i == _columns["argee"].Id)
                {
                    // Format is [state]: [program title], [locked]
                    listViewItem.SubItems.Add(currentViewDevice.Argee);
                }

                else if (i == _columns["argeeProgramVersion"].Id)
                {
                    listViewItem.SubItems.Add(currentViewDevice.ArgeeProgramVersion);

                }

                else if (i == _columns["argeeKernelVersion"].Id)
                {
                    // When no kernel version is known, the null-conditional call passes null as
                    // the cell text.
                    listViewItem.SubItems.Add(currentViewDevice.ArgeeKernelVersion?.ToString());
                }

                else if (i == _columns["beep"].Id)
                {
                    listViewItem.SubItems.Add(currentViewDevice.Beep);
                }

                else if (i == _columns["protocol"].Id)
                {
                    listViewItem.SubItems.Add(currentViewDevice.Protocol);
                }
            }
        }

        /// <summary>
        /// Sizes every column to its content, then adds padding and a minimum width. For example,
        /// the name column auto-sized to 55 becomes Math.Max(70, 65) = 70, while one auto-sized to
        /// 90 becomes 100. The current sort column gets 20 more for the arrow icon.
        /// </summary>
        public void ResizeListViewColumns()
        {
            for (var i = 0; i <= _listView.Columns.Count - 1; i++)
            {
                // Outside expert mode, the ARGEE and BEEP columns are auto-sized once, by the other
                // check. Every other column is auto-sized twice, once by each check.
                if (this._expertMode || i != _columns["argee"].Id)
                {
                    _listView.AutoResizeColumn(i, ColumnHeaderAutoResizeStyle.ColumnContent);
                }

                if (this._expertMode || i != _columns["beep"].Id)
                {
                    _listView.AutoResizeColumn(i, ColumnHeaderAutoResizeStyle.ColumnContent);
                }
                // Index 0 is the number column, whose Id is 0.
                if (i == 0)
                {
                    _listView.Columns[i].Width = Math.Max(30, _listView.Columns[i].Width + 10);
                }
                else if (i == _columns["name"].Id)
                {
                    _listView.Columns[i].Width = Math.Max(70, _listView.Columns[i].Width + 10);
                }
                else if (i == _columns["modus"].Id)
                {
                    _listView.Columns[i].Width = Math.Max(50, _listView.Columns[i].Width + 10);
                }
                else if (i == _columns["version"].Id)
                {
                    _listView.Columns[i].Width = Math.Max(50, _listView.Columns[i].Width + 10);
                }
                else if (i == _columns["protocol"].Id)
                {
                    _listView.Columns[i].Width = Math.Max(60, _listView.Columns[i].Width + 10);
                }
                else
                {
                    _listView.Columns[i].Width = _listView.Columns[i].Width + 10;
                }

                if (i == _listViewColumnSorter.SortColumn)
                {
                    // SORT SYMBOL
                    _listView.Columns[i].Width = _listView.Columns[i].Width + 20;
                }

                // Reapplies the visibility rules, so columns that must stay hidden are set back to
                // width 0 after the auto-size above has widened them.
                UpdateColumnVisibility(_expertMode);

            }

        }

        // Private methods
        private void ListView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            LvColumnClick(e);
        }

        /// <summary>
        /// Sorts by the clicked column, or reverses the order when that column is already the sort
        /// column, and moves the arrow icon onto the clicked header. Clicks are ignored while
        /// _isScanning is set.
        /// </summary>
        public void LvColumnClick(ColumnClickEventArgs e)
        {
            // Check if listview isn't currently updated. Then changing the order of the the coulumns isn't allowed.
            if (!_isScanning)
            {
                // Determine if clicked column is already the column that is being sorted.
                if (e.Column == _listViewColumnSorter.SortColumn)
                {
                    // Reverse the current sort direction for this column.
                    if (_listViewColumnSorter.Order == SortOrder.Ascending)
                    {
                        _listViewColumnSorter.Order = SortOrder.Descending;
                    }
                    else
                    {
                        _listViewColumnSorter.Order = SortOrder.Ascending;
                    }
                }
                else
                {
                    // Set the column number that is to be sorted. Default to ascending.
                    _listViewColumnSorter.SortColumn = e.Column;
                    _listViewColumnSorter.Order = SortOrder.Ascending;
                }

                // Perform the sort with these new sort options.

                // Init
                for (var i = 0; i <= _listView.Columns.Count - 1; i++)
                {
                    // Every header loses its arrow and is left-aligned before the clicked one gets
                    // its icon, so only one header shows an arrow.
                    _listView.Columns[i].ImageKey = null;
                    _listView.Columns[i].TextAlign = HorizontalAlignment.Left;

                }
                // The icon keys name entries in ImageList1, which InitializeListView assigned to
                // the list.
                _listView.Columns[e.Column].ImageKey = _listViewColumnSorter.Order == SortOrder.Ascending ? "up.ico" : "down.ico";

                // Sort applies _listViewColumnSorter, which was set as ListViewItemSorter in
                // InitializeListView.
                _listView.Sort();

                for (var i = 0; i <= _listView.Columns.Count - 1; i++)
                {
                    log.Debug("ListView.Columns[" + i + "].ImageIndex = " + _listView.Columns[i].ImageIndex);
                }

                log.Debug("");
            }

        }

        private void ListView_DoubleClick(object sender, EventArgs e)
        {
            ListViewDoubleClick();
        }

        private void ListView_MouseClick(object sender, MouseEventArgs e)
        {
            LvMouseClick(e);
        }

        /// <summary>
        /// Works out which column was clicked and, for the IP column, stores the clicked address in
        /// _webserverIpAddressString. The column is found by walking the columns in display order
        /// and subtracting each width from the click's x. For example, with widths 40 and 120 and a
        /// click at x = 150, the remainder is 110 and then -10, which selects the second displayed
        /// column. When x exceeds the total width, the selection stays 0.
        /// </summary>
        public void LvMouseClick(MouseEventArgs e)
        {
            var selectedColumn = 0;
            var orderOfColumns = GetListViewColumnsInDisplayOrder(_listView);

            var x = e.X;

            for (var i = 0; i <= orderOfColumns.Count - 1; i++)
            {
                x -= orderOfColumns[i].Width;

                if (x <= 0)
                {
                    selectedColumn = orderOfColumns[i].Index;
                    break;
                }
            }

            // The address is cleared first, so a click outside the IP column leaves it empty.
            _webserverIpAddressString = "";
            if (selectedColumn == _columns["ip"].Id) // webserver
            {
                _webserverIpAddressString = _listView.HitTest(e.Location).SubItem.Text;

                if (_webserverIpAddressString == "0.0.0.0" && _ipatDeviceManager.GetIsBrarivikDevice(_macOfSelectedDevice))
                {
                    _webserverIpAddressString = "192.168.1.254";
                }
            }
        }

        /// <summary>
        /// Builds the headers in the order the user sees them. For each display position it takes
        /// the first header with that DisplayIndex, which gives one entry per column when the
        /// display indices run 0 to Count - 1.
        /// </summary>
        public List<ColumnHeader> GetListViewColumnsInDisplayOrder(ListView lvw)
        {
            //get the columns in displayorder
            var columnsInOrder = new List<ColumnHeader>();

            for (var displayIndex = 0; displayIndex <= lvw.Columns.Count - 1; displayIndex++)
            {
                for (var columnIndex = 0; columnIndex <= lvw.Columns.Count - 1; columnIndex++)
                {
                    if (lvw.Columns[columnIndex].DisplayIndex == displayIndex)
                    {
                        columnsInOrder.Add(lvw.Columns[columnIndex]);
                        break;
                    }
                }
            }

            // return the ColumnHeader List
            return columnsInOrder;
        }

        private void ListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            LvSelectedIndexChanged();
        }

        /// <summary>
        /// Records the MAC of every selected row in _macListOfSelectedDevices, sets
        /// _macOfSelectedDevice for a single selection or clears it for none or several, and then
        /// refreshes the buttons. Rows whose MAC text cannot be parsed are logged and skipped.
        /// </summary>
        public void LvSelectedIndexChanged()
        {
            // The list is rebuilt from scratch, so devices that are no longer selected drop out of
            // it.
            _macListOfSelectedDevices.Clear();

            if (_listView.SelectedItems.Count > 0)
            {
                foreach (ListViewItem item in _listView.SelectedItems)
                {
                    // Same colon-to-hyphen conversion as in UpdateAllListViewItems, so that
                    // PhysicalAddress.Parse accepts the text.
                    var txtMacAddress = item.SubItems[_columns["mac"].Id].Text.Replace(":", "-");
                    PhysicalAddress macAddress = null;

                    try
                    {
                        macAddress = PhysicalAddress.Parse(txtMacAddress);
                    }
                    catch
                    {
                        log.Warn("Could not convert '" + txtMacAddress + "' to a PhysicalAddress");
                    }

                    if (macAddress != null)
                    {
                        // The list stores the value the device manager returns for the parsed
                        // address, not the parsed object itself.
                        _macListOfSelectedDevices.Add(_ipatDeviceManager.GetMacAddress(macAddress));
                    }
                }

                if (_listView.SelectedItems.Count == 1)
                {
                    PhysicalAddress macOfDevice = null;
                    var txtMacOfDevice = _listView.SelectedItems[0].SubItems[_columns["mac"].Id].Text.Replace(":", "-");

                    try
                    {
                        macOfDevice = PhysicalAddress.Parse(txtMacOfDevice);
                    }
                    catch
                    {
                        log.Warn("Could not convert '" + txtMacOfDevice + "' to a PhysicalAddress");
                    }

                    if (macOfDevice != null)
                    {
                        _macOfSelectedDevice = _ipatDeviceManager.GetMacAddress(macOfDevice);
                    }
                }
                else if (_listView.SelectedItems.Count > 1)
                {
                    // With several rows selected, no single device is the target.
                    _macOfSelectedDevice = null;
                }

                if (_macOfSelectedDevice != null)
                {

                    // The background check is started only while the device manager does not yet
                    // report Ethernet/IP configuration support for the device.
                    if (!_ipatDeviceManager.GetSupportsEthernetIpConfiguration(_macOfSelectedDevice))
                    {
                        // The check runs on a separate thread so it does not block the UI. The
                        // device is taken now, so a later change of selection does not change it.
                        var macOfSelectedDevice = _macOfSelectedDevice;
                        var eipCheckThread = new Thread(() => CheckIfDeviceSupportsEthernetIpConfiguration(macOfSelectedDevice));
                        eipCheckThread.Start();
                    }
                }
            }
            else
            {
                // An empty selection leaves no device for the buttons to act on.
                _macOfSelectedDevice = null;
            }

            // Runs after the selection fields are updated, so the buttons reflect the new
            // selection.
            CheckButtons();
        }

        private void UpdateColumnVisibility(bool isExpertMode)
        {
            ShowExpertColumns(isExpertMode);
        }

        private void ShowExpertColumns(bool isExpertMode)
        {
            // Expert columns are found by their translated header text, so this must run after
            // UpdateListViewColumnsLanguage. A missing match gives null, which SetColumnVisibility
            // ignores.
            var colBeep = GetColumnHeader(_listView.Columns, _ipatHelpers.GetTranslation("BEEP"));
            var colArgee = GetColumnHeader(_listView.Columns, _ipatHelpers.GetTranslation("ARGEE"));
            var colArgeeProgramVersion = GetColumnHeader(_listView.Columns, _ipatHelpers.GetTranslation("Program version"));
            var colArgeeKernelVersion = GetColumnHeader(_listView.Columns, _ipatHelpers.GetTranslation("Kernel version"));

            // Comma-separated column indices that stay hidden in expert mode.
            var hiddenColumns = Settings.Default.HiddenColumns.Split(',').ToList();

            var expertColumns = new List<ColumnHeader>() { colBeep, colArgee, colArgeeProgramVersion, colArgeeKernelVersion };
            var allColumns = _listView.Columns.OfType<ColumnHeader>();

            var i = 0;
            // Outside expert mode, the four expert columns are hidden and every other column is
            // shown. In expert mode, a column is hidden only when its index i is listed in
            // HiddenColumns; for example, "13" hides the BEEP column. i counts the headers in
            // collection order, which matches the Ids.
            foreach (var col in allColumns)
            {
                if (!isExpertMode)
                {
                    SetColumnVisibility(!expertColumns.Contains(col), col);
                }
                else
                {
                    SetColumnVisibility(!hiddenColumns.Contains(i.ToString()), col);
                }

                i++;
            }
        }

        /// <summary>
        /// A null header is ignored. Hiding sets the width to 0. Showing leaves a column with a
        /// non-zero width as it is, so a width set by the user survives; a column at width 0 is
        /// sized to its header and then given Math.Max(50, width + 10).
        /// </summary>
        private void SetColumnVisibility(bool isVisible, ColumnHeader header)
        {
            if (header == null)
            {
                return;
            }

            if (isVisible)
            {
                if (header.Width != 0)
                {
                    return;
                }

                header.AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);
                header.Width = Math.Max(50, header.Width + 10);
            }
            else
            {
                header.Width = 0;
            }
        }

        /// <summary>
        /// Returns the first header whose text equals searchedText exactly and case-sensitively, or
        /// null when none matches.
        /// </summary>
        private ColumnHeader GetColumnHeader(ListView.ColumnHeaderCollection columns, string searchedText)
        {
            return columns.OfType<ColumnHeader>().FirstOrDefault(x => x.Text.Equals(searchedText));
        }

        /// <summary>
        /// Sorts the List
        /// </summary>
        /// <remarks>
        /// Only if the sorted column has changed the sorting should be updated!!!
        /// </remarks>
        private void SortListView()
        {
            // The list is sorted again only when the current sort column is ip, subnetmask,
            // gateway, modus, argee or beep. For any other sort column, including the initial 99,
            // the rows keep their current order.
            if (
                _listViewColumnSorter.SortColumn == _columns["ip"].Id ||
                _listViewColumnSorter.SortColumn == _columns["subnetmask"].Id ||
                _listViewColumnSorter.SortColumn == _columns["gateway"].Id ||
                _listViewColumnSorter.SortColumn == _columns["modus"].Id ||
                _listViewColumnSorter.SortColumn == _columns["argee"].Id ||
                _listViewColumnSorter.SortColumn == _columns["beep"].Id
                )
            {
                _listView.Sort();
            }
        }

        /// <summary>
        /// Builds one line per row, with each cell trimmed and followed by a tab, so every line
        /// ends with a tab before the line break. Columns hidden at width 0 are still part of
        /// Columns and are copied too.
        /// </summary>
        private string GetAllRowsForClipboard()
        {
            var allRows = new StringBuilder();
            var copyRow = new StringBuilder();

            for (var row = 0; row <= _listView.Items.Count - 1; row++)
            {
                for (var col = 0; col <= _listView.Columns.Count - 1; col++)
                {
                    copyRow.Append(_listView.Items[row].SubItems[col].Text.Trim() + "\t");
                }

                allRows.AppendLine(copyRow.ToString());
                copyRow.Clear();
            }

            return allRows.ToString();
        }

        /// <summary>
        /// Same format as GetAllRowsForClipboard, but only selected rows are included, in list
        /// order rather than selection order.
        /// </summary>
        private string GetSelectedRowForClipboard()
        {
            var selectedRow = new StringBuilder();
            var copyRow = new StringBuilder();

            for (var row = 0; row <= _listView.Items.Count - 1; row++)
            {
                if (_listView.Items[row].Selected)
                {
                    for (var col = 0; col <= _listView.Columns.Count - 1; col++)
                    {
                        copyRow.Append(_listView.Items[row].SubItems[col].Text.Trim() + "\t");
                    }

                    selectedRow.AppendLine(copyRow.ToString());
                    copyRow.Clear();
                }
            }

            return selectedRow.ToString();
        }

        /// <summary>
        /// Joins the IP cells of the selected rows. A line break follows every address only when
        /// more than one row is selected, so a single address is copied without a line break, while
        /// three addresses each get one, including the last.
        /// </summary>
        private string GetIpsForClipboard()
        {
            var allIps = new StringBuilder();

            foreach (ListViewItem item in _listView.SelectedItems)
            {
                allIps.Append(item.SubItems[_columns["ip"].Id].Text);
                allIps.Append(_listView.SelectedItems.Count > 1 ? Environment.NewLine : "");
            }

            return allIps.ToString();
        }

        /// <summary>
        /// Same rule as GetIpsForClipboard, applied to the MAC cells.
        /// </summary>
        private string GetMacAddressesForClipboard()
        {
            var allValues = "";

            foreach (ListViewItem item in _listView.SelectedItems)
            {
                allValues = allValues + item.SubItems[_columns["mac"].Id].Text;
                allValues = allValues + (_listView.SelectedItems.Count > 1 ? Environment.NewLine : "");
            }

            return allValues;
        }

        /// <summary>
        /// Switches the key words running, supported and locked in every ARGEE cell between English
        /// and German to match the current language, using the translations from _ipatHelpers.
        /// </summary>
        private void UpdateArgeeColumnTexts()
        {
            foreach (ListViewItem item in _listView.Items)
            {
                var keys = new List<string>();
                keys.Add("running");
                keys.Add("supported");
                keys.Add("locked");
                foreach (var key in keys)
                {
                    // For German, the English key words are translated into German text; for any
                    // other language, the German text is turned back into the English keys. The
                    // Replace calls work on substrings, so a key that appears inside other text is
                    // replaced too.
                    if (_ipatHelpers._languageId == (int)LanguageIds.German)
                    {
                        // Translate the English key words into German.
                        item.SubItems[_columns["argee"].Id].Text = item.SubItems[_columns["argee"].Id].Text.Replace(key, _ipatHelpers.GetTranslation(key, (int)LanguageIds.German));
                    }
                    else
                    {
                        // Turn the German text back into the English key words.
                        item.SubItems[_columns["argee"].Id].Text = item.SubItems[_columns["argee"].Id].Text.Replace(_ipatHelpers.GetTranslation(key, (int)LanguageIds.German), key);
                    }
                }
            }
        }

        /// <summary>
        /// Does the same as UpdateArgeeColumnTexts for the BEEP column, where supported is the only
        /// key word.
        /// </summary>
        private void UpdateBeepColumnTexts()
        {
            foreach (ListViewItem item in _listView.Items)
            {
                var keys = new List<string>();
                keys.Add("supported");
                foreach (var key in keys)
                {
                    // When German is active, the English key is replaced by its German
                    // translation; otherwise the German text is replaced back by the English key.
                    if (_ipatHelpers._languageId == (int)LanguageIds.German)
                    {
                        // Translate the English key words into German.
                        item.SubItems[_columns["beep"].Id].Text = item.SubItems[_columns["beep"].Id].Text.Replace(key, _ipatHelpers.GetTranslation(key, (int)LanguageIds.German));
                    }
                    else
                    {
                        // Turn the German text back into the English key words.
                        item.SubItems[_columns["beep"].Id].Text = item.SubItems[_columns["beep"].Id].Text.Replace(_ipatHelpers.GetTranslation(key, (int)LanguageIds.German), key);
                    }
                }
            }
        }
    }
}
