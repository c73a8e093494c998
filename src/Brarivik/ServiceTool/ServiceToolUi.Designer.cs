namespace Brarivik.ServiceTool
{
    partial class ServiceToolUi
    {
        /// <summary>
        /// Creates the controls of the main window; the fields are declared in ServiceToolUi.cs.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tableLayoutPanel_All = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel_BrarivikHeader = new System.Windows.Forms.TableLayoutPanel();
            this.pictureBox_BrarivikLogo = new System.Windows.Forms.PictureBox();
            this.pictureBox_BrarivikClaim = new System.Windows.Forms.PictureBox();
            this.toolStripMenu = new System.Windows.Forms.ToolStrip();
            this.ButtonSearch = new System.Windows.Forms.ToolStripButton();
            this.ToolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.ButtonEdit = new System.Windows.Forms.ToolStripButton();
            this.ButtonWink = new System.Windows.Forms.ToolStripButton();
            this.toolStripDropDownButton_Reset = new System.Windows.Forms.ToolStripDropDownButton();
            this.ToolStripMenuItem_PowerReset = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_NetworkReset = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_CombinedFactoryReset = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_CompleteFactoryReset = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_LegacyFactoryReset = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_SetClock = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.Button_DHCP = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_PortConfiguration = new System.Windows.Forms.ToolStripButton();
            this.toolStripDropDownButton_Argee = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripMenuItem_LoadArgeeProgram = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_OverwriteArgeeProgram = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_LockArgeeProgram = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_UnlockArgeeProgram = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_DisableArgeeProgram = new System.Windows.Forms.ToolStripMenuItem();
            this.enableARGEEProgramToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.loginToolStripMenuItem_Login = new System.Windows.Forms.ToolStripMenuItem();
            this.logoutToolStripMenuItem_Logout = new System.Windows.Forms.ToolStripMenuItem();
            this.readLoginStatusToolStripMenuItem_ReadLoginStatus = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripDropDownButton_Beep = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripMenuItem_NetworkWink = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_EnableMaster = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_DisableMaster = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_Discovery = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_EraseScanlist = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.ButtonCopyMenu = new System.Windows.Forms.ToolStripDropDownButton();
            this.ButtonCopyAll = new System.Windows.Forms.ToolStripMenuItem();
            this.ButtonCopyIP = new System.Windows.Forms.ToolStripMenuItem();
            this.ButtonCopyMAC = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_Columns = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripButton_ViewMode = new System.Windows.Forms.ToolStripButton();
            this.ButtonLanguage = new System.Windows.Forms.ToolStripSplitButton();
            this.ButtonGerman = new System.Windows.Forms.ToolStripMenuItem();
            this.ButtonEnglish = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItem_AutoScan = new System.Windows.Forms.ToolStripMenuItem();
            this.checkWinPcapOnStartToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripDropDownButton_Features = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripComboBox_IbtpOnOff = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripComboBox_MtxpOnOff = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripComboBox_DcpOnOff = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripComboBox_ArgeeOnOff = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripComboBox_BeepOnOff = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripComboBox_CheckFunctionAvailabilityOnOff = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItem_IbtpTestForm = new System.Windows.Forms.ToolStripMenuItem();
            this.ListToolStripMenuItem_LogInternalDeviceList = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_ShowActiveProtocols = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_RfidHfReaderSetup = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_DhcpServerListImport = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator_BeforeExit = new System.Windows.Forms.ToolStripSeparator();
            this.ButtonExit = new System.Windows.Forms.ToolStripButton();
            this._listView = new System.Windows.Forms.ListView();
            this.ImageList1 = new System.Windows.Forms.ImageList(this.components);
            this.StatusBar = new System.Windows.Forms.StatusStrip();
            this.ToolStripProgressBar_Scan = new System.Windows.Forms.ToolStripProgressBar();
            this.ToolStripStatusLabel_Status = new System.Windows.Forms.ToolStripStatusLabel();
            this.Label_TestInfos = new System.Windows.Forms.Label();
            this.TimerWink = new System.Windows.Forms.Timer(this.components);
            this.TimerScan = new System.Windows.Forms.Timer(this.components);
            this.openFileDialog_DhcpServerListImport = new System.Windows.Forms.OpenFileDialog();
            this.tableLayoutPanel_All.SuspendLayout();
            this.tableLayoutPanel_BrarivikHeader.SuspendLayout();
            this.toolStripMenu.SuspendLayout();
            this.StatusBar.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel_All
            // 
            this.tableLayoutPanel_All.AutoSize = true;
            this.tableLayoutPanel_All.ColumnCount = 1;
            this.tableLayoutPanel_All.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel_All.Controls.Add(this.tableLayoutPanel_BrarivikHeader, 0, 0);
            this.tableLayoutPanel_All.Controls.Add(this.toolStripMenu, 0, 1);
            this.tableLayoutPanel_All.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel_All.Name = "tableLayoutPanel_All";
            this.tableLayoutPanel_All.RowCount = 2;
            this.tableLayoutPanel_All.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutPanel_All.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
            // 
            // tableLayoutPanel_BrarivikHeader
            // 
            this.tableLayoutPanel_BrarivikHeader.BackColor = System.Drawing.Color.White;
            this.tableLayoutPanel_BrarivikHeader.ColumnCount = 2;
            this.tableLayoutPanel_BrarivikHeader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 160F));
            this.tableLayoutPanel_BrarivikHeader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel_BrarivikHeader.Controls.Add(this.pictureBox_BrarivikLogo, 0, 0);
            this.tableLayoutPanel_BrarivikHeader.Controls.Add(this.pictureBox_BrarivikClaim, 1, 0);
            this.tableLayoutPanel_BrarivikHeader.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel_BrarivikHeader.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel_BrarivikHeader.Name = "tableLayoutPanel_BrarivikHeader";
            this.tableLayoutPanel_BrarivikHeader.RowCount = 1;
            this.tableLayoutPanel_BrarivikHeader.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            // 
            // pictureBox_BrarivikLogo
            // 
            this.pictureBox_BrarivikLogo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBox_BrarivikLogo.Name = "pictureBox_BrarivikLogo";
            this.pictureBox_BrarivikLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox_BrarivikLogo.TabStop = false;
            // 
            // pictureBox_BrarivikClaim
            // 
            this.pictureBox_BrarivikClaim.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBox_BrarivikClaim.Name = "pictureBox_BrarivikClaim";
            this.pictureBox_BrarivikClaim.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox_BrarivikClaim.TabStop = false;
            // 
            // toolStripMenu
            // 
            this.toolStripMenu.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripMenu.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripMenu.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.toolStripMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ButtonSearch,
            this.ToolStripSeparator1,
            this.ButtonEdit,
            this.ButtonWink,
            this.toolStripDropDownButton_Reset,
            this.ToolStripSeparator2,
            this.Button_DHCP,
            this.toolStripButton_PortConfiguration,
            this.toolStripDropDownButton_Argee,
            this.toolStripDropDownButton_Beep,
            this.ToolStripSeparator3,
            this.ButtonCopyMenu,
            this.toolStripMenuItem_Columns,
            this.toolStripButton_ViewMode,
            this.ButtonLanguage,
            this.toolStripDropDownButton_Features,
            this.toolStripSeparator_BeforeExit,
            this.ButtonExit});
            this.toolStripMenu.Name = "toolStripMenu";
            // 
            // ButtonSearch
            // 
            this.ButtonSearch.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.ButtonSearch.Name = "ButtonSearch";
            this.ButtonSearch.Text = "Search... (F5)";
            this.ButtonSearch.Click += new System.EventHandler(this.ButtonSearch_Click);
            // 
            // ToolStripSeparator1
            // 
            this.ToolStripSeparator1.Name = "ToolStripSeparator1";
            // 
            // ButtonEdit
            // 
            this.ButtonEdit.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.ButtonEdit.Name = "ButtonEdit";
            this.ButtonEdit.Text = "Change (F2)";
            this.ButtonEdit.Click += new System.EventHandler(this.ButtonEdit_Click);
            // 
            // ButtonWink
            // 
            this.ButtonWink.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.ButtonWink.CheckOnClick = true;
            this.ButtonWink.Name = "ButtonWink";
            this.ButtonWink.Text = "Wink (F3)";
            this.ButtonWink.Click += new System.EventHandler(this.ButtonWink_Click);
            // 
            // toolStripDropDownButton_Reset
            // 
            this.toolStripDropDownButton_Reset.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripDropDownButton_Reset.Name = "toolStripDropDownButton_Reset";
            this.toolStripDropDownButton_Reset.Text = "Actions (F4)";
            this.toolStripDropDownButton_Reset.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripMenuItem_PowerReset,
            this.ToolStripMenuItem_NetworkReset,
            this.ToolStripMenuItem_CombinedFactoryReset,
            this.ToolStripMenuItem_CompleteFactoryReset,
            this.ToolStripMenuItem_LegacyFactoryReset,
            this.ToolStripMenuItem_SetClock});
            // 
            // ToolStripMenuItem_PowerReset
            // 
            this.ToolStripMenuItem_PowerReset.Name = "ToolStripMenuItem_PowerReset";
            this.ToolStripMenuItem_PowerReset.Text = "Reboot";
            this.ToolStripMenuItem_PowerReset.Click += new System.EventHandler(this.PowerResetToolStripMenuItem_Click);
            // 
            // ToolStripMenuItem_NetworkReset
            // 
            this.ToolStripMenuItem_NetworkReset.Name = "ToolStripMenuItem_NetworkReset";
            this.ToolStripMenuItem_NetworkReset.Text = "Network reset";
            this.ToolStripMenuItem_NetworkReset.Click += new System.EventHandler(this.networkResetToolStripMenuItem_Click);
            // 
            // ToolStripMenuItem_CombinedFactoryReset
            // 
            this.ToolStripMenuItem_CombinedFactoryReset.Name = "ToolStripMenuItem_CombinedFactoryReset";
            this.ToolStripMenuItem_CombinedFactoryReset.Text = "Factory reset";
            this.ToolStripMenuItem_CombinedFactoryReset.Click += new System.EventHandler(this.ToolStripMenuItem_CombinedFactoryReset_Click);
            // 
            // ToolStripMenuItem_CompleteFactoryReset
            // 
            this.ToolStripMenuItem_CompleteFactoryReset.Name = "ToolStripMenuItem_CompleteFactoryReset";
            this.ToolStripMenuItem_CompleteFactoryReset.Text = "Complete factory reset";
            this.ToolStripMenuItem_CompleteFactoryReset.Click += new System.EventHandler(this.CompleteFactoryResetToolStripMenuItem_Click);
            // 
            // ToolStripMenuItem_LegacyFactoryReset
            // 
            this.ToolStripMenuItem_LegacyFactoryReset.Name = "ToolStripMenuItem_LegacyFactoryReset";
            this.ToolStripMenuItem_LegacyFactoryReset.Text = "Legacy reset";
            this.ToolStripMenuItem_LegacyFactoryReset.Click += new System.EventHandler(this.legacyFactoryResetToolStripMenuItem_Click);
            // 
            // ToolStripMenuItem_SetClock
            // 
            this.ToolStripMenuItem_SetClock.Name = "ToolStripMenuItem_SetClock";
            this.ToolStripMenuItem_SetClock.Text = "Set clock";
            this.ToolStripMenuItem_SetClock.Click += new System.EventHandler(this.ToolStripMenuItem_SetClock_Click);
            // 
            // ToolStripSeparator2
            // 
            this.ToolStripSeparator2.Name = "ToolStripSeparator2";
            // 
            // Button_DHCP
            // 
            this.Button_DHCP.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.Button_DHCP.Name = "Button_DHCP";
            this.Button_DHCP.Tag = "OnlyShowInExpertMode";
            this.Button_DHCP.Text = "Start DHCP (Menu)";
            this.Button_DHCP.Click += new System.EventHandler(this.Button_DHCP_Click);
            // 
            // toolStripButton_PortConfiguration
            // 
            this.toolStripButton_PortConfiguration.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButton_PortConfiguration.Name = "toolStripButton_PortConfiguration";
            this.toolStripButton_PortConfiguration.Tag = "OnlyShowInExpertMode";
            this.toolStripButton_PortConfiguration.Text = "Configuration (F7)";
            this.toolStripButton_PortConfiguration.Click += new System.EventHandler(this.toolStripButton_PortConfiguration_Click);
            // 
            // toolStripDropDownButton_Argee
            // 
            this.toolStripDropDownButton_Argee.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripDropDownButton_Argee.Name = "toolStripDropDownButton_Argee";
            this.toolStripDropDownButton_Argee.Tag = "OnlyShowInExpertMode";
            this.toolStripDropDownButton_Argee.Text = "ARGEE (F8)";
            this.toolStripDropDownButton_Argee.Click += new System.EventHandler(this.toolStripDropDownButton_Argee_Click);
            this.toolStripDropDownButton_Argee.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_LoadArgeeProgram,
            this.toolStripMenuItem_OverwriteArgeeProgram,
            this.toolStripMenuItem_LockArgeeProgram,
            this.toolStripMenuItem_UnlockArgeeProgram,
            this.toolStripMenuItem_DisableArgeeProgram,
            this.enableARGEEProgramToolStripMenuItem,
            this.loginToolStripMenuItem_Login,
            this.logoutToolStripMenuItem_Logout,
            this.readLoginStatusToolStripMenuItem_ReadLoginStatus});
            // 
            // toolStripMenuItem_LoadArgeeProgram
            // 
            this.toolStripMenuItem_LoadArgeeProgram.Name = "toolStripMenuItem_LoadArgeeProgram";
            this.toolStripMenuItem_LoadArgeeProgram.Text = "Load program ...";
            this.toolStripMenuItem_LoadArgeeProgram.Click += new System.EventHandler(this.toolStripMenuItem_LoadArgeeProgram_Click);
            // 
            // toolStripMenuItem_OverwriteArgeeProgram
            // 
            this.toolStripMenuItem_OverwriteArgeeProgram.Name = "toolStripMenuItem_OverwriteArgeeProgram";
            this.toolStripMenuItem_OverwriteArgeeProgram.Text = "Delete program ...";
            this.toolStripMenuItem_OverwriteArgeeProgram.Click += new System.EventHandler(this.toolStripMenuItem_OverwriteArgeeProgram_Click);
            // 
            // toolStripMenuItem_LockArgeeProgram
            // 
            this.toolStripMenuItem_LockArgeeProgram.Name = "toolStripMenuItem_LockArgeeProgram";
            this.toolStripMenuItem_LockArgeeProgram.Text = "Enable write protection";
            this.toolStripMenuItem_LockArgeeProgram.Click += new System.EventHandler(this.toolStripMenuItem_LockArgeeProgram_Click);
            // 
            // toolStripMenuItem_UnlockArgeeProgram
            // 
            this.toolStripMenuItem_UnlockArgeeProgram.Name = "toolStripMenuItem_UnlockArgeeProgram";
            this.toolStripMenuItem_UnlockArgeeProgram.Text = "Disable write protection";
            this.toolStripMenuItem_UnlockArgeeProgram.Click += new System.EventHandler(this.toolStripMenuItem_UnlockArgeeProgram_Click);
            // 
            // toolStripMenuItem_DisableArgeeProgram
            // 
            this.toolStripMenuItem_DisableArgeeProgram.Name = "toolStripMenuItem_DisableArgeeProgram";
            this.toolStripMenuItem_DisableArgeeProgram.Text = "Disable program";
            this.toolStripMenuItem_DisableArgeeProgram.Click += new System.EventHandler(this.DisableARGEEProgramToolStripMenuItem_Click);
            // 
            // enableARGEEProgramToolStripMenuItem
            // 
            this.enableARGEEProgramToolStripMenuItem.Name = "enableARGEEProgramToolStripMenuItem";
            this.enableARGEEProgramToolStripMenuItem.Text = "Enable program";
            this.enableARGEEProgramToolStripMenuItem.Click += new System.EventHandler(this.EnableARGEEProgramToolStripMenuItem_Click);
            // 
            // loginToolStripMenuItem_Login
            // 
            this.loginToolStripMenuItem_Login.Name = "loginToolStripMenuItem_Login";
            this.loginToolStripMenuItem_Login.Text = "Login";
            this.loginToolStripMenuItem_Login.Click += new System.EventHandler(this.loginToolStripMenuItem_Login_Click);
            // 
            // logoutToolStripMenuItem_Logout
            // 
            this.logoutToolStripMenuItem_Logout.Name = "logoutToolStripMenuItem_Logout";
            this.logoutToolStripMenuItem_Logout.Text = "Logout";
            this.logoutToolStripMenuItem_Logout.Click += new System.EventHandler(this.logoutToolStripMenuItem_Logout_Click);
            // 
            // readLoginStatusToolStripMenuItem_ReadLoginStatus
            // 
            this.readLoginStatusToolStripMenuItem_ReadLoginStatus.Name = "readLoginStatusToolStripMenuItem_ReadLoginStatus";
            this.readLoginStatusToolStripMenuItem_ReadLoginStatus.Text = "Read login status";
            this.readLoginStatusToolStripMenuItem_ReadLoginStatus.Click += new System.EventHandler(this.readLoginStatusToolStripMenuItem_ReadLoginStatus_Click);
            // 
            // toolStripDropDownButton_Beep
            // 
            this.toolStripDropDownButton_Beep.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripDropDownButton_Beep.Name = "toolStripDropDownButton_Beep";
            this.toolStripDropDownButton_Beep.Tag = "OnlyShowInExpertMode";
            this.toolStripDropDownButton_Beep.Text = "BEEP (F9)";
            this.toolStripDropDownButton_Beep.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_NetworkWink,
            this.toolStripMenuItem_EnableMaster,
            this.toolStripMenuItem_DisableMaster,
            this.toolStripMenuItem_Discovery,
            this.toolStripMenuItem_EraseScanlist});
            // 
            // toolStripMenuItem_NetworkWink
            // 
            this.toolStripMenuItem_NetworkWink.Name = "toolStripMenuItem_NetworkWink";
            this.toolStripMenuItem_NetworkWink.Text = "Network Wink";
            this.toolStripMenuItem_NetworkWink.Click += new System.EventHandler(this.toolStripMenuItem_NetworkWink_Click);
            // 
            // toolStripMenuItem_EnableMaster
            // 
            this.toolStripMenuItem_EnableMaster.Name = "toolStripMenuItem_EnableMaster";
            this.toolStripMenuItem_EnableMaster.Text = "Enable Master";
            this.toolStripMenuItem_EnableMaster.Click += new System.EventHandler(this.toolStripMenuItem_EnableMaster_Click);
            // 
            // toolStripMenuItem_DisableMaster
            // 
            this.toolStripMenuItem_DisableMaster.Name = "toolStripMenuItem_DisableMaster";
            this.toolStripMenuItem_DisableMaster.Text = "Disable Master";
            this.toolStripMenuItem_DisableMaster.Click += new System.EventHandler(this.toolStripMenuItem_DisableMaster_Click);
            // 
            // toolStripMenuItem_Discovery
            // 
            this.toolStripMenuItem_Discovery.Name = "toolStripMenuItem_Discovery";
            this.toolStripMenuItem_Discovery.Text = "Discovery network";
            this.toolStripMenuItem_Discovery.Click += new System.EventHandler(this.toolStripMenuItem_Discovery_Click);
            // 
            // toolStripMenuItem_EraseScanlist
            // 
            this.toolStripMenuItem_EraseScanlist.Name = "toolStripMenuItem_EraseScanlist";
            this.toolStripMenuItem_EraseScanlist.Text = "Erase network";
            this.toolStripMenuItem_EraseScanlist.Click += new System.EventHandler(this.toolStripMenuItem_EraseScanlist_Click);
            // 
            // ToolStripSeparator3
            // 
            this.ToolStripSeparator3.Name = "ToolStripSeparator3";
            // 
            // ButtonCopyMenu
            // 
            this.ButtonCopyMenu.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.ButtonCopyMenu.Name = "ButtonCopyMenu";
            this.ButtonCopyMenu.Text = "Clipboard";
            this.ButtonCopyMenu.Click += new System.EventHandler(this.ButtonCopyMenu_Click);
            this.ButtonCopyMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ButtonCopyAll,
            this.ButtonCopyIP,
            this.ButtonCopyMAC});
            // 
            // ButtonCopyAll
            // 
            this.ButtonCopyAll.Name = "ButtonCopyAll";
            this.ButtonCopyAll.Text = "Copy all";
            this.ButtonCopyAll.Click += new System.EventHandler(this.ButtonCopyAll_Click);
            // 
            // ButtonCopyIP
            // 
            this.ButtonCopyIP.Name = "ButtonCopyIP";
            this.ButtonCopyIP.Text = "Copy IP address";
            this.ButtonCopyIP.Click += new System.EventHandler(this.ButtonCopyIP_Click);
            // 
            // ButtonCopyMAC
            // 
            this.ButtonCopyMAC.Name = "ButtonCopyMAC";
            this.ButtonCopyMAC.Text = "Copy MAC address";
            this.ButtonCopyMAC.Click += new System.EventHandler(this.ButtonCopyMAC_Click);
            // 
            // toolStripMenuItem_Columns
            // 
            this.toolStripMenuItem_Columns.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripMenuItem_Columns.Name = "toolStripMenuItem_Columns";
            this.toolStripMenuItem_Columns.Tag = "OnlyShowInExpertMode";
            this.toolStripMenuItem_Columns.Text = "Columns";
            // 
            // toolStripButton_ViewMode
            // 
            this.toolStripButton_ViewMode.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButton_ViewMode.Name = "toolStripButton_ViewMode";
            this.toolStripButton_ViewMode.Text = "Expert view ON";
            this.toolStripButton_ViewMode.Click += new System.EventHandler(this.toolStripButton_ViewMode_Click);
            // 
            // ButtonLanguage
            // 
            this.ButtonLanguage.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.ButtonLanguage.Name = "ButtonLanguage";
            this.ButtonLanguage.Text = "Language";
            this.ButtonLanguage.ButtonClick += new System.EventHandler(this.ButtonLanguage_ButtonClick);
            this.ButtonLanguage.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ButtonGerman,
            this.ButtonEnglish,
            this.toolStripSeparator5,
            this.toolStripMenuItem_AutoScan,
            this.checkWinPcapOnStartToolStripMenuItem});
            // 
            // ButtonGerman
            // 
            this.ButtonGerman.Name = "ButtonGerman";
            this.ButtonGerman.Text = "Deutsch";
            this.ButtonGerman.Click += new System.EventHandler(this.ButtonGerman_Click);
            // 
            // ButtonEnglish
            // 
            this.ButtonEnglish.Name = "ButtonEnglish";
            this.ButtonEnglish.Text = "English";
            this.ButtonEnglish.Click += new System.EventHandler(this.ButtonEnglish_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            // 
            // toolStripMenuItem_AutoScan
            // 
            this.toolStripMenuItem_AutoScan.Name = "toolStripMenuItem_AutoScan";
            this.toolStripMenuItem_AutoScan.Text = "Auto search at startup";
            this.toolStripMenuItem_AutoScan.Click += new System.EventHandler(this.toolStripMenuItem_AutoScan_Click);
            // 
            // checkWinPcapOnStartToolStripMenuItem
            // 
            this.checkWinPcapOnStartToolStripMenuItem.CheckOnClick = true;
            this.checkWinPcapOnStartToolStripMenuItem.Name = "checkWinPcapOnStartToolStripMenuItem";
            this.checkWinPcapOnStartToolStripMenuItem.Text = "Check WinPcap at startup";
            this.checkWinPcapOnStartToolStripMenuItem.Click += new System.EventHandler(this.checkWinPcapOnStartToolStripMenuItem_Click);
            // 
            // toolStripDropDownButton_Features
            // 
            this.toolStripDropDownButton_Features.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripDropDownButton_Features.Name = "toolStripDropDownButton_Features";
            this.toolStripDropDownButton_Features.Text = "Features";
            this.toolStripDropDownButton_Features.Click += new System.EventHandler(this.toolStripDropDownButton_Features_Click);
            this.toolStripDropDownButton_Features.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripComboBox_IbtpOnOff,
            this.toolStripComboBox_MtxpOnOff,
            this.toolStripComboBox_DcpOnOff,
            this.toolStripComboBox_ArgeeOnOff,
            this.toolStripComboBox_BeepOnOff,
            this.toolStripComboBox_CheckFunctionAvailabilityOnOff,
            this.toolStripSeparator4,
            this.toolStripMenuItem_IbtpTestForm,
            this.ListToolStripMenuItem_LogInternalDeviceList,
            this.ToolStripMenuItem_ShowActiveProtocols,
            this.toolStripMenuItem_RfidHfReaderSetup,
            this.toolStripMenuItem_DhcpServerListImport});
            // 
            // toolStripComboBox_IbtpOnOff
            // 
            this.toolStripComboBox_IbtpOnOff.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.toolStripComboBox_IbtpOnOff.Items.AddRange(new object[] { "On", "Off" });
            this.toolStripComboBox_IbtpOnOff.Name = "toolStripComboBox_IbtpOnOff";
            this.toolStripComboBox_IbtpOnOff.ToolTipText = "Brarivik (IBTP) search";
            this.toolStripComboBox_IbtpOnOff.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBox_IbtpOnOff_SelectedIndexChanged);
            // 
            // toolStripComboBox_MtxpOnOff
            // 
            this.toolStripComboBox_MtxpOnOff.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.toolStripComboBox_MtxpOnOff.Items.AddRange(new object[] { "On", "Off" });
            this.toolStripComboBox_MtxpOnOff.Name = "toolStripComboBox_MtxpOnOff";
            this.toolStripComboBox_MtxpOnOff.ToolTipText = "MTXP search";
            this.toolStripComboBox_MtxpOnOff.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBox_MtxpOnOff_SelectedIndexChanged);
            // 
            // toolStripComboBox_DcpOnOff
            // 
            this.toolStripComboBox_DcpOnOff.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.toolStripComboBox_DcpOnOff.Items.AddRange(new object[] { "On", "Off" });
            this.toolStripComboBox_DcpOnOff.Name = "toolStripComboBox_DcpOnOff";
            this.toolStripComboBox_DcpOnOff.ToolTipText = "DCP (Profinet) search";
            this.toolStripComboBox_DcpOnOff.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBox_DcpOnOff_SelectedIndexChanged);
            // 
            // toolStripComboBox_ArgeeOnOff
            // 
            this.toolStripComboBox_ArgeeOnOff.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.toolStripComboBox_ArgeeOnOff.Items.AddRange(new object[] { "On", "Off" });
            this.toolStripComboBox_ArgeeOnOff.Name = "toolStripComboBox_ArgeeOnOff";
            this.toolStripComboBox_ArgeeOnOff.ToolTipText = "ARGEE search";
            this.toolStripComboBox_ArgeeOnOff.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBox_ArgeeOnOff_SelectedIndexChanged);
            // 
            // toolStripComboBox_BeepOnOff
            // 
            this.toolStripComboBox_BeepOnOff.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.toolStripComboBox_BeepOnOff.Items.AddRange(new object[] { "On", "Off" });
            this.toolStripComboBox_BeepOnOff.Name = "toolStripComboBox_BeepOnOff";
            this.toolStripComboBox_BeepOnOff.ToolTipText = "BEEP search";
            this.toolStripComboBox_BeepOnOff.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBox_BeepOnOff_SelectedIndexChanged);
            // 
            // toolStripComboBox_CheckFunctionAvailabilityOnOff
            // 
            this.toolStripComboBox_CheckFunctionAvailabilityOnOff.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.toolStripComboBox_CheckFunctionAvailabilityOnOff.Items.AddRange(new object[] { "On", "Off" });
            this.toolStripComboBox_CheckFunctionAvailabilityOnOff.Name = "toolStripComboBox_CheckFunctionAvailabilityOnOff";
            this.toolStripComboBox_CheckFunctionAvailabilityOnOff.ToolTipText = "Check function availability";
            this.toolStripComboBox_CheckFunctionAvailabilityOnOff.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBox_CheckFunctionAvailabilityOnOff_SelectedIndexChanged);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            // 
            // toolStripMenuItem_IbtpTestForm
            // 
            this.toolStripMenuItem_IbtpTestForm.Name = "toolStripMenuItem_IbtpTestForm";
            this.toolStripMenuItem_IbtpTestForm.Text = "IBTP test form";
            this.toolStripMenuItem_IbtpTestForm.Click += new System.EventHandler(this.toolStripMenuItem_IbtpTestForm_Click);
            // 
            // ListToolStripMenuItem_LogInternalDeviceList
            // 
            this.ListToolStripMenuItem_LogInternalDeviceList.Name = "ListToolStripMenuItem_LogInternalDeviceList";
            this.ListToolStripMenuItem_LogInternalDeviceList.Text = "Log internal device list";
            this.ListToolStripMenuItem_LogInternalDeviceList.Click += new System.EventHandler(this.ListToolStripMenuItem_LogInternalDeviceList_Click);
            // 
            // ToolStripMenuItem_ShowActiveProtocols
            // 
            this.ToolStripMenuItem_ShowActiveProtocols.Name = "ToolStripMenuItem_ShowActiveProtocols";
            this.ToolStripMenuItem_ShowActiveProtocols.Text = "Show active protocols";
            this.ToolStripMenuItem_ShowActiveProtocols.Click += new System.EventHandler(this.ToolStripMenuItem_ShowActiveProtocols_Click);
            // 
            // toolStripMenuItem_RfidHfReaderSetup
            // 
            this.toolStripMenuItem_RfidHfReaderSetup.Name = "toolStripMenuItem_RfidHfReaderSetup";
            this.toolStripMenuItem_RfidHfReaderSetup.Text = "Set HF RFID reader bus address";
            this.toolStripMenuItem_RfidHfReaderSetup.Click += new System.EventHandler(this.toolStripMenuItem_RfidHfReaderSetup_Click);
            // 
            // toolStripMenuItem_DhcpServerListImport
            // 
            this.toolStripMenuItem_DhcpServerListImport.Name = "toolStripMenuItem_DhcpServerListImport";
            this.toolStripMenuItem_DhcpServerListImport.Text = "Import DHCP assignment list ...";
            this.toolStripMenuItem_DhcpServerListImport.Click += new System.EventHandler(this.toolStripMenuItem_DhcpServerListImport_Click);
            // 
            // toolStripSeparator_BeforeExit
            // 
            this.toolStripSeparator_BeforeExit.Name = "toolStripSeparator_BeforeExit";
            // 
            // ButtonExit
            // 
            this.ButtonExit.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.ButtonExit.Name = "ButtonExit";
            this.ButtonExit.Text = "Close";
            this.ButtonExit.Click += new System.EventHandler(this.ButtonExit_Click);
            // 
            // _listView
            // 
            this._listView.FullRowSelect = true;
            this._listView.HideSelection = false;
            this._listView.Location = new System.Drawing.Point(0, 100);
            this._listView.Name = "_listView";
            this._listView.Size = new System.Drawing.Size(900, 380);
            this._listView.TabIndex = 0;
            this._listView.UseCompatibleStateImageBehavior = false;
            this._listView.View = System.Windows.Forms.View.Details;
            this._listView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.ListView_ColumnClick);
            this._listView.SelectedIndexChanged += new System.EventHandler(this.ListView_SelectedIndexChanged);
            this._listView.DoubleClick += new System.EventHandler(this.ListView_DoubleClick);
            this._listView.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ListView_MouseClick);
            // 
            // ImageList1
            // 
            this.ImageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.ImageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.ImageList1.Images.Add("up.ico", new System.Drawing.Bitmap(16, 16));
            this.ImageList1.Images.Add("down.ico", new System.Drawing.Bitmap(16, 16));
            this.ImageList1.Images.Add("Brarivik-Favicon_16x16_2015.ico", new System.Drawing.Bitmap(16, 16));
            // 
            // StatusBar
            // 
            this.StatusBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripProgressBar_Scan,
            this.ToolStripStatusLabel_Status});
            this.StatusBar.Name = "StatusBar";
            // 
            // ToolStripProgressBar_Scan
            // 
            this.ToolStripProgressBar_Scan.Name = "ToolStripProgressBar_Scan";
            this.ToolStripProgressBar_Scan.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.ToolStripProgressBar_Scan.Visible = false;
            // 
            // ToolStripStatusLabel_Status
            // 
            this.ToolStripStatusLabel_Status.Name = "ToolStripStatusLabel_Status";
            // 
            // Label_TestInfos
            // 
            this.Label_TestInfos.AutoSize = true;
            this.Label_TestInfos.Name = "Label_TestInfos";
            this.Label_TestInfos.Visible = false;
            // 
            // TimerWink
            // 
            this.TimerWink.Interval = 500;
            this.TimerWink.Tick += new System.EventHandler(this.TimerWink_Tick);
            // 
            // TimerScan
            // 
            this.TimerScan.Interval = 100;
            this.TimerScan.Tick += new System.EventHandler(this.TimerScan_Tick);
            // 
            // openFileDialog_DhcpServerListImport
            // 
            this.openFileDialog_DhcpServerListImport.Filter = "CSV (*.csv)|*.csv|*.*|*.*";
            this.openFileDialog_DhcpServerListImport.FileOk += new System.ComponentModel.CancelEventHandler(this.openFileDialog_DhcpServerListImport_FileOk);
            // 
            // ServiceToolUi
            // 
            this.ClientSize = new System.Drawing.Size(900, 520);
            this.Controls.Add(this._listView);
            this.Controls.Add(this.Label_TestInfos);
            this.Controls.Add(this.StatusBar);
            this.Controls.Add(this.tableLayoutPanel_All);
            this.KeyPreview = true;
            this.Name = "ServiceToolUi";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ObriTo";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.IpAddressToolUI_FormClosing);
            this.Load += new System.EventHandler(this.IpAddressToolUI_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.IpAddressToolUI_KeyDown);
            this.Resize += new System.EventHandler(this.IpAddressToolUI_Resize);
            this.tableLayoutPanel_All.ResumeLayout(false);
            this.tableLayoutPanel_All.PerformLayout();
            this.tableLayoutPanel_BrarivikHeader.ResumeLayout(false);
            this.toolStripMenu.ResumeLayout(false);
            this.toolStripMenu.PerformLayout();
            this.StatusBar.ResumeLayout(false);
            this.StatusBar.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
