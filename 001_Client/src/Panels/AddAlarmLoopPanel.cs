/*
 * Shows one row per alarm type that an identified device supports, fills those rows from a
 * received message, and turns the edited rows back into an AlarmsStruct. SetAvailableAlarms builds
 * the rows through CreateRow; FillPanel resets every row and then copies each received Alarms
 * entry into the row whose AlarmTypeD cell holds the same enum name; Generate reads the rows back
 * in the opposite direction. Digital rows keep the EquD combo box (0, 1 or OnChange), while analog
 * rows swap in a numeric up-down cell for Thresh and a text cell for EquD. SetReadOnly switches
 * between view and edit mode and keeps inEditMode in step. The click handlers offer edit mode when
 * the panel is read-only, and the calls that may arrive from other threads re-enter through
 * Invoke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using log4net;
using QUADETOR.Remoting.Message;
using QUADETOR.Remoting.Structures;


namespace Client.Panels
{
    public class AddAlarmLoopPanel : UserControl
    {
        #region Consts

        /// <summary>
        /// Seconds per unit, used by GetTime: 1 day and 2 hours give 86400 + 2*3600 = 93600
        /// seconds.
        /// </summary>
        private const int Minutes = 60;
        private const int Hours = 3600;
        private const int Days = 86400;

        #endregion

        #region public members
        /// <summary>
        /// logger
        /// </summary>
        ILog log = LogManager.GetLogger(typeof(AddAlarmLoopPanel));

        /// <summary>
        /// Only SetReadOnly writes this, as the negation of its argument; the click handlers read
        /// it to decide whether to offer edit mode.
        /// </summary>
        public bool inEditMode;
        /// <summary>
        /// Written by IdentifyNull; true after SetAvailableAlarms received a null identify.
        /// </summary>
        public bool isIdentifyNull;

        #endregion

        #region Controls

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label LBL_countdown;
        private System.Windows.Forms.CheckBox CHB_Smnp;
        private System.Windows.Forms.CheckBox CHB_Email;
        public System.Windows.Forms.Button BTN_AlarmSetting;
        public System.Windows.Forms.Button BTN_Set;
        /// <summary>
        /// Holds the Days, Hours, Minutes and Seconds up-downs. GetTime reads them and FillPanel
        /// writes them through SetValue with a count of seconds.
        /// </summary>
        private RepeatTimePanel PANEL_repeattime;
        public System.Windows.Forms.Button BTN_back;
        /// <summary>
        /// SetReadOnly enables this timer only while the panel is read-only; InitializeComponent
        /// sets a 1000 ms interval.
        /// </summary>
        public System.Windows.Forms.Timer timer1;
        public System.Windows.Forms.Button BTN_Edit;
        /// <summary>
        /// Column order is EnblD, AlarmTypeD, AlarmTypeText, ActualValueD, EquD, Thresh, Equ1,
        /// TrigAt, and the object arrays in CreateRow must follow it. AlarmTypeD stores the enum
        /// name that every row lookup parses.
        /// </summary>
        private System.Windows.Forms.DataGridView DGV_AlarmsDigit;
        private System.Windows.Forms.CheckBox CHB_SMS;
        public System.Windows.Forms.Button BTN_Cancel;
        /// <summary>
        /// Made visible by IdentifyNull when there is no identify data to build rows from.
        /// </summary>
        private System.Windows.Forms.Label LBL_NoIdent;
        private System.Windows.Forms.DataGridViewCheckBoxColumn EnblD;
        private System.Windows.Forms.DataGridViewTextBoxColumn AlarmTypeD;
        private System.Windows.Forms.DataGridViewTextBoxColumn AlarmTypeText;
        private System.Windows.Forms.DataGridViewTextBoxColumn ActualValueD;
        /// <summary>
        /// EquD does two jobs. In digital rows it stays a combo box holding 0, 1 or OnChange. In
        /// analog rows CreateRow and FillPanel replace it with a text cell that holds the numeric
        /// threshold value.
        /// </summary>
        private System.Windows.Forms.DataGridViewComboBoxColumn EquD;
        /// <summary>
        /// Thresh is locked and grey in digital rows. In analog rows it becomes a numeric up-down
        /// cell that holds a percentage.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn Thresh;
        /// <summary>
        /// Equ1 holds the comparison sign; digital rows always show "&lt;".
        /// </summary>
        private System.Windows.Forms.DataGridViewComboBoxColumn Equ1;
        private System.Windows.Forms.DataGridViewComboBoxColumn TrigAt;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Panel panel4;

        #endregion

        #region CTOR

        public AddAlarmLoopPanel()
        {
            InitializeComponent();
        }

        #endregion

        #region Private Functions


        /// <summary>
        /// Adds items to drop down menues
        /// </summary>
        private void LoadPanel()
        {
            ((DataGridViewComboBoxColumn)DGV_AlarmsDigit.Columns["EquD"]).Items.Add("0");
            ((DataGridViewComboBoxColumn)DGV_AlarmsDigit.Columns["EquD"]).Items.Add("1");
            ((DataGridViewComboBoxColumn)DGV_AlarmsDigit.Columns["EquD"]).Items.Add(Resources.Translation.OnChange);

            ((DataGridViewComboBoxColumn)DGV_AlarmsDigit.Columns["Equ1"]).Items.Add("<");
            ((DataGridViewComboBoxColumn)DGV_AlarmsDigit.Columns["Equ1"]).Items.Add(">");
            ((DataGridViewComboBoxColumn)DGV_AlarmsDigit.Columns["Equ1"]).Items.Add("=");

            ((DataGridViewComboBoxColumn)DGV_AlarmsDigit.Columns["TrigAt"]).Items.Add(AlarmsTypes.TriggerAtToString(AlarmsTypes.TriggerAt.Every));
            ((DataGridViewComboBoxColumn)DGV_AlarmsDigit.Columns["TrigAt"]).Items.Add(AlarmsTypes.TriggerAtToString(AlarmsTypes.TriggerAt.First));

            // Clicking a repeat-time field while the panel is read-only goes to Anything_Click,
            // which offers edit mode. The Equ1 items added above must stay in the order "<", ">",
            // "=" because Generate compares against Items[0..2].
            PANEL_repeattime.DaysUD.Click += new EventHandler(this.Anything_Click);
            PANEL_repeattime.MinutesUD.Click += new EventHandler(this.Anything_Click);
            PANEL_repeattime.HoursUD.Click += new EventHandler(this.Anything_Click);
            PANEL_repeattime.SecondsUD.Click += new EventHandler(this.Anything_Click);


            // LoadPanel runs from the Load event, so the panel always starts in view mode.
            SetReadOnly(true);

        }

        /// <summary>
        /// Set the avaliable alarms
        /// </summary>
        /// <param name="ident"></param>
        public void SetAvailableAlarms(QUADETOR.Structures.SMP.SmpIdentify ident)
        {
            // With no identify data the table is emptied and the no-identify label is shown, and
            // no rows are built.
            if (ident == null)
            {
                IdentifyNull(true);
                return;
            }
            else IdentifyNull(false);

            // IdentifyNull(false) has already cleared all rows, so each call rebuilds the table
            // from the list returned by GetAvailableTypes.
            List<AlarmsTypes.AlarmTypes> alarmsTypes = new List<AlarmsTypes.AlarmTypes>();
            alarmsTypes = AlarmsTypes.GetAvailableTypes(ident,false);

            String quantity;
            foreach (AlarmsTypes.AlarmTypes el in alarmsTypes)
            {
                // quantity is passed by ref and filled by AlarmTypeToString. It is reset for each
                // type so one type's unit does not carry over to the next.
                quantity = "";
                CreateRow(el, AlarmsTypes.AlarmTypeToString(ident, el, ref quantity), quantity);
            }
        }

        /// <summary>
        /// Clears all rows in both cases, so rows built earlier are lost whenever the identify data
        /// is set again.
        /// </summary>
        public void IdentifyNull(bool isnull)
        {
            // Re-enters itself on the UI thread, because control state may only be touched there.
            if (InvokeRequired)
            {
                //Cross thread 
                Invoke(new delegat2(this.IdentifyNull), isnull);
                return;
            }

            this.isIdentifyNull = isnull;
            DGV_AlarmsDigit.Rows.Clear();
            LBL_NoIdent.Visible = isnull;
        }

        /// <summary>
        /// Adds one row for the type unless a row with the same AlarmTypeD already exists, so
        /// repeated types give a single row.
        /// </summary>
        private void CreateRow(AlarmsTypes.AlarmTypes type, String stype, String quantity)
        {
            foreach (DataGridViewRow row in DGV_AlarmsDigit.Rows)
            {
                // Parses the name that type.ToString() wrote into AlarmTypeD when the row was
                // created, so this lookup round-trips.
                AlarmsTypes.AlarmTypes tr = (AlarmsTypes.AlarmTypes)Enum.Parse(typeof(AlarmsTypes.AlarmTypes), row.Cells["AlarmTypeD"].Value.ToString());

                if (tr == type) return;

            }


            //adding value to row
            if (AlarmsTypes.IsDigital(type))
            {
                // Values follow the column order: not enabled, enum name, display text, actual
                // value "-", EquD "0", empty Thresh, Equ1 "<", TrigAt Every.
                object[] arr = new object[]
                { 
                    false, 
                    type.ToString(), 
                    stype, 
                    "-", 
                    "0",
                    "",
                    "<",
                    AlarmsTypes.TriggerAtToString(AlarmsTypes.TriggerAt.Every)
                };


                int ind = DGV_AlarmsDigit.Rows.Add(arr);
                // A digital alarm has no percentage threshold, so the cell is locked and greyed.
                DGV_AlarmsDigit.Rows[ind].Cells["Thresh"].ReadOnly = true;
                DGV_AlarmsDigit.Rows[ind].Cells["Thresh"].Style.BackColor = Color.LightGray;

                DGV_AlarmsDigit.Rows[ind].Cells["Equ1"].Value = "<";



            }
            else
            {
                // Analog rows add the unit in brackets to the display text; an empty quantity with
                // display text "X" gives "X [-]".
                object[] arr = new object[]
                { 
                    false, 
                    type.ToString(), 
                    stype + " [" + (quantity.Length > 0 ? quantity : "-") + "]", 
                    "-", "0",
                    "100",
                    "=",
                    AlarmsTypes.TriggerAtToString(AlarmsTypes.TriggerAt.Every)
                };




                // Thresh gets a numeric up-down cell starting at 100 (percent), and EquD is
                // swapped for a text cell starting at 0 so it can hold a numeric threshold value
                // instead of the combo choices.
                DataGridViewNumericUpDownCell cell = new DataGridViewNumericUpDownCell();

                DataGridViewTextBoxCell cell2 = new DataGridViewTextBoxCell();
                cell2.Value = 0;
                cell.Value = 100;

                int ind = DGV_AlarmsDigit.Rows.Add(arr);


                ReplaceCell(DGV_AlarmsDigit.Rows[ind], "Thresh", cell);
                // Ensures the Thresh column is shown once any analog row exists.
                DGV_AlarmsDigit.Columns["Thresh"].Visible = true;
                ReplaceCell(DGV_AlarmsDigit.Rows[ind], "EquD", cell2);
            }



        }

        /// <summary>
        /// Wired to the three notification checkboxes and the four repeat-time fields. In view mode
        /// OK enters edit mode and Cancel changes nothing; in edit mode the click does nothing
        /// here.
        /// </summary>
        private void Anything_Click(object sender, EventArgs e)
        {
            if (!this.inEditMode)
            {
                if (MessageBox.Show(Resources.Translation.EnterEditMode,Resources.Translation.EnterEditMode,MessageBoxButtons.OKCancel) == DialogResult.OK )
                    SetReadOnly(false);
                else return;

            }
        }


        /// <summary>
        /// updates dataGridView .... this work same as DGV refreshing caused by MSG recieved
        /// but call only from this code
        /// </summary>
        /// <param name="Mes"></param>
        public void FillPanel(Msg Mes)
        {
            
            try
            {
            // Called from a receiving thread as well, so the whole fill is marshalled to the UI
            // thread.
            if (InvokeRequired) //Cross Threading
            {
                Invoke(new delegat(FillPanel), Mes);
                return;
            }


            // Every level down to the alarms list must be present; otherwise the panel is left as
            // it was.
            if (Mes != null && Mes.bd != null && Mes.bd.AlarmsStruct != null && Mes.bd.AlarmsStruct.Alarms != null)
            {
                //****Repeat time and Email state
                long ticks = new TimeSpan(0, 0, Mes.bd.AlarmsStruct.LoopRepeatTime).Ticks;
                // The next check is due LoopRepeatTime seconds after LastCheckTime, which is
                // therefore taken as DateTime ticks; a 60 s repeat adds 600,000,000 ticks.
                ticks += Mes.bd.AlarmsStruct.LastCheckTime;
                // Ticks still remaining until the next check, measured against local time.
                long toSet = ticks - DateTime.Now.Ticks;
                if (toSet < 0)
                {
                    toSet = 0;
                }
                // A check that is already due shows zero, which is why toSet is clamped above.
                // The remaining time is shown with its days, like the repeat time: 1 day 2 h repeat
                // with the last check 2 s ago shows "1 days 01:59:58".
                LBL_countdown.Text = String.Format("{0} {1} {2:hh\\:mm\\:ss}", new TimeSpan(toSet).Days, Resources.Translation.Days, new TimeSpan(toSet));
                //***Danger***


                String dangerUnit = string.Empty;

                // The repeat-time fields and checkboxes follow the received values, replacing
                // anything typed but not sent.
                PANEL_repeattime.SetValue(Mes.bd.AlarmsStruct.LoopRepeatTime);
                CHB_Email.Checked = Mes.bd.AlarmsStruct.MailAlert;
                CHB_Smnp.Checked = Mes.bd.AlarmsStruct.SNMPAlert;
                CHB_SMS.Checked = Mes.bd.AlarmsStruct.SMSMailAlert;

                //cleaning values
                foreach (DataGridViewRow row in DGV_AlarmsDigit.Rows)
                {
                    // Rows without a matching received alarm end up disabled, with no actual
                    // value, EquD "0" and trigger Every.
                    row.Cells["EnblD"].Value = false;
                    row.Cells["ActualValueD"].Value = "-";
                    row.Cells["EquD"].Value = "0";
                    row.Cells["TrigAt"].Value = AlarmsTypes.TriggerAtToString(AlarmsTypes.TriggerAt.Every);
                }


                //alarms digits
                foreach (Alarms al in Mes.bd.AlarmsStruct.Alarms)
                {
                    // Each received alarm is matched against every row by parsed type name; rows
                    // are never added here, so a type without a row is ignored.
                    foreach (DataGridViewRow row in DGV_AlarmsDigit.Rows)
                    {
                        // One failing row is logged and the loop continues with the next row.
                        try
                        {
                        // A row whose AlarmTypeD is empty is skipped.
                        if (row.Cells["AlarmTypeD"].Value != null)
                        {
                            AlarmsTypes.AlarmTypes tr = (AlarmsTypes.AlarmTypes)Enum.Parse(typeof(AlarmsTypes.AlarmTypes), row.Cells["AlarmTypeD"].Value.ToString());

                            if (al.AlarmType == tr)
                            {

                                row.Cells["EnblD"].Value = al.Enabled;
                                row.Cells["TrigAt"].Value = AlarmsTypes.TriggerAtToString(al.TrigAt);
                                // The same digital test as CreateRow and Generate decides which
                                // cells the row receives.
                                if (AlarmsTypes.IsDigital(al.AlarmType))
                                {
                                    //if Discret
                                    if (al.Enabled && al.ActualValueDigital >= 0)
                                    {
                                        // A value of 255 is shown the same as a disabled or
                                        // negative reading, as "-".
                                        if (al.ActualValueDigital == 255)
                                            row.Cells["ActualValueD"].Value = String.Format("- {0}", dangerUnit);
                                        else
                                            row.Cells["ActualValueD"].Value = String.Format("{0} {1}", al.ActualValueDigital, dangerUnit);

                                    }
                                    else
                                        row.Cells["ActualValueD"].Value = String.Format("- {0}", dangerUnit);

                                    
                                    // LowerThen maps to EquD as positive to "1", negative to
                                    // OnChange and zero to "0"; Generate maps these back to 1, -1
                                    // and 0.
                                    if (al.LowerThen > 0)
                                        row.Cells["EquD"].Value = "1";
                                    else if (al.LowerThen < 0)
                                        row.Cells["EquD"].Value = Resources.Translation.OnChange;
                                    else if (al.LowerThen == 0)
                                        row.Cells["EquD"].Value = "0";

                                    // Digital rows are locked again here, because the same row may
                                    // have been turned into an analog-style row earlier.
                                    row.Cells["Thresh"].ReadOnly = true;
                                    row.Cells["Thresh"].Style.BackColor = Color.LightGray;
                                    row.Cells["Equ1"].Value = "<";
                                }
                                else
                                {
                                    // The Invalid type keeps the values the reset loop gave the
                                    // row.
                                    if (al.AlarmType == AlarmsTypes.AlarmTypes.Invalid) continue;


                                    // New cells are built on each fill and swapped in with
                                    // ReplaceCell, so an analog row always has the numeric Thresh
                                    // cell and text EquD cell that Generate expects.
                                    DataGridViewNumericUpDownCell cell = new DataGridViewNumericUpDownCell();
                                    DataGridViewTextBoxCell cell2 = new DataGridViewTextBoxCell();
                                    DataGridViewTextBoxCell actualValueCell = new DataGridViewTextBoxCell();



                                    // Negative infinity stands for no reading and is shown as "-".
                                    if (!float.IsNegativeInfinity(al.ActualValue))
                                        actualValueCell.Value = String.Format("{0} {1}", al.ActualValue, dangerUnit);
                                    else
                                        actualValueCell.Value = String.Format("- {0}", dangerUnit);

                                    cell2.Value = al.TresholdValue;
                                    cell.Value = al.TresholdPercents;

                                    string less_greater_equal  = "";
                                    // Sign for the tooltip. Percent above 100 with a value of at
                                    // least 0 gives ">". Percent below 100, or any percent other
                                    // than 100 with a negative value, gives "<". Exactly 100 gives
                                    // "=".
                                    if (al.TresholdPercents > 100 && al.TresholdValue >= 0)
                                        less_greater_equal = ">";
                                    else if (al.TresholdPercents < 100 || (al.TresholdPercents != 100 && al.TresholdValue < 0))
                                        less_greater_equal = "<";
                                    else less_greater_equal  = "=";
                                    
                                    // The limit is percent/100 times the threshold value: 50
                                    // percent of 80 gives "<40" and 200 percent of 30 gives ">60".
                                    cell.ToolTipText = Resources.Translation.LimitingValue + ": " + less_greater_equal + ((al.TresholdPercents/100f)*al.TresholdValue).ToString();

                                    ReplaceCell(row, "Thresh", cell);
                                    DGV_AlarmsDigit.Columns["Thresh"].Visible = true;
                                    ReplaceCell(row, "EquD", cell2);
                                    ReplaceCell(row, "ActualValueD", actualValueCell);

                                    // For analog rows the sign of LowerThen selects the Equ1 item;
                                    // Generate reverses this by comparing against the Equ1 items
                                    // in the order "<", ">", "=".
                                    if (al.LowerThen < 0)
                                        row.Cells["Equ1"].Value = "<";
                                    else if (al.LowerThen > 0)
                                        row.Cells["Equ1"].Value = ">";
                                    else if (al.LowerThen == 0)
                                        row.Cells["Equ1"].Value = "=";
                                }

                            }
                        }
                        }
                        catch (Exception ex)
                        {
                            this.log.Error(ex);
                        }
                       



                    }
                }
            }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Puts a new cell in the row's column. Mono's cell collection inserts on an indexer set
        /// instead of replacing, so the old cell, shifted one place right, is removed then.
        /// </summary>
        private static void ReplaceCell(DataGridViewRow row, string column, DataGridViewCell cell)
        {
            // When the indexer set replaces in place, the count stays the same and nothing is
            // removed.
            int count = row.Cells.Count;
            row.Cells[column] = cell;
            if (row.Cells.Count > count)
                row.Cells.RemoveAt(row.Cells.IndexOf(cell) + 1);
        }

        /// <summary>
        /// Fills the combo lists once and puts the panel into view mode.
        /// </summary>
        private void AddAlarmLoopPanel_Load(object sender, EventArgs e)
        {
            LoadPanel();
        }

        /// <summary>
        /// Total repeat time in seconds: 0 days, 1 hour, 30 minutes and 15 seconds give 3600 + 1800
        /// + 15 = 5415. decimal.ToInt32 drops any fractional part.
        /// </summary>
        private int GetTime()
        {
            int seconds = decimal.ToInt32(PANEL_repeattime.DaysUD.Value) * Days +
                decimal.ToInt32(PANEL_repeattime.HoursUD.Value) * Hours +
                decimal.ToInt32(PANEL_repeattime.MinutesUD.Value) * Minutes +
                decimal.ToInt32(PANEL_repeattime.SecondsUD.Value);
            return seconds;
        }

        /// <summary>
        /// Builds the structure to send from the checkboxes, the repeat time and the rows. It
        /// returns null if the user declines the no-notification prompt or if an exception is
        /// logged. On success the panel goes back to view mode.
        /// </summary>
        public AlarmsStruct Generate()
        {
            try
            {
                bool anyAlarmEnabled = false;
                AlarmsStruct ret = new AlarmsStruct();
                ret.LoopRepeatTime = GetTime();
                ret.MailAlert = CHB_Email.Checked;
                ret.SNMPAlert = CHB_Smnp.Checked;
                ret.SMSMailAlert = CHB_SMS.Checked;
                ret.Alarms = new List<Alarms>();


                foreach (DataGridViewRow row in DGV_AlarmsDigit.Rows)
                {
                    Alarms al = new Alarms();

                    // A row whose EnblD cell is null is left out of the result entirely.
                    if (row.Cells["EnblD"].Value != null)
                    {

                        al.Enabled = (bool)row.Cells["EnblD"].Value;
                        // anyAlarmEnabled becomes true if at least one alarm is enabled, and only then is
                        // the missing-notification question asked.
                        anyAlarmEnabled |= al.Enabled;

                        try
                        {
                            // A row whose type name does not parse sets al to null and is dropped.
                            al.AlarmType = (AlarmsTypes.AlarmTypes)Enum.Parse(typeof(AlarmsTypes.AlarmTypes), row.Cells["AlarmTypeD"].Value.ToString());
                        }
                        catch
                        {
                            al = null;
                        }

                        if (al != null)
                        {
                            if (AlarmsTypes.IsDigital(al.AlarmType))
                            {
                                if (row.Cells["ActualValueD"].Value != null)
                                {
                                    byte btemp = 0;

                                    // Keeps only the text before the first space: "1 " becomes
                                    // "1", and "- " becomes "-", which fails to parse.
                                    string apol = row.Cells["ActualValueD"].Value.ToString();
                                    try
                                    {
                                        if (apol.Contains(" "))
                                            apol = apol.Substring(0, apol.IndexOf(" "));
                                    }
                                    catch { }

                                    // A failed parse leaves btemp at 0, so a row without a reading
                                    // sends 0.
                                    byte.TryParse(apol, out btemp);
                                    al.ActualValueDigital = btemp;

                                }

                                if (row.Cells["EquD"].Value != null)
                                {
                                    // Any EquD text other than OnChange, "0" or "1" drops the
                                    // alarm from the result.
                                    string lowerThen = ((DataGridViewComboBoxCell)row.Cells["EquD"]).Value.ToString();

                                    if (lowerThen == Resources.Translation.OnChange)
                                    {
                                        al.LowerThen = -1;
                                    }
                                    else if (lowerThen == "0")
                                    {
                                        al.LowerThen = 0;
                                    }
                                    else if (lowerThen == "1")
                                    {
                                        al.LowerThen = 1;
                                    }
                                    else al = null;
                                }
                            }
                            else
                            {
                                // Compares against the items in LoadPanel's order ("<", ">", "=").
                                // If the value matches none of them, LowerThen keeps the default
                                // set by new Alarms().
                                DataGridViewComboBoxCell cell = (DataGridViewComboBoxCell)row.Cells["Equ1"];

                                if (row.Cells["Equ1"].Value.ToString() == cell.Items[0].ToString())
                                { al.LowerThen = -1; }//"<"
                                else if (row.Cells["Equ1"].Value.ToString() == cell.Items[1].ToString())
                                { al.LowerThen = 1; }//">"
                                else if (row.Cells["Equ1"].Value.ToString() == cell.Items[2].ToString())
                                { al.LowerThen = 0; }//"="

                                // The percentage is parsed as an integer; text that does not parse
                                // gives 0.
                                if (row.Cells["Thresh"].Value != null)
                                {
                                    string cellof = row.Cells["Thresh"].Value.ToString();
                                    int perc = 0;
                                    Int32.TryParse(cellof, out perc);
                                    al.TresholdPercents = perc;
                                }


                                // Text without a space makes Substring throw, which is caught, so
                                // the whole text is parsed; "- " becomes "-", fails to parse and
                                // gives 0.
                                if (row.Cells["ActualValueD"].Value != null)
                                {
                                    string dang = row.Cells["ActualValueD"].Value.ToString();
                                    float dangf = 0;
                                    try
                                    {
                                        dang = dang.Substring(0, dang.IndexOf(" "));
                                    }
                                    catch { }
                                    float.TryParse(dang, out dangf);
                                    al.ActualValue = dangf;
                                }


                                // In analog rows EquD is the text cell that holds the threshold
                                // value; unparseable text gives 0.
                                if (row.Cells["EquD"].Value != null)
                                {
                                    String val = row.Cells["EquD"].Value.ToString();
                                    float val_F = 0;
                                    float.TryParse(val, out val_F);
                                    al.TresholdValue = val_F;

                                }

                            }

                            // TrigAt is read back from its display string for digital and analog
                            // rows alike.
                            if (row.Cells["TrigAt"].Value != null)
                            {
                                al.TrigAt = AlarmsTypes.StringToTriggerAt(row.Cells["TrigAt"].Value.ToString());
                            }
                        }
                        
                        if (al != null) ret.Alarms.Add(al);
                    }

                }
                

                // Asks the user only when no notification channel is ticked and at least one alarm
                // is enabled; answering No returns null and keeps edit mode.
                if (!ret.MailAlert && !ret.SNMPAlert && !ret.SMSMailAlert)
                {
                    if (anyAlarmEnabled)
                    {
                        if (MessageBox.Show(Resources.Translation.Youdonothaveselectedanynotificationmethod + Environment.NewLine + Resources.Translation.Doyouwanttocontinueanyway + "?",
                            Resources.Translation.Continue, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                            return null;
                    }
                }
                SetReadOnly(true);
                return ret;
            }
            catch (Exception ex)
            {
                this.log.Error(ex);
            }
            return null;
        }

        /// <summary>
        /// The one switch between view and edit mode. Every handler and Generate reach either mode
        /// through here.
        /// </summary>
        public void SetReadOnly(bool rdonly)
        {
            // Re-enters itself on the UI thread, because Generate and handlers may call it from
            // other threads.
            if (InvokeRequired)
            {
                //Cross thread 
                Invoke(new delegat2(this.SetReadOnly), rdonly);
                return;
            }

            this.inEditMode = !rdonly;

            timer1.Enabled = rdonly;
            // With AutoCheck off a click does not toggle the box, but the Click event still
            // reaches Anything_Click.
            CHB_Email.AutoCheck = !rdonly;
            CHB_Smnp.AutoCheck = !rdonly;
            CHB_SMS.AutoCheck = !rdonly;


            PANEL_repeattime.DaysUD.ReadOnly = rdonly;
            PANEL_repeattime.MinutesUD.ReadOnly = rdonly;
            PANEL_repeattime.HoursUD.ReadOnly = rdonly;
            PANEL_repeattime.SecondsUD.ReadOnly = rdonly;

            if (rdonly)
            {

                // An increment of 0 keeps the spin arrows from changing values while the fields
                // are read-only.
                PANEL_repeattime.DaysUD.Increment = 0;
                PANEL_repeattime.MinutesUD.Increment = 0;
                PANEL_repeattime.HoursUD.Increment = 0;
                PANEL_repeattime.SecondsUD.Increment = 0;
            }
            else
            {
                PANEL_repeattime.DaysUD.Increment = 1;
                PANEL_repeattime.MinutesUD.Increment = 1;
                PANEL_repeattime.HoursUD.Increment = 1;
                PANEL_repeattime.SecondsUD.Increment = 1;
            }

            // Locks or unlocks the whole grid; the lines below then lock particular columns and
            // cells again.
            DGV_AlarmsDigit.ReadOnly = rdonly;
            // These columns stay read-only even in edit mode. Numeric Thresh cells are unlocked
            // one at a time by the click handlers, so they are locked cell by cell: under Mono a
            // cell of a read-only column stays read-only.
            DGV_AlarmsDigit.Columns["AlarmTypeD"].ReadOnly = true;
            foreach (DataGridViewRow row in DGV_AlarmsDigit.Rows)
                row.Cells["Thresh"].ReadOnly = true;
            DGV_AlarmsDigit.Columns["ActualValueD"].ReadOnly = true;

            // Edit is shown in view mode; Set and Cancel are shown in edit mode.
            BTN_Set.Visible = !rdonly;
            BTN_Edit.Visible = rdonly;
            BTN_Cancel.Visible = !rdonly;

        }

        /// <summary>
        /// If cells are combo box
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DGV_alarms_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // A DropDown style lets the user type text into the combo box as well as pick an item;
            // this affects the EquD, Equ1 and TrigAt editors.
            DataGridViewComboBoxEditingControl cmb = e.Control as DataGridViewComboBoxEditingControl;

            if (cmb != null)
            {
                if (cmb.DropDownStyle != ComboBoxStyle.DropDown)
                    cmb.DropDownStyle = ComboBoxStyle.DropDown;
            }
        }

        private void BTN_Edit_Click(object sender, EventArgs e)
        {
            this.SetReadOnly(false);
        }

        private void BTN_Set_Click(object sender, EventArgs e)
        {
          
        }

        /// <summary>
        /// Double click editing cells - if EDIT mode off it will display (m.b.x) and turn EDIT mode ON
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DGV_alarms_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // In view mode OK enters edit mode. In both modes a double-clicked numeric up-down
            // cell, which is an analog Thresh cell, is unlocked, because SetReadOnly locks those
            // cells one by one.
            if (!(this.inEditMode))
            {
                if (MessageBox.Show(Resources.Translation.EnterEditMode,Resources.Translation.EnterEditMode, MessageBoxButtons.OKCancel) == DialogResult.OK )
                {
                    SetReadOnly(false);
                    // Header clicks report -1 for the row or column and are skipped.
                    if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
                    {
                        if ((DGV_AlarmsDigit.Rows[e.RowIndex].Cells[e.ColumnIndex] as DataGridViewNumericUpDownCell) != null)
                          DGV_AlarmsDigit.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly = false;
                    }
                    ;
                }
            }
            else
            {
                //only string cells are editable
                if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
                {
                    if ((DGV_AlarmsDigit.Rows[e.RowIndex].Cells[e.ColumnIndex] as DataGridViewNumericUpDownCell) != null)
                        DGV_AlarmsDigit.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly = false;
                }
            }
        }

        private void DGV_AlarmsDigit_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {

        }

        private void DGV_AlarmsDigit_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {

            // Clicks on the header row are ignored.
            if (e.RowIndex < 0) return;


            if (!(this.inEditMode))
            {
                // Only clicks in the EnblD, EquD, TrigAt and Thresh columns offer edit mode; the
                // MessageBox condition below belongs to this if.
                if (e.ColumnIndex == DGV_AlarmsDigit.Columns["EnblD"].Index || //enabled
                    e.ColumnIndex == DGV_AlarmsDigit.Columns["EquD"].Index || //equation
                    e.ColumnIndex == DGV_AlarmsDigit.Columns["TrigAt"].Index || //trigger at
                    e.ColumnIndex == DGV_AlarmsDigit.Columns["Thresh"].Index //threshold
                    )

                    if (MessageBox.Show(Resources.Translation.EnterEditMode,Resources.Translation.EnterEditMode, MessageBoxButtons.OKCancel) == DialogResult.OK )
                    {
                        // After entering edit mode, a numeric Thresh cell under the click is
                        // unlocked at once, so it can be edited without a second click.
                        SetReadOnly(false);
                        if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
                        {
                            if ((DGV_AlarmsDigit.Rows[e.RowIndex].Cells[e.ColumnIndex] as DataGridViewNumericUpDownCell) != null)
                                DGV_AlarmsDigit.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly = false;
                        }
                        ;

                    }
            }
            else //InEditMode - everything enabled
            {
                //only string cells are editable
                if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
                {
                    if ((DGV_AlarmsDigit.Rows[e.RowIndex].Cells[e.ColumnIndex] as DataGridViewNumericUpDownCell) != null)
                        DGV_AlarmsDigit.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly = false;
                }

            }
        }

        private void DGV_AlarmsDigit_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // Choosing OnChange in EquD forces TrigAt to First and locks it; any other EquD value
            // unlocks TrigAt again.
            if (e.ColumnIndex == DGV_AlarmsDigit.Columns["EquD"].Index)
            {
                DataGridViewComboBoxCell cell = DGV_AlarmsDigit[e.ColumnIndex, e.RowIndex] as DataGridViewComboBoxCell;

                if (cell != null)
                {
                    if (cell.Value.ToString() == Resources.Translation.OnChange)
                    {
                        DGV_AlarmsDigit["TrigAt", e.RowIndex].Value = AlarmsTypes.TriggerAtToString(AlarmsTypes.TriggerAt.First);
                        DGV_AlarmsDigit["TrigAt", e.RowIndex].ReadOnly = true;
                    }
                    else
                        DGV_AlarmsDigit["TrigAt", e.RowIndex].ReadOnly = false;
                }
            }
            else
            {
                // Ending an edit in any other column also unlocks TrigAt in that row, even if EquD
                // still holds OnChange.
                DGV_AlarmsDigit["TrigAt", e.RowIndex].ReadOnly = false;
            }

        }

        private void CHB_Smnp_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void BTN_Cancel_Click(object sender, EventArgs e)
        {
            SetReadOnly(true);
        }

        /// <summary>
        /// Sets only the vertical position, from this panel's width and the label's width: a
        /// 600-wide panel and a 200-wide label give Y = 200.
        /// </summary>
        private void LBL_NoIdent_Resize(object sender, EventArgs e)
        {
            LBL_NoIdent.Location = new Point(LBL_NoIdent.Location.X, this.Width / 2 - LBL_NoIdent.Width / 2);
        }

        /// <summary>
        /// Applies only where EquD is a text cell, which is the analog threshold value. Text that
        /// does not parse as a float, such as "abc", cancels the edit and keeps focus in the cell;
        /// "12.5" passes under a culture that uses a dot.
        /// </summary>
        private void DGV_AlarmsDigit_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            float val;

            if (e.ColumnIndex == DGV_AlarmsDigit.Columns["EquD"].Index)
            {
                if ((DGV_AlarmsDigit.Rows[e.RowIndex].Cells["EquD"] as DataGridViewTextBoxCell) != null)
                    if (!float.TryParse(Convert.ToString(e.FormattedValue), out val))
                    {
                        e.Cancel = true;
                        MessageBox.Show("Must be numeric");
                    }
            }
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the container that owns timer1 along with the base control.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls, applies the localized resources and wires the handlers. The grid
        /// does not let users add or delete rows, so rows come only from CreateRow, and LBL_NoIdent
        /// sits over the grid in the same panel.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddAlarmLoopPanel));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.label1 = new System.Windows.Forms.Label();
            this.LBL_countdown = new System.Windows.Forms.Label();
            this.CHB_Smnp = new System.Windows.Forms.CheckBox();
            this.CHB_Email = new System.Windows.Forms.CheckBox();
            this.BTN_AlarmSetting = new System.Windows.Forms.Button();
            this.BTN_Set = new System.Windows.Forms.Button();
            this.BTN_back = new System.Windows.Forms.Button();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.BTN_Edit = new System.Windows.Forms.Button();
            this.DGV_AlarmsDigit = new System.Windows.Forms.DataGridView();
            this.EnblD = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.AlarmTypeD = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AlarmTypeText = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ActualValueD = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.EquD = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.Thresh = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Equ1 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.TrigAt = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.CHB_SMS = new System.Windows.Forms.CheckBox();
            this.BTN_Cancel = new System.Windows.Forms.Button();
            this.LBL_NoIdent = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.panel4 = new System.Windows.Forms.Panel();
            this.PANEL_repeattime = new RepeatTimePanel();
            ((System.ComponentModel.ISupportInitialize)(this.DGV_AlarmsDigit)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel4.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // LBL_countdown
            // 
            resources.ApplyResources(this.LBL_countdown, "LBL_countdown");
            this.LBL_countdown.Name = "LBL_countdown";
            // 
            // CHB_Smnp
            // 
            resources.ApplyResources(this.CHB_Smnp, "CHB_Smnp");
            this.CHB_Smnp.Name = "CHB_Smnp";
            this.CHB_Smnp.UseVisualStyleBackColor = true;
            this.CHB_Smnp.Click += new System.EventHandler(this.Anything_Click);
            this.CHB_Smnp.CheckedChanged += new System.EventHandler(this.CHB_Smnp_CheckedChanged);
            // 
            // CHB_Email
            // 
            resources.ApplyResources(this.CHB_Email, "CHB_Email");
            this.CHB_Email.Name = "CHB_Email";
            this.CHB_Email.UseVisualStyleBackColor = true;
            this.CHB_Email.Click += new System.EventHandler(this.Anything_Click);
            // 
            // BTN_AlarmSetting
            // 
            resources.ApplyResources(this.BTN_AlarmSetting, "BTN_AlarmSetting");
            this.BTN_AlarmSetting.Name = "BTN_AlarmSetting";
            this.BTN_AlarmSetting.UseVisualStyleBackColor = true;
            // 
            // BTN_Set
            // 
            resources.ApplyResources(this.BTN_Set, "BTN_Set");
            this.BTN_Set.Name = "BTN_Set";
            this.BTN_Set.UseVisualStyleBackColor = true;
            this.BTN_Set.Click += new System.EventHandler(this.BTN_Set_Click);
            // 
            // BTN_back
            // 
            resources.ApplyResources(this.BTN_back, "BTN_back");
            this.BTN_back.Name = "BTN_back";
            this.BTN_back.UseVisualStyleBackColor = true;
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 1000;
            // 
            // BTN_Edit
            // 
            resources.ApplyResources(this.BTN_Edit, "BTN_Edit");
            this.BTN_Edit.Name = "BTN_Edit";
            this.BTN_Edit.UseVisualStyleBackColor = true;
            this.BTN_Edit.Click += new System.EventHandler(this.BTN_Edit_Click);
            // 
            // DGV_AlarmsDigit
            // 
            this.DGV_AlarmsDigit.AllowUserToAddRows = false;
            this.DGV_AlarmsDigit.AllowUserToDeleteRows = false;
            this.DGV_AlarmsDigit.AllowUserToOrderColumns = true;
            this.DGV_AlarmsDigit.AllowUserToResizeRows = false;
            this.DGV_AlarmsDigit.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.DGV_AlarmsDigit.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.EnblD,
            this.AlarmTypeD,
            this.AlarmTypeText,
            this.ActualValueD,
            this.EquD,
            this.Thresh,
            this.Equ1,
            this.TrigAt});
            resources.ApplyResources(this.DGV_AlarmsDigit, "DGV_AlarmsDigit");
            this.DGV_AlarmsDigit.Name = "DGV_AlarmsDigit";
            this.DGV_AlarmsDigit.RowHeadersVisible = false;
            this.DGV_AlarmsDigit.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DGV_AlarmsDigit_CellMouseClick);
            this.DGV_AlarmsDigit.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.DGV_AlarmsDigit_CellBeginEdit);
            this.DGV_AlarmsDigit.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DGV_alarms_CellDoubleClick);
            this.DGV_AlarmsDigit.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.DGV_AlarmsDigit_CellValidating);
            this.DGV_AlarmsDigit.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.DGV_AlarmsDigit_CellEndEdit);
            // 
            // EnblD
            // 
            this.EnblD.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            resources.ApplyResources(this.EnblD, "EnblD");
            this.EnblD.Name = "EnblD";
            this.EnblD.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // AlarmTypeD
            // 
            this.AlarmTypeD.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.AlarmTypeD, "AlarmTypeD");
            this.AlarmTypeD.Name = "AlarmTypeD";
            this.AlarmTypeD.ReadOnly = true;
            // 
            // AlarmTypeText
            // 
            this.AlarmTypeText.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.AlarmTypeText, "AlarmTypeText");
            this.AlarmTypeText.Name = "AlarmTypeText";
            this.AlarmTypeText.ReadOnly = true;
            // 
            // ActualValueD
            // 
            this.ActualValueD.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle1.NullValue = "-";
            this.ActualValueD.DefaultCellStyle = dataGridViewCellStyle1;
            resources.ApplyResources(this.ActualValueD, "ActualValueD");
            this.ActualValueD.Name = "ActualValueD";
            this.ActualValueD.ReadOnly = true;
            // 
            // EquD
            // 
            this.EquD.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.EquD, "EquD");
            this.EquD.Name = "EquD";
            // 
            // Thresh
            // 
            this.Thresh.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.Thresh, "Thresh");
            this.Thresh.Name = "Thresh";
            this.Thresh.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Equ1
            // 
            this.Equ1.FillWeight = 25F;
            resources.ApplyResources(this.Equ1, "Equ1");
            this.Equ1.Name = "Equ1";
            // 
            // TrigAt
            // 
            this.TrigAt.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.TrigAt, "TrigAt");
            this.TrigAt.Name = "TrigAt";
            // 
            // CHB_SMS
            // 
            resources.ApplyResources(this.CHB_SMS, "CHB_SMS");
            this.CHB_SMS.Name = "CHB_SMS";
            this.CHB_SMS.UseVisualStyleBackColor = true;
            this.CHB_SMS.Click += new System.EventHandler(this.Anything_Click);
            // 
            // BTN_Cancel
            // 
            resources.ApplyResources(this.BTN_Cancel, "BTN_Cancel");
            this.BTN_Cancel.Name = "BTN_Cancel";
            this.BTN_Cancel.UseVisualStyleBackColor = true;
            this.BTN_Cancel.Click += new System.EventHandler(this.BTN_Cancel_Click);
            // 
            // LBL_NoIdent
            // 
            resources.ApplyResources(this.LBL_NoIdent, "LBL_NoIdent");
            this.LBL_NoIdent.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.LBL_NoIdent.ForeColor = System.Drawing.SystemColors.ControlLight;
            this.LBL_NoIdent.Name = "LBL_NoIdent";
            this.LBL_NoIdent.Resize += new System.EventHandler(this.LBL_NoIdent_Resize);
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.CHB_Email, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.CHB_Smnp, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.CHB_SMS, 0, 2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel1, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.panel1, 1, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.BTN_Edit);
            this.panel1.Controls.Add(this.BTN_Set);
            this.panel1.Controls.Add(this.BTN_Cancel);
            this.panel1.Controls.Add(this.BTN_AlarmSetting);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this.panel2, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.panel3, 0, 1);
            this.tableLayoutPanel3.Controls.Add(this.panel4, 0, 3);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.LBL_countdown);
            this.panel2.Controls.Add(this.label1);
            this.panel2.Controls.Add(this.BTN_back);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.LBL_NoIdent);
            this.panel3.Controls.Add(this.DGV_AlarmsDigit);
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Name = "panel3";
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.PANEL_repeattime);
            this.panel4.Controls.Add(this.tableLayoutPanel2);
            resources.ApplyResources(this.panel4, "panel4");
            this.panel4.Name = "panel4";
            // 
            // PANEL_repeattime
            // 
            this.PANEL_repeattime.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.PANEL_repeattime, "PANEL_repeattime");
            this.PANEL_repeattime.Name = "PANEL_repeattime";
            // 
            // AddAlarmLoopPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel3);
            this.MinimumSize = new System.Drawing.Size(513, 200);
            this.Name = "AddAlarmLoopPanel";
            this.Load += new System.EventHandler(this.AddAlarmLoopPanel_Load);
            ((System.ComponentModel.ISupportInitialize)(this.DGV_AlarmsDigit)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        #region Other Functions
        /// <summary>
        /// Used by FillPanel to re-enter itself through Invoke.
        /// </summary>
        private delegate void delegat(Msg Mes);
        /// <summary>
        /// Used by IdentifyNull and SetReadOnly to re-enter themselves through Invoke.
        /// </summary>
        private delegate void delegat2(bool value);
        #endregion


        /// <summary>
        /// A column whose cell template must be a DataGridViewNumericUpDownCell; the template
        /// setter throws InvalidCastException for any other cell type.
        /// </summary>
        public class DataGridViewNumericUpDownColumn : DataGridViewColumn
        {
            public DataGridViewNumericUpDownColumn()
                : base(new DataGridViewNumericUpDownCell())
            {

            }

            public override DataGridViewCell CellTemplate
            {
                get
                {
                    return base.CellTemplate;
                }
                set
                {
                    // Ensure that the cell used for the template is a DataGridViewNumericUpDownCell.
                    if (!(value is DataGridViewNumericUpDownCell))
                    {
                        throw new InvalidCastException("");
                    }
                    base.CellTemplate = value;
                }
            }

        }

        /// <summary>
        /// A text box cell that edits through the NumericUpDown editing control below; its value is
        /// stored as an object, so both an int from FillPanel and a string from editing fit.
        /// </summary>
        public class DataGridViewNumericUpDownCell : DataGridViewTextBoxCell
        {

            public DataGridViewNumericUpDownCell()
                : base()
            {

            }


            public override void InitializeEditingControl(int rowIndex, object
                initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
            {
                base.InitializeEditingControl(rowIndex, initialFormattedValue,
                    dataGridViewCellStyle);
                DataGridViewNumericUpDownEditingControl ctl =
                    DataGridView.EditingControl as
                    DataGridViewNumericUpDownEditingControl;
                // Set the value of the editing control to the current cell value.
                if (ctl != null)
                {
                    // Without a valid row and column there is no value to show, so the control
                    // keeps its default text.
                    if (RowIndex < 0 || ColumnIndex < 0)
                        return;


                    // A null value starts the editor at "1", which is the control's minimum.
                    ctl.Text = Value != null ? Value.ToString() : "1";
                }
            }

            public override Type EditType
            {
                get
                {
                    return typeof(DataGridViewNumericUpDownEditingControl);
                }
            }

            public override Type ValueType
            {
                get
                {
                    return typeof(object);
                }
            }

            public override object DefaultNewRowValue
            {
                get
                {
                    return base.DefaultNewRowValue;
                }
            }
        }

        /// <summary>
        /// The NumericUpDown shown while a Thresh cell is edited, which limits typed and spun
        /// percentages to 1 through 999. It gets the grid and row from the grid through the
        /// interface properties.
        /// </summary>
        public class DataGridViewNumericUpDownEditingControl : NumericUpDown, IDataGridViewEditingControl
        {
            private DataGridView dataGridView;
            private int rowIndex;
            private bool valueChanged;

            public DataGridViewNumericUpDownEditingControl()
            {

                this.TabStop = false;
                // The range is fixed here, so a threshold percentage set in code (such as 100) can
                // only be changed within 1 to 999 by editing.
                this.Minimum = 1;
                this.Maximum = 999;

            }

            public object GetEditingControlFormattedValue(
                DataGridViewDataErrorContexts context)
            {
                // The formatted value is the raw text, so the cell receives a string rather than a
                // number.
                return Text;
            }

            public object EditingControlFormattedValue
            {
                get
                {
                    return GetEditingControlFormattedValue(
                       DataGridViewDataErrorContexts.Formatting);
                }
                set
                {
                    // The grid must pass a string here, or the cast throws.
                    Text = (string)value;
                }
            }

            public void ApplyCellStyleToEditingControl(
            DataGridViewCellStyle dataGridViewCellStyle)
            {
                Font = dataGridViewCellStyle.Font;
                ForeColor = dataGridViewCellStyle.ForeColor;
                BackColor = dataGridViewCellStyle.BackColor;
                // Maps the nine cell alignments onto the three text alignments a NumericUpDown
                // supports.
                switch (dataGridViewCellStyle.Alignment)
                {
                    case DataGridViewContentAlignment.TopCenter:
                    case DataGridViewContentAlignment.MiddleCenter:
                    case DataGridViewContentAlignment.BottomCenter:
                        TextAlign = HorizontalAlignment.Center;
                        break;
                    case DataGridViewContentAlignment.TopRight:
                    case DataGridViewContentAlignment.MiddleRight:
                    case DataGridViewContentAlignment.BottomRight:
                        TextAlign = HorizontalAlignment.Right;
                        break;
                    default:
                        TextAlign = HorizontalAlignment.Left;
                        break;

                }
            }

            public DataGridView EditingControlDataGridView
            {
                get
                {
                    return dataGridView;
                }
                set
                {
                    dataGridView = value;
                }
            }

            public int EditingControlRowIndex
            {
                get
                {
                    return rowIndex;
                }
                set
                {
                    rowIndex = value;
                }
            }

            public bool EditingControlValueChanged
            {
                get
                {
                    return valueChanged;
                }
                set
                {
                    valueChanged = value;
                }
            }

            public bool EditingControlWantsInputKey
                (Keys keyData, bool dataGridViewWantsInputKey)
            {
                // The control keeps only Left, Right, Home and End for moving within the text;
                // other keys, including Up and Down, are left to the grid.
                switch (keyData & Keys.KeyCode)
                {
                    case Keys.Left:
                    case Keys.Right:
                    case Keys.Home:
                    case Keys.End:
                        return true;
                    default:
                        return false;
                }
            }

            public Cursor EditingPanelCursor
            {
                get
                {
                    return Cursor;
                }
            }

            public void PrepareEditingControlForEdit(bool selectAll)
            {
                // Marks the current cell dirty so the grid commits the edited value.
                dataGridView.NotifyCurrentCellDirty(selectAll);
            }

            public bool RepositionEditingControlOnValueChange
            {
                get
                {
                    return false;
                }
            }



            /// <summary>
            /// Writes the text back to the grid's current cell, which is reached as the control's
            /// grandparent; empty text becomes "1", the minimum.
            /// </summary>
            protected override void OnValidated(EventArgs e)
            {
                base.OnValidated(e);

                    try
                    {
                        if (Text == "")
                            (Parent.Parent as DataGridView).CurrentCell.Value = "1";
                        else
                            (Parent.Parent as DataGridView).CurrentCell.Value = Text;
                    }
                    catch 
                    {
                        // If the write-back throws, the cell is only marked dirty and the grid's
                        // own commit is relied on.
                        dataGridView.NotifyCurrentCellDirty(true);
                    }
                
            }



        }
    }
}
