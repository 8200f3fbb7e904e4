using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO;
using Outlook = Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Core;


namespace NewsLook
{
	internal partial class Configuration : System.Windows.Forms.Form
	{
        #region Windows Form Designer generated code

		private void InitializeComponent()
		{
            components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Configuration));
            this.panelClose = new System.Windows.Forms.Panel();
            this.label9 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.panelMainBody = new System.Windows.Forms.Panel();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tpCollection = new System.Windows.Forms.TabPage();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.chkImmediate = new System.Windows.Forms.CheckBox();
            this.chkPreview = new System.Windows.Forms.CheckBox();
            this.chkConfirmPosting = new System.Windows.Forms.CheckBox();
            this.chkReceivedDate = new System.Windows.Forms.CheckBox();
            this.udDelay = new System.Windows.Forms.NumericUpDown();
            this.label11 = new System.Windows.Forms.Label();
            this.udMaxEver = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.lblLicenceDetail = new System.Windows.Forms.Label();
            this.cboCrosspost = new System.Windows.Forms.ComboBox();
            this.label19 = new System.Windows.Forms.Label();
            this.txtLicence = new System.Windows.Forms.TextBox();
            this.label16 = new System.Windows.Forms.Label();
            this.cmdCheck = new System.Windows.Forms.Button();
            this.udMaxMessages = new System.Windows.Forms.NumericUpDown();
            this.label10 = new System.Windows.Forms.Label();
            this.tpServers = new System.Windows.Forms.TabPage();
            this.chkSsl = new System.Windows.Forms.CheckBox();
            this.cmdAddServer = new System.Windows.Forms.Button();
            this.cboServerType = new System.Windows.Forms.ComboBox();
            this.txtReplyIntro = new System.Windows.Forms.TextBox();
            this.lbToShow = new System.Windows.Forms.ListBox();
            this.rdoBottomPost = new System.Windows.Forms.RadioButton();
            this.rdoTopPost = new System.Windows.Forms.RadioButton();
            this.cmdFolderBrowse = new System.Windows.Forms.Button();
            this.txtFolderName = new System.Windows.Forms.TextBox();
            this.label21 = new System.Windows.Forms.Label();
            this.txtServerUrl = new System.Windows.Forms.TextBox();
            this.label20 = new System.Windows.Forms.Label();
            this.txtSig = new System.Windows.Forms.TextBox();
            this.cmdTestConnection = new System.Windows.Forms.Button();
            this.cmdSaveServer = new System.Windows.Forms.Button();
            this.cmdDeleteServer = new System.Windows.Forms.Button();
            this.txtNewsServer = new System.Windows.Forms.TextBox();
            this.txtOrganisation = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.txtFullName = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.txtEMail = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.udPort = new System.Windows.Forms.NumericUpDown();
            this.label5 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.txtUserName = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.chkLogonRequired = new System.Windows.Forms.CheckBox();
            this.cboServers = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tpGroups = new System.Windows.Forms.TabPage();
            this.panel6 = new System.Windows.Forms.Panel();
            this.lstGroups = new System.Windows.Forms.ListView();
            this.nameColumn = new System.Windows.Forms.ColumnHeader();
            this.htmlColumn = new System.Windows.Forms.ColumnHeader();
            this.firstColumn = new System.Windows.Forms.ColumnHeader();
            this.lastColumn = new System.Windows.Forms.ColumnHeader();
            this.flagColumn = new System.Windows.Forms.ColumnHeader();
            this.panel3 = new System.Windows.Forms.Panel();
            this.panel7 = new System.Windows.Forms.Panel();
            this.cmdAll11 = new System.Windows.Forms.Button();
            this.cmdAll10 = new System.Windows.Forms.Button();
            this.cmdAll9 = new System.Windows.Forms.Button();
            this.cmdAll8 = new System.Windows.Forms.Button();
            this.cmdAll7 = new System.Windows.Forms.Button();
            this.cmdAll6 = new System.Windows.Forms.Button();
            this.cmdAll5 = new System.Windows.Forms.Button();
            this.cmdAll4 = new System.Windows.Forms.Button();
            this.cmdAll3 = new System.Windows.Forms.Button();
            this.cmdAll2 = new System.Windows.Forms.Button();
            this.cmdAll1 = new System.Windows.Forms.Button();
            this.cmdFilter = new System.Windows.Forms.Button();
            this.cmdSubbed = new System.Windows.Forms.Button();
            this.txtFilter = new System.Windows.Forms.TextBox();
            this.rdoApplyFilter = new System.Windows.Forms.RadioButton();
            this.cboServerList = new System.Windows.Forms.ComboBox();
            this.cmdGetFullList = new System.Windows.Forms.Button();
            this.rdoShowAll = new System.Windows.Forms.RadioButton();
            this.rdoShowSubscribed = new System.Windows.Forms.RadioButton();
            this.tpKill = new System.Windows.Forms.TabPage();
            this.panel5 = new System.Windows.Forms.Panel();
            this.lstKillFile = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.panel4 = new System.Windows.Forms.Panel();
            this.cboKillActions = new System.Windows.Forms.ComboBox();
            this.label15 = new System.Windows.Forms.Label();
            this.cmdRemoveKillfile = new System.Windows.Forms.Button();
            this.cmdAddKillfile = new System.Windows.Forms.Button();
            this.cboKillGroup = new System.Windows.Forms.ComboBox();
            this.cboKillServer = new System.Windows.Forms.ComboBox();
            this.label14 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.txtPoster = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.tbProfile = new System.Windows.Forms.TabPage();
            this.cmdPublishForProfile = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.cmdRemoveDisable = new System.Windows.Forms.Button();
            this.lvDisabledProfiles = new System.Windows.Forms.ListView();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
            this.cmdDisableProfile = new System.Windows.Forms.Button();
            this.txtProfileToDisable = new System.Windows.Forms.TextBox();
            this.label23 = new System.Windows.Forms.Label();
            this.txtCurrentProfile = new System.Windows.Forms.TextBox();
            this.label22 = new System.Windows.Forms.Label();
            this.tpAdvanced = new System.Windows.Forms.TabPage();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.txtRuntime = new System.Windows.Forms.TextBox();
            this.label29 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.rdoPerGroup = new System.Windows.Forms.RadioButton();
            this.rdoPerServer = new System.Windows.Forms.RadioButton();
            this.chkClearCache = new System.Windows.Forms.CheckBox();
            this.cmdBackup = new System.Windows.Forms.Button();
            this.lblLogFileSize = new System.Windows.Forms.Label();
            this.cmdDeleteLog = new System.Windows.Forms.Button();
            this.cmdRemoveLoggerType = new System.Windows.Forms.Button();
            this.cmdAddLoggerType = new System.Windows.Forms.Button();
            this.lvLoggerTypesused = new System.Windows.Forms.ListBox();
            this.lvAvailableLoggerTypes = new System.Windows.Forms.ListBox();
            this.label18 = new System.Windows.Forms.Label();
            this.cmdAdvSave = new System.Windows.Forms.Button();
            this.txtAdvForm = new System.Windows.Forms.TextBox();
            this.label17 = new System.Windows.Forms.Label();
            this.tpCodePages = new System.Windows.Forms.TabPage();
            this.panel2 = new System.Windows.Forms.Panel();
            this.lvCp = new System.Windows.Forms.ListView();
            this.CharSet = new System.Windows.Forms.ColumnHeader();
            this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader8 = new System.Windows.Forms.ColumnHeader();
            this.panel1 = new System.Windows.Forms.Panel();
            this.cmdCpSave = new System.Windows.Forms.Button();
            this.cmdCpDelete = new System.Windows.Forms.Button();
            this.udCodePage = new System.Windows.Forms.NumericUpDown();
            this.txtCpDescription = new System.Windows.Forms.TextBox();
            this.txtCpCharSet = new System.Windows.Forms.TextBox();
            this.label26 = new System.Windows.Forms.Label();
            this.label25 = new System.Windows.Forms.Label();
            this.label24 = new System.Windows.Forms.Label();
            this.tpCollectionGroup = new System.Windows.Forms.TabPage();
            this.cmdDeleteSet = new System.Windows.Forms.Button();
            this.cmdAddTimingToGroup = new System.Windows.Forms.Button();
            this.txtGroupDefinition = new System.Windows.Forms.TextBox();
            this.cmdAddTiming = new System.Windows.Forms.Button();
            this.tvTimings = new System.Windows.Forms.TreeView();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.label28 = new System.Windows.Forms.Label();
            this.udGroupInterval = new System.Windows.Forms.NumericUpDown();
            this.chkTimed = new System.Windows.Forms.CheckBox();
            this.label27 = new System.Windows.Forms.Label();
            this.cboCollectionGroup = new System.Windows.Forms.ComboBox();
            this.tpTimeZones = new System.Windows.Forms.TabPage();
            this.lvTZ = new System.Windows.Forms.ListView();
            this.columnHeader9 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader10 = new System.Windows.Forms.ColumnHeader();
            this.panel8 = new System.Windows.Forms.Panel();
            this.txtTZName = new System.Windows.Forms.TextBox();
            this.label34 = new System.Windows.Forms.Label();
            this.label33 = new System.Windows.Forms.Label();
            this.label35 = new System.Windows.Forms.Label();
            this.cmdTZDelete = new System.Windows.Forms.Button();
            this.cmdTZSave = new System.Windows.Forms.Button();
            this.udTZHours = new System.Windows.Forms.NumericUpDown();
            this.label32 = new System.Windows.Forms.Label();
            this.udTZMins = new System.Windows.Forms.NumericUpDown();
            this.splitter = new System.Windows.Forms.Splitter();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.panelLeft = new System.Windows.Forms.Panel();
            this.tvMenu = new System.Windows.Forms.TreeView();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.panelMain = new System.Windows.Forms.Panel();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.panelClose.SuspendLayout();
            this.panelMainBody.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tpCollection.SuspendLayout();
            this.groupBox4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udDelay)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.udMaxEver)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.udMaxMessages)).BeginInit();
            this.tpServers.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udPort)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.tpGroups.SuspendLayout();
            this.panel6.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel7.SuspendLayout();
            this.tpKill.SuspendLayout();
            this.panel5.SuspendLayout();
            this.panel4.SuspendLayout();
            this.tbProfile.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.tpAdvanced.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.tpCodePages.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udCodePage)).BeginInit();
            this.tpCollectionGroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udGroupInterval)).BeginInit();
            this.tpTimeZones.SuspendLayout();
            this.panel8.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udTZHours)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.udTZMins)).BeginInit();
            this.panelLeft.SuspendLayout();
            this.panelMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelClose
            // 
            this.panelClose.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panelClose.Controls.Add(this.label9);
            this.panelClose.Controls.Add(this.button1);
            this.panelClose.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelClose.Location = new System.Drawing.Point(0, 374);
            this.panelClose.Name = "panelClose";
            this.panelClose.Size = new System.Drawing.Size(531, 56);
            this.panelClose.TabIndex = 1;
            // 
            // label9
            // 
            this.label9.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label9.Location = new System.Drawing.Point(0, 0);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(452, 52);
            this.label9.TabIndex = 0;
            this.label9.Text = "label9";
            // 
            // button1
            // 
            this.button1.CausesValidation = false;
            this.button1.Dock = System.Windows.Forms.DockStyle.Right;
            this.button1.Location = new System.Drawing.Point(452, 0);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 52);
            this.button1.TabIndex = 1;
            this.button1.TabStop = false;
            this.button1.Text = "Close";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // panelMainBody
            // 
            this.panelMainBody.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panelMainBody.Controls.Add(this.tabControl1);
            this.panelMainBody.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelMainBody.Location = new System.Drawing.Point(0, 0);
            this.panelMainBody.Name = "panelMainBody";
            this.panelMainBody.Size = new System.Drawing.Size(531, 374);
            this.panelMainBody.TabIndex = 2;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tpCollection);
            this.tabControl1.Controls.Add(this.tpServers);
            this.tabControl1.Controls.Add(this.tpGroups);
            this.tabControl1.Controls.Add(this.tpKill);
            this.tabControl1.Controls.Add(this.tbProfile);
            this.tabControl1.Controls.Add(this.tpAdvanced);
            this.tabControl1.Controls.Add(this.tpCodePages);
            this.tabControl1.Controls.Add(this.tpCollectionGroup);
            this.tabControl1.Controls.Add(this.tpTimeZones);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(527, 370);
            this.tabControl1.TabIndex = 0;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tpCollection
            // 
            this.tpCollection.Controls.Add(this.groupBox4);
            this.tpCollection.Controls.Add(this.chkReceivedDate);
            this.tpCollection.Controls.Add(this.udDelay);
            this.tpCollection.Controls.Add(this.label11);
            this.tpCollection.Controls.Add(this.udMaxEver);
            this.tpCollection.Controls.Add(this.label1);
            this.tpCollection.Controls.Add(this.lblLicenceDetail);
            this.tpCollection.Controls.Add(this.cboCrosspost);
            this.tpCollection.Controls.Add(this.label19);
            this.tpCollection.Controls.Add(this.txtLicence);
            this.tpCollection.Controls.Add(this.label16);
            this.tpCollection.Controls.Add(this.cmdCheck);
            this.tpCollection.Controls.Add(this.udMaxMessages);
            this.tpCollection.Controls.Add(this.label10);
            this.tpCollection.Location = new System.Drawing.Point(4, 22);
            this.tpCollection.Name = "tpCollection";
            this.tpCollection.Size = new System.Drawing.Size(519, 344);
            this.tpCollection.TabIndex = 0;
            this.tpCollection.Text = "Options";
            this.tpCollection.Validating += new System.ComponentModel.CancelEventHandler(this.tpCollection_Validating);
            // 
            // groupBox4
            // 
            this.groupBox4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox4.Controls.Add(this.chkImmediate);
            this.groupBox4.Controls.Add(this.chkPreview);
            this.groupBox4.Controls.Add(this.chkConfirmPosting);
            this.groupBox4.Location = new System.Drawing.Point(8, 224);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(496, 64);
            this.groupBox4.TabIndex = 15;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Posting";
            // 
            // chkImmediate
            // 
            this.chkImmediate.Enabled = false;
            this.chkImmediate.Location = new System.Drawing.Point(288, 16);
            this.chkImmediate.Name = "chkImmediate";
            this.chkImmediate.Size = new System.Drawing.Size(184, 16);
            this.chkImmediate.TabIndex = 14;
            this.chkImmediate.Text = "Send messages immediately";
            // 
            // chkPreview
            // 
            this.chkPreview.Location = new System.Drawing.Point(8, 40);
            this.chkPreview.Name = "chkPreview";
            this.chkPreview.Size = new System.Drawing.Size(272, 16);
            this.chkPreview.TabIndex = 12;
            this.chkPreview.Text = "Preview NNTP message before posting";
            this.chkPreview.Validating += new System.ComponentModel.CancelEventHandler(this.tpCollection_Validating);
            // 
            // chkConfirmPosting
            // 
            this.chkConfirmPosting.Location = new System.Drawing.Point(8, 16);
            this.chkConfirmPosting.Name = "chkConfirmPosting";
            this.chkConfirmPosting.Size = new System.Drawing.Size(272, 16);
            this.chkConfirmPosting.TabIndex = 11;
            this.chkConfirmPosting.Text = "Confirm messages have been posted sucessfully";
            this.chkConfirmPosting.Validating += new System.ComponentModel.CancelEventHandler(this.tpCollection_Validating);
            // 
            // chkReceivedDate
            // 
            this.chkReceivedDate.Location = new System.Drawing.Point(8, 192);
            this.chkReceivedDate.Name = "chkReceivedDate";
            this.chkReceivedDate.Size = new System.Drawing.Size(344, 16);
            this.chkReceivedDate.TabIndex = 8;
            this.chkReceivedDate.Text = "Use Date Posted as Date Received (affects Outlook threading)";
            this.chkReceivedDate.Validating += new System.ComponentModel.CancelEventHandler(this.tpCollection_Validating);
            // 
            // udDelay
            // 
            this.udDelay.Location = new System.Drawing.Point(368, 120);
            this.udDelay.Maximum = new decimal(new int[] {
            500000,
            0,
            0,
            0});
            this.udDelay.Name = "udDelay";
            this.udDelay.Size = new System.Drawing.Size(72, 20);
            this.udDelay.TabIndex = 5;
            this.udDelay.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.udDelay.Validating += new System.ComponentModel.CancelEventHandler(this.tpCollection_Validating);
            // 
            // label11
            // 
            this.label11.Location = new System.Drawing.Point(8, 112);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(360, 40);
            this.label11.TabIndex = 4;
            this.label11.Text = "Initial delay before starting timed collections (minutes). This allows Outlook to" +
                " complete its startup tasks before NewsLook starts work.";
            this.label11.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // udMaxEver
            // 
            this.udMaxEver.Location = new System.Drawing.Point(368, 72);
            this.udMaxEver.Maximum = new decimal(new int[] {
            500000,
            0,
            0,
            0});
            this.udMaxEver.Name = "udMaxEver";
            this.udMaxEver.Size = new System.Drawing.Size(72, 20);
            this.udMaxEver.TabIndex = 3;
            this.udMaxEver.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.udMaxEver.Validating += new System.ComponentModel.CancelEventHandler(this.tpCollection_Validating);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 64);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(360, 40);
            this.label1.TabIndex = 2;
            this.label1.Text = "Maximum number of messages to collect from a group ever (0 for no maximim limit)";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblLicenceDetail
            // 
            this.lblLicenceDetail.Location = new System.Drawing.Point(72, 320);
            this.lblLicenceDetail.Name = "lblLicenceDetail";
            this.lblLicenceDetail.Size = new System.Drawing.Size(168, 23);
            this.lblLicenceDetail.TabIndex = 13;
            this.lblLicenceDetail.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cboCrosspost
            // 
            this.cboCrosspost.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboCrosspost.Location = new System.Drawing.Point(152, 160);
            this.cboCrosspost.Name = "cboCrosspost";
            this.cboCrosspost.Size = new System.Drawing.Size(200, 21);
            this.cboCrosspost.TabIndex = 7;
            this.cboCrosspost.Validating += new System.ComponentModel.CancelEventHandler(this.tpCollection_Validating);
            // 
            // label19
            // 
            this.label19.Location = new System.Drawing.Point(8, 160);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(136, 23);
            this.label19.TabIndex = 6;
            this.label19.Text = "Crossposting detection";
            this.label19.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtLicence
            // 
            this.txtLicence.Location = new System.Drawing.Point(64, 296);
            this.txtLicence.Name = "txtLicence";
            this.txtLicence.Size = new System.Drawing.Size(120, 20);
            this.txtLicence.TabIndex = 12;
            this.txtLicence.Text = "";
            this.txtLicence.Leave += new System.EventHandler(this.txtLicence_Leave);
            // 
            // label16
            // 
            this.label16.Location = new System.Drawing.Point(8, 296);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(56, 23);
            this.label16.TabIndex = 11;
            this.label16.Text = "Licence";
            this.label16.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cmdCheck
            // 
            this.cmdCheck.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCheck.Location = new System.Drawing.Point(320, 320);
            this.cmdCheck.Name = "cmdCheck";
            this.cmdCheck.Size = new System.Drawing.Size(200, 23);
            this.cmdCheck.TabIndex = 14;
            this.cmdCheck.TabStop = false;
            this.cmdCheck.Text = "Check for updates to NewsLook";
            this.cmdCheck.Click += new System.EventHandler(this.cmdCheck_Click);
            // 
            // udMaxMessages
            // 
            this.udMaxMessages.Location = new System.Drawing.Point(368, 24);
            this.udMaxMessages.Maximum = new decimal(new int[] {
            500000,
            0,
            0,
            0});
            this.udMaxMessages.Name = "udMaxMessages";
            this.udMaxMessages.Size = new System.Drawing.Size(72, 20);
            this.udMaxMessages.TabIndex = 1;
            this.udMaxMessages.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.udMaxMessages.Validating += new System.ComponentModel.CancelEventHandler(this.tpCollection_Validating);
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(8, 16);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(360, 40);
            this.label10.TabIndex = 0;
            this.label10.Text = "Max number of messages to retrieve when first subscribing to a group (set to 0 to" +
                " get all messages on the server)";
            this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tpServers
            // 
            this.tpServers.CausesValidation = false;
            this.tpServers.Controls.Add(this.chkSsl);
            this.tpServers.Controls.Add(this.cmdAddServer);
            this.tpServers.Controls.Add(this.cboServerType);
            this.tpServers.Controls.Add(this.txtReplyIntro);
            this.tpServers.Controls.Add(this.lbToShow);
            this.tpServers.Controls.Add(this.rdoBottomPost);
            this.tpServers.Controls.Add(this.rdoTopPost);
            this.tpServers.Controls.Add(this.cmdFolderBrowse);
            this.tpServers.Controls.Add(this.txtFolderName);
            this.tpServers.Controls.Add(this.label21);
            this.tpServers.Controls.Add(this.txtServerUrl);
            this.tpServers.Controls.Add(this.label20);
            this.tpServers.Controls.Add(this.txtSig);
            this.tpServers.Controls.Add(this.cmdTestConnection);
            this.tpServers.Controls.Add(this.cmdSaveServer);
            this.tpServers.Controls.Add(this.cmdDeleteServer);
            this.tpServers.Controls.Add(this.txtNewsServer);
            this.tpServers.Controls.Add(this.txtOrganisation);
            this.tpServers.Controls.Add(this.label8);
            this.tpServers.Controls.Add(this.txtFullName);
            this.tpServers.Controls.Add(this.label7);
            this.tpServers.Controls.Add(this.txtEMail);
            this.tpServers.Controls.Add(this.label6);
            this.tpServers.Controls.Add(this.udPort);
            this.tpServers.Controls.Add(this.label5);
            this.tpServers.Controls.Add(this.groupBox1);
            this.tpServers.Controls.Add(this.chkLogonRequired);
            this.tpServers.Controls.Add(this.cboServers);
            this.tpServers.Controls.Add(this.label2);
            this.tpServers.Location = new System.Drawing.Point(4, 22);
            this.tpServers.Name = "tpServers";
            this.tpServers.Size = new System.Drawing.Size(519, 344);
            this.tpServers.TabIndex = 1;
            this.tpServers.Text = "News Servers";
            this.tpServers.Visible = false;
            // 
            // chkSsl
            // 
            this.chkSsl.Location = new System.Drawing.Point(8, 96);
            this.chkSsl.Name = "chkSsl";
            this.chkSsl.TabIndex = 28;
            this.chkSsl.Text = "Uses SSL";
            // 
            // cmdAddServer
            // 
            this.cmdAddServer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdAddServer.Location = new System.Drawing.Point(16, 316);
            this.cmdAddServer.Name = "cmdAddServer";
            this.cmdAddServer.TabIndex = 25;
            this.cmdAddServer.TabStop = false;
            this.cmdAddServer.Text = "Add Server";
            this.cmdAddServer.Click += new System.EventHandler(this.cmdAddServer_Click);
            // 
            // cboServerType
            // 
            this.cboServerType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cboServerType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboServerType.Location = new System.Drawing.Point(8, 56);
            this.cboServerType.Name = "cboServerType";
            this.cboServerType.Size = new System.Drawing.Size(136, 20);
            this.cboServerType.TabIndex = 7;
            // 
            // txtReplyIntro
            // 
            this.txtReplyIntro.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtReplyIntro.Location = new System.Drawing.Point(112, 248);
            this.txtReplyIntro.Multiline = true;
            this.txtReplyIntro.Name = "txtReplyIntro";
            this.txtReplyIntro.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtReplyIntro.Size = new System.Drawing.Size(399, 56);
            this.txtReplyIntro.TabIndex = 21;
            this.txtReplyIntro.Text = "";
            this.txtReplyIntro.Visible = false;
            // 
            // lbToShow
            // 
            this.lbToShow.Items.AddRange(new object[] {
            "Sig >>",
            "Reply Intro >>"});
            this.lbToShow.Location = new System.Drawing.Point(24, 248);
            this.lbToShow.Name = "lbToShow";
            this.lbToShow.Size = new System.Drawing.Size(80, 30);
            this.lbToShow.TabIndex = 20;
            this.lbToShow.SelectedIndexChanged += new System.EventHandler(this.lbToShow_SelectedIndexChanged);
            // 
            // rdoBottomPost
            // 
            this.rdoBottomPost.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.rdoBottomPost.Checked = true;
            this.rdoBottomPost.Location = new System.Drawing.Point(8, 296);
            this.rdoBottomPost.Name = "rdoBottomPost";
            this.rdoBottomPost.Size = new System.Drawing.Size(96, 24);
            this.rdoBottomPost.TabIndex = 24;
            this.rdoBottomPost.TabStop = true;
            this.rdoBottomPost.Text = "Bottom Post";
            // 
            // rdoTopPost
            // 
            this.rdoTopPost.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.rdoTopPost.Location = new System.Drawing.Point(8, 280);
            this.rdoTopPost.Name = "rdoTopPost";
            this.rdoTopPost.Size = new System.Drawing.Size(96, 24);
            this.rdoTopPost.TabIndex = 23;
            this.rdoTopPost.Text = "Top Post";
            // 
            // cmdFolderBrowse
            // 
            this.cmdFolderBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdFolderBrowse.Location = new System.Drawing.Point(416, 152);
            this.cmdFolderBrowse.Name = "cmdFolderBrowse";
            this.cmdFolderBrowse.Size = new System.Drawing.Size(96, 23);
            this.cmdFolderBrowse.TabIndex = 13;
            this.cmdFolderBrowse.Text = "Browse";
            this.cmdFolderBrowse.Click += new System.EventHandler(this.cmdFolderBrowse_Click);
            // 
            // txtFolderName
            // 
            this.txtFolderName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtFolderName.Location = new System.Drawing.Point(112, 152);
            this.txtFolderName.Name = "txtFolderName";
            this.txtFolderName.ReadOnly = true;
            this.txtFolderName.Size = new System.Drawing.Size(279, 20);
            this.txtFolderName.TabIndex = 12;
            this.txtFolderName.TabStop = false;
            this.txtFolderName.Text = "";
            // 
            // label21
            // 
            this.label21.Location = new System.Drawing.Point(24, 152);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(80, 23);
            this.label21.TabIndex = 11;
            this.label21.Text = "Folder Name";
            this.label21.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtServerUrl
            // 
            this.txtServerUrl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtServerUrl.Location = new System.Drawing.Point(112, 32);
            this.txtServerUrl.Name = "txtServerUrl";
            this.txtServerUrl.Size = new System.Drawing.Size(279, 20);
            this.txtServerUrl.TabIndex = 4;
            this.txtServerUrl.Text = "";
            // 
            // label20
            // 
            this.label20.Location = new System.Drawing.Point(8, 32);
            this.label20.Name = "label20";
            this.label20.TabIndex = 3;
            this.label20.Text = "Server URL";
            this.label20.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtSig
            // 
            this.txtSig.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSig.Location = new System.Drawing.Point(112, 256);
            this.txtSig.Multiline = true;
            this.txtSig.Name = "txtSig";
            this.txtSig.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtSig.Size = new System.Drawing.Size(399, 56);
            this.txtSig.TabIndex = 22;
            this.txtSig.Text = "";
            // 
            // cmdTestConnection
            // 
            this.cmdTestConnection.Location = new System.Drawing.Point(8, 120);
            this.cmdTestConnection.Name = "cmdTestConnection";
            this.cmdTestConnection.Size = new System.Drawing.Size(112, 23);
            this.cmdTestConnection.TabIndex = 10;
            this.cmdTestConnection.Text = "Test Connection";
            this.cmdTestConnection.Click += new System.EventHandler(this.cmdTestConnection_Click);
            // 
            // cmdSaveServer
            // 
            this.cmdSaveServer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdSaveServer.Location = new System.Drawing.Point(431, 316);
            this.cmdSaveServer.Name = "cmdSaveServer";
            this.cmdSaveServer.TabIndex = 27;
            this.cmdSaveServer.Text = "Save";
            this.cmdSaveServer.Click += new System.EventHandler(this.cmdSaveServer_Click);
            // 
            // cmdDeleteServer
            // 
            this.cmdDeleteServer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdDeleteServer.CausesValidation = false;
            this.cmdDeleteServer.Location = new System.Drawing.Point(208, 316);
            this.cmdDeleteServer.Name = "cmdDeleteServer";
            this.cmdDeleteServer.Size = new System.Drawing.Size(103, 23);
            this.cmdDeleteServer.TabIndex = 26;
            this.cmdDeleteServer.TabStop = false;
            this.cmdDeleteServer.Text = "Delete Server";
            this.cmdDeleteServer.Click += new System.EventHandler(this.cmdDeleteServer_Click);
            // 
            // txtNewsServer
            // 
            this.txtNewsServer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtNewsServer.Location = new System.Drawing.Point(112, 8);
            this.txtNewsServer.Name = "txtNewsServer";
            this.txtNewsServer.Size = new System.Drawing.Size(375, 20);
            this.txtNewsServer.TabIndex = 1;
            this.txtNewsServer.Text = "";
            this.txtNewsServer.Visible = false;
            this.txtNewsServer.Validating += new System.ComponentModel.CancelEventHandler(this.txtNewsServer_Validating);
            // 
            // txtOrganisation
            // 
            this.txtOrganisation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtOrganisation.Location = new System.Drawing.Point(112, 224);
            this.txtOrganisation.Name = "txtOrganisation";
            this.txtOrganisation.Size = new System.Drawing.Size(399, 20);
            this.txtOrganisation.TabIndex = 19;
            this.txtOrganisation.Text = "";
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(24, 224);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(80, 23);
            this.label8.TabIndex = 18;
            this.label8.Text = "Organisation";
            this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtFullName
            // 
            this.txtFullName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtFullName.Location = new System.Drawing.Point(112, 200);
            this.txtFullName.Name = "txtFullName";
            this.txtFullName.Size = new System.Drawing.Size(399, 20);
            this.txtFullName.TabIndex = 17;
            this.txtFullName.Text = "";
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(24, 200);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(80, 23);
            this.label7.TabIndex = 16;
            this.label7.Text = "Full Name";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtEMail
            // 
            this.txtEMail.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtEMail.Location = new System.Drawing.Point(112, 176);
            this.txtEMail.Name = "txtEMail";
            this.txtEMail.Size = new System.Drawing.Size(399, 20);
            this.txtEMail.TabIndex = 15;
            this.txtEMail.Text = "";
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(24, 176);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(80, 23);
            this.label6.TabIndex = 14;
            this.label6.Text = "EMail Address";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // udPort
            // 
            this.udPort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.udPort.Location = new System.Drawing.Point(447, 32);
            this.udPort.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.udPort.Name = "udPort";
            this.udPort.Size = new System.Drawing.Size(64, 20);
            this.udPort.TabIndex = 6;
            this.udPort.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.udPort.Value = new decimal(new int[] {
            119,
            0,
            0,
            0});
            // 
            // label5
            // 
            this.label5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label5.Location = new System.Drawing.Point(407, 32);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(32, 23);
            this.label5.TabIndex = 5;
            this.label5.Text = "Port";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.txtPassword);
            this.groupBox1.Controls.Add(this.txtUserName);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Enabled = false;
            this.groupBox1.Location = new System.Drawing.Point(152, 64);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(352, 72);
            this.groupBox1.TabIndex = 9;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Logon Information";
            // 
            // txtPassword
            // 
            this.txtPassword.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtPassword.Location = new System.Drawing.Point(88, 40);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(256, 20);
            this.txtPassword.TabIndex = 3;
            this.txtPassword.Text = "";
            // 
            // txtUserName
            // 
            this.txtUserName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtUserName.Location = new System.Drawing.Point(88, 16);
            this.txtUserName.Name = "txtUserName";
            this.txtUserName.Size = new System.Drawing.Size(256, 20);
            this.txtUserName.TabIndex = 1;
            this.txtUserName.Text = "";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(16, 16);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(64, 23);
            this.label4.TabIndex = 0;
            this.label4.Text = "Username";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(16, 40);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(64, 23);
            this.label3.TabIndex = 2;
            this.label3.Text = "Password";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // chkLogonRequired
            // 
            this.chkLogonRequired.Location = new System.Drawing.Point(8, 80);
            this.chkLogonRequired.Name = "chkLogonRequired";
            this.chkLogonRequired.Size = new System.Drawing.Size(136, 24);
            this.chkLogonRequired.TabIndex = 8;
            this.chkLogonRequired.Text = "Server requires Logon";
            this.chkLogonRequired.CheckedChanged += new System.EventHandler(this.chkLogonRequired_CheckedChanged);
            // 
            // cboServers
            // 
            this.cboServers.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cboServers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboServers.Location = new System.Drawing.Point(112, 8);
            this.cboServers.Name = "cboServers";
            this.cboServers.Size = new System.Drawing.Size(399, 20);
            this.cboServers.TabIndex = 2;
            this.cboServers.SelectedIndexChanged += new System.EventHandler(this.cboServers_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(8, 8);
            this.label2.Name = "label2";
            this.label2.TabIndex = 0;
            this.label2.Text = "Friendly Name";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tpGroups
            // 
            this.tpGroups.Controls.Add(this.panel6);
            this.tpGroups.Controls.Add(this.panel3);
            this.tpGroups.Location = new System.Drawing.Point(4, 22);
            this.tpGroups.Name = "tpGroups";
            this.tpGroups.Size = new System.Drawing.Size(519, 344);
            this.tpGroups.TabIndex = 2;
            this.tpGroups.Text = "NewsGroups";
            this.tpGroups.Visible = false;
            // 
            // panel6
            // 
            this.panel6.Controls.Add(this.lstGroups);
            this.panel6.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel6.Location = new System.Drawing.Point(0, 104);
            this.panel6.Name = "panel6";
            this.panel6.Size = new System.Drawing.Size(519, 240);
            this.panel6.TabIndex = 1;
            // 
            // lstGroups
            // 
            this.lstGroups.CheckBoxes = true;
            this.lstGroups.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.nameColumn,
            this.htmlColumn,
            this.firstColumn,
            this.lastColumn,
            this.flagColumn});
            this.lstGroups.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstGroups.FullRowSelect = true;
            this.lstGroups.GridLines = true;
            this.lstGroups.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lstGroups.HideSelection = false;
            this.lstGroups.Location = new System.Drawing.Point(0, 0);
            this.lstGroups.MultiSelect = false;
            this.lstGroups.Name = "lstGroups";
            this.lstGroups.Size = new System.Drawing.Size(519, 240);
            this.lstGroups.TabIndex = 0;
            this.lstGroups.View = System.Windows.Forms.View.Details;
            this.lstGroups.SelectedIndexChanged += new System.EventHandler(this.lstGroups_SelectedIndexChanged);
            this.lstGroups.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.lstGroups_ItemCheck);
            // 
            // nameColumn
            // 
            this.nameColumn.Text = "Group Name";
            this.nameColumn.Width = 250;
            // 
            // htmlColumn
            // 
            this.htmlColumn.Text = "Post HTML";
            this.htmlColumn.Width = 80;
            // 
            // firstColumn
            // 
            this.firstColumn.Text = "Oldest Id";
            // 
            // lastColumn
            // 
            this.lastColumn.Text = "Latest Id";
            // 
            // flagColumn
            // 
            this.flagColumn.Text = "Posting";
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.panel7);
            this.panel3.Controls.Add(this.txtFilter);
            this.panel3.Controls.Add(this.rdoApplyFilter);
            this.panel3.Controls.Add(this.cboServerList);
            this.panel3.Controls.Add(this.cmdGetFullList);
            this.panel3.Controls.Add(this.rdoShowAll);
            this.panel3.Controls.Add(this.rdoShowSubscribed);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel3.Location = new System.Drawing.Point(0, 0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(519, 104);
            this.panel3.TabIndex = 0;
            // 
            // panel7
            // 
            this.panel7.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel7.Controls.Add(this.cmdAll11);
            this.panel7.Controls.Add(this.cmdAll10);
            this.panel7.Controls.Add(this.cmdAll9);
            this.panel7.Controls.Add(this.cmdAll8);
            this.panel7.Controls.Add(this.cmdAll7);
            this.panel7.Controls.Add(this.cmdAll6);
            this.panel7.Controls.Add(this.cmdAll5);
            this.panel7.Controls.Add(this.cmdAll4);
            this.panel7.Controls.Add(this.cmdAll3);
            this.panel7.Controls.Add(this.cmdAll2);
            this.panel7.Controls.Add(this.cmdAll1);
            this.panel7.Controls.Add(this.cmdFilter);
            this.panel7.Controls.Add(this.cmdSubbed);
            this.panel7.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel7.Location = new System.Drawing.Point(0, 80);
            this.panel7.Name = "panel7";
            this.panel7.Size = new System.Drawing.Size(519, 24);
            this.panel7.TabIndex = 6;
            // 
            // cmdAll11
            // 
            this.cmdAll11.Dock = System.Windows.Forms.DockStyle.Left;
            this.cmdAll11.Location = new System.Drawing.Point(468, 0);
            this.cmdAll11.Name = "cmdAll11";
            this.cmdAll11.Size = new System.Drawing.Size(40, 20);
            this.cmdAll11.TabIndex = 12;
            this.cmdAll11.Text = "W-Z";
            this.cmdAll11.Click += new System.EventHandler(this.button2_Click);
            // 
            // cmdAll10
            // 
            this.cmdAll10.Dock = System.Windows.Forms.DockStyle.Left;
            this.cmdAll10.Location = new System.Drawing.Point(428, 0);
            this.cmdAll10.Name = "cmdAll10";
            this.cmdAll10.Size = new System.Drawing.Size(40, 20);
            this.cmdAll10.TabIndex = 11;
            this.cmdAll10.Text = "T-V";
            this.cmdAll10.Click += new System.EventHandler(this.button2_Click);
            // 
            // cmdAll9
            // 
            this.cmdAll9.Dock = System.Windows.Forms.DockStyle.Left;
            this.cmdAll9.Location = new System.Drawing.Point(390, 0);
            this.cmdAll9.Name = "cmdAll9";
            this.cmdAll9.Size = new System.Drawing.Size(38, 20);
            this.cmdAll9.TabIndex = 10;
            this.cmdAll9.Text = "S";
            this.cmdAll9.Click += new System.EventHandler(this.button2_Click);
            // 
            // cmdAll8
            // 
            this.cmdAll8.Dock = System.Windows.Forms.DockStyle.Left;
            this.cmdAll8.Location = new System.Drawing.Point(352, 0);
            this.cmdAll8.Name = "cmdAll8";
            this.cmdAll8.Size = new System.Drawing.Size(38, 20);
            this.cmdAll8.TabIndex = 9;
            this.cmdAll8.Text = "R";
            this.cmdAll8.Click += new System.EventHandler(this.button2_Click);
            // 
            // cmdAll7
            // 
            this.cmdAll7.Dock = System.Windows.Forms.DockStyle.Left;
            this.cmdAll7.Location = new System.Drawing.Point(314, 0);
            this.cmdAll7.Name = "cmdAll7";
            this.cmdAll7.Size = new System.Drawing.Size(38, 20);
            this.cmdAll7.TabIndex = 8;
            this.cmdAll7.Text = "O-Q";
            this.cmdAll7.Click += new System.EventHandler(this.button2_Click);
            // 
            // cmdAll6
            // 
            this.cmdAll6.Dock = System.Windows.Forms.DockStyle.Left;
            this.cmdAll6.Location = new System.Drawing.Point(276, 0);
            this.cmdAll6.Name = "cmdAll6";
            this.cmdAll6.Size = new System.Drawing.Size(38, 20);
            this.cmdAll6.TabIndex = 7;
            this.cmdAll6.Text = "L-N";
            this.cmdAll6.Click += new System.EventHandler(this.button2_Click);
            // 
            // cmdAll5
            // 
            this.cmdAll5.Dock = System.Windows.Forms.DockStyle.Left;
            this.cmdAll5.Location = new System.Drawing.Point(238, 0);
            this.cmdAll5.Name = "cmdAll5";
            this.cmdAll5.Size = new System.Drawing.Size(38, 20);
            this.cmdAll5.TabIndex = 6;
            this.cmdAll5.Text = "I-K";
            this.cmdAll5.Click += new System.EventHandler(this.button2_Click);
            // 
            // cmdAll4
            // 
            this.cmdAll4.Dock = System.Windows.Forms.DockStyle.Left;
            this.cmdAll4.Location = new System.Drawing.Point(200, 0);
            this.cmdAll4.Name = "cmdAll4";
            this.cmdAll4.Size = new System.Drawing.Size(38, 20);
            this.cmdAll4.TabIndex = 5;
            this.cmdAll4.Text = "F-H";
            this.cmdAll4.Click += new System.EventHandler(this.button2_Click);
            // 
            // cmdAll3
            // 
            this.cmdAll3.Dock = System.Windows.Forms.DockStyle.Left;
            this.cmdAll3.Location = new System.Drawing.Point(160, 0);
            this.cmdAll3.Name = "cmdAll3";
            this.cmdAll3.Size = new System.Drawing.Size(40, 20);
            this.cmdAll3.TabIndex = 4;
            this.cmdAll3.Text = "D-E";
            this.cmdAll3.Click += new System.EventHandler(this.button2_Click);
            // 
            // cmdAll2
            // 
            this.cmdAll2.Dock = System.Windows.Forms.DockStyle.Left;
            this.cmdAll2.Location = new System.Drawing.Point(120, 0);
            this.cmdAll2.Name = "cmdAll2";
            this.cmdAll2.Size = new System.Drawing.Size(40, 20);
            this.cmdAll2.TabIndex = 3;
            this.cmdAll2.Text = "B-C";
            this.cmdAll2.Click += new System.EventHandler(this.button2_Click);
            // 
            // cmdAll1
            // 
            this.cmdAll1.Dock = System.Windows.Forms.DockStyle.Left;
            this.cmdAll1.Location = new System.Drawing.Point(80, 0);
            this.cmdAll1.Name = "cmdAll1";
            this.cmdAll1.Size = new System.Drawing.Size(40, 20);
            this.cmdAll1.TabIndex = 2;
            this.cmdAll1.Text = "A";
            this.cmdAll1.Click += new System.EventHandler(this.button2_Click);
            // 
            // cmdFilter
            // 
            this.cmdFilter.Dock = System.Windows.Forms.DockStyle.Left;
            this.cmdFilter.Location = new System.Drawing.Point(40, 0);
            this.cmdFilter.Name = "cmdFilter";
            this.cmdFilter.Size = new System.Drawing.Size(40, 20);
            this.cmdFilter.TabIndex = 1;
            this.cmdFilter.Text = "Filter";
            this.cmdFilter.Click += new System.EventHandler(this.cmdFilter_Click);
            // 
            // cmdSubbed
            // 
            this.cmdSubbed.Dock = System.Windows.Forms.DockStyle.Left;
            this.cmdSubbed.Location = new System.Drawing.Point(0, 0);
            this.cmdSubbed.Name = "cmdSubbed";
            this.cmdSubbed.Size = new System.Drawing.Size(40, 20);
            this.cmdSubbed.TabIndex = 0;
            this.cmdSubbed.Text = "Subs";
            this.cmdSubbed.Click += new System.EventHandler(this.cmdSubbed_Click);
            // 
            // txtFilter
            // 
            this.txtFilter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtFilter.Location = new System.Drawing.Point(216, 56);
            this.txtFilter.Name = "txtFilter";
            this.txtFilter.Size = new System.Drawing.Size(295, 20);
            this.txtFilter.TabIndex = 4;
            this.txtFilter.Text = "";
            this.txtFilter.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtFilter_KeyDown);
            this.txtFilter.Leave += new System.EventHandler(this.txtFilter_Leave);
            // 
            // rdoApplyFilter
            // 
            this.rdoApplyFilter.Location = new System.Drawing.Point(8, 56);
            this.rdoApplyFilter.Name = "rdoApplyFilter";
            this.rdoApplyFilter.Size = new System.Drawing.Size(208, 24);
            this.rdoApplyFilter.TabIndex = 3;
            this.rdoApplyFilter.Text = "Show groups with names containing:";
            this.rdoApplyFilter.CheckedChanged += new System.EventHandler(this.rdoShowSubscribed_CheckedChanged);
            // 
            // cboServerList
            // 
            this.cboServerList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cboServerList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboServerList.Location = new System.Drawing.Point(312, 8);
            this.cboServerList.Name = "cboServerList";
            this.cboServerList.Size = new System.Drawing.Size(200, 20);
            this.cboServerList.TabIndex = 0;
            this.cboServerList.SelectedIndexChanged += new System.EventHandler(this.cboServerList_SelectedIndexChanged);
            // 
            // cmdGetFullList
            // 
            this.cmdGetFullList.Location = new System.Drawing.Point(312, 32);
            this.cmdGetFullList.Name = "cmdGetFullList";
            this.cmdGetFullList.Size = new System.Drawing.Size(192, 23);
            this.cmdGetFullList.TabIndex = 5;
            this.cmdGetFullList.TabStop = false;
            this.cmdGetFullList.Text = "Load full group list from Server";
            this.cmdGetFullList.Click += new System.EventHandler(this.cmdGetFullList_Click);
            // 
            // rdoShowAll
            // 
            this.rdoShowAll.Location = new System.Drawing.Point(8, 32);
            this.rdoShowAll.Name = "rdoShowAll";
            this.rdoShowAll.Size = new System.Drawing.Size(160, 24);
            this.rdoShowAll.TabIndex = 2;
            this.rdoShowAll.Text = "Show All groups";
            this.rdoShowAll.CheckedChanged += new System.EventHandler(this.rdoShowAll_CheckedChanged);
            // 
            // rdoShowSubscribed
            // 
            this.rdoShowSubscribed.Checked = true;
            this.rdoShowSubscribed.Location = new System.Drawing.Point(8, 8);
            this.rdoShowSubscribed.Name = "rdoShowSubscribed";
            this.rdoShowSubscribed.Size = new System.Drawing.Size(160, 24);
            this.rdoShowSubscribed.TabIndex = 1;
            this.rdoShowSubscribed.TabStop = true;
            this.rdoShowSubscribed.Text = "Show Subscribed only";
            this.rdoShowSubscribed.CheckedChanged += new System.EventHandler(this.rdoShowSubscribed_CheckedChanged);
            // 
            // tpKill
            // 
            this.tpKill.Controls.Add(this.panel5);
            this.tpKill.Controls.Add(this.panel4);
            this.tpKill.Location = new System.Drawing.Point(4, 22);
            this.tpKill.Name = "tpKill";
            this.tpKill.Size = new System.Drawing.Size(519, 344);
            this.tpKill.TabIndex = 3;
            this.tpKill.Text = "KillFile Xtra";
            // 
            // panel5
            // 
            this.panel5.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel5.Controls.Add(this.lstKillFile);
            this.panel5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel5.Location = new System.Drawing.Point(0, 112);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(519, 232);
            this.panel5.TabIndex = 1;
            // 
            // lstKillFile
            // 
            this.lstKillFile.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4});
            this.lstKillFile.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstKillFile.FullRowSelect = true;
            this.lstKillFile.GridLines = true;
            this.lstKillFile.HideSelection = false;
            this.lstKillFile.Location = new System.Drawing.Point(0, 0);
            this.lstKillFile.MultiSelect = false;
            this.lstKillFile.Name = "lstKillFile";
            this.lstKillFile.Size = new System.Drawing.Size(515, 228);
            this.lstKillFile.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.lstKillFile.TabIndex = 0;
            this.lstKillFile.View = System.Windows.Forms.View.Details;
            this.lstKillFile.SelectedIndexChanged += new System.EventHandler(this.lstKillFile_SelectedIndexChanged);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Poster Name";
            this.columnHeader1.Width = 170;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Server";
            this.columnHeader2.Width = 105;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Group";
            this.columnHeader3.Width = 130;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Action";
            this.columnHeader4.Width = 200;
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.cboKillActions);
            this.panel4.Controls.Add(this.label15);
            this.panel4.Controls.Add(this.cmdRemoveKillfile);
            this.panel4.Controls.Add(this.cmdAddKillfile);
            this.panel4.Controls.Add(this.cboKillGroup);
            this.panel4.Controls.Add(this.cboKillServer);
            this.panel4.Controls.Add(this.label14);
            this.panel4.Controls.Add(this.label13);
            this.panel4.Controls.Add(this.txtPoster);
            this.panel4.Controls.Add(this.label12);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel4.Location = new System.Drawing.Point(0, 0);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(519, 112);
            this.panel4.TabIndex = 0;
            // 
            // cboKillActions
            // 
            this.cboKillActions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cboKillActions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboKillActions.Location = new System.Drawing.Point(80, 80);
            this.cboKillActions.Name = "cboKillActions";
            this.cboKillActions.Size = new System.Drawing.Size(239, 20);
            this.cboKillActions.TabIndex = 7;
            // 
            // label15
            // 
            this.label15.Location = new System.Drawing.Point(8, 80);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(64, 23);
            this.label15.TabIndex = 6;
            this.label15.Text = "Action";
            this.label15.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cmdRemoveKillfile
            // 
            this.cmdRemoveKillfile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdRemoveKillfile.Location = new System.Drawing.Point(351, 56);
            this.cmdRemoveKillfile.Name = "cmdRemoveKillfile";
            this.cmdRemoveKillfile.Size = new System.Drawing.Size(144, 23);
            this.cmdRemoveKillfile.TabIndex = 9;
            this.cmdRemoveKillfile.Text = "Remove Action";
            this.cmdRemoveKillfile.Click += new System.EventHandler(this.cmdRemoveKillfile_Click);
            // 
            // cmdAddKillfile
            // 
            this.cmdAddKillfile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdAddKillfile.Location = new System.Drawing.Point(351, 16);
            this.cmdAddKillfile.Name = "cmdAddKillfile";
            this.cmdAddKillfile.Size = new System.Drawing.Size(144, 23);
            this.cmdAddKillfile.TabIndex = 8;
            this.cmdAddKillfile.Text = "Add Action";
            this.cmdAddKillfile.Click += new System.EventHandler(this.cmdAddKillfile_Click);
            // 
            // cboKillGroup
            // 
            this.cboKillGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cboKillGroup.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboKillGroup.Location = new System.Drawing.Point(80, 56);
            this.cboKillGroup.Name = "cboKillGroup";
            this.cboKillGroup.Size = new System.Drawing.Size(239, 20);
            this.cboKillGroup.TabIndex = 5;
            // 
            // cboKillServer
            // 
            this.cboKillServer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cboKillServer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboKillServer.Location = new System.Drawing.Point(80, 32);
            this.cboKillServer.Name = "cboKillServer";
            this.cboKillServer.Size = new System.Drawing.Size(239, 20);
            this.cboKillServer.TabIndex = 3;
            this.cboKillServer.SelectedIndexChanged += new System.EventHandler(this.cboKillServer_SelectedIndexChanged);
            // 
            // label14
            // 
            this.label14.Location = new System.Drawing.Point(8, 56);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(64, 23);
            this.label14.TabIndex = 4;
            this.label14.Text = "Group";
            this.label14.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label13
            // 
            this.label13.Location = new System.Drawing.Point(8, 32);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(64, 23);
            this.label13.TabIndex = 2;
            this.label13.Text = "Server";
            this.label13.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtPoster
            // 
            this.txtPoster.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtPoster.Location = new System.Drawing.Point(80, 8);
            this.txtPoster.Name = "txtPoster";
            this.txtPoster.Size = new System.Drawing.Size(239, 20);
            this.txtPoster.TabIndex = 1;
            this.txtPoster.Text = "";
            // 
            // label12
            // 
            this.label12.Location = new System.Drawing.Point(8, 8);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(64, 23);
            this.label12.TabIndex = 0;
            this.label12.Text = "Poster";
            this.label12.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbProfile
            // 
            this.tbProfile.Controls.Add(this.cmdPublishForProfile);
            this.tbProfile.Controls.Add(this.groupBox2);
            this.tbProfile.Controls.Add(this.cmdDisableProfile);
            this.tbProfile.Controls.Add(this.txtProfileToDisable);
            this.tbProfile.Controls.Add(this.label23);
            this.tbProfile.Controls.Add(this.txtCurrentProfile);
            this.tbProfile.Controls.Add(this.label22);
            this.tbProfile.Location = new System.Drawing.Point(4, 22);
            this.tbProfile.Name = "tbProfile";
            this.tbProfile.Size = new System.Drawing.Size(519, 344);
            this.tbProfile.TabIndex = 5;
            this.tbProfile.Text = "Profiles";
            // 
            // cmdPublishForProfile
            // 
            this.cmdPublishForProfile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdPublishForProfile.Location = new System.Drawing.Point(375, 48);
            this.cmdPublishForProfile.Name = "cmdPublishForProfile";
            this.cmdPublishForProfile.Size = new System.Drawing.Size(136, 23);
            this.cmdPublishForProfile.TabIndex = 2;
            this.cmdPublishForProfile.Text = "Publish NewsLook form";
            this.cmdPublishForProfile.Click += new System.EventHandler(this.cmdPublishForProfile_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Controls.Add(this.cmdRemoveDisable);
            this.groupBox2.Controls.Add(this.lvDisabledProfiles);
            this.groupBox2.Location = new System.Drawing.Point(8, 136);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(503, 204);
            this.groupBox2.TabIndex = 6;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Disabled Profiles";
            // 
            // cmdRemoveDisable
            // 
            this.cmdRemoveDisable.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdRemoveDisable.Location = new System.Drawing.Point(8, 172);
            this.cmdRemoveDisable.Name = "cmdRemoveDisable";
            this.cmdRemoveDisable.Size = new System.Drawing.Size(208, 23);
            this.cmdRemoveDisable.TabIndex = 1;
            this.cmdRemoveDisable.Text = "DisableProfile";
            this.cmdRemoveDisable.Click += new System.EventHandler(this.cmdRemoveDisable_Click);
            // 
            // lvDisabledProfiles
            // 
            this.lvDisabledProfiles.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lvDisabledProfiles.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader5,
            this.columnHeader6});
            this.lvDisabledProfiles.FullRowSelect = true;
            this.lvDisabledProfiles.GridLines = true;
            this.lvDisabledProfiles.HideSelection = false;
            this.lvDisabledProfiles.Location = new System.Drawing.Point(8, 24);
            this.lvDisabledProfiles.MultiSelect = false;
            this.lvDisabledProfiles.Name = "lvDisabledProfiles";
            this.lvDisabledProfiles.Size = new System.Drawing.Size(479, 140);
            this.lvDisabledProfiles.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.lvDisabledProfiles.TabIndex = 0;
            this.lvDisabledProfiles.View = System.Windows.Forms.View.Details;
            this.lvDisabledProfiles.SelectedIndexChanged += new System.EventHandler(this.lvDisabledProfiles_SelectedIndexChanged);
            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "Profile name";
            this.columnHeader5.Width = 236;
            // 
            // columnHeader6
            // 
            this.columnHeader6.Text = "Date Disabled";
            this.columnHeader6.Width = 232;
            // 
            // cmdDisableProfile
            // 
            this.cmdDisableProfile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdDisableProfile.Location = new System.Drawing.Point(403, 104);
            this.cmdDisableProfile.Name = "cmdDisableProfile";
            this.cmdDisableProfile.Size = new System.Drawing.Size(104, 23);
            this.cmdDisableProfile.TabIndex = 5;
            this.cmdDisableProfile.Text = "DisableProfile";
            this.cmdDisableProfile.Click += new System.EventHandler(this.cmdDisableProfile_Click);
            // 
            // txtProfileToDisable
            // 
            this.txtProfileToDisable.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtProfileToDisable.Location = new System.Drawing.Point(176, 80);
            this.txtProfileToDisable.Name = "txtProfileToDisable";
            this.txtProfileToDisable.Size = new System.Drawing.Size(335, 20);
            this.txtProfileToDisable.TabIndex = 4;
            this.txtProfileToDisable.Text = "";
            this.txtProfileToDisable.TextChanged += new System.EventHandler(this.txtProfileToDisable_TextChanged);
            // 
            // label23
            // 
            this.label23.Location = new System.Drawing.Point(16, 80);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(152, 23);
            this.label23.TabIndex = 3;
            this.label23.Text = "Add Profile to disabled list";
            this.label23.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtCurrentProfile
            // 
            this.txtCurrentProfile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtCurrentProfile.Location = new System.Drawing.Point(176, 24);
            this.txtCurrentProfile.Name = "txtCurrentProfile";
            this.txtCurrentProfile.ReadOnly = true;
            this.txtCurrentProfile.Size = new System.Drawing.Size(335, 20);
            this.txtCurrentProfile.TabIndex = 1;
            this.txtCurrentProfile.Text = "";
            // 
            // label22
            // 
            this.label22.Location = new System.Drawing.Point(16, 24);
            this.label22.Name = "label22";
            this.label22.TabIndex = 0;
            this.label22.Text = "Current Profile";
            this.label22.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tpAdvanced
            // 
            this.tpAdvanced.Controls.Add(this.groupBox5);
            this.tpAdvanced.Controls.Add(this.label29);
            this.tpAdvanced.Controls.Add(this.groupBox3);
            this.tpAdvanced.Controls.Add(this.chkClearCache);
            this.tpAdvanced.Controls.Add(this.cmdBackup);
            this.tpAdvanced.Controls.Add(this.lblLogFileSize);
            this.tpAdvanced.Controls.Add(this.cmdDeleteLog);
            this.tpAdvanced.Controls.Add(this.cmdRemoveLoggerType);
            this.tpAdvanced.Controls.Add(this.cmdAddLoggerType);
            this.tpAdvanced.Controls.Add(this.lvLoggerTypesused);
            this.tpAdvanced.Controls.Add(this.lvAvailableLoggerTypes);
            this.tpAdvanced.Controls.Add(this.label18);
            this.tpAdvanced.Controls.Add(this.cmdAdvSave);
            this.tpAdvanced.Controls.Add(this.txtAdvForm);
            this.tpAdvanced.Controls.Add(this.label17);
            this.tpAdvanced.Location = new System.Drawing.Point(4, 22);
            this.tpAdvanced.Name = "tpAdvanced";
            this.tpAdvanced.Size = new System.Drawing.Size(519, 344);
            this.tpAdvanced.TabIndex = 4;
            this.tpAdvanced.Text = "Advanced";
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.txtRuntime);
            this.groupBox5.Location = new System.Drawing.Point(16, 136);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(304, 104);
            this.groupBox5.TabIndex = 14;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Run time info";
            // 
            // txtRuntime
            // 
            this.txtRuntime.Location = new System.Drawing.Point(3, 16);
            this.txtRuntime.Multiline = true;
            this.txtRuntime.Name = "txtRuntime";
            this.txtRuntime.ReadOnly = true;
            this.txtRuntime.Size = new System.Drawing.Size(293, 80);
            this.txtRuntime.TabIndex = 0;
            this.txtRuntime.Text = "";
            this.txtRuntime.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label29
            // 
            this.label29.Location = new System.Drawing.Point(352, 248);
            this.label29.Name = "label29";
            this.label29.Size = new System.Drawing.Size(136, 23);
            this.label29.TabIndex = 13;
            this.label29.Text = "Logging Types logged:";
            this.label29.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.rdoPerGroup);
            this.groupBox3.Controls.Add(this.rdoPerServer);
            this.groupBox3.Location = new System.Drawing.Point(16, 56);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(304, 72);
            this.groupBox3.TabIndex = 12;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Collection Resources";
            // 
            // rdoPerGroup
            // 
            this.rdoPerGroup.Location = new System.Drawing.Point(16, 40);
            this.rdoPerGroup.Name = "rdoPerGroup";
            this.rdoPerGroup.Size = new System.Drawing.Size(232, 24);
            this.rdoPerGroup.TabIndex = 1;
            this.rdoPerGroup.Text = "One thread per Group to collect from";
            this.rdoPerGroup.CheckedChanged += new System.EventHandler(this.ThreadOptionChanged);
            // 
            // rdoPerServer
            // 
            this.rdoPerServer.Location = new System.Drawing.Point(16, 16);
            this.rdoPerServer.Name = "rdoPerServer";
            this.rdoPerServer.Size = new System.Drawing.Size(240, 24);
            this.rdoPerServer.TabIndex = 0;
            this.rdoPerServer.Text = "One thread per Server to collect from";
            this.rdoPerServer.CheckedChanged += new System.EventHandler(this.ThreadOptionChanged);
            // 
            // chkClearCache
            // 
            this.chkClearCache.Location = new System.Drawing.Point(16, 32);
            this.chkClearCache.Name = "chkClearCache";
            this.chkClearCache.Size = new System.Drawing.Size(240, 24);
            this.chkClearCache.TabIndex = 11;
            this.chkClearCache.Text = "Clear Outlook\'s Form Cache on Closedown";
            this.chkClearCache.CheckedChanged += new System.EventHandler(this.chkClearCache_CheckedChanged);
            // 
            // cmdBackup
            // 
            this.cmdBackup.Location = new System.Drawing.Point(344, 104);
            this.cmdBackup.Name = "cmdBackup";
            this.cmdBackup.Size = new System.Drawing.Size(152, 23);
            this.cmdBackup.TabIndex = 10;
            this.cmdBackup.Text = "Backup Configuration Data";
            this.cmdBackup.Click += new System.EventHandler(this.cmdBackup_Click);
            // 
            // lblLogFileSize
            // 
            this.lblLogFileSize.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblLogFileSize.Location = new System.Drawing.Point(336, 152);
            this.lblLogFileSize.Name = "lblLogFileSize";
            this.lblLogFileSize.Size = new System.Drawing.Size(176, 48);
            this.lblLogFileSize.TabIndex = 3;
            this.lblLogFileSize.Text = "Log File Size";
            this.lblLogFileSize.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblLogFileSize.Click += new System.EventHandler(this.lblLogFileSize_Click);
            // 
            // cmdDeleteLog
            // 
            this.cmdDeleteLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdDeleteLog.Location = new System.Drawing.Point(352, 200);
            this.cmdDeleteLog.Name = "cmdDeleteLog";
            this.cmdDeleteLog.Size = new System.Drawing.Size(152, 23);
            this.cmdDeleteLog.TabIndex = 4;
            this.cmdDeleteLog.Text = "Delete Log File";
            this.cmdDeleteLog.Click += new System.EventHandler(this.cmdDeleteLog_Click);
            // 
            // cmdRemoveLoggerType
            // 
            this.cmdRemoveLoggerType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdRemoveLoggerType.Location = new System.Drawing.Point(200, 304);
            this.cmdRemoveLoggerType.Name = "cmdRemoveLoggerType";
            this.cmdRemoveLoggerType.Size = new System.Drawing.Size(123, 23);
            this.cmdRemoveLoggerType.TabIndex = 9;
            this.cmdRemoveLoggerType.Text = "<<";
            this.cmdRemoveLoggerType.Click += new System.EventHandler(this.cmdRemoveLoggerType_Click);
            // 
            // cmdAddLoggerType
            // 
            this.cmdAddLoggerType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdAddLoggerType.Location = new System.Drawing.Point(200, 272);
            this.cmdAddLoggerType.Name = "cmdAddLoggerType";
            this.cmdAddLoggerType.Size = new System.Drawing.Size(123, 23);
            this.cmdAddLoggerType.TabIndex = 7;
            this.cmdAddLoggerType.Text = ">>";
            this.cmdAddLoggerType.Click += new System.EventHandler(this.cmdAddLoggerType_Click);
            // 
            // lvLoggerTypesused
            // 
            this.lvLoggerTypesused.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lvLoggerTypesused.Location = new System.Drawing.Point(336, 272);
            this.lvLoggerTypesused.Name = "lvLoggerTypesused";
            this.lvLoggerTypesused.Size = new System.Drawing.Size(176, 69);
            this.lvLoggerTypesused.Sorted = true;
            this.lvLoggerTypesused.TabIndex = 8;
            this.lvLoggerTypesused.DoubleClick += new System.EventHandler(this.lvLoggerTypesused_DoubleClick);
            // 
            // lvAvailableLoggerTypes
            // 
            this.lvAvailableLoggerTypes.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.lvAvailableLoggerTypes.Location = new System.Drawing.Point(8, 272);
            this.lvAvailableLoggerTypes.Name = "lvAvailableLoggerTypes";
            this.lvAvailableLoggerTypes.Size = new System.Drawing.Size(176, 69);
            this.lvAvailableLoggerTypes.Sorted = true;
            this.lvAvailableLoggerTypes.TabIndex = 6;
            this.lvAvailableLoggerTypes.DoubleClick += new System.EventHandler(this.lvAvailableLoggerTypes_DoubleClick);
            // 
            // label18
            // 
            this.label18.Location = new System.Drawing.Point(8, 248);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(152, 23);
            this.label18.TabIndex = 5;
            this.label18.Text = "Logging Types unlogged:";
            this.label18.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cmdAdvSave
            // 
            this.cmdAdvSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdAdvSave.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.cmdAdvSave.Location = new System.Drawing.Point(400, 32);
            this.cmdAdvSave.Name = "cmdAdvSave";
            this.cmdAdvSave.Size = new System.Drawing.Size(104, 32);
            this.cmdAdvSave.TabIndex = 2;
            this.cmdAdvSave.TabStop = false;
            this.cmdAdvSave.Text = "Save Form";
            this.cmdAdvSave.Click += new System.EventHandler(this.cmdAdvSave_Click);
            // 
            // txtAdvForm
            // 
            this.txtAdvForm.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtAdvForm.Location = new System.Drawing.Point(144, 8);
            this.txtAdvForm.Name = "txtAdvForm";
            this.txtAdvForm.Size = new System.Drawing.Size(359, 20);
            this.txtAdvForm.TabIndex = 1;
            this.txtAdvForm.TabStop = false;
            this.txtAdvForm.Text = "";
            // 
            // label17
            // 
            this.label17.Location = new System.Drawing.Point(16, 8);
            this.label17.Name = "label17";
            this.label17.TabIndex = 0;
            this.label17.Text = "Form for Posting";
            this.label17.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tpCodePages
            // 
            this.tpCodePages.Controls.Add(this.panel2);
            this.tpCodePages.Controls.Add(this.panel1);
            this.tpCodePages.Location = new System.Drawing.Point(4, 22);
            this.tpCodePages.Name = "tpCodePages";
            this.tpCodePages.Size = new System.Drawing.Size(519, 344);
            this.tpCodePages.TabIndex = 6;
            this.tpCodePages.Text = "CodePages";
            // 
            // panel2
            // 
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel2.Controls.Add(this.lvCp);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 96);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(519, 248);
            this.panel2.TabIndex = 11;
            // 
            // lvCp
            // 
            this.lvCp.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.CharSet,
            this.columnHeader7,
            this.columnHeader8});
            this.lvCp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvCp.FullRowSelect = true;
            this.lvCp.GridLines = true;
            this.lvCp.HideSelection = false;
            this.lvCp.Location = new System.Drawing.Point(0, 0);
            this.lvCp.MultiSelect = false;
            this.lvCp.Name = "lvCp";
            this.lvCp.Size = new System.Drawing.Size(515, 244);
            this.lvCp.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.lvCp.TabIndex = 0;
            this.lvCp.View = System.Windows.Forms.View.Details;
            this.lvCp.SelectedIndexChanged += new System.EventHandler(this.lvCp_SelectedIndexChanged);
            // 
            // CharSet
            // 
            this.CharSet.Text = "CharSet";
            this.CharSet.Width = 100;
            // 
            // columnHeader7
            // 
            this.columnHeader7.Text = "CodePage";
            this.columnHeader7.Width = 100;
            // 
            // columnHeader8
            // 
            this.columnHeader8.Text = "Description";
            this.columnHeader8.Width = 248;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.cmdCpSave);
            this.panel1.Controls.Add(this.cmdCpDelete);
            this.panel1.Controls.Add(this.udCodePage);
            this.panel1.Controls.Add(this.txtCpDescription);
            this.panel1.Controls.Add(this.txtCpCharSet);
            this.panel1.Controls.Add(this.label26);
            this.panel1.Controls.Add(this.label25);
            this.panel1.Controls.Add(this.label24);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(519, 96);
            this.panel1.TabIndex = 0;
            // 
            // cmdCpSave
            // 
            this.cmdCpSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCpSave.Location = new System.Drawing.Point(431, 64);
            this.cmdCpSave.Name = "cmdCpSave";
            this.cmdCpSave.TabIndex = 7;
            this.cmdCpSave.Text = "Save";
            this.cmdCpSave.Click += new System.EventHandler(this.cmdCpSave_Click);
            // 
            // cmdCpDelete
            // 
            this.cmdCpDelete.Location = new System.Drawing.Point(8, 64);
            this.cmdCpDelete.Name = "cmdCpDelete";
            this.cmdCpDelete.Size = new System.Drawing.Size(104, 23);
            this.cmdCpDelete.TabIndex = 6;
            this.cmdCpDelete.TabStop = false;
            this.cmdCpDelete.Text = "Delete";
            this.cmdCpDelete.Click += new System.EventHandler(this.cmdCpDelete_Click);
            // 
            // udCodePage
            // 
            this.udCodePage.Location = new System.Drawing.Point(112, 40);
            this.udCodePage.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.udCodePage.Name = "udCodePage";
            this.udCodePage.Size = new System.Drawing.Size(104, 20);
            this.udCodePage.TabIndex = 4;
            // 
            // txtCpDescription
            // 
            this.txtCpDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtCpDescription.Location = new System.Drawing.Point(216, 40);
            this.txtCpDescription.Name = "txtCpDescription";
            this.txtCpDescription.Size = new System.Drawing.Size(287, 20);
            this.txtCpDescription.TabIndex = 5;
            this.txtCpDescription.Text = "";
            // 
            // txtCpCharSet
            // 
            this.txtCpCharSet.Location = new System.Drawing.Point(8, 40);
            this.txtCpCharSet.Name = "txtCpCharSet";
            this.txtCpCharSet.TabIndex = 3;
            this.txtCpCharSet.Text = "";
            // 
            // label26
            // 
            this.label26.Location = new System.Drawing.Point(216, 16);
            this.label26.Name = "label26";
            this.label26.Size = new System.Drawing.Size(192, 23);
            this.label26.TabIndex = 2;
            this.label26.Text = "Description";
            this.label26.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label25
            // 
            this.label25.Location = new System.Drawing.Point(8, 16);
            this.label25.Name = "label25";
            this.label25.TabIndex = 0;
            this.label25.Text = "CharSet Id";
            this.label25.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label24
            // 
            this.label24.Location = new System.Drawing.Point(112, 16);
            this.label24.Name = "label24";
            this.label24.TabIndex = 1;
            this.label24.Text = "CodePage number";
            this.label24.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tpCollectionGroup
            // 
            this.tpCollectionGroup.Controls.Add(this.cmdDeleteSet);
            this.tpCollectionGroup.Controls.Add(this.cmdAddTimingToGroup);
            this.tpCollectionGroup.Controls.Add(this.txtGroupDefinition);
            this.tpCollectionGroup.Controls.Add(this.cmdAddTiming);
            this.tpCollectionGroup.Controls.Add(this.tvTimings);
            this.tpCollectionGroup.Controls.Add(this.label28);
            this.tpCollectionGroup.Controls.Add(this.udGroupInterval);
            this.tpCollectionGroup.Controls.Add(this.chkTimed);
            this.tpCollectionGroup.Controls.Add(this.label27);
            this.tpCollectionGroup.Controls.Add(this.cboCollectionGroup);
            this.tpCollectionGroup.Location = new System.Drawing.Point(4, 22);
            this.tpCollectionGroup.Name = "tpCollectionGroup";
            this.tpCollectionGroup.Size = new System.Drawing.Size(519, 344);
            this.tpCollectionGroup.TabIndex = 7;
            this.tpCollectionGroup.Text = "Sets";
            // 
            // cmdDeleteSet
            // 
            this.cmdDeleteSet.Location = new System.Drawing.Point(16, 56);
            this.cmdDeleteSet.Name = "cmdDeleteSet";
            this.cmdDeleteSet.Size = new System.Drawing.Size(184, 23);
            this.cmdDeleteSet.TabIndex = 8;
            this.cmdDeleteSet.TabStop = false;
            this.cmdDeleteSet.Text = "Delete Set";
            this.cmdDeleteSet.Click += new System.EventHandler(this.cmdDeleteSet_Click);
            // 
            // cmdAddTimingToGroup
            // 
            this.cmdAddTimingToGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdAddTimingToGroup.Location = new System.Drawing.Point(40, 320);
            this.cmdAddTimingToGroup.Name = "cmdAddTimingToGroup";
            this.cmdAddTimingToGroup.Size = new System.Drawing.Size(440, 23);
            this.cmdAddTimingToGroup.TabIndex = 7;
            this.cmdAddTimingToGroup.Text = "Add to Group";
            this.cmdAddTimingToGroup.Visible = false;
            this.cmdAddTimingToGroup.Click += new System.EventHandler(this.cmdAddTimingToGroup_Click);
            // 
            // txtGroupDefinition
            // 
            this.txtGroupDefinition.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtGroupDefinition.Location = new System.Drawing.Point(80, 8);
            this.txtGroupDefinition.Name = "txtGroupDefinition";
            this.txtGroupDefinition.Size = new System.Drawing.Size(408, 20);
            this.txtGroupDefinition.TabIndex = 1;
            this.txtGroupDefinition.Text = "";
            // 
            // cmdAddTiming
            // 
            this.cmdAddTiming.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdAddTiming.Location = new System.Drawing.Point(320, 56);
            this.cmdAddTiming.Name = "cmdAddTiming";
            this.cmdAddTiming.Size = new System.Drawing.Size(184, 23);
            this.cmdAddTiming.TabIndex = 5;
            this.cmdAddTiming.Text = "Add Set Definition";
            this.cmdAddTiming.Click += new System.EventHandler(this.cmdAddTiming_Click);
            // 
            // tvTimings
            // 
            this.tvTimings.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tvTimings.ImageList = this.imageList1;
            this.tvTimings.Location = new System.Drawing.Point(16, 80);
            this.tvTimings.Name = "tvTimings";
            this.tvTimings.Size = new System.Drawing.Size(488, 240);
            this.tvTimings.TabIndex = 6;
            this.tvTimings.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvTimings_AfterSelect);
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Black;
            // 
            // label28
            // 
            this.label28.Location = new System.Drawing.Point(16, 8);
            this.label28.Name = "label28";
            this.label28.Size = new System.Drawing.Size(64, 23);
            this.label28.TabIndex = 0;
            this.label28.Text = "Set";
            this.label28.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // udGroupInterval
            // 
            this.udGroupInterval.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.udGroupInterval.Location = new System.Drawing.Point(440, 32);
            this.udGroupInterval.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.udGroupInterval.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.udGroupInterval.Name = "udGroupInterval";
            this.udGroupInterval.Size = new System.Drawing.Size(64, 20);
            this.udGroupInterval.TabIndex = 4;
            this.udGroupInterval.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.udGroupInterval.Value = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.udGroupInterval.Leave += new System.EventHandler(this.udGroupInterval_Leave);
            // 
            // chkTimed
            // 
            this.chkTimed.Location = new System.Drawing.Point(80, 32);
            this.chkTimed.Name = "chkTimed";
            this.chkTimed.Size = new System.Drawing.Size(128, 24);
            this.chkTimed.TabIndex = 2;
            this.chkTimed.Text = "Collect automatically";
            this.chkTimed.CheckedChanged += new System.EventHandler(this.chkTimed_CheckedChanged);
            // 
            // label27
            // 
            this.label27.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label27.Location = new System.Drawing.Point(368, 32);
            this.label27.Name = "label27";
            this.label27.Size = new System.Drawing.Size(64, 23);
            this.label27.TabIndex = 3;
            this.label27.Text = "Interval";
            this.label27.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cboCollectionGroup
            // 
            this.cboCollectionGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cboCollectionGroup.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboCollectionGroup.Location = new System.Drawing.Point(80, 8);
            this.cboCollectionGroup.Name = "cboCollectionGroup";
            this.cboCollectionGroup.Size = new System.Drawing.Size(424, 20);
            this.cboCollectionGroup.TabIndex = 2;
            this.cboCollectionGroup.SelectedIndexChanged += new System.EventHandler(this.cboCollectionGroup_SelectedIndexChanged);
            // 
            // tpTimeZones
            // 
            this.tpTimeZones.Controls.Add(this.lvTZ);
            this.tpTimeZones.Controls.Add(this.panel8);
            this.tpTimeZones.Location = new System.Drawing.Point(4, 22);
            this.tpTimeZones.Name = "tpTimeZones";
            this.tpTimeZones.Size = new System.Drawing.Size(519, 344);
            this.tpTimeZones.TabIndex = 8;
            this.tpTimeZones.Text = "TZ";
            // 
            // lvTZ
            // 
            this.lvTZ.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader9,
            this.columnHeader10});
            this.lvTZ.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvTZ.FullRowSelect = true;
            this.lvTZ.GridLines = true;
            this.lvTZ.HideSelection = false;
            this.lvTZ.Location = new System.Drawing.Point(0, 96);
            this.lvTZ.Name = "lvTZ";
            this.lvTZ.Size = new System.Drawing.Size(519, 248);
            this.lvTZ.TabIndex = 16;
            this.lvTZ.View = System.Windows.Forms.View.Details;
            this.lvTZ.SelectedIndexChanged += new System.EventHandler(this.lvTZ_SelectedIndexChanged);
            // 
            // columnHeader9
            // 
            this.columnHeader9.Text = "TimeZone";
            this.columnHeader9.Width = 200;
            // 
            // columnHeader10
            // 
            this.columnHeader10.Text = "Offset";
            // 
            // panel8
            // 
            this.panel8.Controls.Add(this.txtTZName);
            this.panel8.Controls.Add(this.label34);
            this.panel8.Controls.Add(this.label33);
            this.panel8.Controls.Add(this.label35);
            this.panel8.Controls.Add(this.cmdTZDelete);
            this.panel8.Controls.Add(this.cmdTZSave);
            this.panel8.Controls.Add(this.udTZHours);
            this.panel8.Controls.Add(this.label32);
            this.panel8.Controls.Add(this.udTZMins);
            this.panel8.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel8.Location = new System.Drawing.Point(0, 0);
            this.panel8.Name = "panel8";
            this.panel8.Size = new System.Drawing.Size(519, 96);
            this.panel8.TabIndex = 15;
            // 
            // txtTZName
            // 
            this.txtTZName.Location = new System.Drawing.Point(120, 24);
            this.txtTZName.Name = "txtTZName";
            this.txtTZName.TabIndex = 1;
            this.txtTZName.Text = "";
            // 
            // label34
            // 
            this.label34.Location = new System.Drawing.Point(336, 8);
            this.label34.Name = "label34";
            this.label34.Size = new System.Drawing.Size(56, 16);
            this.label34.TabIndex = 7;
            this.label34.Text = "Hours";
            this.label34.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label33
            // 
            this.label33.Location = new System.Drawing.Point(232, 24);
            this.label33.Name = "label33";
            this.label33.Size = new System.Drawing.Size(80, 23);
            this.label33.TabIndex = 2;
            this.label33.Text = "Default Offset";
            this.label33.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label35
            // 
            this.label35.Location = new System.Drawing.Point(424, 8);
            this.label35.Name = "label35";
            this.label35.Size = new System.Drawing.Size(56, 16);
            this.label35.TabIndex = 6;
            this.label35.Text = "Minutes";
            this.label35.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cmdTZDelete
            // 
            this.cmdTZDelete.Location = new System.Drawing.Point(16, 56);
            this.cmdTZDelete.Name = "cmdTZDelete";
            this.cmdTZDelete.TabIndex = 14;
            this.cmdTZDelete.Text = "Delete";
            this.cmdTZDelete.Click += new System.EventHandler(this.cmdTZDelete_Click);
            // 
            // cmdTZSave
            // 
            this.cmdTZSave.Location = new System.Drawing.Point(408, 56);
            this.cmdTZSave.Name = "cmdTZSave";
            this.cmdTZSave.Size = new System.Drawing.Size(80, 23);
            this.cmdTZSave.TabIndex = 13;
            this.cmdTZSave.Text = "Save";
            this.cmdTZSave.Click += new System.EventHandler(this.cmdTZSave_Click);
            // 
            // udTZHours
            // 
            this.udTZHours.Location = new System.Drawing.Point(336, 24);
            this.udTZHours.Maximum = new decimal(new int[] {
            24,
            0,
            0,
            0});
            this.udTZHours.Minimum = new decimal(new int[] {
            24,
            0,
            0,
            -2147483648});
            this.udTZHours.Name = "udTZHours";
            this.udTZHours.Size = new System.Drawing.Size(56, 20);
            this.udTZHours.TabIndex = 3;
            // 
            // label32
            // 
            this.label32.Location = new System.Drawing.Point(16, 24);
            this.label32.Name = "label32";
            this.label32.TabIndex = 0;
            this.label32.Text = "Time Zone name";
            this.label32.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // udTZMins
            // 
            this.udTZMins.Location = new System.Drawing.Point(424, 24);
            this.udTZMins.Maximum = new decimal(new int[] {
            59,
            0,
            0,
            0});
            this.udTZMins.Name = "udTZMins";
            this.udTZMins.Size = new System.Drawing.Size(64, 20);
            this.udTZMins.TabIndex = 4;
            // 
            // splitter
            // 
            this.splitter.Location = new System.Drawing.Point(192, 0);
            this.splitter.Name = "splitter";
            this.splitter.Size = new System.Drawing.Size(5, 430);
            this.splitter.TabIndex = 5;
            this.splitter.TabStop = false;
            // 
            // panelLeft
            // 
            this.panelLeft.Controls.Add(this.tvMenu);
            this.panelLeft.Controls.Add(this.pictureBox1);
            this.panelLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelLeft.Location = new System.Drawing.Point(0, 0);
            this.panelLeft.Name = "panelLeft";
            this.panelLeft.Size = new System.Drawing.Size(192, 430);
            this.panelLeft.TabIndex = 0;
            // 
            // tvMenu
            // 
            this.tvMenu.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvMenu.ImageList = this.imageList1;
            this.tvMenu.Location = new System.Drawing.Point(0, 40);
            this.tvMenu.Name = "tvMenu";
            this.tvMenu.Size = new System.Drawing.Size(192, 390);
            this.tvMenu.TabIndex = 0;
            this.tvMenu.TabStop = false;
            this.tvMenu.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvMenu_AfterSelect);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(192, 40);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // panelMain
            // 
            this.panelMain.Controls.Add(this.panelMainBody);
            this.panelMain.Controls.Add(this.panelClose);
            this.panelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelMain.Location = new System.Drawing.Point(197, 0);
            this.panelMain.Name = "panelMain";
            this.panelMain.Size = new System.Drawing.Size(531, 430);
            this.panelMain.TabIndex = 4;
            // 
            // Configuration
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(728, 430);
            this.Controls.Add(this.panelMain);
            this.Controls.Add(this.splitter);
            this.Controls.Add(this.panelLeft);
            this.HelpButton = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Configuration";
            this.Text = "NewsLook Configuration";
            this.Load += new System.EventHandler(this.Configuration_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.Configuration_HelpRequested);
            this.Activated += new System.EventHandler(this.Configuration_Activated);
            this.Deactivate += new System.EventHandler(this.Configuration_Deactivate);
            this.panelClose.ResumeLayout(false);
            this.panelMainBody.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tpCollection.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.udDelay)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.udMaxEver)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.udMaxMessages)).EndInit();
            this.tpServers.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.udPort)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.tpGroups.ResumeLayout(false);
            this.panel6.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel7.ResumeLayout(false);
            this.tpKill.ResumeLayout(false);
            this.panel5.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.tbProfile.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.tpAdvanced.ResumeLayout(false);
            this.groupBox5.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.tpCodePages.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.udCodePage)).EndInit();
            this.tpCollectionGroup.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.udGroupInterval)).EndInit();
            this.tpTimeZones.ResumeLayout(false);
            this.panel8.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.udTZHours)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.udTZMins)).EndInit();
            this.panelLeft.ResumeLayout(false);
            this.panelMain.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

    }
}
