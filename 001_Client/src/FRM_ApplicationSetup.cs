/*
 * A settings dialog: it lets the user choose the UI language, set log4net levels per logger, enter
 * SMTP mail-notification settings and set a drive space limit. On Load it sends GETMAILNTF and
 * GETDRIVESINFO through MainForm.queues, and the public MailConfig setter and DriveSetting setter
 * fill the controls, marshalling to the UI thread when needed. BTN_OK_Click applies the culture
 * and log levels, writes language and log settings, then reads MailConfig (which validates and
 * rebuilds it from the controls) and sends SETMAILNTF and SETDRIVESINFO. _MailConfig and
 * _MailReceivers carry mail state between the setter, the getter and refreshConfig.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Globalization;
using QUADETOR.Remoting.Message;
using QUADETOR.Lib;
using QUADETOR.Remoting.Structures;
using System.ServiceProcess;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors;
using System.Drawing;
using Client.Panels;
using Client.Resources;
namespace Client
{
    public partial class FRM_ApplicationSetup : DevExpress.XtraEditors.XtraForm
    {
        protected static readonly log4net.ILog log=log4net.LogManager.GetLogger(typeof(FRM_ApplicationSetup));
        /// <summary>
        /// SelectedIndex of CB_Lng captured right after FillLanguage in the message constructor;
        /// BTN_OK_Click compares against it to decide whether to offer a restart.
        /// </summary>
        private int oldLanguageInd;
        public Devices_Form MainForm;
        private MailStruct _MailConfig;
        /// <summary>
        /// Receiver list copied out of _MailConfig by refreshConfig, so it survives when a failed
        /// validation sets _MailConfig to null and the user presses OK again.
        /// </summary>
        private List<string> _MailReceivers;
        private bool change;
        public List<MyDriveInfo> _DriveSetting;
        /// <summary>
        /// Combo-box item wrapping a culture; the combo shows ToString and FillLanguage and
        /// BTN_OK_Click read cultureInfo.ToString(), the culture name.
        /// </summary>
        public class LanguageStr 
        {
            public CultureInfo cultureInfo;
            public LanguageStr(string cultureName) 
            {
                cultureInfo = new CultureInfo(cultureName);
            }
            public override string ToString() 
            {
                if (cultureInfo == null)
                    return null;
                // Shows the parent culture, so a specific culture such as "de-DE" is displayed by
                // its neutral parent "de", as native name followed by display name in brackets.
                CultureInfo cu= cultureInfo.Parent == null ? cultureInfo : cultureInfo.Parent;
                return cu.NativeName + "(" + cu.DisplayName + ")";
            }
        }
        /// <summary>
        /// Each culture name from SystemInfo.SupportedLanguage becomes one combo item, in that
        /// order; index 0 is the fallback FillLanguage picks.
        /// </summary>
        public FRM_ApplicationSetup()
        {
            this.InitializeComponent();

            this.CB_Lng.Properties.Items.Clear();
            foreach (string language in SystemInfo.SupportedLanguage)
            {
                this.CB_Lng.Properties.Items.Add(new LanguageStr(language));
            }
            setLogComponents();
            // Drive space limit accepts 100 to 10,000,000 in steps of 1; its value is sent as an
            // int in SETDRIVESINFO.
            spinEdit1.Properties.MinValue = 100;
            spinEdit1.Properties.MaxValue = 10000000;
            spinEdit1.Properties.Increment = 1;
            // The CancelButton is a Button never added to Controls, whose Click handler is the
            // Close overload below.
            Button cancel = new Button();

            cancel.Click += new EventHandler(this.Close);

            CancelButton = cancel;
        }

        /// <summary>
        /// DialogResult starts as Cancel, so closing by any path other than OK reports Cancel;
        /// BTN_OK_Click later sets OK or Retry.
        /// </summary>
        public FRM_ApplicationSetup(Msg Mes, string language, Devices_Form mainForm, int FocusedTab)
            : this()
        {
            this.DialogResult = DialogResult.Cancel;
            MainForm = mainForm;
            // Assigns the field, not the MailConfig property, so the controls are not filled here;
            // refreshConfig still takes the receiver list from this struct.
            if (Mes != null && Mes.bd != null)// session block exist
            {
                _MailConfig = Mes.bd.MailStruct;
            }
            // Language must be stored before FillLanguage, which matches combo items against it.
            Language = language;
            FillLanguage();
            FocusTab(FocusedTab);
            oldLanguageInd = CB_Lng.SelectedIndex;
        }
        /// <summary>
        /// Adapts Form.Close to the EventHandler signature so it can handle the hidden cancel
        /// button's Click.
        /// </summary>
        private void Close(object sender, EventArgs e)
        {
            this.Close();
        }
        delegate void delegat2(int i);
        private void FocusTab(int tab) 
        {
            if (InvokeRequired)
            {
                Invoke(new delegat2(FocusTab), new object []{tab});
                return ;
            }
            this.xtraTabControl1.SelectedTabPageIndex = tab;

        }
        private string Language = "";
        private delegate void delegat();
        /// <summary>
        /// Selects the first combo item whose culture name equals Language exactly; with no match,
        /// such as an empty Language, index 0 is selected.
        /// </summary>
        private void FillLanguage()
        {
            if (InvokeRequired)
            {
                Invoke(new delegat(FillLanguage));
                return;
            }
            LanguageStr item = null;

            for (int i = 0; i < CB_Lng.Properties.Items.Count; i++)
            {
                item = CB_Lng.Properties.Items[i] as LanguageStr;
                if (item != null && item.cultureInfo.ToString() == Language)
                {
                    CB_Lng.SelectedIndex = i;
                    return;
                }
            }
            CB_Lng.SelectedIndex = 0;
        }
        /// <summary>
        /// Fills LB_Logs with four LogSetting entries, each given Level.Error, and replaces the
        /// designer's radio items so each item's value is a log4net Level object, which
        /// RefreshRGLOG reads back from EditValue.
        /// </summary>
        private void setLogComponents()
        {
            List<LogSetting> l = new List<LogSetting>();
            l.Add(new LogSetting(@"LOG\ENVIS", "Level", "ENVIS", log4net.Core.Level.Error));
            l.Add(new LogSetting(@"LOG\ENVIS.Daq", "Level", "ENVIS.Daq", log4net.Core.Level.Error));
            l.Add(new LogSetting(@"LOG\ENVIS.Online", "Level", "ENVIS.Online", log4net.Core.Level.Error));
            l.Add(new LogSetting(@"LOG\ENVIS.Online.Client", "Level", "ENVIS.Online.Client", log4net.Core.Level.Error));
            foreach (LogSetting s in l)
            {
                LB_Logs.Items.Add(s);
            }

            RadioGroupItemCollection items = RG_levels.Properties.Items;
            items.Clear();
            items.Add(new RadioGroupItem(log4net.Core.Level.Error, 
                log4net.Core.Level.Error.DisplayName));
            items.Add(new RadioGroupItem(log4net.Core.Level.Info, log4net.Core.Level.Info.DisplayName));
            items.Add(new RadioGroupItem(log4net.Core.Level.Debug, log4net.Core.Level.Debug.DisplayName));
        }
        /// <summary>
        /// Applies the radio group's level to every selected LogSetting in memory; nothing is
        /// persisted until BTN_OK_Click calls SaveToReg.
        /// </summary>
        private void RefreshRGLOG()
        {
            if (LB_Logs.SelectedItems.Count == 0)
            {
                RG_levels.Visible = false;
                return;
            }
            else
            {
                RG_levels.Visible = true;
            }
            // EditValue is null when LB_Logs_SelectedValueChanged found mixed levels, and
            // returning here leaves each selected entry's own level unchanged.
            log4net.Core.Level LEVL = RG_levels.EditValue as log4net.Core.Level;
            if (LEVL == null)
            {
                return;
            }
            foreach (object o in LB_Logs.SelectedItems)
            {
                if (o is LogSetting)
                {
                    (o as LogSetting).Level = LEVL;
                }
            }
        }
        /// <summary>
        /// Sets the UI culture of the calling thread only; failures are logged and the previous
        /// culture stays.
        /// </summary>
        public static void setCulture(string language)
        {
            try
            {
                language =SystemInfo.GetSupportedLanguage(language);
                System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(language);
            }
            catch (Exception ex)
            {
                log.Error("Can't set language", ex);
            }
        }
        private void SaveReg(string language)
        {
            RegENVIS.writeString("Language", language);
        }
        /// <summary>
        /// Language and log settings are applied and saved before mail validation, so they are kept
        /// even when invalid mail input makes the method return with the form open.
        /// </summary>
        private void BTN_OK_Click(object sender, EventArgs e)
        {
            LanguageStr language = CB_Lng.SelectedItem as LanguageStr;
            string cultureInfo = language==null? null:language.cultureInfo.ToString() ;
            cultureInfo = SystemInfo.GetSupportedLanguage(cultureInfo);
            setCulture(cultureInfo);
            if (LB_Logs.Items.Count > 0)
            {
                // Only the fourth list entry, the "ENVIS.Online.Client" setting added last in
                // setLogComponents, has SetLog applied to the running process; all four are saved.
                if (LB_Logs.Items[3] is LogSetting)
                {
                    (LB_Logs.Items[3] as LogSetting).SetLog();
                }

                foreach (object l in LB_Logs.Items)
                {
                    if (l is LogSetting)
                    {
                        (l as LogSetting).SaveToReg();
                    }
                }
            }
            SaveReg(cultureInfo);
            if (MainForm != null && MainForm.queues != null)
            {
                MsgBody MessBody;
                MessBody = new MsgBody();
                // Reading MailConfig runs refreshConfig; on invalid sender or SMTP text it shows a
                // message and yields null.
                MessBody.MailStruct = MailConfig;
                if (MessBody.MailStruct != null)
                {
                    MainForm.queues.Send("SETMAILNTF", MessBody);
                    log.Debug(string.Format("Message with mail setting send"));
                }
                else
                {
                    // Returning here skips SETDRIVESINFO and leaves DialogResult at Cancel, so the
                    // user can correct the input.
                    return;
                }

                MessBody = new MsgBody();
                MessBody.Int=(int)spinEdit1.Value;
                MainForm.queues.Send("SETDRIVESINFO", MessBody);
                log.Debug(string.Format("Message with mail setting send"));
            }
            // In a form shown with ShowDialog, setting DialogResult hides it, so the
            // unchanged-language case needs no explicit Close.
            DialogResult = DialogResult.OK;
            if (CB_Lng.SelectedIndex != oldLanguageInd)
            {
                if (MessageBox.Show(Translation.SomeChangesRequireApplicationRestart, Translation.Warning, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                {
                    // Retry tells the caller the user accepted a restart; answering No keeps OK.
                    DialogResult = DialogResult.Retry;
                }
                this.Close();
            }

        }
        private void BTN_Cancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Shows the radio group only when something is selected and sets it to the level shared by
        /// all selected entries; for example Error and Debug selected together give null, which
        /// clears the radio selection.
        /// </summary>
        private void LB_Logs_SelectedValueChanged(object sender, EventArgs e)
        {
            int ind = LB_Logs.SelectedItems.Count;
            if (ind == 0)
            {
                RG_levels.Visible = false;
                return;
            }
            else
            {
                RG_levels.Visible = true;
            }
            // Assumes every list item is a LogSetting, which holds for the items added in
            // setLogComponents.
            log4net.Core.Level LEVL = (LB_Logs.SelectedItems[0] as LogSetting).Level;

            for (int i = 1; i < ind; i++)
            {
                if (LEVL != (LB_Logs.SelectedItems[i] as LogSetting).Level)
                {
                    LEVL = null;
                    break;
                }
            }
            RG_levels.EditValue = LEVL;
        }

        private void RG_levels_SelectedIndexChanged(object sender, EventArgs e)
        {
            RefreshRGLOG();
        }

        public MailStruct MailConfig
        {
            get
            {
                // Reading MailConfig rebuilds the struct from the controls every time and may show
                // a message box. On invalid input it yields null, which makes BTN_OK_Click return
                // and keep the form open.
                refreshConfig();
                return _MailConfig;
            }
            set
            {
                _MailConfig = value;
                refreshSMTP_UI();
                change = false;
            }
        }
        /// <summary>
        /// Create MailStruct from input window's controls. 
        /// </summary>
        private void refreshConfig()
        {
            
            // Empty sender or SMTP text is accepted; only non-empty text must pass ParseEmail or
            // ParseSmtp.
            if (_MailConfig != null)
            {
                _MailReceivers = _MailConfig.receiver;
            }
            // A fresh struct is built each time; receiver list is reused from the last config, or
            // an empty list if there was none.
            MailStruct _MailStruct = new MailStruct();
            _MailStruct.receiver = _MailReceivers ?? new List<string>();
            // Sender and SMTP are each checked whenever they are non-empty.
            if (TXB_sender.Text.Length > 0 && ParseEmail(TXB_sender.Text) == false)
            {
                MessageBox.Show(Translation.WrongMailFormat);
                _MailConfig = null;
                return;
            }
            if (SMTPTxb.Text.Length > 0 && ParseSmtp(SMTPTxb.Text) == false)
            {
                MessageBox.Show(Translation.WrongSMTPFormat);
                _MailConfig = null;
                return;
            }
            
           
            _MailStruct.smtp_IP = SMTPTxb.Text;
            _MailStruct.sender = TXB_sender.Text;
            
            
            _MailStruct.ssl = CHK_SSL.Checked;
            _MailStruct.PasswordD = PassTxb.Text;
            // The spin value becomes the port; UD_Port's designer maximum is 65536.
            _MailStruct.smtp_Port = (int)UD_Port.Value;
            _MailStruct.login = UserTxb.Text;
            
            _MailConfig = _MailStruct;
        }
        private void SomethingChanged(object sender, EventArgs e)
        {
            change = true;
        }
        /// <summary>
        /// Fill pin-window SMTP configuration from member field.
        /// </summary>
        private void refreshSMTP_UI()
        {
            // Fills the mail controls from _MailConfig on the UI thread; if _MailConfig is null
            // the first access throws and the exception is only logged, leaving the controls as
            // they were.
            if (InvokeRequired)
            {
                Invoke(new delegat(refreshSMTP_UI));
                return;
            }
            try
            {
                TXB_sender.Text = _MailConfig.sender;
                UserTxb.Text = _MailConfig.login;
                PassTxb.Text = _MailConfig.PasswordD;
                SMTPTxb.Text = _MailConfig.smtp_IP;
                CHK_SSL.Checked = _MailConfig.ssl;
                // A port of 0 leaves the spin editor at its current value.
                if (_MailConfig.smtp_Port != 0)
                {
                    UD_Port.Value = _MailConfig.smtp_Port;
                }

            }
            catch (Exception e)
            {
                log.Error(e);
            }
        }
        /// <summary>
        /// Checking passed string (smtp address) contains valid IP address (XXX.XXX.XXX.XXX) or host name.
        /// </summary>
        /// <param name="smtp">For example: "192.168.123.234"</param>
        /// <returns></returns>
        private bool ParseSmtp(string smtp)
        {
            string pattern = @"^(([0-9]{1,3}\.){3}[0-9]{1,3}|([0-9a-zA-Z_!~*'()-]+\.)*([0-9a-zA-Z][0-9a-zA-Z-]{0,61})?[0-9a-zA-Z]\.[a-zA-Z]{2,6})$";
            System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(pattern);
            return reg.IsMatch(smtp);
        }
        /// <summary>
        /// Checking passed string (emailAddress) contains valid email address (XXXXXXXXXX@XXXXXX.com).
        /// </summary>
        /// <param name="emailAddress">For example: "user@mail.example"</param>
        /// <returns></returns>
        private bool ParseEmail(string emailAddress)
        {
            string pattern = @"^(([^<>()[\]\\.,;:\s@\""]+"
                  + @"(\.[^<>()[\]\\.,;:\s@\""]+)*)|(\"".+\""))@"
                  + @"((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}"
                  + @"\.[0-9]{1,3}\])|(([a-zA-Z\-0-9]+\.)+"
                  + @"[a-zA-Z]{2,}))$";
           
            System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(pattern);
            return reg.IsMatch(emailAddress);

        }
        public List<MyDriveInfo> DriveSetting
        {
            set
            {
                _DriveSetting= value;
                FillDrive();
            }
        }

        private delegate void Delegat();
       
        /// <summary>
        /// Adds one PNL_DriveInfo per non-null entry to the scrollable panel on the UI thread;
        /// panels already there are not removed.
        /// </summary>
        public void FillDrive() 
        {
            if (InvokeRequired)
            {
                Invoke(new Delegat(FillDrive));
                return;
            }
            if (_DriveSetting != null)
            {
                int i = 0;
                PNL_DriveInfo prc = null;
                foreach (MyDriveInfo RS in _DriveSetting)
                {
                    if (RS != null)
                    {
                        prc = new PNL_DriveInfo(RS);
                        // With Dock set to Top the Location has no effect; BringToFront makes each
                        // new panel dock after the earlier ones, so panels appear top to bottom in
                        // list order.
                        prc.Location = new Point(10, 10);
                        prc.Dock = DockStyle.Top;
                        this.xtraScrollableControl1.Controls.Add(prc);
                        prc.BringToFront();
                        // Each entry overwrites the spin value, so the last non-null drive's limit
                        // is the one shown and sent back.
                        this.spinEdit1.Value=RS.DriveSpaceLimit;
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Only requests the current settings; nothing is requested when there is no main form or
        /// queue.
        /// </summary>
        private void FRM_ApplicationSetup_Load(object sender, EventArgs e)
        {
            if (MainForm != null && MainForm.queues != null)
            {
                MainForm.queues.Send("GETMAILNTF");
                MainForm.queues.Send("GETDRIVESINFO");
            }
        }

        private void labelControl1_Click(object sender, EventArgs e)
        {

        }

        private void FRM_ApplicationSetup_KeyUp(object sender, KeyEventArgs e)
        {
           
        }

        private void FRM_ApplicationSetup_KeyDown(object sender, KeyEventArgs e)
        {
            
        }

        private void xtraTabControl1_KeyUp(object sender, KeyEventArgs e)
        {

        }

        private void groupBox2_Enter(object sender, EventArgs e)
        {

        }

        private void TXB_sender_TextChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Swaps only the standard ports: 25 becomes 465 when SSL is turned on and 465 becomes 25
        /// when it is turned off; any other port, such as 587, is kept.
        /// </summary>
        private void CHK_SSL_CheckedChanged(object sender, EventArgs e)
        {
            if (CHK_SSL.Checked)
            {
                if ((int)UD_Port.Value == 25)
                    UD_Port.Value = 465;
            }
            else
            {
                if ((int)UD_Port.Value == 465)
                    UD_Port.Value = 25;
            }
        }
    }
}
