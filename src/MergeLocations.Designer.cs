namespace RDMExport
{
    partial class MergeLocations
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MergeLocations));
            System.Windows.Forms.DataGridViewCellStyle rowHeadersCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.btn_Load2SQL = new System.Windows.Forms.Button();
            this.lbl_Info = new System.Windows.Forms.Label();
            this.lbl_StatusMessage = new System.Windows.Forms.Label();
            this.backgroundWorkerProcess = new System.ComponentModel.BackgroundWorker();
            this.panel2 = new System.Windows.Forms.Panel();
            this.lbl_Version = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.rb_Suffix = new System.Windows.Forms.RadioButton();
            this.rb_Prefix = new System.Windows.Forms.RadioButton();
            this.lbl_Demarcation = new System.Windows.Forms.Label();
            this.dgv_Facilities = new System.Windows.Forms.DataGridView();
            this.lbl_NewLocationName = new System.Windows.Forms.Label();
            this.txt_MergeLocation = new System.Windows.Forms.TextBox();
            this.rb_None = new System.Windows.Forms.RadioButton();
            this.migratePanel = new System.Windows.Forms.Panel();
            this.pictureBox_Loading = new System.Windows.Forms.PictureBox();
            this.label4 = new System.Windows.Forms.Label();
            this.migrateProgressBar = new System.Windows.Forms.ProgressBar();
            this.StatusText = new System.Windows.Forms.TextBox();
            this.checkShowDetails = new System.Windows.Forms.CheckBox();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_Facilities)).BeginInit();
            this.migratePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Loading)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(237)))), ((int)(((byte)(27)))), ((int)(((byte)(45)))));
            this.panel1.Controls.Add(this.label2);
            this.panel1.Location = new System.Drawing.Point(0, 142);
            this.panel1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(724, 91);
            this.panel1.TabIndex = 56;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.ForeColor = System.Drawing.Color.White;
            this.label2.Location = new System.Drawing.Point(18, 28);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(192, 25);
            this.label2.TabIndex = 0;
            this.label2.Text = "MERGE OPTIONS";
            // 
            // btn_Load2SQL
            // 
            this.btn_Load2SQL.Font = new System.Drawing.Font("Cambria", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btn_Load2SQL.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(237)))), ((int)(((byte)(27)))), ((int)(((byte)(45)))));
            this.btn_Load2SQL.Location = new System.Drawing.Point(126, 732);
            this.btn_Load2SQL.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.btn_Load2SQL.Name = "btn_Load2SQL";
            this.btn_Load2SQL.Size = new System.Drawing.Size(444, 35);
            this.btn_Load2SQL.TabIndex = 55;
            this.btn_Load2SQL.Text = "Merge and Migrate to Keystone Web";
            this.btn_Load2SQL.UseVisualStyleBackColor = true;
            this.btn_Load2SQL.Click += new System.EventHandler(this.btn_Load2SQL_Click);
            // 
            // lbl_Info
            // 
            this.lbl_Info.AutoSize = true;
            this.lbl_Info.Font = new System.Drawing.Font("Cambria", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbl_Info.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(237)))), ((int)(((byte)(27)))), ((int)(((byte)(45)))));
            this.lbl_Info.Location = new System.Drawing.Point(36, 702);
            this.lbl_Info.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbl_Info.Name = "lbl_Info";
            this.lbl_Info.Size = new System.Drawing.Size(667, 21);
            this.lbl_Info.TabIndex = 58;
            this.lbl_Info.Text = "The time required for migration will depend on the amount of data to migrate.";
            // 
            // lbl_StatusMessage
            // 
            this.lbl_StatusMessage.AutoSize = true;
            this.lbl_StatusMessage.Font = new System.Drawing.Font("Cambria", 8.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbl_StatusMessage.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(237)))), ((int)(((byte)(27)))), ((int)(((byte)(45)))));
            this.lbl_StatusMessage.Location = new System.Drawing.Point(102, 569);
            this.lbl_StatusMessage.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbl_StatusMessage.Name = "lbl_StatusMessage";
            this.lbl_StatusMessage.Size = new System.Drawing.Size(581, 140);
            this.lbl_StatusMessage.TabIndex = 57;
            this.lbl_StatusMessage.Text = resources.GetString("lbl_StatusMessage.Text");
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
            this.panel2.Location = new System.Drawing.Point(0, 780);
            this.panel2.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(724, 91);
            this.panel2.TabIndex = 59;
            // 
            // lbl_Version
            // 
            this.lbl_Version.AutoSize = true;
            this.lbl_Version.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbl_Version.ForeColor = System.Drawing.Color.White;
            this.lbl_Version.Location = new System.Drawing.Point(281, 46);
            this.lbl_Version.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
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
            this.label3.Location = new System.Drawing.Point(97, 18);
            this.label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(530, 20);
            this.label3.TabIndex = 0;
            this.label3.Text = "BEST is a trademark of renrara USA, Inc. All rights reserved. ";
            // 
            // rb_Suffix
            // 
            this.rb_Suffix.AutoSize = true;
            this.rb_Suffix.Checked = true;
            this.rb_Suffix.Location = new System.Drawing.Point(398, 289);
            this.rb_Suffix.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.rb_Suffix.Name = "rb_Suffix";
            this.rb_Suffix.Size = new System.Drawing.Size(74, 24);
            this.rb_Suffix.TabIndex = 65;
            this.rb_Suffix.TabStop = true;
            this.rb_Suffix.Text = "Suffix";
            this.rb_Suffix.UseVisualStyleBackColor = true;
            this.rb_Suffix.CheckedChanged += new System.EventHandler(this.rb_Suffix_CheckedChanged);
            // 
            // rb_Prefix
            // 
            this.rb_Prefix.AutoSize = true;
            this.rb_Prefix.Location = new System.Drawing.Point(297, 288);
            this.rb_Prefix.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.rb_Prefix.Name = "rb_Prefix";
            this.rb_Prefix.Size = new System.Drawing.Size(73, 24);
            this.rb_Prefix.TabIndex = 64;
            this.rb_Prefix.Text = "Prefix";
            this.rb_Prefix.UseVisualStyleBackColor = true;
            this.rb_Prefix.CheckedChanged += new System.EventHandler(this.rb_Prefix_CheckedChanged);
            // 
            // lbl_Demarcation
            // 
            this.lbl_Demarcation.AutoSize = true;
            this.lbl_Demarcation.Location = new System.Drawing.Point(132, 289);
            this.lbl_Demarcation.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbl_Demarcation.Name = "lbl_Demarcation";
            this.lbl_Demarcation.Size = new System.Drawing.Size(160, 20);
            this.lbl_Demarcation.TabIndex = 63;
            this.lbl_Demarcation.Text = "Demarcation Position";
            // 
            // dgv_Facilities
            // 
            this.dgv_Facilities.AllowUserToAddRows = false;
            this.dgv_Facilities.AllowUserToDeleteRows = false;
            this.dgv_Facilities.AllowUserToResizeColumns = false;
            this.dgv_Facilities.AllowUserToResizeRows = false;
            this.dgv_Facilities.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgv_Facilities.ColumnHeadersHeight = 34;
            this.dgv_Facilities.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dgv_Facilities.GridColor = System.Drawing.SystemColors.Window;
            this.dgv_Facilities.Location = new System.Drawing.Point(75, 317);
            this.dgv_Facilities.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.dgv_Facilities.Name = "dgv_Facilities";
            rowHeadersCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            rowHeadersCellStyle.BackColor = System.Drawing.SystemColors.Window;
            rowHeadersCellStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            rowHeadersCellStyle.ForeColor = System.Drawing.SystemColors.WindowText;
            rowHeadersCellStyle.SelectionBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(237)))), ((int)(((byte)(27)))), ((int)(((byte)(45)))));
            rowHeadersCellStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            rowHeadersCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgv_Facilities.RowHeadersDefaultCellStyle = rowHeadersCellStyle;
            this.dgv_Facilities.RowHeadersWidth = 62;
            this.dgv_Facilities.RowTemplate.DefaultCellStyle.SelectionBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(237)))), ((int)(((byte)(27)))), ((int)(((byte)(45)))));
            this.dgv_Facilities.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.dgv_Facilities.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgv_Facilities.Size = new System.Drawing.Size(582, 251);
            this.dgv_Facilities.TabIndex = 62;
            // 
            // lbl_NewLocationName
            // 
            this.lbl_NewLocationName.AutoSize = true;
            this.lbl_NewLocationName.Location = new System.Drawing.Point(132, 246);
            this.lbl_NewLocationName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbl_NewLocationName.Name = "lbl_NewLocationName";
            this.lbl_NewLocationName.Size = new System.Drawing.Size(116, 20);
            this.lbl_NewLocationName.TabIndex = 61;
            this.lbl_NewLocationName.Text = "Location Name";
            // 
            // txt_MergeLocation
            // 
            this.txt_MergeLocation.Location = new System.Drawing.Point(297, 246);
            this.txt_MergeLocation.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txt_MergeLocation.Name = "txt_MergeLocation";
            this.txt_MergeLocation.Size = new System.Drawing.Size(252, 26);
            this.txt_MergeLocation.TabIndex = 60;
            this.txt_MergeLocation.Text = "Merged Location";
            // 
            // rb_None
            // 
            this.rb_None.AutoSize = true;
            this.rb_None.Location = new System.Drawing.Point(490, 289);
            this.rb_None.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.rb_None.Name = "rb_None";
            this.rb_None.Size = new System.Drawing.Size(72, 24);
            this.rb_None.TabIndex = 67;
            this.rb_None.Text = "None";
            this.rb_None.UseVisualStyleBackColor = true;
            this.rb_None.CheckedChanged += new System.EventHandler(this.rb_None_CheckedChanged);
            // 
            // migratePanel
            // 
            this.migratePanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.migratePanel.Controls.Add(this.checkShowDetails);
            this.migratePanel.Controls.Add(this.pictureBox_Loading);
            this.migratePanel.Controls.Add(this.label4);
            this.migratePanel.Controls.Add(this.migrateProgressBar);
            this.migratePanel.Controls.Add(this.StatusText);
            this.migratePanel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.migratePanel.Location = new System.Drawing.Point(134, 300);
            this.migratePanel.Name = "migratePanel";
            this.migratePanel.Size = new System.Drawing.Size(457, 379);
            this.migratePanel.TabIndex = 73;
            // 
            // pictureBox_Loading
            // 
            this.pictureBox_Loading.Image = global::RDMExport.Properties.Resources.loading;
            this.pictureBox_Loading.Location = new System.Drawing.Point(198, 196);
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
            // migrateProgressBar
            // 
            this.migrateProgressBar.ForeColor = System.Drawing.Color.Red;
            this.migrateProgressBar.Location = new System.Drawing.Point(14, 61);
            this.migrateProgressBar.Name = "migrateProgressBar";
            this.migrateProgressBar.Size = new System.Drawing.Size(426, 44);
            this.migrateProgressBar.TabIndex = 71;
            // 
            // StatusText
            // 
            this.StatusText.Location = new System.Drawing.Point(14, 124);
            this.StatusText.Multiline = true;
            this.StatusText.Name = "StatusText";
            this.StatusText.Size = new System.Drawing.Size(426, 216);
            this.StatusText.TabIndex = 69;
            // 
            // checkShowDetails
            // 
            this.checkShowDetails.AutoSize = true;
            this.checkShowDetails.Location = new System.Drawing.Point(312, 346);
            this.checkShowDetails.Name = "checkShowDetails";
            this.checkShowDetails.Size = new System.Drawing.Size(128, 24);
            this.checkShowDetails.TabIndex = 74;
            this.checkShowDetails.Text = "Show Details";
            this.checkShowDetails.UseVisualStyleBackColor = true;
            this.checkShowDetails.CheckedChanged += new System.EventHandler(this.checkShowDetails_CheckedChanged);
            // 
            // MergeLocations
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::RDMExport.Properties.Resources.pelratec_keystone;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.ClientSize = new System.Drawing.Size(724, 868);
            this.Controls.Add(this.migratePanel);
            this.Controls.Add(this.rb_None);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.btn_Load2SQL);
            this.Controls.Add(this.lbl_Info);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.rb_Suffix);
            this.Controls.Add(this.rb_Prefix);
            this.Controls.Add(this.lbl_Demarcation);
            this.Controls.Add(this.dgv_Facilities);
            this.Controls.Add(this.lbl_NewLocationName);
            this.Controls.Add(this.txt_MergeLocation);
            this.Controls.Add(this.lbl_StatusMessage);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Name = "MergeLocations";
            this.Text = "Location Merge Options";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_Facilities)).EndInit();
            this.migratePanel.ResumeLayout(false);
            this.migratePanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Loading)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btn_Load2SQL;
        private System.Windows.Forms.Label lbl_Info;
        private System.Windows.Forms.Label lbl_StatusMessage;
        private System.ComponentModel.BackgroundWorker backgroundWorkerProcess;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.RadioButton rb_Suffix;
        private System.Windows.Forms.RadioButton rb_Prefix;
        private System.Windows.Forms.Label lbl_Demarcation;
        private System.Windows.Forms.DataGridView dgv_Facilities;
        private System.Windows.Forms.Label lbl_NewLocationName;
        private System.Windows.Forms.TextBox txt_MergeLocation;
        private System.Windows.Forms.RadioButton rb_None;
        private System.Windows.Forms.Label lbl_Version;
        private System.Windows.Forms.Panel migratePanel;
        private System.Windows.Forms.PictureBox pictureBox_Loading;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ProgressBar migrateProgressBar;
        private System.Windows.Forms.TextBox StatusText;
        private System.Windows.Forms.CheckBox checkShowDetails;
    }
}
