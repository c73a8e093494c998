// Stand-in for the maker's ARGEE program download tool: writes a program file (or an empty
// program, which deletes it) into the listed devices.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows.Forms;

namespace Brarivik.Argee.ProgramDownload
{
    public class ArgeeDownloadDevice
    {
        public PhysicalAddress MacAddress { get; set; }
        public IPAddress IpAddress { get; set; }
        public Brarivik.Argee.ArgeeCommunication ArgeeCommunication { get; set; }
    }

    public class ArgeeProgramDownloadForm : Form
    {
        private readonly List<ArgeeDownloadDevice> _devices;
        private readonly DownloadMode _mode;
        private readonly ListView _listView;
        private readonly TextBox _textBoxProgramFile;
        private readonly Button _buttonStart;
        private readonly Label _labelMessage;

        public ArgeeProgramDownloadForm(List<ArgeeDownloadDevice> devices, DownloadMode mode)
        {
            _devices = devices;
            _mode = mode;

            Text = mode == DownloadMode.LoadProgram ? "Load ARGEE program" : "Overwrite ARGEE program";
            ClientSize = new Size(460, 320);
            StartPosition = FormStartPosition.CenterParent;

            _listView = new ListView
            {
                Name = "listView_Devices",
                View = View.Details,
                FullRowSelect = true,
                Location = new Point(12, 12),
                Size = new Size(436, 180),
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right
            };
            _listView.Columns.Add("IP address", 120);
            _listView.Columns.Add("MAC address", 150);
            _listView.Columns.Add("Result", 140);
            foreach (var device in devices)
            {
                _listView.Items.Add(new ListViewItem(new[] { device.IpAddress.ToString(), device.MacAddress.ToString(), "" }));
            }

            _textBoxProgramFile = new TextBox
            {
                Name = "textBox_ProgramFile",
                Location = new Point(12, 202),
                Size = new Size(396, 24),
                Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                Visible = mode == DownloadMode.LoadProgram
            };
            _textBoxProgramFile.TextChanged += (s, e) => _buttonStart.Enabled = _textBoxProgramFile.Text.Length > 0;

            var buttonBrowse = new Button
            {
                Name = "button_Browse",
                Text = "...",
                Location = new Point(414, 201),
                Size = new Size(34, 24),
                Anchor = AnchorStyles.Bottom | AnchorStyles.Right,
                Visible = mode == DownloadMode.LoadProgram
            };
            buttonBrowse.Click += ButtonBrowse_Click;

            _labelMessage = new Label
            {
                Name = "label_Message",
                Location = new Point(12, 236),
                Size = new Size(436, 36),
                ForeColor = Color.Red,
                Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right
            };

            _buttonStart = new Button
            {
                Name = "button_Start",
                Text = "Start",
                Location = new Point(12, 280),
                Size = new Size(100, 28),
                Anchor = AnchorStyles.Bottom | AnchorStyles.Left,
                Enabled = mode == DownloadMode.OverwriteProgram
            };
            _buttonStart.Click += ButtonStart_Click;

            var buttonClose = new Button
            {
                Name = "button_Close",
                Text = "Close",
                Location = new Point(348, 280),
                Size = new Size(100, 28),
                Anchor = AnchorStyles.Bottom | AnchorStyles.Right
            };
            buttonClose.Click += (s, e) =>
            {
                DialogResult = DialogResult.OK;
                Close();
            };

            Controls.AddRange(new Control[] { _listView, _textBoxProgramFile, buttonBrowse, _labelMessage, _buttonStart, buttonClose });
        }

        /// <summary>
        /// Whether each device took the program, by MAC; filled by Start.
        /// </summary>
        public Dictionary<PhysicalAddress, bool> Results { get; } = new Dictionary<PhysicalAddress, bool>();

        private void ButtonBrowse_Click(object sender, System.EventArgs e)
        {
            using (var dialog = new OpenFileDialog())
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    _textBoxProgramFile.Text = dialog.FileName;
                }
            }
        }

        private void ButtonStart_Click(object sender, System.EventArgs e)
        {
            _labelMessage.Text = "";
            byte[] program = new byte[0];
            if (_mode == DownloadMode.LoadProgram)
            {
                try
                {
                    program = File.ReadAllBytes(_textBoxProgramFile.Text);
                }
                catch (Exception ex)
                {
                    _labelMessage.Text = "Cannot read the program file: " + ex.Message;
                    return;
                }
            }

            Results.Clear();
            Cursor = Cursors.WaitCursor;
            for (int i = 0; i < _devices.Count; i++)
            {
                var device = _devices[i];
                bool ok = device.ArgeeCommunication.WriteProgram(device.MacAddress, device.IpAddress, program);
                Results[device.MacAddress] = ok;
                _listView.Items[i].SubItems[2].Text = ok ? "OK" : "failed";
                _listView.Update();
            }
            Cursor = Cursors.Default;
        }
    }
}
