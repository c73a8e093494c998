/*
 * A dialog that lists the network adapters that are up and have a usable non-IPv6, non-loopback
 * address, and lets the user pick one of them plus a DHCP lease time. On load, InitAdapterList
 * fills the combo box and _ipCollectionList in step, so the same index picks an entry in both, and
 * saved settings then restore the previous choices. LeaseTime is kept current by the text box
 * handler and the infinite checkbox handler, with uint.MaxValue standing for infinite. Writing
 * copies the chosen IP into AdapterDhcp, saves the settings, sets StartDhcpServer to true and
 * closes, while cancel closes with it false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows.Forms;
using Brarivik.ServiceTool.Properties;
using log4net;
namespace Brarivik.ServiceTool
{
	public class DhcpForm : System.Windows.Forms.Form
	{
		private IpatHelpers _ipathelpers;
		private static ILog _log = LogManager.GetLogger(typeof(DhcpForm));

		/// <summary>
		/// Value used for an infinite lease; the checkbox handler writes it into LeaseTime and uses
		/// its text as the fallback.
		/// </summary>
		private uint _infiniteLeaseTime = uint.MaxValue;
		public bool StartDhcpServer { get; set; }

		/// <summary>
		/// Overwritten with the chosen adapter's IP only on a successful write.
		/// </summary>
		public string AdapterDhcp = "192.168.1.1";

		/// <summary>
		/// Updated by the text box and checkbox handlers, and saved as DHCP_PoolLeaseTime on write.
		/// </summary>
		public uint LeaseTime { get; private set; } = uint.MaxValue;
		public System.Windows.Forms.ListView ListView;
		/// <summary>
		/// Holds one IP per combo box item, at the same index, so SelectedIndex can be used to look
		/// up the address.
		/// </summary>
		private List<string> _ipCollectionList = new List<string>();
		/// <summary>
		/// Holds the text box contents while the infinite checkbox is ticked, so they can be put
		/// back when it is unticked.
		/// </summary>
		private string _savedLeaseTimeString;

		private System.ComponentModel.IContainer components;
		internal System.Windows.Forms.StatusStrip StatusBar;
		internal System.Windows.Forms.ToolStripStatusLabel ToolStripStatusLabel_Info;
		internal System.Windows.Forms.GroupBox GroupBox1;
		internal System.Windows.Forms.TextBox TextBox_LeaseTime;
		internal System.Windows.Forms.Label Label_LeaseTime;
		internal System.Windows.Forms.ComboBox ComboBox_Adapter;
		internal System.Windows.Forms.Label Label_Adapter;
		internal System.Windows.Forms.Button Button_Cancel;
		internal System.Windows.Forms.Button Button_WriteToDevice;
		private System.Windows.Forms.CheckBox checkBox_LeaseTimeInfinite;
		private System.Windows.Forms.GroupBox groupBox_HelpText;
		private System.Windows.Forms.Label label_HelpText;
		private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel_HelpText;

		#region "Init"
		public DhcpForm()
		{
			Load += new System.EventHandler(this.DhcpForm_Load);
			InitializeComponent();
			_ipathelpers = IpatHelpers.HelpersInstance;
			_savedLeaseTimeString = _infiniteLeaseTime.ToString();
		}
		#endregion

		#region "Events"
		private void ButtonCancel_Click(object sender, EventArgs e)
		{
			ButtonCancelClick();
		}

		public void ButtonCancelClick()
		{
			StartDhcpServer = false;
			Close();
		}

		public void InitLang()
		{
			Label_Adapter.Text = _ipathelpers.GetTranslation("Network adapter");
			Label_LeaseTime.Text = _ipathelpers.GetTranslation("Lease Time (s)");
			this.Text = _ipathelpers.GetTranslation("DHCP server settings");
			Button_WriteToDevice.Text = _ipathelpers.GetTranslation("Start DHCP");
			Button_Cancel.Text = _ipathelpers.GetTranslation("Cancel");
			GroupBox1.Text = _ipathelpers.GetTranslation("DHCP settings");
			checkBox_LeaseTimeInfinite.Text = _ipathelpers.GetTranslation("Set Lease Time to infinite.");
			groupBox_HelpText.Text = _ipathelpers.GetTranslation("How to use the DHCP feature");
			label_HelpText.Text = "- " + _ipathelpers.GetTranslation("Select network adapter.") + Environment.NewLine +
				"- " + _ipathelpers.GetTranslation("Set Lease Time.") + Environment.NewLine +
				"- " + _ipathelpers.GetTranslation("Start DHCP feature.") + Environment.NewLine +
				"- " + _ipathelpers.GetTranslation("Wait for devices to be found.");
		}




		private void DhcpForm_Load(object sender, EventArgs e)
		{
			DhcpFormLoad();
		}

		/// <summary>
		/// Languages and the adapter list must be loaded before any saved index can be applied,
		/// because that index is checked against the number of items.
		/// </summary>
		public void DhcpFormLoad()
		{
			InitLang();
			// Init combobox values
			InitAdapterList();

			//Check if network adapters exist
			if (!_ipCollectionList.Any())
			{
				NoNetworkAdaptersAvailable();
				return;
			}

			Button_WriteToDevice.Enabled = true;
			ComboBox_Adapter.Enabled = true;
			checkBox_LeaseTimeInfinite.Enabled = true;
			// Restores the saved adapter index only if it is within the list. With 3 items, a
			// saved index of 2 is kept but a saved 5 falls back to 0.
			StatusBar.Items["ToolStripStatusLabel_Info"].Text = "";
			// Set form values
			ComboBox_Adapter.SelectedIndex =
				(ComboBox_Adapter.Items.Count - 1 >= Settings.Default.DHCP_AdapterIndex)
				? Settings.Default.DHCP_AdapterIndex : 0;
			LeaseTime = Settings.Default.DHCP_PoolLeaseTime;
			// Setting Checked can fire CheckedChanged. When it is set to true, the handler saves
			// the current text box text (empty at this point) and sets LeaseTime to uint.MaxValue.
			checkBox_LeaseTimeInfinite.Checked = Settings.Default.DHCP_LeaseTimePermanent;
			TextBox_LeaseTime.Enabled = !checkBox_LeaseTimeInfinite.Checked;
			if (!checkBox_LeaseTimeInfinite.Checked)
			{
				// Setting Text fires TextChanged, which checks the value again and writes it into
				// LeaseTime.
				TextBox_LeaseTime.Text = Settings.Default.DHCP_PoolLeaseTime.ToString();
			}
			ActiveControl = ComboBox_Adapter;
		}

		/// <summary>
		/// Disables every input so that the write path cannot index into the empty
		/// _ipCollectionList.
		/// </summary>
		private void NoNetworkAdaptersAvailable()
		{
			Button_WriteToDevice.Enabled = false;
			ComboBox_Adapter.Items.Clear();
			ComboBox_Adapter.Text = "";
			ComboBox_Adapter.Enabled = false;
			TextBox_LeaseTime.Text = "";
			TextBox_LeaseTime.Enabled = false;
			checkBox_LeaseTimeInfinite.Enabled = false;
			StatusBar.Items["ToolStripStatusLabel_Info"].Text = _ipathelpers.GetTranslation("There are no suitable network adapters");
		}

		private void Button_WriteToDevice_Click(object sender, EventArgs e)
		{
			ButtonWriteToDeviceClick();
		}

		public void ButtonWriteToDeviceClick()
		{
			try
			{
				//BEIM SCHREIBEN DIE DEFAULT WERTE ÜBER NEUERN
				AdapterDhcp = _ipCollectionList[ComboBox_Adapter.SelectedIndex];
				// All three settings are saved together, so the next load restores adapter, lease
				// time and the infinite flag as a set.
				Settings.Default.DHCP_AdapterIndex = ComboBox_Adapter.SelectedIndex;
				Settings.Default.DHCP_PoolLeaseTime = this.LeaseTime;
				Settings.Default.DHCP_LeaseTimePermanent = checkBox_LeaseTimeInfinite.Checked;
				Settings.Default.Save();

				_log.Debug("Selected network adapter:");
				_log.Debug("f1.AdapterDHCP = " + _ipCollectionList[ComboBox_Adapter.SelectedIndex] + ", index = " + ComboBox_Adapter.SelectedIndex);
				_log.Debug("f1.poolLeaseTime = " + TextBox_LeaseTime.Text);

				StartDhcpServer = true;

				Close();
			}
			catch
			{
				// Any exception from the steps above, including a SelectedIndex of -1, leaves the
				// form open and shows this message.
				StatusBar.Items["ToolStripStatusLabel_Info"].Text = _ipathelpers.GetTranslation("The Lease Time value is not valid.");
			}
		}

		public string GetSelectedNetworkAdapterIp()
		{
			return _ipCollectionList[ComboBox_Adapter.SelectedIndex];
		}

		/// <summary>
		/// Keeps at most one address per adapter. Within an adapter, the first non-IPv6 address
		/// that passes all checks is added and the loop breaks. Addresses that fail the checks are
		/// skipped and the search goes on.
		/// </summary>
		private void InitAdapterList()
		{
			var adapterList = NetworkInterface.GetAllNetworkInterfaces();
			ComboBox_Adapter.Items.Clear();
			_ipCollectionList.Clear();

			foreach (NetworkInterface n in adapterList)
			{
				var p = n.GetIPProperties();
				_log.Debug("");
				_log.Debug("Found network adapter: " + n.Description + ", " + n.NetworkInterfaceType + ", " + p.UnicastAddresses.Count);

				for (int i = 0; i <= p.UnicastAddresses.Count - 1; i++)
				{
					if (p.UnicastAddresses[i].Address.AddressFamily
																  != AddressFamily.InterNetworkV6 &&
						System.Net.IPAddress.TryParse(p.UnicastAddresses[i].Address.ToString(), out _))
					{
						var ip = p.UnicastAddresses[i].Address.ToString();
						_log.Debug("Found network adapter with IP: " + n.Description + ", " + n.NetworkInterfaceType + ", " + ip + ", " + p.UnicastAddresses.Count);
						if (n.OperationalStatus == OperationalStatus.Up & !string.IsNullOrEmpty(ip) & ip != "127.0.0.1")
						{
							ComboBox_Adapter.Items.Add(n.Name + " (IP = " + ip + ")");
							_ipCollectionList.Add(ip);
							_log.Debug("Added network adapter to Combo box: " + n.Description + ", " + n.NetworkInterfaceType + ", " + ip + ", " + p.UnicastAddresses.Count);
							break;
						}
					}
				}
			}
			if (ComboBox_Adapter.Items.Count > 0)
			{
				ComboBox_Adapter.SelectedIndex = 0;
			}
		}

		private void TextBox_LeaseTime_TextChanged(object sender, EventArgs e)
		{
			TextBoxLeaseTimeTextChanged();
		}

		public void TextBoxLeaseTimeTextChanged()
		{
			// While the lease is infinite, text changes are ignored; this covers the handler
			// clearing the box itself. Because & binds tighter than &&, both Convert calls run
			// only after TryParse has succeeded. The value must lie between 0 and uint.MaxValue,
			// so "4294967296" and "-1" are both rejected and the write button is disabled.
			if (!checkBox_LeaseTimeInfinite.Checked)
			{
				//Check if a valid number is entered
				bool isValid = (long.TryParse(TextBox_LeaseTime.Text, out _)
												&& Convert.ToInt64(TextBox_LeaseTime.Text) >= 0
												& Convert.ToInt64(TextBox_LeaseTime.Text) <= uint.MaxValue);
				Button_WriteToDevice.Enabled = isValid;
				if (isValid)
				{
					// Item 0 is the only status label, the same one that the other methods look up
					// by name.
					StatusBar.Items[0].Text = "";
					//save value
					LeaseTime = Convert.ToUInt32(TextBox_LeaseTime.Text);
				}
				else
				{
					StatusBar.Items[0].Text = _ipathelpers.GetTranslation("Invalid Lease Time");
				}
			}
		}

		/// <summary>
		/// KeyPreview is on, so these keys reach the form even when a child control has focus.
		/// </summary>
		private void DhcpForm_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				ButtonCancelClick();
			}
			else if (e.KeyCode == Keys.Return)
			{
				ButtonWriteToDeviceClick();
			}
		}

		private void checkBox_LeaseTimeInfinite_CheckedChanged(object sender, EventArgs e)
		{
			if (checkBox_LeaseTimeInfinite.Checked)
			{
				// The text is saved before the box is cleared. Clearing it fires TextChanged, but
				// that handler does nothing while the box is ticked.
				_savedLeaseTimeString = TextBox_LeaseTime.Text;
				TextBox_LeaseTime.Enabled = false;
				LeaseTime = _infiniteLeaseTime;
				StatusBar.Items[0].Text = "";
				TextBox_LeaseTime.Text = "";
				Button_WriteToDevice.Enabled = true;
			}
			else
			{
				try
				{
					// If the saved text is not a valid uint, for example the empty string saved
					// during load, Convert throws. The catch then falls back to the uint.MaxValue
					// text.
					TextBox_LeaseTime.Text = _savedLeaseTimeString;
					LeaseTime = Convert.ToUInt32(TextBox_LeaseTime.Text);
				}
				catch
				{
					TextBox_LeaseTime.Text = _infiniteLeaseTime.ToString();
					LeaseTime = _infiniteLeaseTime;
				}
				// The saved text is cleared once it has been used, so the next tick saves fresh
				// contents.
				_savedLeaseTimeString = "";
				TextBox_LeaseTime.Enabled = true;
			}
		}
		#endregion

		#region "Designer"
		/// <summary>
		/// Disposes the designer component container before the base form cleans up.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer-built layout. It also wires Load, KeyDown, the button clicks, TextChanged and
		/// CheckedChanged, and sets the Accept and Cancel buttons.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DhcpForm));
			this.StatusBar = new System.Windows.Forms.StatusStrip();
			this.ToolStripStatusLabel_Info = new System.Windows.Forms.ToolStripStatusLabel();
			this.GroupBox1 = new System.Windows.Forms.GroupBox();
			this.checkBox_LeaseTimeInfinite = new System.Windows.Forms.CheckBox();
			this.TextBox_LeaseTime = new System.Windows.Forms.TextBox();
			this.Label_LeaseTime = new System.Windows.Forms.Label();
			this.ComboBox_Adapter = new System.Windows.Forms.ComboBox();
			this.Label_Adapter = new System.Windows.Forms.Label();
			this.Button_Cancel = new System.Windows.Forms.Button();
			this.Button_WriteToDevice = new System.Windows.Forms.Button();
			this.groupBox_HelpText = new System.Windows.Forms.GroupBox();
			this.flowLayoutPanel_HelpText = new System.Windows.Forms.FlowLayoutPanel();
			this.label_HelpText = new System.Windows.Forms.Label();
			this.StatusBar.SuspendLayout();
			this.GroupBox1.SuspendLayout();
			this.groupBox_HelpText.SuspendLayout();
			this.flowLayoutPanel_HelpText.SuspendLayout();
			this.SuspendLayout();
			// 
			// StatusBar
			// 
			this.StatusBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.ToolStripStatusLabel_Info });
			this.StatusBar.Location = new System.Drawing.Point(0, 290);
			this.StatusBar.Name = "StatusBar";
			this.StatusBar.Size = new System.Drawing.Size(366, 22);
			this.StatusBar.SizingGrip = false;
			this.StatusBar.TabIndex = 12;
			this.StatusBar.Text = "StatusStrip1";
			// 
			// ToolStripStatusLabel_Info
			// 
			this.ToolStripStatusLabel_Info.BackColor = System.Drawing.Color.Transparent;
			this.ToolStripStatusLabel_Info.ForeColor = System.Drawing.Color.Red;
			this.ToolStripStatusLabel_Info.Name = "ToolStripStatusLabel_Info";
			this.ToolStripStatusLabel_Info.Size = new System.Drawing.Size(0, 17);
			// 
			// GroupBox1
			// 
			this.GroupBox1.Controls.Add(this.checkBox_LeaseTimeInfinite);
			this.GroupBox1.Controls.Add(this.TextBox_LeaseTime);
			this.GroupBox1.Controls.Add(this.Label_LeaseTime);
			this.GroupBox1.Controls.Add(this.ComboBox_Adapter);
			this.GroupBox1.Controls.Add(this.Label_Adapter);
			this.GroupBox1.Location = new System.Drawing.Point(13, 108);
			this.GroupBox1.Name = "GroupBox1";
			this.GroupBox1.Size = new System.Drawing.Size(344, 123);
			this.GroupBox1.TabIndex = 11;
			this.GroupBox1.TabStop = false;
			this.GroupBox1.Text = "IP Properties";
			// 
			// checkBox_LeaseTimeInfinite
			// 
			this.checkBox_LeaseTimeInfinite.AutoSize = true;
			this.checkBox_LeaseTimeInfinite.Location = new System.Drawing.Point(133, 87);
			this.checkBox_LeaseTimeInfinite.Name = "checkBox_LeaseTimeInfinite";
			this.checkBox_LeaseTimeInfinite.Size = new System.Drawing.Size(135, 17);
			this.checkBox_LeaseTimeInfinite.TabIndex = 18;
			this.checkBox_LeaseTimeInfinite.Text = "[LeaseTimePermanent]";
			this.checkBox_LeaseTimeInfinite.UseVisualStyleBackColor = true;
			this.checkBox_LeaseTimeInfinite.CheckedChanged += new System.EventHandler(this.checkBox_LeaseTimeInfinite_CheckedChanged);
			// 
			// TextBox_LeaseTime
			// 
			this.TextBox_LeaseTime.Location = new System.Drawing.Point(13, 87);
			this.TextBox_LeaseTime.Name = "TextBox_LeaseTime";
			this.TextBox_LeaseTime.Size = new System.Drawing.Size(100, 20);
			this.TextBox_LeaseTime.TabIndex = 2;
			this.TextBox_LeaseTime.TextChanged += new System.EventHandler(this.TextBox_LeaseTime_TextChanged);
			// 
			// Label_LeaseTime
			// 
			this.Label_LeaseTime.AutoSize = true;
			this.Label_LeaseTime.Location = new System.Drawing.Point(10, 71);
			this.Label_LeaseTime.Name = "Label_LeaseTime";
			this.Label_LeaseTime.Size = new System.Drawing.Size(91, 13);
			this.Label_LeaseTime.TabIndex = 17;
			this.Label_LeaseTime.Text = "Label_LeaseTime";
			// 
			// ComboBox_Adapter
			// 
			this.ComboBox_Adapter.FormattingEnabled = true;
			this.ComboBox_Adapter.Location = new System.Drawing.Point(15, 38);
			this.ComboBox_Adapter.Name = "ComboBox_Adapter";
			this.ComboBox_Adapter.Size = new System.Drawing.Size(312, 21);
			this.ComboBox_Adapter.TabIndex = 1;
			// 
			// Label_Adapter
			// 
			this.Label_Adapter.AutoSize = true;
			this.Label_Adapter.Location = new System.Drawing.Point(12, 22);
			this.Label_Adapter.Name = "Label_Adapter";
			this.Label_Adapter.Size = new System.Drawing.Size(76, 13);
			this.Label_Adapter.TabIndex = 7;
			this.Label_Adapter.Text = "Label_Adapter";
			// 
			// Button_Cancel
			// 
			this.Button_Cancel.BackColor = System.Drawing.SystemColors.Control;
			this.Button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Button_Cancel.Location = new System.Drawing.Point(204, 247);
			this.Button_Cancel.Name = "Button_Cancel";
			this.Button_Cancel.Size = new System.Drawing.Size(100, 24);
			this.Button_Cancel.TabIndex = 4;
			this.Button_Cancel.Text = "Cancel";
			this.Button_Cancel.UseVisualStyleBackColor = true;
			this.Button_Cancel.Click += new System.EventHandler(this.ButtonCancel_Click);
			// 
			// Button_WriteToDevice
			// 
			this.Button_WriteToDevice.BackColor = System.Drawing.SystemColors.Control;
			this.Button_WriteToDevice.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.Button_WriteToDevice.Location = new System.Drawing.Point(56, 247);
			this.Button_WriteToDevice.Name = "Button_WriteToDevice";
			this.Button_WriteToDevice.Size = new System.Drawing.Size(100, 24);
			this.Button_WriteToDevice.TabIndex = 3;
			this.Button_WriteToDevice.Text = "Write to device";
			this.Button_WriteToDevice.UseVisualStyleBackColor = true;
			this.Button_WriteToDevice.Click += new System.EventHandler(this.Button_WriteToDevice_Click);
			// 
			// groupBox_HelpText
			// 
			this.groupBox_HelpText.Controls.Add(this.flowLayoutPanel_HelpText);
			this.groupBox_HelpText.Location = new System.Drawing.Point(10, 12);
			this.groupBox_HelpText.Name = "groupBox_HelpText";
			this.groupBox_HelpText.Size = new System.Drawing.Size(347, 85);
			this.groupBox_HelpText.TabIndex = 13;
			this.groupBox_HelpText.TabStop = false;
			this.groupBox_HelpText.Text = "[Help]";
			// 
			// flowLayoutPanel_HelpText
			// 
			this.flowLayoutPanel_HelpText.Controls.Add(this.label_HelpText);
			this.flowLayoutPanel_HelpText.Dock = System.Windows.Forms.DockStyle.Fill;
			this.flowLayoutPanel_HelpText.Location = new System.Drawing.Point(3, 16);
			this.flowLayoutPanel_HelpText.Name = "flowLayoutPanel_HelpText";
			this.flowLayoutPanel_HelpText.Size = new System.Drawing.Size(341, 66);
			this.flowLayoutPanel_HelpText.TabIndex = 0;
			// 
			// label_HelpText
			// 
			this.label_HelpText.AutoSize = true;
			this.flowLayoutPanel_HelpText.SetFlowBreak(this.label_HelpText, true);
			this.label_HelpText.Location = new System.Drawing.Point(3, 0);
			this.label_HelpText.Name = "label_HelpText";
			this.label_HelpText.Size = new System.Drawing.Size(64, 13);
			this.label_HelpText.TabIndex = 0;
			this.label_HelpText.Text = "[Help text...]";
			// 
			// DhcpForm
			// 
			this.AcceptButton = this.Button_WriteToDevice;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.Button_Cancel;
			this.ClientSize = new System.Drawing.Size(366, 312);
			this.Controls.Add(this.groupBox_HelpText);
			this.Controls.Add(this.StatusBar);
			this.Controls.Add(this.GroupBox1);
			this.Controls.Add(this.Button_Cancel);
			this.Controls.Add(this.Button_WriteToDevice);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DhcpForm";
			this.Text = "DhcpForm";
			this.Load += new System.EventHandler(this.DhcpForm_Load);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DhcpForm_KeyDown);
			this.StatusBar.ResumeLayout(false);
			this.StatusBar.PerformLayout();
			this.GroupBox1.ResumeLayout(false);
			this.GroupBox1.PerformLayout();
			this.groupBox_HelpText.ResumeLayout(false);
			this.flowLayoutPanel_HelpText.ResumeLayout(false);
			this.flowLayoutPanel_HelpText.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
