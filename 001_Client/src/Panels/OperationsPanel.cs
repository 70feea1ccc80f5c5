/*
 * A user control that lists operations on two tabs: a DataGridView that the constructor moves onto
 * the first tab page, and a TreeList on the second. The toolstrip in the lower split panel is
 * re-centred whenever the control is resized or the tab changes. Its Edit and Remove buttons, with
 * their separators, stay visible only on the first tab. A right-click on a cell selects that row.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Drawing;
using System.Drawing.Design;
using System.Resources;
using System.Security;
using System.Security.Cryptography;

using System.Windows.Forms;

using DevExpress.XtraTreeList;
using DevExpress.XtraEditors;
using log4net;

namespace Client.Panels
{
    public partial class OperationsPanel : UserControl
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(OperationsPanel));

        public OperationsPanel()
        {
            InitializeComponent();
            TB_OperTab.Visible = true;
            // The designer places OperationsTable in splitContainer1.Panel1, and this line moves
            // it into the first tab page. The Dock.Fill setting that follows overrides the
            // Location given just before it.
            OperationsTable.Parent = TB_OperTab_ArcOps;
            OperationsTable.Location = new Point(this.Size.Width / 2, this.Size.Height / 2);
            OperationsTable.BringToFront();
            OperationsTable.Dock = DockStyle.Fill;
        }
        
        private void timer1_Tick(object sender, EventArgs e)
        {
            
        }

        private void OperationsTable_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                // A right-click on a cell that is not already selected replaces the whole
                // selection with that row. A right-click on a row that is already selected leaves
                // the current selection as it is. Clicks on headers or empty space change nothing,
                // and any exception is swallowed.
                if (e.Button == MouseButtons.Right)
		        {
			        // select the cell clicked row
			        DataGridView.HitTestInfo hit = OperationsTable.HitTest(e.X,e.Y);
			        if (hit.Type == DataGridViewHitTestType.Cell)
			        {
				        if (!OperationsTable.Rows[hit.RowIndex].Selected)
				        {
					        OperationsTable.ClearSelection();
					        OperationsTable.Rows[hit.RowIndex].Selected = true;
				        }
			        }
                    
		        }
            }
	        catch {}
        }

        private void AddLoopBtn_Click(object sender, EventArgs e)
        {

        }

        private void RemoveLoopBtn_Click(object sender, EventArgs e)
        {

        }

        private void EditLoopBtn_Click(object sender, EventArgs e)
        {

        }

        private void OperationsTable_CellContentDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
        }

        private void OperationsTable_SelectionChanged(object sender, EventArgs e)
        {
        }

        private void OperationsPanel_Load(object sender, EventArgs e)
        {
            // The three plain buttons in Panel2 are hidden at load, which leaves the toolstrip
            // buttons as the visible controls there.
            AddLoopBtn.Visible = false;
            RemoveLoopBtn.Visible = false;
            BTN_alarms.Visible = false;
        }

        private void AlignTS_MenuToCenter()
        {
            // The menu is centred across the container's full width and over its height minus
            // SplitterDistance. For example, width 600, height 400, distance 300 and a 200×25 menu
            // give x = 300 − 100 = 200 and y = 50 − 12 = 38, because 25/2 uses integer division.
            TS_OperMenu.Location
                = new System.Drawing.Point(splitContainer1.Width/2 - TS_OperMenu.Size.Width / 2,
                        (splitContainer1.Height - splitContainer1.SplitterDistance) / 2 - TS_OperMenu.Height / 2);
        }

        private void OperationsPanel_SizeChanged(object sender, EventArgs e)
        {
            AlignTS_MenuToCenter();
        }

        private void BTN_alarms_Click(object sender, EventArgs e)
        {

        }

        private void OperationsTable_ColumnDisplayIndexChanged(object sender, DataGridViewColumnEventArgs e)
        {

        }

        private void TB_OperTab_SelectedPageChanged(object sender, DevExpress.XtraTab.TabPageChangedEventArgs e)
        {
            // Off the first tab only Add, Sep3 and Alarms stay visible, so the menu's width
            // changes and it is re-centred after the switch.
            if (TB_OperTab.SelectedTabPage == TB_OperTab_ArcOps)
            {
                TS_BTN_EditLoop.Visible = true;
                TS_BTN_RemoveLoop.Visible = true;
                TS_Sep1.Visible = true;
                TS_Sep2.Visible = true;
            }
            else
            {
                TS_BTN_EditLoop.Visible = false;
                TS_BTN_RemoveLoop.Visible = false;
                TS_Sep1.Visible = false;
                TS_Sep2.Visible = false;
            }           
            
            AlignTS_MenuToCenter();
        }

        //*******************************************************
        //  delegats
        //*******************************************************
        private delegate void delegat(string str);
        private delegate void delegat4();
        private delegate void delegat5(string[] row);
        private delegate void delegat6(List<string> str);
        private delegate void delegat7(List<string[]> data, int row);
    }
}
