// Stand-in for the maker's RFID HF reader setup tool: shows which reader it was opened for.
using System.Drawing;
using System.Net;
using System.Windows.Forms;

namespace Brarivik.Rfid.Hf.SetupTool
{
    public class HfReaderSetupForm : Form
    {
        public HfReaderSetupForm(IPAddress readerIp)
        {
            Text = "RFID HF reader setup";
            ClientSize = new Size(320, 100);
            StartPosition = FormStartPosition.CenterParent;

            var labelReader = new Label
            {
                Name = "label_Reader",
                Text = "RFID HF reader: " + readerIp,
                Location = new Point(12, 16),
                Size = new Size(296, 20)
            };

            var buttonClose = new Button
            {
                Name = "button_Close",
                Text = "Close",
                Location = new Point(208, 60),
                Size = new Size(100, 28)
            };
            buttonClose.Click += (s, e) => Close();

            Controls.AddRange(new Control[] { labelReader, buttonClose });
        }
    }
}
