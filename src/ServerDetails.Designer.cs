namespace RDMExport
{
    partial class ServerDetails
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServerDetails));
            this.grpboxMixed = new System.Windows.Forms.GroupBox();
            this.pictureBox_Loading = new System.Windows.Forms.PictureBox();
            this.txtboxUsername = new System.Windows.Forms.TextBox();
            this.txtboxPassword = new System.Windows.Forms.TextBox();
            this.lblcapUsername = new System.Windows.Forms.Label();
            this.lblcapPassword = new System.Windows.Forms.Label();
            this.btnConnectToServer = new System.Windows.Forms.Button();
            this.grpbxSQLDetails = new System.Windows.Forms.GroupBox();
            this.comboServerName = new System.Windows.Forms.ComboBox();
            this.rb_MergeMigrate = new System.Windows.Forms.RadioButton();
            this.rb_PlainMigration = new System.Windows.Forms.RadioButton();
            this.txt_DBName = new System.Windows.Forms.TextBox();
            this.lbl_DBName = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.chkboxWinAutenticated = new System.Windows.Forms.CheckBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.backgroundWorker_Server = new System.ComponentModel.BackgroundWorker();
            this.panel2 = new System.Windows.Forms.Panel();
            this.lbl_Version = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.grpboxMixed.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Loading)).BeginInit();
            this.grpbxSQLDetails.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpboxMixed
            // 
            this.grpboxMixed.Controls.Add(this.pictureBox_Loading);
            this.grpboxMixed.Controls.Add(this.txtboxUsername);
            this.grpboxMixed.Controls.Add(this.txtboxPassword);
            this.grpboxMixed.Controls.Add(this.lblcapUsername);
            this.grpboxMixed.Controls.Add(this.lblcapPassword);
            this.grpboxMixed.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.grpboxMixed.ForeColor = System.Drawing.Color.Black;
            this.grpboxMixed.Location = new System.Drawing.Point(82, 83);
            this.grpboxMixed.Name = "grpboxMixed";
            this.grpboxMixed.Size = new System.Drawing.Size(293, 113);
            this.grpboxMixed.TabIndex = 21;
            this.grpboxMixed.TabStop = false;
            this.grpboxMixed.Text = "Credentials";
            // 
            // pictureBox_Loading
            // 
            this.pictureBox_Loading.Image = global::RDMExport.Properties.Resources.loading;
            this.pictureBox_Loading.Location = new System.Drawing.Point(99, 14);
            this.pictureBox_Loading.Name = "pictureBox_Loading";
            this.pictureBox_Loading.Size = new System.Drawing.Size(66, 68);
            this.pictureBox_Loading.TabIndex = 7;
            this.pictureBox_Loading.TabStop = false;
            // 
            // txtboxUsername
            // 
            this.txtboxUsername.Location = new System.Drawing.Point(87, 33);
            this.txtboxUsername.Name = "txtboxUsername";
            this.txtboxUsername.Size = new System.Drawing.Size(166, 20);
            this.txtboxUsername.TabIndex = 0;
            this.txtboxUsername.Text = "sa";
            // 
            // txtboxPassword
            // 
            this.txtboxPassword.Location = new System.Drawing.Point(87, 62);
            this.txtboxPassword.Name = "txtboxPassword";
            this.txtboxPassword.PasswordChar = '*';
            this.txtboxPassword.Size = new System.Drawing.Size(166, 20);
            this.txtboxPassword.TabIndex = 1;
            // 
            // lblcapUsername
            // 
            this.lblcapUsername.AutoSize = true;
            this.lblcapUsername.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.lblcapUsername.Location = new System.Drawing.Point(11, 36);
            this.lblcapUsername.Name = "lblcapUsername";
            this.lblcapUsername.Size = new System.Drawing.Size(60, 13);
            this.lblcapUsername.TabIndex = 6;
            this.lblcapUsername.Text = "User Name";
            // 
            // lblcapPassword
            // 
            this.lblcapPassword.AutoSize = true;
            this.lblcapPassword.Location = new System.Drawing.Point(11, 62);
            this.lblcapPassword.Name = "lblcapPassword";
            this.lblcapPassword.Size = new System.Drawing.Size(53, 13);
            this.lblcapPassword.TabIndex = 5;
            this.lblcapPassword.Text = "Password";
            // 
            // btnConnectToServer
            // 
            this.btnConnectToServer.Font = new System.Drawing.Font("Cambria", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.btnConnectToServer.ForeColor = System.Drawing.Color.FromArgb(237, 27, 45);
            this.btnConnectToServer.Location = new System.Drawing.Point(82, 305);
            this.btnConnectToServer.Name = "btnConnectToServer";
            this.btnConnectToServer.Size = new System.Drawing.Size(293, 23);
            this.btnConnectToServer.TabIndex = 22;
            this.btnConnectToServer.Text = "Connect";
            this.btnConnectToServer.UseVisualStyleBackColor = true;
            this.btnConnectToServer.Click += new System.EventHandler(this.btnConnectToServer_Click);
            // 
            // grpbxSQLDetails
            // 
            this.grpbxSQLDetails.Controls.Add(this.comboServerName);
            this.grpbxSQLDetails.Controls.Add(this.rb_MergeMigrate);
            this.grpbxSQLDetails.Controls.Add(this.rb_PlainMigration);
            this.grpbxSQLDetails.Controls.Add(this.txt_DBName);
            this.grpbxSQLDetails.Controls.Add(this.lbl_DBName);
            this.grpbxSQLDetails.Controls.Add(this.label1);
            this.grpbxSQLDetails.Controls.Add(this.btnConnectToServer);
            this.grpbxSQLDetails.Controls.Add(this.grpboxMixed);
            this.grpbxSQLDetails.Controls.Add(this.chkboxWinAutenticated);
            this.grpbxSQLDetails.Font = new System.Drawing.Font("Cambria", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.grpbxSQLDetails.Location = new System.Drawing.Point(12, 157);
            this.grpbxSQLDetails.Name = "grpbxSQLDetails";
            this.grpbxSQLDetails.Size = new System.Drawing.Size(458, 344);
            this.grpbxSQLDetails.TabIndex = 29;
            this.grpbxSQLDetails.TabStop = false;
            // 
            // comboServerName
            // 
            this.comboServerName.FormattingEnabled = true;
            this.comboServerName.Location = new System.Drawing.Point(113, 35);
            this.comboServerName.Name = "comboServerName";
            this.comboServerName.Size = new System.Drawing.Size(306, 23);
            this.comboServerName.TabIndex = 51;
            // 
            // rb_MergeMigrate
            // 
            this.rb_MergeMigrate.AutoSize = true;
            this.rb_MergeMigrate.Font = new System.Drawing.Font("Cambria", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.rb_MergeMigrate.Location = new System.Drawing.Point(207, 264);
            this.rb_MergeMigrate.Name = "rb_MergeMigrate";
            this.rb_MergeMigrate.Size = new System.Drawing.Size(238, 18);
            this.rb_MergeMigrate.TabIndex = 50;
            this.rb_MergeMigrate.Text = "Migrate and Merge Locations ( Facilities )";
            this.rb_MergeMigrate.UseVisualStyleBackColor = true;
            this.rb_MergeMigrate.CheckedChanged += new System.EventHandler(this.rb_MergeMigrate_CheckedChanged);
            // 
            // rb_PlainMigration
            // 
            this.rb_PlainMigration.AutoSize = true;
            this.rb_PlainMigration.Checked = true;
            this.rb_PlainMigration.Font = new System.Drawing.Font("Cambria", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.rb_PlainMigration.Location = new System.Drawing.Point(82, 264);
            this.rb_PlainMigration.Name = "rb_PlainMigration";
            this.rb_PlainMigration.Size = new System.Drawing.Size(126, 18);
            this.rb_PlainMigration.TabIndex = 49;
            this.rb_PlainMigration.TabStop = true;
            this.rb_PlainMigration.Text = "Standard Migration";
            this.rb_PlainMigration.UseVisualStyleBackColor = true;
            this.rb_PlainMigration.CheckedChanged += new System.EventHandler(this.rb_PlainMigration_CheckedChanged);
            // 
            // txt_DBName
            // 
            this.txt_DBName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.txt_DBName.Location = new System.Drawing.Point(169, 223);
            this.txt_DBName.Name = "txt_DBName";
            this.txt_DBName.Size = new System.Drawing.Size(206, 20);
            this.txt_DBName.TabIndex = 24;
            this.txt_DBName.TextChanged += new System.EventHandler(this.txt_DBName_TextChanged);
            // 
            // lbl_DBName
            // 
            this.lbl_DBName.AutoSize = true;
            this.lbl_DBName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.lbl_DBName.ForeColor = System.Drawing.Color.Black;
            this.lbl_DBName.Location = new System.Drawing.Point(79, 226);
            this.lbl_DBName.Name = "lbl_DBName";
            this.lbl_DBName.Size = new System.Drawing.Size(84, 13);
            this.lbl_DBName.TabIndex = 25;
            this.lbl_DBName.Text = "Database Name";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.label1.ForeColor = System.Drawing.Color.Black;
            this.label1.Location = new System.Drawing.Point(36, 39);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(69, 13);
            this.label1.TabIndex = 23;
            this.label1.Text = "Server Name";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // chkboxWinAutenticated
            // 
            this.chkboxWinAutenticated.AutoSize = true;
            this.chkboxWinAutenticated.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.chkboxWinAutenticated.ForeColor = System.Drawing.Color.Black;
            this.chkboxWinAutenticated.Location = new System.Drawing.Point(82, 72);
            this.chkboxWinAutenticated.Name = "chkboxWinAutenticated";
            this.chkboxWinAutenticated.Size = new System.Drawing.Size(141, 17);
            this.chkboxWinAutenticated.TabIndex = 20;
            this.chkboxWinAutenticated.Text = "Windows Authentication";
            this.chkboxWinAutenticated.UseVisualStyleBackColor = true;
            this.chkboxWinAutenticated.CheckedChanged += new System.EventHandler(this.chkboxWinAutenticated_CheckedChanged);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.FromArgb(237, 27, 45);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Location = new System.Drawing.Point(0, 92);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(483, 59);
            this.panel1.TabIndex = 30;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.label2.ForeColor = System.Drawing.Color.White;
            this.label2.Location = new System.Drawing.Point(12, 18);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(247, 17);
            this.label2.TabIndex = 0;
            this.label2.Text = "DESTINATION SERVER DETAILS";
            // 
            // backgroundWorker_Server
            // 
            this.backgroundWorker_Server.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_Server_DoWork);
            this.backgroundWorker_Server.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker_Server_RunWorkerCompleted);
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.Black;
            this.panel2.Controls.Add(this.lbl_Version);
            this.panel2.Controls.Add(this.label3);
            this.panel2.Location = new System.Drawing.Point(0, 507);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(483, 55);
            this.panel2.TabIndex = 31;
            // 
            // lbl_Version
            // 
            this.lbl_Version.AutoSize = true;
            this.lbl_Version.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.lbl_Version.ForeColor = System.Drawing.Color.White;
            this.lbl_Version.Location = new System.Drawing.Point(157, 30);
            this.lbl_Version.Name = "lbl_Version";
            this.lbl_Version.Size = new System.Drawing.Size(111, 13);
            this.lbl_Version.TabIndex = 1;
            this.lbl_Version.Text = "MigrationTool Ver. 1.5";
            this.lbl_Version.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lbl_Version.Click += new System.EventHandler(this.lbl_Version_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.label3.ForeColor = System.Drawing.Color.White;
            this.label3.Location = new System.Drawing.Point(48, 12);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(377, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "BEST is a trademark of renrara USA, Inc. All rights reserved. ";
            // 
            // ServerDetails
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.BackgroundImage = global::RDMExport.Properties.Resources.pelratec_keystone;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.ClientSize = new System.Drawing.Size(482, 558);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.grpbxSQLDetails);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("Cambria", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "ServerDetails";
            this.Text = "Migrate KS600N5 DB To Keystone Web";
            this.grpboxMixed.ResumeLayout(false);
            this.grpboxMixed.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Loading)).EndInit();
            this.grpbxSQLDetails.ResumeLayout(false);
            this.grpbxSQLDetails.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox grpboxMixed;
        private System.Windows.Forms.TextBox txtboxUsername;
        private System.Windows.Forms.TextBox txtboxPassword;
        private System.Windows.Forms.Label lblcapUsername;
        private System.Windows.Forms.Label lblcapPassword;
        private System.Windows.Forms.Button btnConnectToServer;
        private System.Windows.Forms.GroupBox grpbxSQLDetails;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.PictureBox pictureBox_Loading;
        private System.Windows.Forms.TextBox txt_DBName;
        private System.Windows.Forms.Label lbl_DBName;
        private System.Windows.Forms.CheckBox chkboxWinAutenticated;
        private System.ComponentModel.BackgroundWorker backgroundWorker_Server;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.RadioButton rb_MergeMigrate;
        private System.Windows.Forms.RadioButton rb_PlainMigration;
        private System.Windows.Forms.Label lbl_Version;
        private System.Windows.Forms.ComboBox comboServerName;
    }
}
