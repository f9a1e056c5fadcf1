namespace MiveDor
{
    partial class DumpForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DumpForm));
            this.btn_USB = new System.Windows.Forms.RadioButton();
            this.btn_Custom = new System.Windows.Forms.RadioButton();
            this.txtIPAddress = new System.Windows.Forms.TextBox();
            this.btn_DumpData = new System.Windows.Forms.Button();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.preferencesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deviceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.updateFirmwareToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.uploadKeyv2ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteAllDeviceDataToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.checkForUpdateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.saveReportFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.lblUpdaterInfo = new System.Windows.Forms.Label();
            this.grpConnection = new System.Windows.Forms.GroupBox();
            this.pnlMain = new System.Windows.Forms.Panel();
            this.pnlActions = new System.Windows.Forms.Panel();
            this.lblNotReceivingProdUpdates = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.garraLia2xxDriverCheckPanel1 = new GARRALIA2xxDriverInstallation.UIControls.GARRALIA2xxDriverCheckPanel();
            this.menuStrip1.SuspendLayout();
            this.grpConnection.SuspendLayout();
            this.pnlMain.SuspendLayout();
            this.pnlActions.SuspendLayout();
            this.SuspendLayout();
            // 
            // btn_USB
            // 
            resources.ApplyResources(this.btn_USB, "btn_USB");
            this.btn_USB.Checked = true;
            this.btn_USB.Name = "btn_USB";
            this.btn_USB.TabStop = true;
            this.btn_USB.UseVisualStyleBackColor = true;
            this.btn_USB.CheckedChanged += new System.EventHandler(this.btn_USB_CheckedChanged);
            // 
            // btn_Custom
            // 
            resources.ApplyResources(this.btn_Custom, "btn_Custom");
            this.btn_Custom.Name = "btn_Custom";
            this.btn_Custom.UseVisualStyleBackColor = true;
            this.btn_Custom.CheckedChanged += new System.EventHandler(this.btn_Custom_CheckedChanged);
            // 
            // txtIPAddress
            // 
            resources.ApplyResources(this.txtIPAddress, "txtIPAddress");
            this.txtIPAddress.Name = "txtIPAddress";
            this.txtIPAddress.TextChanged += new System.EventHandler(this.txtIPAddress_TextChanged);
            this.txtIPAddress.Validated += new System.EventHandler(this.txtIPAddress_Validated);
            // 
            // btn_DumpData
            // 
            resources.ApplyResources(this.btn_DumpData, "btn_DumpData");
            this.btn_DumpData.ForeColor = System.Drawing.Color.DodgerBlue;
            this.btn_DumpData.Name = "btn_DumpData";
            this.btn_DumpData.UseVisualStyleBackColor = true;
            this.btn_DumpData.Click += new System.EventHandler(this.btn_DumpData_Click);
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.deviceToolStripMenuItem,
            this.helpToolStripMenuItem});
            resources.ApplyResources(this.menuStrip1, "menuStrip1");
            this.menuStrip1.Name = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.preferencesToolStripMenuItem,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            resources.ApplyResources(this.fileToolStripMenuItem, "fileToolStripMenuItem");
            // 
            // preferencesToolStripMenuItem
            // 
            this.preferencesToolStripMenuItem.Name = "preferencesToolStripMenuItem";
            resources.ApplyResources(this.preferencesToolStripMenuItem, "preferencesToolStripMenuItem");
            this.preferencesToolStripMenuItem.Click += new System.EventHandler(this.preferencesToolStripMenuItem_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            resources.ApplyResources(this.exitToolStripMenuItem, "exitToolStripMenuItem");
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // deviceToolStripMenuItem
            // 
            this.deviceToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.updateFirmwareToolStripMenuItem,
            this.uploadKeyv2ToolStripMenuItem,
            this.deleteAllDeviceDataToolStripMenuItem});
            this.deviceToolStripMenuItem.Name = "deviceToolStripMenuItem";
            resources.ApplyResources(this.deviceToolStripMenuItem, "deviceToolStripMenuItem");
            // 
            // updateFirmwareToolStripMenuItem
            // 
            this.updateFirmwareToolStripMenuItem.Name = "updateFirmwareToolStripMenuItem";
            resources.ApplyResources(this.updateFirmwareToolStripMenuItem, "updateFirmwareToolStripMenuItem");
            this.updateFirmwareToolStripMenuItem.Click += new System.EventHandler(this.updateFirmwareToolStripMenuItem_Click);
            // 
            // uploadKeyv2ToolStripMenuItem
            // 
            this.uploadKeyv2ToolStripMenuItem.Name = "uploadKeyv2ToolStripMenuItem";
            resources.ApplyResources(this.uploadKeyv2ToolStripMenuItem, "uploadKeyv2ToolStripMenuItem");
            this.uploadKeyv2ToolStripMenuItem.Click += new System.EventHandler(this.uploadKeyv2ToolStripMenuItem_Click);
            // 
            // deleteAllDeviceDataToolStripMenuItem
            // 
            this.deleteAllDeviceDataToolStripMenuItem.Name = "deleteAllDeviceDataToolStripMenuItem";
            resources.ApplyResources(this.deleteAllDeviceDataToolStripMenuItem, "deleteAllDeviceDataToolStripMenuItem");
            this.deleteAllDeviceDataToolStripMenuItem.Click += new System.EventHandler(this.deleteAllDeviceDataToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuAbout,
            this.toolStripSeparator1,
            this.checkForUpdateToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            resources.ApplyResources(this.helpToolStripMenuItem, "helpToolStripMenuItem");
            // 
            // mnuAbout
            // 
            this.mnuAbout.Name = "mnuAbout";
            resources.ApplyResources(this.mnuAbout, "mnuAbout");
            this.mnuAbout.Click += new System.EventHandler(this.mnuAbout_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // checkForUpdateToolStripMenuItem
            // 
            this.checkForUpdateToolStripMenuItem.Name = "checkForUpdateToolStripMenuItem";
            resources.ApplyResources(this.checkForUpdateToolStripMenuItem, "checkForUpdateToolStripMenuItem");
            this.checkForUpdateToolStripMenuItem.Click += new System.EventHandler(this.checkForUpdateToolStripMenuItem_Click);
            // 
            // statusStrip1
            // 
            resources.ApplyResources(this.statusStrip1, "statusStrip1");
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.SizingGrip = false;
            // 
            // lblUpdaterInfo
            // 
            resources.ApplyResources(this.lblUpdaterInfo, "lblUpdaterInfo");
            this.lblUpdaterInfo.ForeColor = System.Drawing.Color.DodgerBlue;
            this.lblUpdaterInfo.Name = "lblUpdaterInfo";
            // 
            // grpConnection
            // 
            this.grpConnection.Controls.Add(this.txtIPAddress);
            this.grpConnection.Controls.Add(this.btn_USB);
            this.grpConnection.Controls.Add(this.btn_Custom);
            resources.ApplyResources(this.grpConnection, "grpConnection");
            this.grpConnection.Name = "grpConnection";
            this.grpConnection.TabStop = false;
            // 
            // pnlMain
            // 
            this.pnlMain.Controls.Add(this.pnlActions);
            this.pnlMain.Controls.Add(this.lblUpdaterInfo);
            this.pnlMain.Controls.Add(this.grpConnection);
            resources.ApplyResources(this.pnlMain, "pnlMain");
            this.pnlMain.Name = "pnlMain";
            // 
            // pnlActions
            // 
            this.pnlActions.Controls.Add(this.btn_DumpData);
            resources.ApplyResources(this.pnlActions, "pnlActions");
            this.pnlActions.Name = "pnlActions";
            // 
            // lblNotReceivingProdUpdates
            // 
            resources.ApplyResources(this.lblNotReceivingProdUpdates, "lblNotReceivingProdUpdates");
            this.lblNotReceivingProdUpdates.ForeColor = System.Drawing.Color.Orange;
            this.lblNotReceivingProdUpdates.Name = "lblNotReceivingProdUpdates";
            // 
            // progressBar1
            // 
            resources.ApplyResources(this.progressBar1, "progressBar1");
            this.progressBar1.Name = "progressBar1";
            // 
            // garraLia2xxDriverCheckPanel1
            // 
            resources.ApplyResources(this.garraLia2xxDriverCheckPanel1, "garraLia2xxDriverCheckPanel1");
            this.garraLia2xxDriverCheckPanel1.BackColor = System.Drawing.Color.White;
            this.garraLia2xxDriverCheckPanel1.Name = "garraLia2xxDriverCheckPanel1";
            // 
            // DumpForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.lblNotReceivingProdUpdates);
            this.Controls.Add(this.pnlMain);
            this.Controls.Add(this.garraLia2xxDriverCheckPanel1);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.menuStrip1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MainMenuStrip = this.menuStrip1;
            this.MaximizeBox = false;
            this.Name = "DumpForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DumpForm_FormClosing);
            this.Load += new System.EventHandler(this.DumpForm_Load);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.grpConnection.ResumeLayout(false);
            this.grpConnection.PerformLayout();
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlActions.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.RadioButton btn_USB;
        private System.Windows.Forms.RadioButton btn_Custom;
        private System.Windows.Forms.TextBox txtIPAddress;
        private System.Windows.Forms.Button btn_DumpData;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem preferencesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripMenuItem deviceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem updateFirmwareToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteAllDeviceDataToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem mnuAbout;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem checkForUpdateToolStripMenuItem;
        private System.Windows.Forms.SaveFileDialog saveReportFileDialog;
        private System.Windows.Forms.Label lblUpdaterInfo;
        private System.Windows.Forms.ToolStripMenuItem uploadKeyv2ToolStripMenuItem;
        private System.Windows.Forms.GroupBox grpConnection;
        private System.Windows.Forms.Panel pnlMain;
        private System.Windows.Forms.Panel pnlActions;
        private GARRALIA2xxDriverInstallation.UIControls.GARRALIA2xxDriverCheckPanel garraLia2xxDriverCheckPanel1;
        private System.Windows.Forms.Label lblNotReceivingProdUpdates;
        private System.Windows.Forms.ProgressBar progressBar1;
    }
}
