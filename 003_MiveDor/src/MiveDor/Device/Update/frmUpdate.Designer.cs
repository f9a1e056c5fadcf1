namespace MiveDor.Device.Update
{
    partial class frmUpdate
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmUpdate));
            this.txtIPAddress = new System.Windows.Forms.TextBox();
            this.btn_CheckForUpdates = new System.Windows.Forms.Button();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.lbl_UpdateStatus = new System.Windows.Forms.Label();
            this.btn_USB = new System.Windows.Forms.RadioButton();
            this.btn_Custom = new System.Windows.Forms.RadioButton();
            this.pnlMain = new System.Windows.Forms.Panel();
            this.pnlActions = new System.Windows.Forms.Panel();
            this.chkForceUpdate = new System.Windows.Forms.CheckBox();
            this.grpConnection = new System.Windows.Forms.GroupBox();
            this.hr = new System.Windows.Forms.Label();
            this.garraLia2xxDriverCheckPanel1 = new GARRALIA2xxDriverInstallation.UIControls.GARRALIA2xxDriverCheckPanel();
            this.pnlMain.SuspendLayout();
            this.pnlActions.SuspendLayout();
            this.grpConnection.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtIPAddress
            // 
            resources.ApplyResources(this.txtIPAddress, "txtIPAddress");
            this.txtIPAddress.Name = "txtIPAddress";
            // 
            // btn_CheckForUpdates
            // 
            this.btn_CheckForUpdates.ForeColor = System.Drawing.Color.DodgerBlue;
            resources.ApplyResources(this.btn_CheckForUpdates, "btn_CheckForUpdates");
            this.btn_CheckForUpdates.Name = "btn_CheckForUpdates";
            this.btn_CheckForUpdates.UseVisualStyleBackColor = true;
            this.btn_CheckForUpdates.Click += new System.EventHandler(this.btnCheckForUpdates_Click);
            // 
            // progressBar
            // 
            resources.ApplyResources(this.progressBar, "progressBar");
            this.progressBar.Name = "progressBar";
            // 
            // lbl_UpdateStatus
            // 
            this.lbl_UpdateStatus.BackColor = System.Drawing.Color.FromArgb(255, 249, 249);
            resources.ApplyResources(this.lbl_UpdateStatus, "lbl_UpdateStatus");
            this.lbl_UpdateStatus.Name = "lbl_UpdateStatus";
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
            // 
            // pnlMain
            // 
            this.pnlMain.Controls.Add(this.pnlActions);
            this.pnlMain.Controls.Add(this.grpConnection);
            this.pnlMain.Controls.Add(this.hr);
            this.pnlMain.Controls.Add(this.lbl_UpdateStatus);
            this.pnlMain.Controls.Add(this.progressBar);
            resources.ApplyResources(this.pnlMain, "pnlMain");
            this.pnlMain.Name = "pnlMain";
            // 
            // pnlActions
            // 
            this.pnlActions.Controls.Add(this.chkForceUpdate);
            this.pnlActions.Controls.Add(this.btn_CheckForUpdates);
            resources.ApplyResources(this.pnlActions, "pnlActions");
            this.pnlActions.Name = "pnlActions";
            // 
            // chkForceUpdate
            // 
            resources.ApplyResources(this.chkForceUpdate, "chkForceUpdate");
            this.chkForceUpdate.Name = "chkForceUpdate";
            this.chkForceUpdate.UseVisualStyleBackColor = true;
            // 
            // grpConnection
            // 
            this.grpConnection.Controls.Add(this.btn_Custom);
            this.grpConnection.Controls.Add(this.btn_USB);
            this.grpConnection.Controls.Add(this.txtIPAddress);
            resources.ApplyResources(this.grpConnection, "grpConnection");
            this.grpConnection.Name = "grpConnection";
            this.grpConnection.TabStop = false;
            // 
            // hr
            // 
            this.hr.BackColor = System.Drawing.Color.DimGray;
            this.hr.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.hr, "hr");
            this.hr.Name = "hr";
            // 
            // garraLia2xxDriverCheckPanel1
            // 
            resources.ApplyResources(this.garraLia2xxDriverCheckPanel1, "garraLia2xxDriverCheckPanel1");
            this.garraLia2xxDriverCheckPanel1.BackColor = System.Drawing.Color.White;
            this.garraLia2xxDriverCheckPanel1.Name = "garraLia2xxDriverCheckPanel1";
            // 
            // frmUpdate
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.pnlMain);
            this.Controls.Add(this.garraLia2xxDriverCheckPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmUpdate";
            this.Load += new System.EventHandler(this.frmUpdate_Load);
            this.pnlMain.ResumeLayout(false);
            this.pnlActions.ResumeLayout(false);
            this.grpConnection.ResumeLayout(false);
            this.grpConnection.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox txtIPAddress;
        private System.Windows.Forms.Button btn_CheckForUpdates;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Label lbl_UpdateStatus;
        private System.Windows.Forms.RadioButton btn_USB;
        private System.Windows.Forms.RadioButton btn_Custom;
        private System.Windows.Forms.Panel pnlMain;
        private System.Windows.Forms.Panel pnlActions;
        private System.Windows.Forms.GroupBox grpConnection;
        private GARRALIA2xxDriverInstallation.UIControls.GARRALIA2xxDriverCheckPanel garraLia2xxDriverCheckPanel1;
        private System.Windows.Forms.Label hr;
        private System.Windows.Forms.CheckBox chkForceUpdate;
    }
}
