// Stand-in for the maker's EtherNet/IP configuration tool: lists the devices and asks each one
// whether its EtherNet/IP configuration can be changed.
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;
using Brarivik.Protocols.EthernetIp;

namespace Brarivik.EthernetIpTool
{
    public class EipToolUI : Form
    {
        private readonly List<IPAddress> _ipAddresses;
        private readonly bool _german;
        private readonly ListView _listView;
        private readonly Button _buttonCheck;

        /// <summary>
        /// language is "de" or "en"; plcConnectionText is empty or a caution shown in red.
        /// </summary>
        public EipToolUI(List<IPAddress> ipAddresses, string language, string plcConnectionText)
        {
            _ipAddresses = ipAddresses;
            _german = language == "de";

            Text = _german ? "EtherNet/IP-Konfiguration" : "EtherNet/IP configuration";
            ClientSize = new Size(420, 300);
            StartPosition = FormStartPosition.CenterParent;

            bool caution = !string.IsNullOrEmpty(plcConnectionText);
            var labelCaution = new Label
            {
                Name = "label_Caution",
                Text = plcConnectionText,
                ForeColor = Color.Red,
                Location = new Point(12, 10),
                Size = new Size(396, 20),
                Visible = caution
            };

            _listView = new ListView
            {
                Name = "listView_Devices",
                View = View.Details,
                FullRowSelect = true,
                Location = new Point(12, caution ? 36 : 12),
                Size = new Size(396, caution ? 212 : 236),
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right
            };
            _listView.Columns.Add(_german ? "IP-Adresse" : "IP address", 140);
            _listView.Columns.Add(_german ? "Konfiguration änderbar" : "Configuration changeable", 230);
            foreach (var ip in ipAddresses)
            {
                _listView.Items.Add(new ListViewItem(new[] { ip.ToString(), "" }));
            }

            _buttonCheck = new Button
            {
                Name = "button_Check",
                Text = _german ? "Prüfen" : "Check",
                Location = new Point(12, 260),
                Size = new Size(100, 28),
                Anchor = AnchorStyles.Bottom | AnchorStyles.Left
            };
            _buttonCheck.Click += ButtonCheck_Click;

            var buttonClose = new Button
            {
                Name = "button_Close",
                Text = _german ? "Schließen" : "Close",
                Location = new Point(308, 260),
                Size = new Size(100, 28),
                Anchor = AnchorStyles.Bottom | AnchorStyles.Right
            };
            buttonClose.Click += (s, e) => Close();

            Controls.AddRange(new Control[] { labelCaution, _listView, _buttonCheck, buttonClose });
        }

        private async void ButtonCheck_Click(object sender, System.EventArgs e)
        {
            _buttonCheck.Enabled = false;
            var eip = new EipCommunication();
            for (int i = 0; i < _ipAddresses.Count; i++)
            {
                var item = _listView.Items[i];
                item.SubItems[1].Text = "...";
                var ip = _ipAddresses[i];
                bool supported = await Task.Run(() => eip.SupportsEthernetIpConfiguration(ip));
                item.SubItems[1].Text = supported ? (_german ? "ja" : "yes") : (_german ? "nein" : "no");
            }
            _buttonCheck.Enabled = true;
        }
    }
}
