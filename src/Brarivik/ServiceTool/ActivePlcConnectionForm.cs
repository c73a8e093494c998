using System;
using System.Drawing;
using System.Windows.Forms;

namespace Brarivik.ServiceTool
{
    /// <summary>
    /// Asks whether changes may be made although a PLC is connected to the device(s); the user
    /// may ask for the answer to be remembered.
    /// </summary>
    public class ActivePlcConnectionForm : Form
    {
        private readonly IpatHelpers _ipathelpers = IpatHelpers.HelpersInstance;
        private Label label_Warning;
        private CheckBox checkBox_BufferDecision;
        private Button button_Yes;
        private Button button_No;

        public ActivePlcConnectionForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The user asked for the decision to be remembered.
        /// </summary>
        public bool BufferDecision => checkBox_BufferDecision.Checked;

        public bool PermissionToMakeChangesWhilePlcConnection { get; private set; }

        public void InitializeLanguage()
        {
            Text = _ipathelpers.GetTranslation("Active connection to a PLC");
            checkBox_BufferDecision.Text = _ipathelpers.GetTranslation("Remember my decision");
            button_Yes.Text = _ipathelpers.GetTranslation("Proceed");
            button_No.Text = _ipathelpers.GetTranslation("Cancel");
        }

        public void SetWarningMessage(string warningMessage)
        {
            label_Warning.Text = warningMessage;
            checkBox_BufferDecision.Checked = false;
        }

        private void Button_Yes_Click(object sender, EventArgs e)
        {
            PermissionToMakeChangesWhilePlcConnection = true;
            Close();
        }

        private void Button_No_Click(object sender, EventArgs e)
        {
            PermissionToMakeChangesWhilePlcConnection = false;
            Close();
        }

        private void InitializeComponent()
        {
            label_Warning = new Label { Name = "label_Warning", Location = new Point(12, 12), Size = new Size(420, 110), ForeColor = Color.DarkRed };
            checkBox_BufferDecision = new CheckBox { Name = "checkBox_BufferDecision", Location = new Point(12, 128), Size = new Size(420, 24) };
            button_Yes = new Button { Name = "button_Yes", Location = new Point(266, 160), Size = new Size(80, 26), DialogResult = DialogResult.Yes };
            button_No = new Button { Name = "button_No", Location = new Point(352, 160), Size = new Size(80, 26), DialogResult = DialogResult.No };
            button_Yes.Click += Button_Yes_Click;
            button_No.Click += Button_No_Click;
            Controls.AddRange(new Control[] { label_Warning, checkBox_BufferDecision, button_Yes, button_No });
            AcceptButton = button_No;
            CancelButton = button_No;
            ClientSize = new Size(444, 198);
            Name = "ActivePlcConnectionForm";
        }
    }
}
