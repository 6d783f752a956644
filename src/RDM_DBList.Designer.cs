namespace RDMExport
{
    partial class RDM_DBList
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RDM_DBList));
            this.chb_lst_FacilityDB = new System.Windows.Forms.CheckedListBox();
            this.btn_Load2SQL = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.chkbox_MigrateAll = new System.Windows.Forms.CheckBox();
            this.lbl_StatusMessage = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.backgroundWorkerProcess = new System.ComponentModel.BackgroundWorker();
            this.panel2 = new System.Windows.Forms.Panel();
            this.lbl_Version = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.StatusText = new System.Windows.Forms.TextBox();
            this.checkShowDetails = new System.Windows.Forms.CheckBox();
            this.migrateProgressBar = new System.Windows.Forms.ProgressBar();
            this.migratePanel = new System.Windows.Forms.Panel();
            this.pictureBox_Loading = new System.Windows.Forms.PictureBox();
            this.label4 = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.migratePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Loading)).BeginInit();
            this.SuspendLayout();
            // 
            // chb_lst_FacilityDB
            // 
            this.chb_lst_FacilityDB.CheckOnClick = true;
            this.chb_lst_FacilityDB.FormattingEnabled = true;
            this.chb_lst_FacilityDB.Location = new System.Drawing.Point(84, 179);
            this.chb_lst_FacilityDB.Name = "chb_lst_FacilityDB";
            this.chb_lst_FacilityDB.Size = new System.Drawing.Size(296, 134);
            this.chb_lst_FacilityDB.TabIndex = 0;
            // 
            // btn_Load2SQL
            // 
            this.btn_Load2SQL.Font = new System.Drawing.Font("Cambria", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btn_Load2SQL.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(237)))), ((int)(((byte)(27)))), ((int)(((byte)(45)))));
            this.btn_Load2SQL.Location = new System.Drawing.Point(84, 434);
            this.btn_Load2SQL.Name = "btn_Load2SQL";
            this.btn_Load2SQL.Size = new System.Drawing.Size(296, 30);
            this.btn_Load2SQL.TabIndex = 2;
            this.btn_Load2SQL.Text = "Migrate to SQL";
            this.btn_Load2SQL.UseVisualStyleBackColor = true;
            this.btn_Load2SQL.Click += new System.EventHandler(this.btn_Load2SQL_Click);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(237)))), ((int)(((byte)(27)))), ((int)(((byte)(45)))));
            this.panel1.Controls.Add(this.label2);
            this.panel1.Location = new System.Drawing.Point(0, 92);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(483, 59);
            this.panel1.TabIndex = 31;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.ForeColor = System.Drawing.Color.White;
            this.label2.Location = new System.Drawing.Point(12, 18);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(139, 25);
            this.label2.TabIndex = 0;
            this.label2.Text = "LOCATIONS";
            // 
            // chkbox_MigrateAll
            // 
            this.chkbox_MigrateAll.AutoSize = true;
            this.chkbox_MigrateAll.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.chkbox_MigrateAll.ForeColor = System.Drawing.Color.Black;
            this.chkbox_MigrateAll.Location = new System.Drawing.Point(84, 156);
            this.chkbox_MigrateAll.Name = "chkbox_MigrateAll";
            this.chkbox_MigrateAll.Size = new System.Drawing.Size(182, 24);
            this.chkbox_MigrateAll.TabIndex = 33;
            this.chkbox_MigrateAll.Text = "Migrate All Locations";
            this.chkbox_MigrateAll.UseVisualStyleBackColor = true;
            this.chkbox_MigrateAll.CheckedChanged += new System.EventHandler(this.chkbox_MigrateAll_CheckedChanged);
            // 
            // lbl_StatusMessage
            // 
            this.lbl_StatusMessage.AutoSize = true;
            this.lbl_StatusMessage.Font = new System.Drawing.Font("Cambria", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbl_StatusMessage.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(237)))), ((int)(((byte)(27)))), ((int)(((byte)(45)))));
            this.lbl_StatusMessage.Location = new System.Drawing.Point(27, 361);
            this.lbl_StatusMessage.Name = "lbl_StatusMessage";
            this.lbl_StatusMessage.Size = new System.Drawing.Size(536, 63);
            this.lbl_StatusMessage.TabIndex = 34;
            this.lbl_StatusMessage.Text = "Note:\r\n           Migrated user names will not have any spaces in between.\r\n           Passwords are migrated as ALL CAPS.";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Cambria", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(237)))), ((int)(((byte)(27)))), ((int)(((byte)(45)))));
            this.label1.Location = new System.Drawing.Point(24, 411);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(667, 21);
            this.label1.TabIndex = 35;
            this.label1.Text = "The time required for migration will depend on the amount of data to migrate.";
            this.label1.Click += new System.EventHandler(this.label1_Click);
            // 
            // backgroundWorkerProcess
            // 
            this.backgroundWorkerProcess.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerProcess_DoWork);
            this.backgroundWorkerProcess.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerProcess_RunWorkerCompleted);
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.Black;
            this.panel2.Controls.Add(this.lbl_Version);
            this.panel2.Controls.Add(this.label3);
            this.panel2.Location = new System.Drawing.Point(0, 507);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(483, 59);
            this.panel2.TabIndex = 36;
            // 
            // lbl_Version
            // 
            this.lbl_Version.AutoSize = true;
            this.lbl_Version.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbl_Version.ForeColor = System.Drawing.Color.White;
            this.lbl_Version.Location = new System.Drawing.Point(157, 30);
            this.lbl_Version.Name = "lbl_Version";
            this.lbl_Version.Size = new System.Drawing.Size(163, 20);
            this.lbl_Version.TabIndex = 2;
            this.lbl_Version.Text = "MigrationTool Ver. 1.5";
            this.lbl_Version.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lbl_Version.Click += new System.EventHandler(this.lbl_Version_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.ForeColor = System.Drawing.Color.White;
            this.label3.Location = new System.Drawing.Point(44, 12);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(530, 20);
            this.label3.TabIndex = 0;
            this.label3.Text = "BEST is a trademark of renrara USA, Inc. All rights reserved. ";
            // 
            // StatusText
            // 
            this.StatusText.Location = new System.Drawing.Point(14, 124);
            this.StatusText.Multiline = true;
            this.StatusText.Name = "StatusText";
            this.StatusText.Size = new System.Drawing.Size(426, 160);
            this.StatusText.TabIndex = 69;
            // 
            // checkShowDetails
            // 
            this.checkShowDetails.AutoSize = true;
            this.checkShowDetails.Location = new System.Drawing.Point(315, 290);
            this.checkShowDetails.Name = "checkShowDetails";
            this.checkShowDetails.Size = new System.Drawing.Size(137, 25);
            this.checkShowDetails.TabIndex = 70;
            this.checkShowDetails.Text = "Show Details";
            this.checkShowDetails.UseVisualStyleBackColor = true;
            this.checkShowDetails.CheckedChanged += new System.EventHandler(this.checkShowDetails_CheckedChanged);
            // 
            // migrateProgressBar
            // 
            this.migrateProgressBar.ForeColor = System.Drawing.Color.Red;
            this.migrateProgressBar.Location = new System.Drawing.Point(14, 61);
            this.migrateProgressBar.Name = "migrateProgressBar";
            this.migrateProgressBar.Size = new System.Drawing.Size(426, 44);
            this.migrateProgressBar.TabIndex = 71;
            // 
            // migratePanel
            // 
            this.migratePanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.migratePanel.Controls.Add(this.pictureBox_Loading);
            this.migratePanel.Controls.Add(this.checkShowDetails);
            this.migratePanel.Controls.Add(this.label4);
            this.migratePanel.Controls.Add(this.migrateProgressBar);
            this.migratePanel.Controls.Add(this.StatusText);
            this.migratePanel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.migratePanel.Location = new System.Drawing.Point(13, 179);
            this.migratePanel.Name = "migratePanel";
            this.migratePanel.Size = new System.Drawing.Size(457, 322);
            this.migratePanel.TabIndex = 72;
            // 
            // pictureBox_Loading
            // 
            this.pictureBox_Loading.Image = global::RDMExport.Properties.Resources.loading;
            this.pictureBox_Loading.Location = new System.Drawing.Point(194, 148);
            this.pictureBox_Loading.Name = "pictureBox_Loading";
            this.pictureBox_Loading.Size = new System.Drawing.Size(66, 71);
            this.pictureBox_Loading.TabIndex = 73;
            this.pictureBox_Loading.TabStop = false;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(12, 22);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(224, 25);
            this.label4.TabIndex = 72;
            this.label4.Text = "Migrating, please wait.....";
            // 
            // RDM_DBList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 21F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.BackgroundImage = global::RDMExport.Properties.Resources.pelratec_keystone;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.ClientSize = new System.Drawing.Size(482, 558);
            this.Controls.Add(this.migratePanel);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lbl_StatusMessage);
            this.Controls.Add(this.chkbox_MigrateAll);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.btn_Load2SQL);
            this.Controls.Add(this.chb_lst_FacilityDB);
            this.Font = new System.Drawing.Font("Cambria", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "RDM_DBList";
            this.Text = "Migrate KS600N5 DB To Keystone Web";
            this.Load += new System.EventHandler(this.RDM_DBList_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.migratePanel.ResumeLayout(false);
            this.migratePanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Loading)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckedListBox chb_lst_FacilityDB;
        private System.Windows.Forms.Button btn_Load2SQL;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox chkbox_MigrateAll;
        private System.Windows.Forms.Label lbl_StatusMessage;
        private System.Windows.Forms.Label label1;
        private System.ComponentModel.BackgroundWorker backgroundWorkerProcess;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label lbl_Version;
        private System.Windows.Forms.TextBox StatusText;
        private System.Windows.Forms.CheckBox checkShowDetails;
        private System.Windows.Forms.ProgressBar migrateProgressBar;
        private System.Windows.Forms.Panel migratePanel;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.PictureBox pictureBox_Loading;
    }
}
