using System;
using System.Drawing;
using System.Windows.Forms;

namespace Brarivik.ServiceTool
{
    /// <summary>
    /// Tells the user that the device did not answer the ping, so its web page cannot be opened.
    /// </summary>
    public class DeviceNotReachableForm : Form
    {
        public DeviceNotReachableForm(ServiceToolUi owner)
        {
            var ipathelpers = IpatHelpers.HelpersInstance;
            var label = new Label
            {
                Name = "label_NotReachable",
                Location = new Point(12, 12),
                Size = new Size(400, 80),
                Text = ipathelpers.GetTranslation("The device is not reachable.") + Environment.NewLine + Environment.NewLine +
                       ipathelpers.GetTranslation("Check that the device is in the subnet of the network adapter, or change its IP configuration with \"Change (F2)\".")
            };
            var button = new Button { Name = "button_Ok", Text = "OK", Location = new Point(332, 100), Size = new Size(80, 26), DialogResult = DialogResult.OK };
            Controls.AddRange(new Control[] { label, button });
            AcceptButton = button;
            Text = owner.Text;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(424, 138);
        }
    }
}
