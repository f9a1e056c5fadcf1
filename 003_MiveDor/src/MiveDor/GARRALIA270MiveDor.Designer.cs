namespace MiveDor
{
    partial class GARRALIA270MiveDor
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GARRALIA270MiveDor));
            this.btn_Generate = new System.Windows.Forms.Button();
            this.treeView = new System.Windows.Forms.TreeView();
            this.txt_nodes = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.btn_Export = new System.Windows.Forms.Button();
            this.lbl_IPAddress = new System.Windows.Forms.Label();
            this.txt_IPAddress = new System.Windows.Forms.TextBox();
            this.btn_Upload = new System.Windows.Forms.Button();
            this.chk_USBasic = new System.Windows.Forms.CheckBox();
            this.num_USBasicMeas = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.num_Level = new System.Windows.Forms.NumericUpDown();
            this.num_USBasicNodes = new System.Windows.Forms.NumericUpDown();
            this.btn_Import = new System.Windows.Forms.Button();
            this.btn_Download = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.num_USBasicMeas)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.num_Level)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.num_USBasicNodes)).BeginInit();
            this.SuspendLayout();
            // 
            // btn_Generate
            // 
            this.btn_Generate.Location = new System.Drawing.Point(148, 66);
            this.btn_Generate.Name = "btn_Generate";
            this.btn_Generate.Size = new System.Drawing.Size(75, 23);
            this.btn_Generate.TabIndex = 0;
            this.btn_Generate.Text = "Generate";
            this.btn_Generate.UseVisualStyleBackColor = true;
            this.btn_Generate.Click += new System.EventHandler(this.btn_Generate_Click);
            // 
            // treeView
            // 
            this.treeView.Location = new System.Drawing.Point(12, 221);
            this.treeView.Name = "treeView";
            this.treeView.Size = new System.Drawing.Size(509, 542);
            this.treeView.TabIndex = 1;
            // 
            // txt_nodes
            // 
            this.txt_nodes.Location = new System.Drawing.Point(79, 68);
            this.txt_nodes.Name = "txt_nodes";
            this.txt_nodes.Size = new System.Drawing.Size(52, 20);
            this.txt_nodes.TabIndex = 2;
            this.txt_nodes.Text = "20";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(32, 75);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(41, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Nodes:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(76, 143);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(88, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "US Basic Nodes:";
            // 
            // btn_Export
            // 
            this.btn_Export.Location = new System.Drawing.Point(274, 65);
            this.btn_Export.Name = "btn_Export";
            this.btn_Export.Size = new System.Drawing.Size(75, 23);
            this.btn_Export.TabIndex = 6;
            this.btn_Export.Text = "Export";
            this.btn_Export.UseVisualStyleBackColor = true;
            this.btn_Export.Click += new System.EventHandler(this.btn_Export_Click);
            // 
            // lbl_IPAddress
            // 
            this.lbl_IPAddress.AutoSize = true;
            this.lbl_IPAddress.Location = new System.Drawing.Point(52, 39);
            this.lbl_IPAddress.Name = "lbl_IPAddress";
            this.lbl_IPAddress.Size = new System.Drawing.Size(20, 13);
            this.lbl_IPAddress.TabIndex = 7;
            this.lbl_IPAddress.Text = "IP:";
            // 
            // txt_IPAddress
            // 
            this.txt_IPAddress.Location = new System.Drawing.Point(78, 36);
            this.txt_IPAddress.Name = "txt_IPAddress";
            this.txt_IPAddress.Size = new System.Drawing.Size(86, 20);
            this.txt_IPAddress.TabIndex = 8;
            this.txt_IPAddress.Text = "192.168.1.107";
            // 
            // btn_Upload
            // 
            this.btn_Upload.Location = new System.Drawing.Point(355, 65);
            this.btn_Upload.Name = "btn_Upload";
            this.btn_Upload.Size = new System.Drawing.Size(75, 23);
            this.btn_Upload.TabIndex = 9;
            this.btn_Upload.Text = "Upload";
            this.btn_Upload.UseVisualStyleBackColor = true;
            this.btn_Upload.Click += new System.EventHandler(this.btn_Upload_Click);
            // 
            // chk_USBasic
            // 
            this.chk_USBasic.AutoSize = true;
            this.chk_USBasic.Location = new System.Drawing.Point(56, 144);
            this.chk_USBasic.Name = "chk_USBasic";
            this.chk_USBasic.Size = new System.Drawing.Size(15, 14);
            this.chk_USBasic.TabIndex = 10;
            this.chk_USBasic.UseVisualStyleBackColor = true;
            // 
            // num_USBasicMeas
            // 
            this.num_USBasicMeas.Location = new System.Drawing.Point(280, 136);
            this.num_USBasicMeas.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.num_USBasicMeas.Name = "num_USBasicMeas";
            this.num_USBasicMeas.Size = new System.Drawing.Size(62, 20);
            this.num_USBasicMeas.TabIndex = 11;
            this.num_USBasicMeas.Value = new decimal(new int[] {
            30,
            0,
            0,
            0});
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(227, 143);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(47, 13);
            this.label3.TabIndex = 12;
            this.label3.Text = "Nr Meas";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(147, 101);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(33, 13);
            this.label4.TabIndex = 14;
            this.label4.Text = "Level";
            // 
            // num_Level
            // 
            this.num_Level.Location = new System.Drawing.Point(79, 94);
            this.num_Level.Maximum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.num_Level.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.num_Level.Name = "num_Level";
            this.num_Level.Size = new System.Drawing.Size(62, 20);
            this.num_Level.TabIndex = 13;
            this.num_Level.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // num_USBasicNodes
            // 
            this.num_USBasicNodes.Location = new System.Drawing.Point(170, 136);
            this.num_USBasicNodes.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.num_USBasicNodes.Name = "num_USBasicNodes";
            this.num_USBasicNodes.Size = new System.Drawing.Size(51, 20);
            this.num_USBasicNodes.TabIndex = 15;
            this.num_USBasicNodes.Value = new decimal(new int[] {
            30,
            0,
            0,
            0});
            // 
            // btn_Import
            // 
            this.btn_Import.Location = new System.Drawing.Point(274, 36);
            this.btn_Import.Name = "btn_Import";
            this.btn_Import.Size = new System.Drawing.Size(75, 23);
            this.btn_Import.TabIndex = 16;
            this.btn_Import.Text = "Import";
            this.btn_Import.UseVisualStyleBackColor = true;
            this.btn_Import.Click += new System.EventHandler(this.btn_Import_Click);
            // 
            // btn_Download
            // 
            this.btn_Download.Location = new System.Drawing.Point(355, 36);
            this.btn_Download.Name = "btn_Download";
            this.btn_Download.Size = new System.Drawing.Size(75, 23);
            this.btn_Download.TabIndex = 17;
            this.btn_Download.Text = "Download";
            this.btn_Download.UseVisualStyleBackColor = true;
            this.btn_Download.Click += new System.EventHandler(this.btn_Download_Click);
            // 
            // GARRALIA270MiveDor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(533, 775);
            this.Controls.Add(this.btn_Download);
            this.Controls.Add(this.btn_Import);
            this.Controls.Add(this.num_USBasicNodes);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.num_Level);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.num_USBasicMeas);
            this.Controls.Add(this.chk_USBasic);
            this.Controls.Add(this.btn_Upload);
            this.Controls.Add(this.txt_IPAddress);
            this.Controls.Add(this.lbl_IPAddress);
            this.Controls.Add(this.btn_Export);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txt_nodes);
            this.Controls.Add(this.treeView);
            this.Controls.Add(this.btn_Generate);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "GARRALIA270MiveDor";
            this.Text = "GARRALIA270MiveDor";
            ((System.ComponentModel.ISupportInitialize)(this.num_USBasicMeas)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.num_Level)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.num_USBasicNodes)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btn_Generate;
        private System.Windows.Forms.TreeView treeView;
        private System.Windows.Forms.TextBox txt_nodes;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btn_Export;
        private System.Windows.Forms.Label lbl_IPAddress;
        private System.Windows.Forms.TextBox txt_IPAddress;
        private System.Windows.Forms.Button btn_Upload;
        private System.Windows.Forms.CheckBox chk_USBasic;
        private System.Windows.Forms.NumericUpDown num_USBasicMeas;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.NumericUpDown num_Level;
        private System.Windows.Forms.NumericUpDown num_USBasicNodes;
        private System.Windows.Forms.Button btn_Import;
        private System.Windows.Forms.Button btn_Download;
    }
}
