using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using QUADETOR.Lib;
using QUADETOR.Remoting.Message;
using QUADETOR.Remoting.Structures;
using Client.Panels;
using Client.Resources;

namespace Client
{
    /// <summary>
    /// Main window: a menu that opens the settings, licence and data export dialogs, the operations
    /// panel, and the service connection (queues) whose replies go to the open dialog.
    /// </summary>
    public class Devices_Form : Form
    {
        public string AppName = "ENVIS";
        /// <summary>
        /// Connection to the ENVIS service; its address is the registry value ServiceAddress (this
        /// machine by default) and ServicePort.
        /// </summary>
        public Queues queues;
        public OperationsPanel operationsPanel;
        private MenuStrip menu;
        /// <summary>
        /// Alarm loop of the device chosen in alarmDevices (the service's device list); it takes the
        /// operations panel's place from its Alarms button until its Back button.
        /// </summary>
        public AddAlarmLoopPanel alarmLoopPanel;
        private ComboBox alarmDevices;

        public Devices_Form()
        {
            Text = AppName;
            Size = new Size(900, 600);
            operationsPanel = new OperationsPanel();
            operationsPanel.Dock = DockStyle.Fill;
            Controls.Add(operationsPanel);
            alarmLoopPanel = new AddAlarmLoopPanel();
            alarmLoopPanel.Dock = DockStyle.Fill;
            alarmLoopPanel.Visible = false;
            Controls.Add(alarmLoopPanel);
            alarmDevices = new ComboBox();
            alarmDevices.Dock = DockStyle.Top;
            alarmDevices.DropDownStyle = ComboBoxStyle.DropDownList;
            alarmDevices.Visible = false;
            alarmDevices.SelectedIndexChanged += AlarmDevice_Changed;
            Controls.Add(alarmDevices);
            operationsPanel.TS_BTN_Alarms.Click += (s, e) => ShowAlarms(true);
            alarmLoopPanel.BTN_back.Click += (s, e) => ShowAlarms(false);
            alarmLoopPanel.BTN_Set.Click += AlarmSet_Click;
            alarmLoopPanel.BTN_AlarmSetting.Click += Settings_Click;
            // While the panel is read-only its timer asks every second for the loop's state, which
            // FillPanel shows with the countdown to the next check.
            alarmLoopPanel.timer1.Tick += (s, e) => RequestAlarms();
            menu = new MenuStrip();
            menu.Items.Add(Translation.Configuration, null, Settings_Click);
            menu.Items.Add(Translation.PurchLic, null, License_Click);
            menu.Items.Add(Translation.DataExport, null, DBExport_Click);
            Controls.Add(menu);
            MainMenuStrip = menu;
            queues = new Queues(RegENVIS.Read("ServiceAddress", "127.0.0.1"), RegENVIS.Read("ServicePort", 9631));
            queues.Received += Route;
        }

        /// <summary>
        /// The Configuration menu opens the settings on their first tab, the alarm loop's Alarm settings
        /// button on the mail notification tab (1) that the loop's e-mail alerts use.
        /// </summary>
        private void Settings_Click(object sender, EventArgs e)
        {
            using (FRM_ApplicationSetup setup = new FRM_ApplicationSetup(null, Thread.CurrentThread.CurrentUICulture.Name, this, sender == alarmLoopPanel.BTN_AlarmSetting ? 1 : 0))
            {
                if (setup.ShowDialog(this) == DialogResult.Retry)
                {
                    // Application.Restart does not work under Mono: the program starts itself again and ends.
                    Process.Start(new ProcessStartInfo(Application.ExecutablePath) { UseShellExecute = false });
                    Application.Exit();
                }
            }
        }

        private void License_Click(object sender, EventArgs e)
        {
            using (License_Form license = new License_Form())
            {
                license.BTN_loadlcsfile.Click += delegate { LoadLicenseFile(license); };
                queues.Send("GETLICENSE");
                license.ShowDialog(this);
            }
        }

        /// <summary>
        /// Offers a licence file to the service (LOADLICENSE); its reply says whether it was taken.
        /// </summary>
        private void LoadLicenseFile(License_Form license)
        {
            license.OFD_openlicfile.Filter = "License file|*.*";
            license.OFD_openlicfile.FileName = "";
            if (license.OFD_openlicfile.ShowDialog() == DialogResult.OK)
            {
                MsgBody body = new MsgBody();
                body.LicenseFile = File.ReadAllBytes(license.OFD_openlicfile.FileName);
                queues.Send("LOADLICENSE", body);
            }
        }

        private void DBExport_Click(object sender, EventArgs e)
        {
            using (FRM_DBExport export = new FRM_DBExport(this))
                export.ShowDialog(this);
        }

        private void ShowAlarms(bool show)
        {
            operationsPanel.Visible = !show;
            alarmLoopPanel.Visible = alarmDevices.Visible = show;
            if (show)
                queues.Send("GETDEVICES");
        }

        private void AlarmDevice_Changed(object sender, EventArgs e)
        {
            AvailableDevice dev = alarmDevices.SelectedItem as AvailableDevice;
            alarmLoopPanel.SetAvailableAlarms(dev == null ? null : dev.Identify);
            RequestAlarms();
        }

        private void RequestAlarms()
        {
            AvailableDevice dev = alarmDevices.SelectedItem as AvailableDevice;
            if (dev != null && alarmLoopPanel.Visible)
                queues.Send("GETALARMS", new MsgBody { AlarmsStruct = new AlarmsStruct { DevUrl = dev.DeviceUrl } });
        }

        private void AlarmSet_Click(object sender, EventArgs e)
        {
            AvailableDevice dev = alarmDevices.SelectedItem as AvailableDevice;
            AlarmsStruct alarms = alarmLoopPanel.Generate();
            if (dev != null && alarms != null)
            {
                alarms.DevUrl = dev.DeviceUrl;
                queues.Send("SETALARMS", new MsgBody { AlarmsStruct = alarms });
            }
        }

        /// <summary>
        /// Hands a reply of the service to the open dialog or panel that asked for it, on the UI thread.
        /// </summary>
        private void Route(Msg Mes)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<Msg>(Route), Mes);
                return;
            }
            FRM_ApplicationSetup setup = Application.OpenForms.OfType<FRM_ApplicationSetup>().FirstOrDefault();
            switch (Mes.hd.Req)
            {
                case "GETMAILNTF":
                    if (setup != null)
                        setup.MailConfig = Mes.bd.MailStruct;
                    break;
                case "GETDRIVESINFO":
                    if (setup != null)
                        setup.DriveSetting = Mes.bd.DrivesInfo;
                    break;
                case "GETDEVICES":
                    alarmDevices.Items.Clear();
                    alarmDevices.Items.AddRange(Mes.bd.AvailableDevices.ToArray());
                    if (alarmDevices.Items.Count > 0)
                        alarmDevices.SelectedIndex = 0;
                    else
                        alarmLoopPanel.SetAvailableAlarms(null);
                    break;
                case "GETALARMS":
                case "SETALARMS":
                    AvailableDevice dev = alarmDevices.SelectedItem as AvailableDevice;
                    if (dev != null && !alarmLoopPanel.inEditMode && Mes.bd.AlarmsStruct.DevUrl.UrlString == dev.DeviceUrl.UrlString)
                        alarmLoopPanel.FillPanel(Mes);
                    break;
                case "GETDBEXPORT":
                case "SETDBEXPORT":
                    FRM_DBExport export = Application.OpenForms.OfType<FRM_DBExport>().FirstOrDefault();
                    if (export != null)
                        export.PNL_DBExport.Setting = Mes.bd.DBExport;
                    break;
                case "GETLICENSE":
                    foreach (License_Form license in Application.OpenForms.OfType<License_Form>())
                    {
                        license.SetMacList(Mes.bd.MACs);
                        license.AddServiceVersion(Mes.bd.ServiceVersion);
                        license.SetLicensedList(Mes.bd.LicensedDevices);
                        license.SetUsedList(Mes.bd.UsedDevices);
                    }
                    break;
                case "LOADLICENSE":
                    foreach (License_Form license in Application.OpenForms.OfType<License_Form>())
                    {
                        if (Mes.bd.LicenseLoaded)
                            queues.Send("GETLICENSE");
                        else
                            license.SetErrorLabel(Translation.LicsNotLoad);
                    }
                    break;
            }
        }
    }
}
