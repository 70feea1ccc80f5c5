namespace Client
{
    partial class License_Form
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(License_Form));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.DGV_table = new System.Windows.Forms.DataGridView();
            this.DevType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Quantity = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.BTN_addrow = new System.Windows.Forms.Button();
            this.BTN_removerow = new System.Windows.Forms.Button();
            this.BTN_lcsreq = new System.Windows.Forms.Button();
            this.SFD_savefile = new System.Windows.Forms.SaveFileDialog();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.UD_quantity = new System.Windows.Forms.NumericUpDown();
            this.CB_devtype = new System.Windows.Forms.ComboBox();
            this.BTN_loadlcsfile = new System.Windows.Forms.Button();
            this.OFD_openlicfile = new System.Windows.Forms.OpenFileDialog();
            this.DGV_Licensed = new System.Windows.Forms.DataGridView();
            this.DevType2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Quantity2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Used = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.LBL_RemDevs = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.BTN_UndoChngs = new System.Windows.Forms.Button();
            this.BTN_RmvLic = new System.Windows.Forms.Button();
            this.BTN_loadreqfile = new System.Windows.Forms.Button();
            this.LBL_Error = new System.Windows.Forms.Label();
            this.PANEL_LicenseCompanyInfo = new Client.Panels.LicenseCompanyInfoPanel();
            ((System.ComponentModel.ISupportInitialize)(this.DGV_table)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.UD_quantity)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DGV_Licensed)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // DGV_table
            // 
            this.DGV_table.AllowUserToAddRows = false;
            this.DGV_table.AllowUserToResizeRows = false;
            this.DGV_table.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.DGV_table.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.DevType,
            this.Quantity});
            resources.ApplyResources(this.DGV_table, "DGV_table");
            this.DGV_table.MultiSelect = false;
            this.DGV_table.Name = "DGV_table";
            this.DGV_table.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.DGV_table.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.DGV_table.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.DGV_table_CellEndEdit);
            // 
            // DevType
            // 
            this.DevType.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.DevType, "DevType");
            this.DevType.Name = "DevType";
            this.DevType.ReadOnly = true;
            // 
            // Quantity
            // 
            this.Quantity.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.Quantity, "Quantity");
            this.Quantity.Name = "Quantity";
            // 
            // BTN_addrow
            // 
            resources.ApplyResources(this.BTN_addrow, "BTN_addrow");
            this.BTN_addrow.Name = "BTN_addrow";
            this.BTN_addrow.UseVisualStyleBackColor = true;
            this.BTN_addrow.Click += new System.EventHandler(this.BTN_addrow_Click);
            // 
            // BTN_removerow
            // 
            resources.ApplyResources(this.BTN_removerow, "BTN_removerow");
            this.BTN_removerow.Name = "BTN_removerow";
            this.BTN_removerow.UseVisualStyleBackColor = true;
            this.BTN_removerow.Click += new System.EventHandler(this.BTN_removerow_Click);
            // 
            // BTN_lcsreq
            // 
            resources.ApplyResources(this.BTN_lcsreq, "BTN_lcsreq");
            this.BTN_lcsreq.Name = "BTN_lcsreq";
            this.BTN_lcsreq.UseVisualStyleBackColor = true;
            this.BTN_lcsreq.Click += new System.EventHandler(this.BTN_lcsreq_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // UD_quantity
            // 
            resources.ApplyResources(this.UD_quantity, "UD_quantity");
            this.UD_quantity.Maximum = new decimal(new int[] {
            9999,
            0,
            0,
            0});
            this.UD_quantity.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.UD_quantity.Name = "UD_quantity";
            this.UD_quantity.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // CB_devtype
            // 
            this.CB_devtype.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CB_devtype.FormattingEnabled = true;
            this.CB_devtype.Items.AddRange(new object[] {
            resources.GetString("CB_devtype.Items"),
            resources.GetString("CB_devtype.Items1"),
            resources.GetString("CB_devtype.Items2"),
            resources.GetString("CB_devtype.Items3"),
            resources.GetString("CB_devtype.Items4"),
            resources.GetString("CB_devtype.Items5")});
            resources.ApplyResources(this.CB_devtype, "CB_devtype");
            this.CB_devtype.Name = "CB_devtype";
            // 
            // BTN_loadlcsfile
            // 
            resources.ApplyResources(this.BTN_loadlcsfile, "BTN_loadlcsfile");
            this.BTN_loadlcsfile.Name = "BTN_loadlcsfile";
            this.BTN_loadlcsfile.UseVisualStyleBackColor = true;
            this.BTN_loadlcsfile.Click += new System.EventHandler(this.BTN_loadlcsfile_Click);
            // 
            // DGV_Licensed
            // 
            this.DGV_Licensed.AllowUserToAddRows = false;
            this.DGV_Licensed.AllowUserToResizeRows = false;
            this.DGV_Licensed.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.DGV_Licensed.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.DevType2,
            this.Quantity2,
            this.Used});
            resources.ApplyResources(this.DGV_Licensed, "DGV_Licensed");
            this.DGV_Licensed.MultiSelect = false;
            this.DGV_Licensed.Name = "DGV_Licensed";
            this.DGV_Licensed.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.DGV_Licensed.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            // 
            // DevType2
            // 
            this.DevType2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.DevType2, "DevType2");
            this.DevType2.Name = "DevType2";
            this.DevType2.ReadOnly = true;
            // 
            // Quantity2
            // 
            this.Quantity2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.Quantity2, "Quantity2");
            this.Quantity2.Name = "Quantity2";
            this.Quantity2.ReadOnly = true;
            // 
            // Used
            // 
            this.Used.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            dataGridViewCellStyle1.NullValue = "0";
            this.Used.DefaultCellStyle = dataGridViewCellStyle1;
            resources.ApplyResources(this.Used, "Used");
            this.Used.Name = "Used";
            this.Used.ReadOnly = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.DGV_table);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.BTN_removerow);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.BTN_addrow);
            this.groupBox1.Controls.Add(this.UD_quantity);
            this.groupBox1.Controls.Add(this.CB_devtype);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            this.groupBox1.Enter += new System.EventHandler(this.groupBox1_Enter);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.LBL_RemDevs);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.BTN_UndoChngs);
            this.groupBox2.Controls.Add(this.BTN_RmvLic);
            this.groupBox2.Controls.Add(this.DGV_Licensed);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // LBL_RemDevs
            // 
            resources.ApplyResources(this.LBL_RemDevs, "LBL_RemDevs");
            this.LBL_RemDevs.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.LBL_RemDevs.Name = "LBL_RemDevs";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // BTN_UndoChngs
            // 
            resources.ApplyResources(this.BTN_UndoChngs, "BTN_UndoChngs");
            this.BTN_UndoChngs.Name = "BTN_UndoChngs";
            this.BTN_UndoChngs.UseVisualStyleBackColor = true;
            this.BTN_UndoChngs.Click += new System.EventHandler(this.BTN_UndoChngs_Click);
            // 
            // BTN_RmvLic
            // 
            resources.ApplyResources(this.BTN_RmvLic, "BTN_RmvLic");
            this.BTN_RmvLic.Name = "BTN_RmvLic";
            this.BTN_RmvLic.UseVisualStyleBackColor = true;
            this.BTN_RmvLic.Click += new System.EventHandler(this.BTN_RmvLic_Click);
            // 
            // BTN_loadreqfile
            // 
            resources.ApplyResources(this.BTN_loadreqfile, "BTN_loadreqfile");
            this.BTN_loadreqfile.Name = "BTN_loadreqfile";
            this.BTN_loadreqfile.UseVisualStyleBackColor = true;
            this.BTN_loadreqfile.Click += new System.EventHandler(this.BTN_loadreqfile_Click);
            // 
            // LBL_Error
            // 
            resources.ApplyResources(this.LBL_Error, "LBL_Error");
            this.LBL_Error.Name = "LBL_Error";
            // 
            // PANEL_LicenseCompanyInfo
            // 
            resources.ApplyResources(this.PANEL_LicenseCompanyInfo, "PANEL_LicenseCompanyInfo");
            this.PANEL_LicenseCompanyInfo.Name = "PANEL_LicenseCompanyInfo";
            // 
            // License_Form
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.LBL_Error);
            this.Controls.Add(this.PANEL_LicenseCompanyInfo);
            this.Controls.Add(this.BTN_loadreqfile);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.BTN_loadlcsfile);
            this.Controls.Add(this.BTN_lcsreq);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.Name = "License_Form";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.License_Form_Load);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.License_Form_KeyUp);
            ((System.ComponentModel.ISupportInitialize)(this.DGV_table)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.UD_quantity)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DGV_Licensed)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.DataGridView DGV_table;
        private System.Windows.Forms.Button BTN_addrow;
        private System.Windows.Forms.Button BTN_removerow;
        private System.Windows.Forms.Button BTN_lcsreq;
        private System.Windows.Forms.SaveFileDialog SFD_savefile;
        public System.Windows.Forms.Button BTN_loadlcsfile;
        public System.Windows.Forms.OpenFileDialog OFD_openlicfile;
        private System.Windows.Forms.NumericUpDown UD_quantity;
        private System.Windows.Forms.ComboBox CB_devtype;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.DataGridView DGV_Licensed;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button BTN_RmvLic;
        public System.Windows.Forms.Button BTN_UndoChngs;
        private System.Windows.Forms.Label LBL_RemDevs;
        private System.Windows.Forms.Label label3;
        public System.Windows.Forms.Button BTN_loadreqfile;
        public Client.Panels.LicenseCompanyInfoPanel PANEL_LicenseCompanyInfo;
        private System.Windows.Forms.DataGridViewTextBoxColumn DevType;
        private System.Windows.Forms.DataGridViewTextBoxColumn Quantity;
        private System.Windows.Forms.Label LBL_Error;
        private System.Windows.Forms.DataGridViewTextBoxColumn DevType2;
        private System.Windows.Forms.DataGridViewTextBoxColumn Quantity2;
        private System.Windows.Forms.DataGridViewTextBoxColumn Used;
        private System.Windows.Forms.ToolTip BtnTooltip;
    }
}
