namespace Client.Panels
{
    partial class OperationsPanel
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OperationsPanel));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.TB_OperTab = new DevExpress.XtraTab.XtraTabControl();
            this.TB_OperTab_ArcOps = new DevExpress.XtraTab.XtraTabPage();
            this.TB_OperTab_Other = new DevExpress.XtraTab.XtraTabPage();
            this.TL_OtherOp = new DevExpress.XtraTreeList.TreeList();
            this.TL_OtherOp_OtherOperID = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.TL_OtherOp_OperType = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.TL_OtherOp_RepeatTime = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.TL_OtherOp_Description = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.TL_OtherOp_Status = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.OperationsTable = new System.Windows.Forms.DataGridView();
            this.ID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ArcType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DwnMeth = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DBnm = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.SQLnm = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.RepTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.NextTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Stats = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.SucDown = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.NmOfAt = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FileName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TS_OperMenu = new System.Windows.Forms.ToolStrip();
            this.TS_BTN_AddLoop = new System.Windows.Forms.ToolStripButton();
            this.TS_Sep1 = new System.Windows.Forms.ToolStripSeparator();
            this.TS_BTN_RemoveLoop = new System.Windows.Forms.ToolStripButton();
            this.TS_Sep2 = new System.Windows.Forms.ToolStripSeparator();
            this.TS_BTN_EditLoop = new System.Windows.Forms.ToolStripButton();
            this.TS_Sep3 = new System.Windows.Forms.ToolStripSeparator();
            this.TS_BTN_Alarms = new System.Windows.Forms.ToolStripButton();
            this.BTN_alarms = new System.Windows.Forms.Button();
            this.AddLoopBtn = new System.Windows.Forms.Button();
            this.RemoveLoopBtn = new System.Windows.Forms.Button();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.TB_OperTab)).BeginInit();
            this.TB_OperTab.SuspendLayout();
            this.TB_OperTab_Other.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.TL_OtherOp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.OperationsTable)).BeginInit();
            this.TS_OperMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.TB_OperTab);
            this.splitContainer1.Panel1.Controls.Add(this.OperationsTable);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.BackColor = System.Drawing.SystemColors.Control;
            this.splitContainer1.Panel2.Controls.Add(this.TS_OperMenu);
            this.splitContainer1.Panel2.Controls.Add(this.BTN_alarms);
            this.splitContainer1.Panel2.Controls.Add(this.AddLoopBtn);
            this.splitContainer1.Panel2.Controls.Add(this.RemoveLoopBtn);
            // 
            // TB_OperTab
            // 
            resources.ApplyResources(this.TB_OperTab, "TB_OperTab");
            this.TB_OperTab.Name = "TB_OperTab";
            this.TB_OperTab.SelectedTabPage = this.TB_OperTab_ArcOps;
            this.TB_OperTab.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.TB_OperTab_ArcOps,
            this.TB_OperTab_Other});
            this.TB_OperTab.SelectedPageChanged += new DevExpress.XtraTab.TabPageChangedEventHandler(this.TB_OperTab_SelectedPageChanged);
            // 
            // TB_OperTab_ArcOps
            // 
            this.TB_OperTab_ArcOps.Name = "TB_OperTab_ArcOps";
            resources.ApplyResources(this.TB_OperTab_ArcOps, "TB_OperTab_ArcOps");
            // 
            // TB_OperTab_Other
            // 
            this.TB_OperTab_Other.Controls.Add(this.TL_OtherOp);
            this.TB_OperTab_Other.Name = "TB_OperTab_Other";
            resources.ApplyResources(this.TB_OperTab_Other, "TB_OperTab_Other");
            // 
            // TL_OtherOp
            // 
            this.TL_OtherOp.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.TL_OtherOp_OtherOperID,
            this.TL_OtherOp_OperType,
            this.TL_OtherOp_RepeatTime,
            this.TL_OtherOp_Description,
            this.TL_OtherOp_Status});
            resources.ApplyResources(this.TL_OtherOp, "TL_OtherOp");
            this.TL_OtherOp.Name = "TL_OtherOp";
            this.TL_OtherOp.OptionsMenu.EnableColumnMenu = false;
            this.TL_OtherOp.OptionsMenu.EnableFooterMenu = false;
            // 
            // TL_OtherOp_OtherOperID
            // 
            resources.ApplyResources(this.TL_OtherOp_OtherOperID, "TL_OtherOp_OtherOperID");
            this.TL_OtherOp_OtherOperID.FieldName = "OtherOperID";
            this.TL_OtherOp_OtherOperID.Name = "TL_OtherOp_OtherOperID";
            this.TL_OtherOp_OtherOperID.OptionsColumn.AllowEdit = false;
            this.TL_OtherOp_OtherOperID.OptionsColumn.AllowFocus = false;
            this.TL_OtherOp_OtherOperID.OptionsColumn.AllowMove = false;
            this.TL_OtherOp_OtherOperID.OptionsColumn.ReadOnly = true;
            // 
            // TL_OtherOp_OperType
            // 
            resources.ApplyResources(this.TL_OtherOp_OperType, "TL_OtherOp_OperType");
            this.TL_OtherOp_OperType.FieldName = "Operation Type";
            this.TL_OtherOp_OperType.Name = "TL_OtherOp_OperType";
            this.TL_OtherOp_OperType.OptionsColumn.AllowEdit = false;
            this.TL_OtherOp_OperType.OptionsColumn.AllowFocus = false;
            this.TL_OtherOp_OperType.OptionsColumn.AllowMove = false;
            this.TL_OtherOp_OperType.OptionsColumn.ReadOnly = true;
            // 
            // TL_OtherOp_RepeatTime
            // 
            resources.ApplyResources(this.TL_OtherOp_RepeatTime, "TL_OtherOp_RepeatTime");
            this.TL_OtherOp_RepeatTime.FieldName = "Repeat Time";
            this.TL_OtherOp_RepeatTime.Name = "TL_OtherOp_RepeatTime";
            this.TL_OtherOp_RepeatTime.OptionsColumn.AllowEdit = false;
            this.TL_OtherOp_RepeatTime.OptionsColumn.AllowFocus = false;
            this.TL_OtherOp_RepeatTime.OptionsColumn.AllowMove = false;
            this.TL_OtherOp_RepeatTime.OptionsColumn.ReadOnly = true;
            // 
            // TL_OtherOp_Description
            // 
            resources.ApplyResources(this.TL_OtherOp_Description, "TL_OtherOp_Description");
            this.TL_OtherOp_Description.FieldName = "Description";
            this.TL_OtherOp_Description.Name = "TL_OtherOp_Description";
            this.TL_OtherOp_Description.OptionsColumn.AllowEdit = false;
            this.TL_OtherOp_Description.OptionsColumn.AllowFocus = false;
            this.TL_OtherOp_Description.OptionsColumn.AllowMove = false;
            this.TL_OtherOp_Description.OptionsColumn.ReadOnly = true;
            // 
            // TL_OtherOp_Status
            // 
            resources.ApplyResources(this.TL_OtherOp_Status, "TL_OtherOp_Status");
            this.TL_OtherOp_Status.FieldName = "Status";
            this.TL_OtherOp_Status.Name = "TL_OtherOp_Status";
            this.TL_OtherOp_Status.OptionsColumn.AllowEdit = false;
            this.TL_OtherOp_Status.OptionsColumn.AllowFocus = false;
            this.TL_OtherOp_Status.OptionsColumn.AllowMove = false;
            this.TL_OtherOp_Status.OptionsColumn.ReadOnly = true;
            // 
            // OperationsTable
            // 
            this.OperationsTable.AllowUserToAddRows = false;
            this.OperationsTable.AllowUserToDeleteRows = false;
            this.OperationsTable.AllowUserToOrderColumns = true;
            this.OperationsTable.AllowUserToResizeRows = false;
            this.OperationsTable.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.OperationsTable.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.DisplayedCellsExceptHeaders;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.OperationsTable.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.OperationsTable.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.OperationsTable.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ID,
            this.ArcType,
            this.DwnMeth,
            this.DBnm,
            this.SQLnm,
            this.RepTime,
            this.NextTime,
            this.Stats,
            this.SucDown,
            this.NmOfAt,
            this.FileName});
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.OperationsTable.DefaultCellStyle = dataGridViewCellStyle2;
            resources.ApplyResources(this.OperationsTable, "OperationsTable");
            this.OperationsTable.Name = "OperationsTable";
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.OperationsTable.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.OperationsTable.RowHeadersVisible = false;
            this.OperationsTable.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.OperationsTable.ColumnDisplayIndexChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.OperationsTable_ColumnDisplayIndexChanged);
            this.OperationsTable.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OperationsTable_MouseDown);
            // 
            // ID
            // 
            this.ID.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
            this.ID.FillWeight = 50F;
            resources.ApplyResources(this.ID, "ID");
            this.ID.Name = "ID";
            this.ID.ReadOnly = true;
            this.ID.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // ArcType
            // 
            this.ArcType.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.ArcType, "ArcType");
            this.ArcType.Name = "ArcType";
            this.ArcType.ReadOnly = true;
            // 
            // DwnMeth
            // 
            this.DwnMeth.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.DwnMeth, "DwnMeth");
            this.DwnMeth.Name = "DwnMeth";
            this.DwnMeth.ReadOnly = true;
            // 
            // DBnm
            // 
            this.DBnm.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.DBnm.FillWeight = 71F;
            resources.ApplyResources(this.DBnm, "DBnm");
            this.DBnm.Name = "DBnm";
            this.DBnm.ReadOnly = true;
            // 
            // SQLnm
            // 
            this.SQLnm.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.SQLnm.FillWeight = 80F;
            resources.ApplyResources(this.SQLnm, "SQLnm");
            this.SQLnm.Name = "SQLnm";
            this.SQLnm.ReadOnly = true;
            // 
            // RepTime
            // 
            this.RepTime.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.RepTime.FillWeight = 90F;
            resources.ApplyResources(this.RepTime, "RepTime");
            this.RepTime.Name = "RepTime";
            // 
            // NextTime
            // 
            this.NextTime.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.NextTime.FillWeight = 80F;
            resources.ApplyResources(this.NextTime, "NextTime");
            this.NextTime.Name = "NextTime";
            this.NextTime.ReadOnly = true;
            // 
            // Stats
            // 
            this.Stats.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.Stats, "Stats");
            this.Stats.Name = "Stats";
            this.Stats.ReadOnly = true;
            // 
            // SucDown
            // 
            resources.ApplyResources(this.SucDown, "SucDown");
            this.SucDown.Name = "SucDown";
            this.SucDown.ReadOnly = true;
            // 
            // NmOfAt
            // 
            resources.ApplyResources(this.NmOfAt, "NmOfAt");
            this.NmOfAt.Name = "NmOfAt";
            this.NmOfAt.ReadOnly = true;
            // 
            // FileName
            // 
            resources.ApplyResources(this.FileName, "FileName");
            this.FileName.Name = "FileName";
            // 
            // TS_OperMenu
            // 
            resources.ApplyResources(this.TS_OperMenu, "TS_OperMenu");
            this.TS_OperMenu.BackColor = System.Drawing.SystemColors.Control;
            this.TS_OperMenu.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.TS_OperMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.TS_BTN_AddLoop,
            this.TS_Sep1,
            this.TS_BTN_RemoveLoop,
            this.TS_Sep2,
            this.TS_BTN_EditLoop,
            this.TS_Sep3,
            this.TS_BTN_Alarms});
            this.TS_OperMenu.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.TS_OperMenu.Name = "TS_OperMenu";
            // 
            // TS_BTN_AddLoop
            // 
            this.TS_BTN_AddLoop.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this.TS_BTN_AddLoop, "TS_BTN_AddLoop");
            this.TS_BTN_AddLoop.Name = "TS_BTN_AddLoop";
            // 
            // TS_Sep1
            // 
            this.TS_Sep1.Name = "TS_Sep1";
            resources.ApplyResources(this.TS_Sep1, "TS_Sep1");
            // 
            // TS_BTN_RemoveLoop
            // 
            this.TS_BTN_RemoveLoop.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this.TS_BTN_RemoveLoop, "TS_BTN_RemoveLoop");
            this.TS_BTN_RemoveLoop.Name = "TS_BTN_RemoveLoop";
            // 
            // TS_Sep2
            // 
            this.TS_Sep2.Name = "TS_Sep2";
            resources.ApplyResources(this.TS_Sep2, "TS_Sep2");
            // 
            // TS_BTN_EditLoop
            // 
            this.TS_BTN_EditLoop.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this.TS_BTN_EditLoop, "TS_BTN_EditLoop");
            this.TS_BTN_EditLoop.Name = "TS_BTN_EditLoop";
            // 
            // TS_Sep3
            // 
            this.TS_Sep3.Name = "TS_Sep3";
            resources.ApplyResources(this.TS_Sep3, "TS_Sep3");
            // 
            // TS_BTN_Alarms
            // 
            this.TS_BTN_Alarms.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this.TS_BTN_Alarms, "TS_BTN_Alarms");
            this.TS_BTN_Alarms.Name = "TS_BTN_Alarms";
            // 
            // BTN_alarms
            // 
            resources.ApplyResources(this.BTN_alarms, "BTN_alarms");
            this.BTN_alarms.Name = "BTN_alarms";
            this.BTN_alarms.UseVisualStyleBackColor = true;
            // 
            // AddLoopBtn
            // 
            resources.ApplyResources(this.AddLoopBtn, "AddLoopBtn");
            this.AddLoopBtn.Name = "AddLoopBtn";
            this.AddLoopBtn.UseVisualStyleBackColor = true;
            // 
            // RemoveLoopBtn
            // 
            resources.ApplyResources(this.RemoveLoopBtn, "RemoveLoopBtn");
            this.RemoveLoopBtn.Name = "RemoveLoopBtn";
            this.RemoveLoopBtn.UseVisualStyleBackColor = true;
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 2000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // OperationsPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.splitContainer1);
            this.Name = "OperationsPanel";
            this.Load += new System.EventHandler(this.OperationsPanel_Load);
            this.SizeChanged += new System.EventHandler(this.OperationsPanel_SizeChanged);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.TB_OperTab)).EndInit();
            this.TB_OperTab.ResumeLayout(false);
            this.TB_OperTab_Other.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.TL_OtherOp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.OperationsTable)).EndInit();
            this.TS_OperMenu.ResumeLayout(false);
            this.TS_OperMenu.PerformLayout();
            this.ResumeLayout(false);
        }

        public System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.SplitContainer splitContainer1;
        public System.Windows.Forms.DataGridView OperationsTable;
        private DevExpress.XtraTab.XtraTabControl TB_OperTab;
        private DevExpress.XtraTab.XtraTabPage TB_OperTab_ArcOps;
        private DevExpress.XtraTab.XtraTabPage TB_OperTab_Other;
        private System.Windows.Forms.ToolStrip TS_OperMenu;
        public System.Windows.Forms.ToolStripButton TS_BTN_AddLoop;
        private System.Windows.Forms.ToolStripSeparator TS_Sep1;
        public System.Windows.Forms.ToolStripButton TS_BTN_RemoveLoop;
        private System.Windows.Forms.ToolStripSeparator TS_Sep2;
        public System.Windows.Forms.ToolStripButton TS_BTN_EditLoop;
        private System.Windows.Forms.ToolStripSeparator TS_Sep3;
        public System.Windows.Forms.ToolStripButton TS_BTN_Alarms;
        public System.Windows.Forms.Button BTN_alarms;
        public System.Windows.Forms.Button AddLoopBtn;
        public System.Windows.Forms.Button RemoveLoopBtn;
        private System.Windows.Forms.DataGridViewTextBoxColumn ID;
        private System.Windows.Forms.DataGridViewTextBoxColumn ArcType;
        private System.Windows.Forms.DataGridViewTextBoxColumn DwnMeth;
        private System.Windows.Forms.DataGridViewTextBoxColumn DBnm;
        private System.Windows.Forms.DataGridViewTextBoxColumn SQLnm;
        private System.Windows.Forms.DataGridViewTextBoxColumn RepTime;
        private System.Windows.Forms.DataGridViewTextBoxColumn NextTime;
        private System.Windows.Forms.DataGridViewTextBoxColumn Stats;
        private System.Windows.Forms.DataGridViewTextBoxColumn SucDown;
        private System.Windows.Forms.DataGridViewTextBoxColumn NmOfAt;
        private System.Windows.Forms.DataGridViewTextBoxColumn FileName;
        private DevExpress.XtraTreeList.Columns.TreeListColumn TL_OtherOp_OperType;
        private DevExpress.XtraTreeList.Columns.TreeListColumn TL_OtherOp_RepeatTime;
        private DevExpress.XtraTreeList.Columns.TreeListColumn TL_OtherOp_Description;
        private DevExpress.XtraTreeList.Columns.TreeListColumn TL_OtherOp_Status;
        public DevExpress.XtraTreeList.TreeList TL_OtherOp;
        private DevExpress.XtraTreeList.Columns.TreeListColumn TL_OtherOp_OtherOperID;
    }
}
