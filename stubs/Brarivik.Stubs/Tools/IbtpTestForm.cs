// Stand-in for the maker's IBTP test form: asks one device for its IBTP answer and shows it.
using System.Drawing;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows.Forms;

namespace Brarivik.Protocols.Ibtp
{
    public class IbtpTestForm : Form
    {
        private readonly PhysicalAddress _mac;
        private readonly IPAddress _ip;
        private readonly IbtpCommunication _ibtpCommunication;
        private readonly TextBox _textBoxAnswer;

        public IbtpTestForm(PhysicalAddress mac, IPAddress ip, IbtpCommunication ibtpCommunication)
        {
            _mac = mac;
            _ip = ip;
            _ibtpCommunication = ibtpCommunication;

            Text = "IBTP test";
            ClientSize = new Size(380, 260);

            var labelDevice = new Label
            {
                Name = "label_Device",
                Text = "MAC: " + mac + "    IP: " + ip,
                Location = new Point(12, 12),
                Size = new Size(356, 20)
            };

            var buttonSend = new Button
            {
                Name = "button_SendRequest",
                Text = "Send request",
                Location = new Point(12, 38),
                Size = new Size(120, 28)
            };
            buttonSend.Click += ButtonSend_Click;

            _textBoxAnswer = new TextBox
            {
                Name = "textBox_Answer",
                Multiline = true,
                ReadOnly = true,
                ScrollBars = ScrollBars.Vertical,
                Location = new Point(12, 74),
                Size = new Size(356, 140),
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right
            };

            var buttonClose = new Button
            {
                Name = "button_Close",
                Text = "Close",
                Location = new Point(268, 222),
                Size = new Size(100, 28),
                Anchor = AnchorStyles.Bottom | AnchorStyles.Right
            };
            buttonClose.Click += (s, e) => Close();

            Controls.AddRange(new Control[] { labelDevice, buttonSend, _textBoxAnswer, buttonClose });
            FormClosed += (s, e) => _ibtpCommunication.FoundNewIbtpDeviceEventHandler -= FoundNewIbtpDevice;
        }

        private void ButtonSend_Click(object sender, System.EventArgs e)
        {
            // Removing first keeps a single subscription however often the button is pressed.
            _ibtpCommunication.FoundNewIbtpDeviceEventHandler -= FoundNewIbtpDevice;
            _ibtpCommunication.FoundNewIbtpDeviceEventHandler += FoundNewIbtpDevice;
            _textBoxAnswer.Text = "";
            _ibtpCommunication.SendRequestOne(_mac, _ip);
        }

        private void FoundNewIbtpDevice(object sender, IbtpDeviceEventArgs e)
        {
            var device = e.IbtpDevice;
            if (!_mac.Equals(device.MacAddress))
            {
                return;
            }
            BeginInvoke(new MethodInvoker(() => _textBoxAnswer.Text =
                "Type: " + device.Type + "\r\n" +
                "Version: " + device.Version + "\r\n" +
                "IP: " + device.IpAddress + "\r\n" +
                "Mask: " + device.SubNetMask + "\r\n" +
                "Gateway: " + device.Gateway + "\r\n" +
                "Received: " + device.ReceivedDateTime.ToString("yyyy-MM-dd HH:mm:ss.fff")));
        }
    }
}
