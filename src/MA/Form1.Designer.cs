namespace MA
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.panel1 = new System.Windows.Forms.Panel();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.dataGridViewLog = new System.Windows.Forms.DataGridView();
            this.FullPath = new System.Windows.Forms.DataGridViewImageColumn();
            this.Filename = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Status = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Progress = new MA.UI.DataGridViewProgressColumn();
            this.panel2 = new System.Windows.Forms.Panel();
            this.buttonClosePanel = new System.Windows.Forms.Button();
            this.formFileInfo1 = new MA.UI.FormFileInfo();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.panelAccountExpired = new System.Windows.Forms.Panel();
            this.labelSubscriptionExpired = new System.Windows.Forms.Label();
            this.buttonEnterActivationCode = new System.Windows.Forms.Button();
            this.buttonPurchaseNow = new System.Windows.Forms.Button();
            this.checkBoxAutoThrottle = new System.Windows.Forms.CheckBox();
            this.labelThrottle = new System.Windows.Forms.Label();
            this.trackBarBackupSpeed = new System.Windows.Forms.TrackBar();
            this.buttonSuspendActivate = new System.Windows.Forms.Button();
            this.buttonRenewAccount = new System.Windows.Forms.Button();
            this.checkBoxFileInfo = new System.Windows.Forms.CheckBox();
            this.pictureSystem = new System.Windows.Forms.PictureBox();
            this.labelBandwidth = new System.Windows.Forms.Label();
            this.picturePhotos = new System.Windows.Forms.PictureBox();
            this.labelTimeToComplete = new System.Windows.Forms.Label();
            this.pictureDocuments = new System.Windows.Forms.PictureBox();
            this.labelSystem = new System.Windows.Forms.Label();
            this.labelPhotoVideo = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.crawlingStateLabel = new System.Windows.Forms.Label();
            this.labelDocuments = new System.Windows.Forms.Label();
            this.progressBarSystem = new System.Windows.Forms.ProgressBar();
            this.progressBarPhotos = new System.Windows.Forms.ProgressBar();
            this.button1 = new System.Windows.Forms.Button();
            this.buttonOptions = new System.Windows.Forms.Button();
            this.contextMenuStripOptions = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItemSuspendRestart = new System.Windows.Forms.ToolStripMenuItem();
            this.refreshBackupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.resetBackupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.showTipsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemStatistics = new System.Windows.Forms.ToolStripMenuItem();
            this.showFailuresReportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemShowLog = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemDumpQueue = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.cheToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.lblFileName = new System.Windows.Forms.Label();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.label1 = new System.Windows.Forms.Label();
            this.progressBarDocs = new System.Windows.Forms.ProgressBar();
            this.labelDocumentsCount = new System.Windows.Forms.Label();
            this.labelSystemCount = new System.Windows.Forms.Label();
            this.labelPhotoCount = new System.Windows.Forms.Label();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.dataGridViewProgressColumn1 = new MA.UI.DataGridViewProgressColumn();
            this.timerRefreshBackupStatus = new System.Windows.Forms.Timer(this.components);
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonSearch = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonLiveDisk = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonStatus = new System.Windows.Forms.ToolStripButton();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.panel1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewLog)).BeginInit();
            this.panel2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.panelAccountExpired.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarBackupSpeed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureSystem)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picturePhotos)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureDocuments)).BeginInit();
            this.contextMenuStripOptions.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.panel1.Controls.Add(this.groupBox2);
            this.panel1.Controls.Add(this.groupBox1);
            this.panel1.Name = "panel1";
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.BackColor = System.Drawing.Color.White;
            this.groupBox2.Controls.Add(this.splitContainer1);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.dataGridViewLog);
            this.splitContainer1.Panel2.Controls.Add(this.panel2);
            this.splitContainer1.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitContainer1_SplitterMoved);
            // 
            // dataGridViewLog
            // 
            this.dataGridViewLog.AllowUserToAddRows = false;
            this.dataGridViewLog.AllowUserToDeleteRows = false;
            this.dataGridViewLog.AllowUserToOrderColumns = true;
            resources.ApplyResources(this.dataGridViewLog, "dataGridViewLog");
            this.dataGridViewLog.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dataGridViewLog.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.dataGridViewLog.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewLog.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.FullPath,
            this.Filename,
            this.Status,
            this.Progress});
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold);
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.Color.LightGray;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridViewLog.DefaultCellStyle = dataGridViewCellStyle2;
            this.dataGridViewLog.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.dataGridViewLog.MultiSelect = false;
            this.dataGridViewLog.Name = "dataGridViewLog";
            this.dataGridViewLog.ReadOnly = true;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dataGridViewLog.RowsDefaultCellStyle = dataGridViewCellStyle3;
            this.dataGridViewLog.RowTemplate.Height = 17;
            this.dataGridViewLog.RowTemplate.ReadOnly = true;
            this.dataGridViewLog.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewLog.ShowCellErrors = false;
            this.dataGridViewLog.ShowEditingIcon = false;
            this.dataGridViewLog.ShowRowErrors = false;
            this.toolTip1.SetToolTip(this.dataGridViewLog, resources.GetString("dataGridViewLog.ToolTip"));
            this.dataGridViewLog.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewLog_CellDoubleClick);
            this.dataGridViewLog.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridViewLog_CellMouseDown);
            this.dataGridViewLog.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewLog_CellContentClick_1);
            // 
            // FullPath
            // 
            this.FullPath.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Tahoma", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.NullValue = resources.GetObject("dataGridViewCellStyle1.NullValue");
            this.FullPath.DefaultCellStyle = dataGridViewCellStyle1;
            this.FullPath.FillWeight = 30F;
            resources.ApplyResources(this.FullPath, "FullPath");
            this.FullPath.Name = "FullPath";
            this.FullPath.ReadOnly = true;
            this.FullPath.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // Filename
            // 
            this.Filename.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Filename.FillWeight = 150F;
            resources.ApplyResources(this.Filename, "Filename");
            this.Filename.Name = "Filename";
            this.Filename.ReadOnly = true;
            this.Filename.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Status
            // 
            this.Status.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Status.FillWeight = 150F;
            resources.ApplyResources(this.Status, "Status");
            this.Status.Name = "Status";
            this.Status.ReadOnly = true;
            this.Status.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Progress
            // 
            this.Progress.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.Progress, "Progress");
            this.Progress.Name = "Progress";
            this.Progress.ReadOnly = true;
            this.Progress.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.buttonClosePanel);
            this.panel2.Controls.Add(this.formFileInfo1);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // buttonClosePanel
            // 
            resources.ApplyResources(this.buttonClosePanel, "buttonClosePanel");
            this.buttonClosePanel.Name = "buttonClosePanel";
            this.buttonClosePanel.UseVisualStyleBackColor = true;
            this.buttonClosePanel.Click += new System.EventHandler(this.buttonClosePanel_Click);
            // 
            // formFileInfo1
            // 
            this.formFileInfo1.BackColor = System.Drawing.SystemColors.Window;
            this.formFileInfo1.FileInfo = null;
            resources.ApplyResources(this.formFileInfo1, "formFileInfo1");
            this.formFileInfo1.Name = "formFileInfo1";
            // 
            // groupBox1
            // 
            this.groupBox1.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.groupBox1.Controls.Add(this.panelAccountExpired);
            this.groupBox1.Controls.Add(this.checkBoxAutoThrottle);
            this.groupBox1.Controls.Add(this.labelThrottle);
            this.groupBox1.Controls.Add(this.trackBarBackupSpeed);
            this.groupBox1.Controls.Add(this.buttonSuspendActivate);
            this.groupBox1.Controls.Add(this.buttonRenewAccount);
            this.groupBox1.Controls.Add(this.checkBoxFileInfo);
            this.groupBox1.Controls.Add(this.pictureSystem);
            this.groupBox1.Controls.Add(this.labelBandwidth);
            this.groupBox1.Controls.Add(this.picturePhotos);
            this.groupBox1.Controls.Add(this.labelTimeToComplete);
            this.groupBox1.Controls.Add(this.pictureDocuments);
            this.groupBox1.Controls.Add(this.labelSystem);
            this.groupBox1.Controls.Add(this.labelPhotoVideo);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.crawlingStateLabel);
            this.groupBox1.Controls.Add(this.labelDocuments);
            this.groupBox1.Controls.Add(this.progressBarSystem);
            this.groupBox1.Controls.Add(this.progressBarPhotos);
            this.groupBox1.Controls.Add(this.button1);
            this.groupBox1.Controls.Add(this.buttonOptions);
            this.groupBox1.Controls.Add(this.lblFileName);
            this.groupBox1.Controls.Add(this.linkLabel1);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.progressBarDocs);
            this.groupBox1.Controls.Add(this.labelDocumentsCount);
            this.groupBox1.Controls.Add(this.labelSystemCount);
            this.groupBox1.Controls.Add(this.labelPhotoCount);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // panelAccountExpired
            // 
            resources.ApplyResources(this.panelAccountExpired, "panelAccountExpired");
            this.panelAccountExpired.Controls.Add(this.labelSubscriptionExpired);
            this.panelAccountExpired.Controls.Add(this.buttonEnterActivationCode);
            this.panelAccountExpired.Controls.Add(this.buttonPurchaseNow);
            this.panelAccountExpired.Name = "panelAccountExpired";
            // 
            // labelSubscriptionExpired
            // 
            resources.ApplyResources(this.labelSubscriptionExpired, "labelSubscriptionExpired");
            this.labelSubscriptionExpired.Name = "labelSubscriptionExpired";
            // 
            // buttonEnterActivationCode
            // 
            resources.ApplyResources(this.buttonEnterActivationCode, "buttonEnterActivationCode");
            this.buttonEnterActivationCode.BackColor = System.Drawing.Color.Transparent;
            this.buttonEnterActivationCode.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.buttonEnterActivationCode.FlatAppearance.BorderSize = 4;
            this.buttonEnterActivationCode.ForeColor = System.Drawing.Color.Green;
            this.buttonEnterActivationCode.Name = "buttonEnterActivationCode";
            this.buttonEnterActivationCode.UseVisualStyleBackColor = false;
            this.buttonEnterActivationCode.Click += new System.EventHandler(this.buttonEnterActivationCode_Click);
            // 
            // buttonPurchaseNow
            // 
            resources.ApplyResources(this.buttonPurchaseNow, "buttonPurchaseNow");
            this.buttonPurchaseNow.BackColor = System.Drawing.Color.Transparent;
            this.buttonPurchaseNow.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.buttonPurchaseNow.FlatAppearance.BorderSize = 4;
            this.buttonPurchaseNow.ForeColor = System.Drawing.Color.Green;
            this.buttonPurchaseNow.Name = "buttonPurchaseNow";
            this.buttonPurchaseNow.UseVisualStyleBackColor = false;
            this.buttonPurchaseNow.Click += new System.EventHandler(this.buttonPurchaseNow_Click);
            // 
            // checkBoxAutoThrottle
            // 
            resources.ApplyResources(this.checkBoxAutoThrottle, "checkBoxAutoThrottle");
            this.checkBoxAutoThrottle.Name = "checkBoxAutoThrottle";
            this.checkBoxAutoThrottle.UseVisualStyleBackColor = true;
            this.checkBoxAutoThrottle.CheckedChanged += new System.EventHandler(this.checkBoxAutoThrottle_CheckedChanged);
            // 
            // labelThrottle
            // 
            resources.ApplyResources(this.labelThrottle, "labelThrottle");
            this.labelThrottle.ForeColor = System.Drawing.Color.Black;
            this.labelThrottle.Name = "labelThrottle";
            // 
            // trackBarBackupSpeed
            // 
            resources.ApplyResources(this.trackBarBackupSpeed, "trackBarBackupSpeed");
            this.trackBarBackupSpeed.Name = "trackBarBackupSpeed";
            this.trackBarBackupSpeed.Scroll += new System.EventHandler(this.trackBarBackupSpeed_Scroll);
            // 
            // buttonSuspendActivate
            // 
            resources.ApplyResources(this.buttonSuspendActivate, "buttonSuspendActivate");
            this.buttonSuspendActivate.FlatAppearance.BorderSize = 0;
            this.buttonSuspendActivate.Image = MA.Properties.Resources.play_pause24x24;
            this.buttonSuspendActivate.Name = "buttonSuspendActivate";
            this.buttonSuspendActivate.UseVisualStyleBackColor = true;
            this.buttonSuspendActivate.Click += new System.EventHandler(this.buttonSuspendActivate_Click);
            // 
            // buttonRenewAccount
            // 
            resources.ApplyResources(this.buttonRenewAccount, "buttonRenewAccount");
            this.buttonRenewAccount.BackColor = System.Drawing.Color.Transparent;
            this.buttonRenewAccount.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.buttonRenewAccount.FlatAppearance.BorderSize = 4;
            this.buttonRenewAccount.ForeColor = System.Drawing.Color.Green;
            this.buttonRenewAccount.Name = "buttonRenewAccount";
            this.buttonRenewAccount.UseVisualStyleBackColor = false;
            this.buttonRenewAccount.Click += new System.EventHandler(this.buttonRenewAccount_Click);
            // 
            // checkBoxFileInfo
            // 
            resources.ApplyResources(this.checkBoxFileInfo, "checkBoxFileInfo");
            this.checkBoxFileInfo.FlatAppearance.BorderSize = 0;
            this.checkBoxFileInfo.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Gainsboro;
            this.checkBoxFileInfo.Image = MA.Properties.Resources.Info16x16;
            this.checkBoxFileInfo.Name = "checkBoxFileInfo";
            this.toolTip1.SetToolTip(this.checkBoxFileInfo, resources.GetString("checkBoxFileInfo.ToolTip"));
            this.checkBoxFileInfo.UseVisualStyleBackColor = true;
            this.checkBoxFileInfo.CheckedChanged += new System.EventHandler(this.checkBoxFileInfo_CheckedChanged);
            // 
            // pictureSystem
            // 
            this.pictureSystem.Image = MA.Properties.Resources.Firefox_Setup_2_0_0_11;
            resources.ApplyResources(this.pictureSystem, "pictureSystem");
            this.pictureSystem.Name = "pictureSystem";
            this.pictureSystem.TabStop = false;
            // 
            // labelBandwidth
            // 
            resources.ApplyResources(this.labelBandwidth, "labelBandwidth");
            this.labelBandwidth.Name = "labelBandwidth";
            // 
            // picturePhotos
            // 
            this.picturePhotos.Image = MA.Properties.Resources.foto;
            resources.ApplyResources(this.picturePhotos, "picturePhotos");
            this.picturePhotos.Name = "picturePhotos";
            this.picturePhotos.TabStop = false;
            // 
            // labelTimeToComplete
            // 
            resources.ApplyResources(this.labelTimeToComplete, "labelTimeToComplete");
            this.labelTimeToComplete.AutoEllipsis = true;
            this.labelTimeToComplete.Name = "labelTimeToComplete";
            this.toolTip1.SetToolTip(this.labelTimeToComplete, resources.GetString("labelTimeToComplete.ToolTip"));
            // 
            // pictureDocuments
            // 
            this.pictureDocuments.Image = MA.Properties.Resources.documenti;
            resources.ApplyResources(this.pictureDocuments, "pictureDocuments");
            this.pictureDocuments.Name = "pictureDocuments";
            this.pictureDocuments.TabStop = false;
            // 
            // labelSystem
            // 
            resources.ApplyResources(this.labelSystem, "labelSystem");
            this.labelSystem.Name = "labelSystem";
            // 
            // labelPhotoVideo
            // 
            resources.ApplyResources(this.labelPhotoVideo, "labelPhotoVideo");
            this.labelPhotoVideo.Name = "labelPhotoVideo";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // crawlingStateLabel
            // 
            resources.ApplyResources(this.crawlingStateLabel, "crawlingStateLabel");
            this.crawlingStateLabel.Name = "crawlingStateLabel";
            // 
            // labelDocuments
            // 
            resources.ApplyResources(this.labelDocuments, "labelDocuments");
            this.labelDocuments.Name = "labelDocuments";
            // 
            // progressBarSystem
            // 
            resources.ApplyResources(this.progressBarSystem, "progressBarSystem");
            this.progressBarSystem.ForeColor = System.Drawing.Color.DarkRed;
            this.progressBarSystem.Name = "progressBarSystem";
            this.toolTip1.SetToolTip(this.progressBarSystem, resources.GetString("progressBarSystem.ToolTip"));
            // 
            // progressBarPhotos
            // 
            resources.ApplyResources(this.progressBarPhotos, "progressBarPhotos");
            this.progressBarPhotos.Name = "progressBarPhotos";
            this.toolTip1.SetToolTip(this.progressBarPhotos, resources.GetString("progressBarPhotos.ToolTip"));
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Image = MA.Properties.Resources.configuration;
            this.button1.Name = "button1";
            this.toolTip1.SetToolTip(this.button1, resources.GetString("button1.ToolTip"));
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click_2);
            // 
            // buttonOptions
            // 
            resources.ApplyResources(this.buttonOptions, "buttonOptions");
            this.buttonOptions.ContextMenuStrip = this.contextMenuStripOptions;
            this.buttonOptions.Image = MA.Properties.Resources.options;
            this.buttonOptions.Name = "buttonOptions";
            this.toolTip1.SetToolTip(this.buttonOptions, resources.GetString("buttonOptions.ToolTip"));
            this.buttonOptions.UseVisualStyleBackColor = true;
            this.buttonOptions.Click += new System.EventHandler(this.buttonOptions_Click);
            // 
            // contextMenuStripOptions
            // 
            this.contextMenuStripOptions.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemSuspendRestart,
            this.refreshBackupToolStripMenuItem,
            this.resetBackupToolStripMenuItem,
            this.toolStripSeparator1,
            this.showTipsToolStripMenuItem,
            this.toolStripMenuItemStatistics,
            this.showFailuresReportToolStripMenuItem,
            this.toolStripMenuItemShowLog,
            this.toolStripMenuItemDumpQueue,
            this.toolStripSeparator2,
            this.cheToolStripMenuItem});
            this.contextMenuStripOptions.Name = "contextMenuStripOptions";
            resources.ApplyResources(this.contextMenuStripOptions, "contextMenuStripOptions");
            this.contextMenuStripOptions.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripOptions_Opening);
            // 
            // toolStripMenuItemSuspendRestart
            // 
            this.toolStripMenuItemSuspendRestart.Name = "toolStripMenuItemSuspendRestart";
            resources.ApplyResources(this.toolStripMenuItemSuspendRestart, "toolStripMenuItemSuspendRestart");
            this.toolStripMenuItemSuspendRestart.Click += new System.EventHandler(this.toolStripMenuItemSuspendRestart_Click);
            // 
            // refreshBackupToolStripMenuItem
            // 
            this.refreshBackupToolStripMenuItem.Name = "refreshBackupToolStripMenuItem";
            resources.ApplyResources(this.refreshBackupToolStripMenuItem, "refreshBackupToolStripMenuItem");
            this.refreshBackupToolStripMenuItem.Click += new System.EventHandler(this.refreshBackupToolStripMenuItem_Click);
            // 
            // resetBackupToolStripMenuItem
            // 
            this.resetBackupToolStripMenuItem.Name = "resetBackupToolStripMenuItem";
            resources.ApplyResources(this.resetBackupToolStripMenuItem, "resetBackupToolStripMenuItem");
            this.resetBackupToolStripMenuItem.Click += new System.EventHandler(this.resetBackupToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // showTipsToolStripMenuItem
            // 
            this.showTipsToolStripMenuItem.Name = "showTipsToolStripMenuItem";
            resources.ApplyResources(this.showTipsToolStripMenuItem, "showTipsToolStripMenuItem");
            this.showTipsToolStripMenuItem.Click += new System.EventHandler(this.showTipsToolStripMenuItem_Click);
            // 
            // toolStripMenuItemStatistics
            // 
            this.toolStripMenuItemStatistics.Name = "toolStripMenuItemStatistics";
            resources.ApplyResources(this.toolStripMenuItemStatistics, "toolStripMenuItemStatistics");
            this.toolStripMenuItemStatistics.Click += new System.EventHandler(this.toolStripMenuItemStatistics_Click);
            // 
            // showFailuresReportToolStripMenuItem
            // 
            this.showFailuresReportToolStripMenuItem.Name = "showFailuresReportToolStripMenuItem";
            resources.ApplyResources(this.showFailuresReportToolStripMenuItem, "showFailuresReportToolStripMenuItem");
            this.showFailuresReportToolStripMenuItem.Click += new System.EventHandler(this.showFailuresReportToolStripMenuItem_Click);
            // 
            // toolStripMenuItemShowLog
            // 
            this.toolStripMenuItemShowLog.Name = "toolStripMenuItemShowLog";
            resources.ApplyResources(this.toolStripMenuItemShowLog, "toolStripMenuItemShowLog");
            this.toolStripMenuItemShowLog.Click += new System.EventHandler(this.toolStripMenuItemShowLog_Click);
            // 
            // toolStripMenuItemDumpQueue
            // 
            this.toolStripMenuItemDumpQueue.Name = "toolStripMenuItemDumpQueue";
            resources.ApplyResources(this.toolStripMenuItemDumpQueue, "toolStripMenuItemDumpQueue");
            this.toolStripMenuItemDumpQueue.Click += new System.EventHandler(this.toolStripMenuItemDumpQueue_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // cheToolStripMenuItem
            // 
            this.cheToolStripMenuItem.Name = "cheToolStripMenuItem";
            resources.ApplyResources(this.cheToolStripMenuItem, "cheToolStripMenuItem");
            this.cheToolStripMenuItem.Click += new System.EventHandler(this.cheToolStripMenuItem_Click);
            // 
            // lblFileName
            // 
            this.lblFileName.AutoEllipsis = true;
            resources.ApplyResources(this.lblFileName, "lblFileName");
            this.lblFileName.MaximumSize = new System.Drawing.Size(500, 17);
            this.lblFileName.Name = "lblFileName";
            // 
            // linkLabel1
            // 
            resources.ApplyResources(this.linkLabel1, "linkLabel1");
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.TabStop = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // progressBarDocs
            // 
            resources.ApplyResources(this.progressBarDocs, "progressBarDocs");
            this.progressBarDocs.Name = "progressBarDocs";
            this.toolTip1.SetToolTip(this.progressBarDocs, resources.GetString("progressBarDocs.ToolTip"));
            // 
            // labelDocumentsCount
            // 
            resources.ApplyResources(this.labelDocumentsCount, "labelDocumentsCount");
            this.labelDocumentsCount.Name = "labelDocumentsCount";
            // 
            // labelSystemCount
            // 
            resources.ApplyResources(this.labelSystemCount, "labelSystemCount");
            this.labelSystemCount.Name = "labelSystemCount";
            // 
            // labelPhotoCount
            // 
            resources.ApplyResources(this.labelPhotoCount, "labelPhotoCount");
            this.labelPhotoCount.Name = "labelPhotoCount";
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // columnHeader2
            // 
            resources.ApplyResources(this.columnHeader2, "columnHeader2");
            // 
            // columnHeader3
            // 
            resources.ApplyResources(this.columnHeader3, "columnHeader3");
            // 
            // folderBrowserDialog1
            // 
            this.folderBrowserDialog1.ShowNewFolderButton = false;
            // 
            // dataGridViewProgressColumn1
            // 
            resources.ApplyResources(this.dataGridViewProgressColumn1, "dataGridViewProgressColumn1");
            this.dataGridViewProgressColumn1.Name = "dataGridViewProgressColumn1";
            this.dataGridViewProgressColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // timerRefreshBackupStatus
            // 
            this.timerRefreshBackupStatus.Interval = 1000;
            this.timerRefreshBackupStatus.Tick += new System.EventHandler(this.timerRefreshBackupStatus_Tick);
            // 
            // toolStrip1
            // 
            this.toolStrip1.BackColor = System.Drawing.SystemColors.ButtonFace;
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(85, 70);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonSearch,
            this.toolStripButtonLiveDisk,
            this.toolStripButtonStatus});
            this.toolStrip1.Name = "toolStrip1";
            // 
            // toolStripButtonSearch
            // 
            this.toolStripButtonSearch.CheckOnClick = true;
            resources.ApplyResources(this.toolStripButtonSearch, "toolStripButtonSearch");
            this.toolStripButtonSearch.ForeColor = System.Drawing.Color.DimGray;
            this.toolStripButtonSearch.Margin = new System.Windows.Forms.Padding(0, 1, 0, 12);
            this.toolStripButtonSearch.Name = "toolStripButtonSearch";
            this.toolStripButtonSearch.Click += new System.EventHandler(this.toolStripButtonSearch_Click);
            // 
            // toolStripButtonLiveDisk
            // 
            resources.ApplyResources(this.toolStripButtonLiveDisk, "toolStripButtonLiveDisk");
            this.toolStripButtonLiveDisk.CheckOnClick = true;
            this.toolStripButtonLiveDisk.ForeColor = System.Drawing.Color.DimGray;
            this.toolStripButtonLiveDisk.Margin = new System.Windows.Forms.Padding(0, 1, 0, 12);
            this.toolStripButtonLiveDisk.Name = "toolStripButtonLiveDisk";
            this.toolStripButtonLiveDisk.Padding = new System.Windows.Forms.Padding(0, 0, 0, 20);
            this.toolStripButtonLiveDisk.Click += new System.EventHandler(this.toolStripButtonLiveDisk_Click);
            // 
            // toolStripButtonStatus
            // 
            this.toolStripButtonStatus.CheckOnClick = true;
            resources.ApplyResources(this.toolStripButtonStatus, "toolStripButtonStatus");
            this.toolStripButtonStatus.ForeColor = System.Drawing.Color.DimGray;
            this.toolStripButtonStatus.Name = "toolStripButtonStatus";
            this.toolStripButtonStatus.Click += new System.EventHandler(this.toolStripButton4_Click);
            // 
            // Form1
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.panel1);
            this.Name = "Form1";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.VisibleChanged += new System.EventHandler(this.Form1_VisibleChanged);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.panel1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewLog)).EndInit();
            this.panel2.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.panelAccountExpired.ResumeLayout(false);
            this.panelAccountExpired.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarBackupSpeed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureSystem)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picturePhotos)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureDocuments)).EndInit();
            this.contextMenuStripOptions.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label labelTimeToComplete;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ProgressBar progressBarDocs;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.LinkLabel linkLabel1;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private System.Windows.Forms.Label lblFileName;
        private System.Windows.Forms.Button buttonOptions;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.DataGridView dataGridViewLog;
        private System.Windows.Forms.GroupBox groupBox2;
        private MA.UI.DataGridViewProgressColumn dataGridViewProgressColumn1;
        private System.Windows.Forms.Label labelBandwidth;
        private System.Windows.Forms.Timer timerRefreshBackupStatus;
        private System.Windows.Forms.Label crawlingStateLabel;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripOptions;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemShowLog;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemDumpQueue;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemSuspendRestart;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemStatistics;
        private System.Windows.Forms.ToolStripMenuItem refreshBackupToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showFailuresReportToolStripMenuItem;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.ToolStripMenuItem resetBackupToolStripMenuItem;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton toolStripButtonSearch;
        private System.Windows.Forms.ToolStripButton toolStripButtonLiveDisk;
        private System.Windows.Forms.ToolStripButton toolStripButtonStatus;
        private System.Windows.Forms.ProgressBar progressBarSystem;
        private System.Windows.Forms.ProgressBar progressBarPhotos;
        private System.Windows.Forms.Label labelSystem;
        private System.Windows.Forms.Label labelPhotoVideo;
        private System.Windows.Forms.Label labelDocuments;
        private System.Windows.Forms.PictureBox pictureSystem;
        private System.Windows.Forms.PictureBox picturePhotos;
        private System.Windows.Forms.PictureBox pictureDocuments;
        private System.Windows.Forms.Label labelDocumentsCount;
        private System.Windows.Forms.Label labelSystemCount;
        private System.Windows.Forms.Label labelPhotoCount;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.CheckBox checkBoxFileInfo;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.Button buttonRenewAccount;
        private MA.UI.FormFileInfo formFileInfo1;
        private System.Windows.Forms.ToolStripMenuItem showTipsToolStripMenuItem;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Button buttonClosePanel;
        private System.Windows.Forms.Button buttonSuspendActivate;
        private System.Windows.Forms.ToolStripMenuItem cheToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.TrackBar trackBarBackupSpeed;
        private System.Windows.Forms.Label labelThrottle;
        private System.Windows.Forms.CheckBox checkBoxAutoThrottle;
        private System.Windows.Forms.Panel panelAccountExpired;
        private System.Windows.Forms.Label labelSubscriptionExpired;
        private System.Windows.Forms.Button buttonEnterActivationCode;
        private System.Windows.Forms.Button buttonPurchaseNow;
        private System.Windows.Forms.DataGridViewImageColumn FullPath;
        private System.Windows.Forms.DataGridViewTextBoxColumn Filename;
        private System.Windows.Forms.DataGridViewTextBoxColumn Status;
        private MA.UI.DataGridViewProgressColumn Progress;
    }
}
