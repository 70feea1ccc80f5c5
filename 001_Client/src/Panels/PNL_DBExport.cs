/*
 * Shows one export job and moves it both ways. When the service replies, the Setting setter stores
 * the job and FillPanel copies it into the controls on the UI thread, opening a SQL connection to
 * its ToDB once. On Save, BTN_Save_Click checks the inputs, writes them back into the same stored
 * job and sends it. Members the panel does not show, such as ListMnameObject and ToDB, travel back
 * as they arrived.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;
using QUADETOR.Remoting.Message;
using QUADETOR.Remoting.Structures;
using QUADETOR.Types;
using Client.Resources;

namespace Client.Panels
{
    /// <summary>
    /// The service's export job: target file, file type, time range and whether the object (instrument)
    /// list is exported. GetSetting asks the service for its job (GETDBEXPORT), the reply comes back through
    /// the main form to Setting; Save sends the job back (SETDBEXPORT) and the service carries it out.
    /// </summary>
    public class PNL_DBExport : UserControl
    {
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(PNL_DBExport));
        private Devices_Form main;
        /// <summary>
        /// Starts as an empty job, so FillPanel and BTN_Save_Click have an object before any reply
        /// arrives.
        /// </summary>
        private DBExport _Setting = new DBExport();
        /// <summary>
        /// The database the job reads from (its ToDB), opened when the service's job names one; the export
        /// window closes it.
        /// </summary>
        public IDbConnection DataSource;
        public TextBox TXB_File = new TextBox();
        public ComboBox CB_FileType = new ComboBox();
        public DateTimePicker DTP_From = new DateTimePicker();
        public DateTimePicker DTP_To = new DateTimePicker();
        public CheckBox CHK_InstrumentList = new CheckBox();
        public Button BTN_Save = new Button();
        public Label LBL_Error = new Label();

        public PNL_DBExport(Devices_Form main)
        {
            this.main = main;
            TableLayoutPanel table = new TableLayoutPanel() { Dock = DockStyle.Fill, ColumnCount = 2, AutoSize = true };
            CB_FileType.DropDownStyle = ComboBoxStyle.DropDownList;
            // One item per EFileType value in enum order; the first one is preselected until a job
            // says otherwise.
            foreach (EFileType type in Enum.GetValues(typeof(EFileType)))
                CB_FileType.Items.Add(type);
            CB_FileType.SelectedIndex = 0;
            // Both pickers show minutes only, but Value keeps any seconds, and those go into the
            // saved Range.
            DTP_From.Format = DTP_To.Format = DateTimePickerFormat.Custom;
            DTP_From.CustomFormat = DTP_To.CustomFormat = "yyyy-MM-dd HH:mm";
            CHK_InstrumentList.Text = Translation.ObjectList;
            CHK_InstrumentList.AutoSize = true;
            BTN_Save.Text = Translation.Save;
            BTN_Save.Click += new EventHandler(BTN_Save_Click);
            LBL_Error.ForeColor = Color.Red;
            LBL_Error.AutoSize = true;
            AddRow(table, "File", TXB_File);
            AddRow(table, Translation.Type, CB_FileType);
            AddRow(table, "From", DTP_From);
            AddRow(table, "To", DTP_To);
            AddRow(table, "", CHK_InstrumentList);
            AddRow(table, "", BTN_Save);
            AddRow(table, "", LBL_Error);
            Controls.Add(table);
            Size = new Size(420, 260);
        }

        private static void AddRow(TableLayoutPanel table, string text, Control control)
        {
            // The table has two columns and fills them in turn, so each call adds one row:
            // caption, then a 250 px control.
            control.Width = 250;
            table.Controls.Add(new Label() { Text = text, AutoSize = true, Anchor = AnchorStyles.Left });
            table.Controls.Add(control);
        }

        /// <summary>
        /// Asks the service for its export job; the reply sets Setting.
        /// </summary>
        public void GetSetting()
        {
            // With no main form or connection nothing is sent, and the panel keeps the job it
            // already shows.
            if (main != null && main.queues != null)
                main.queues.Send("GETDBEXPORT");
        }

        private delegate void Delegat();

        /// <summary>
        /// The export job shown in the panel.
        /// </summary>
        public DBExport Setting
        {
            get { return _Setting; }
            set
            {
                // A reply without a job becomes an empty one, so FillPanel never reads through a
                // null _Setting.
                _Setting = value ?? new DBExport();
                FillPanel();
            }
        }

        private void FillPanel()
        {
            // Setting may be assigned off the UI thread; Invoke runs FillPanel on the control's
            // thread and waits until the controls are filled.
            if (InvokeRequired)
            {
                Invoke(new Delegat(FillPanel));
                return;
            }
            TXB_File.Text = _Setting.filename;
            CB_FileType.SelectedItem = _Setting.FileType;
            // Without a Range the pickers keep the dates they already show.
            if (_Setting.Range != null)
            {
                DTP_From.Value = _Setting.Range.DateMin;
                DTP_To.Value = _Setting.Range.DateMax;
            }
            CHK_InstrumentList.Checked = _Setting.InstrumentList;
            // Connects only while DataSource is null, so later replies do not reconnect, even when
            // they name another database.
            if (_Setting.ToDB != null && DataSource == null)
            {
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                builder.DataSource = _Setting.ToDB.SQLServerName;
                builder.InitialCatalog = _Setting.ToDB.DBName;
                builder.UserID = _Setting.ToDB.UserID;
                builder.Password = _Setting.ToDB.PasswordD;
                try
                {
                    // If Open throws, DataSource already holds the unopened connection, so later
                    // replies skip connecting; the message stays in LBL_Error.
                    DataSource = new SqlConnection(builder.ConnectionString);
                    DataSource.Open();
                }
                catch (Exception ex)
                {
                    log.Error("Export database not reachable", ex);
                    LBL_Error.Text = ex.Message;
                }
            }
        }

        private void BTN_Save_Click(object sender, EventArgs e)
        {
            LBL_Error.Text = "";
            // The checks stop at the first failure, so one message shows: no file, From after To,
            // or nothing to export (the object list is not ticked and the job names no objects).
            if (string.IsNullOrEmpty(TXB_File.Text.Trim()))
                LBL_Error.Text = Translation.NoFileIsSet;
            else if (DTP_From.Value > DTP_To.Value)
                LBL_Error.Text = Translation.NoTimePeriodIsSet;
            else if (!CHK_InstrumentList.Checked && (_Setting.ListMnameObject == null || _Setting.ListMnameObject.Count == 0))
                LBL_Error.Text = Translation.NoDataToExportSet;
            // Any message, or no link to the service, ends here and leaves _Setting untouched.
            if (LBL_Error.Text.Length > 0 || main == null || main.queues == null)
                return;
            _Setting.filename = TXB_File.Text.Trim();
            _Setting.FileType = (EFileType)CB_FileType.SelectedItem;
            _Setting.Range = new DateRange(DTP_From.Value, DTP_To.Value);
            _Setting.InstrumentList = CHK_InstrumentList.Checked;
            MsgBody body = new MsgBody();
            body.DBExport = _Setting;
            // The service's SETDBEXPORT reply goes through the main form's Route to Setting and
            // fills the panel again.
            main.queues.Send("SETDBEXPORT", body);
        }
    }
}
