/*
 * Drives the application settings dialog end to end against a ServiceStandIn that listens on a
 * free loopback port and saves its state to a per-test temporary XML file. Each test opens
 * FRM_ApplicationSetup on a chosen tab and waits until the drive list has arrived, then sets
 * private controls through reflection. Clicking OK collects the texts of any message boxes it
 * raises. The results are read back from the registry, the thread's UI culture, log4net, the saved
 * service state or a reopened dialog. Shared state such as the language, the UI culture and logger
 * levels is saved on construction and restored in Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using Client;
using Client.Resources;
using QUADETOR.Lib;
using QUADETOR.Remoting.Message;
using QUADETOR.Remoting.Structures;
using log4net.Core;
using Xunit;

namespace ENVIS.Tests
{
    /// <summary>
    /// The settings dialog as the main window opens it, against the service stand-in on a free
    /// loopback port (registry ServicePort, read when the main window is made).
    /// </summary>
    public class SettingsDialogTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own file. The file
        /// appears only after the service has stored something, which the wrong-input theory relies
        /// on.
        /// </summary>
        private readonly string statePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
        private readonly ServiceStandIn service;
        private readonly Devices_Form main;
        // OK stores the language and sets the thread's UI culture; both are put back after each test.
        private readonly string oldLanguage = RegENVIS.Read("Language", null);
        private readonly System.Globalization.CultureInfo oldCulture = Thread.CurrentThread.CurrentUICulture;

        public SettingsDialogTests()
        {
            // Set before the main window and dialog are made, so both start in en-GB; Open passes
            // this culture's name to the dialog.
            Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en-GB");
            service = new ServiceStandIn(statePath);
            main = service.Main;
        }

        public void Dispose()
        {
            // The service is stopped before its state file is deleted.
            service.Dispose();
            File.Delete(statePath);
            Thread.CurrentThread.CurrentUICulture = oldCulture;
            if (oldLanguage != null)
                RegENVIS.writeString("Language", oldLanguage);
            else
                RegENVIS.RemoveValue(null, "Language");
        }

        private FRM_ApplicationSetup Open(int tab = 0)
        {
            // The tab index picks the opening page; the tests use 1 for mail, 2 for logging and 3
            // for drives.
            FRM_ApplicationSetup setup = new FRM_ApplicationSetup(null, Thread.CurrentThread.CurrentUICulture.Name, main, tab);
            setup.Show();
            // GETDRIVESINFO goes after GETMAILNTF, so both replies are in once the drive list is (a machine
            // may have no fixed drive to show).
            WaitFor(() => setup._DriveSetting != null);
            return setup;
        }

        private static T Get<T>(object o, string field)
        {
            // Reads a private instance field declared on the object's runtime type, which is how
            // these tests reach the dialog's controls.
            return (T)o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        private static void WaitFor(Func<bool> done)
        {
            // Fails the test when the condition is still false after the default ten seconds.
            Assert.True(Ui.WaitFor(done));
        }

        /// <summary>Clicks OK and answers the message boxes it shows (Ui.ClickAnswering); their texts are returned.</summary>
        private static List<string> ClickOK(FRM_ApplicationSetup setup)
        {
            // An empty result means OK raised no message box.
            return Ui.ClickAnswering(Get<Button>(setup, "BTN_OK").PerformClick);
        }

        /// <summary>What the service keeps, once the SETDRIVESINFO that OK sends last has been stored.</summary>
        private EnvisService.State ServiceState()
        {
            WaitFor(() => File.Exists(statePath));
            // The file exists after the first store; the pause lets the later write finish before
            // the file is read.
            Thread.Sleep(200);
            using (FileStream f = File.OpenRead(statePath))
                return (EnvisService.State)new XmlSerializer(typeof(EnvisService.State)).Deserialize(f);
        }

        [Fact]
        public void ChangedLanguageIsStoredAppliedAndRestartIsOffered()
        {
            using (FRM_ApplicationSetup setup = Open())
            {
                DevExpress.XtraEditors.ComboBoxEdit list = Get<DevExpress.XtraEditors.ComboBoxEdit>(setup, "CB_Lng");
                Assert.Equal(SystemInfo.SupportedLanguage.Length, list.Properties.Items.Count);
                Assert.Equal(0, list.SelectedIndex);
                // Picking another language makes OK offer a restart, close with Retry, store the
                // name and switch the UI culture, all of which Dispose undoes.
                list.SelectedIndex = Array.IndexOf(SystemInfo.SupportedLanguage, "de-DE");

                Assert.Equal(new[] { Translation.SomeChangesRequireApplicationRestart }, ClickOK(setup));
                Assert.Equal(DialogResult.Retry, setup.DialogResult);
                Assert.Equal("de-DE", RegENVIS.Read("Language", null));
                Assert.Equal("de-DE", Thread.CurrentThread.CurrentUICulture.Name);
            }
        }

        [Fact]
        public void SelectedLoggerShowsItsLevelAndOKSavesAndAppliesIt()
        {
            string key = @"LOG\ENVIS.Online.Client";
            string old = RegENVIS.Read(key, "Level", (string)null);
            try
            {
                // Starts from a known INFO level, so the level shown proves that list index 3 is
                // this logger.
                RegENVIS.writeString(key, "Level", "INFO");
                using (FRM_ApplicationSetup setup = Open(2))
                {
                    DevExpress.XtraEditors.RadioGroup levels = Get<DevExpress.XtraEditors.RadioGroup>(setup, "RG_levels");
                    Get<ListBox>(setup, "LB_Logs").SelectedIndex = 3;
                    Assert.True(levels.Visible);
                    Assert.Equal(Level.Info, levels.EditValue);

                    levels.EditValue = Level.Debug;
                    Assert.Empty(ClickOK(setup));
                    Assert.Equal("DEBUG", RegENVIS.Read(key, "Level", (string)null));
                    // A different logger is expected to read ERROR afterwards, so only the
                    // selected one takes the new level.
                    Assert.Equal("ERROR", RegENVIS.Read(@"LOG\ENVIS.Daq", "Level", (string)null));
                    Assert.Equal(Level.Debug, ((log4net.Repository.Hierarchy.Logger)log4net.LogManager.GetLogger("ENVIS.Online.Client").Logger).Level);
                }
            }
            finally
            {
                // The old level is written back, or ERROR if there was none.
                RegENVIS.writeString(key, "Level", old ?? "ERROR");
            }
        }

        [Fact]
        public void MailSettingsGoToTheServiceAndShowWhenReopened()
        {
            // the receivers that the service holds are kept, as the dialog has no field for them
            Msg set = new Msg();
            set.hd.Req = "SETMAILNTF";
            set.bd.MailStruct = new MailStruct { receiver = new List<string> { "alarm@example.com" } };
            // The receivers are set directly on the service before the dialog opens.
            service.Service.Answer(set);
            using (FRM_ApplicationSetup setup = Open(1))
            {
                Get<TextBox>(setup, "TXB_sender").Text = "envis@example.com";
                Get<TextBox>(setup, "SMTPTxb").Text = "smtp.example.com";
                Get<DevExpress.XtraEditors.SpinEdit>(setup, "UD_Port").Value = 587;
                Get<TextBox>(setup, "UserTxb").Text = "user";
                Get<TextBox>(setup, "PassTxb").Text = "secret";
                Assert.Empty(ClickOK(setup));
            }
            using (FRM_ApplicationSetup setup = Open(1))
            {
                Assert.Equal("envis@example.com", Get<TextBox>(setup, "TXB_sender").Text);
                Assert.Equal("smtp.example.com", Get<TextBox>(setup, "SMTPTxb").Text);
                Assert.Equal(587, Get<DevExpress.XtraEditors.SpinEdit>(setup, "UD_Port").Value);
                Assert.Equal("user", Get<TextBox>(setup, "UserTxb").Text);
                Assert.Equal("secret", Get<TextBox>(setup, "PassTxb").Text);
            }
            // The receivers survive OK because the dialog sends only the fields it has.
            Assert.Equal(new[] { "alarm@example.com" }, ServiceState().MailStruct.receiver);
        }

        [Theory]
        [InlineData("envis.example.com", "smtp.example.com", "WrongMailFormat")]
        [InlineData("envis@example.com", "no smtp host", "WrongSMTPFormat")]
        [InlineData("x", "smtp.example.com", "WrongMailFormat")]
        [InlineData("envis@example.com", "my smtp server!x.com", "WrongSMTPFormat")]
        public void WrongSenderOrSmtpShowsItsMessageAndSendsNothing(string sender, string smtp, string message)
        {
            using (FRM_ApplicationSetup setup = Open(1))
            {
                Get<TextBox>(setup, "TXB_sender").Text = sender;
                Get<TextBox>(setup, "SMTPTxb").Text = smtp;
                // Only the first bad field's message is expected, and exactly once.
                Assert.Equal(new[] { Translation.ResourceManager.GetString(message) }, ClickOK(setup));
                // the dialog stays open, so that the user can set it right
                Assert.NotEqual(DialogResult.OK, setup.DialogResult);
            }
            // No state file means nothing reached the service.
            Assert.False(File.Exists(statePath));
        }

        // The alarm loop panel's Alarm settings button opens the dialog on its mail notification tab.
        [Fact]
        public void AlarmSettingsButtonOpensTheMailTab()
        {
            int tab = -1;
            // The button shows the dialog modally, so PerformClick returns only once the dialog
            // closes; the timer ticks inside that modal loop to record the tab and close the
            // dialog. tab stays −1 if no dialog opened.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += delegate
            {
                foreach (FRM_ApplicationSetup setup in Application.OpenForms.OfType<FRM_ApplicationSetup>().ToList())
                {
                    tab = Get<DevExpress.XtraTab.XtraTabControl>(setup, "xtraTabControl1").SelectedTabPageIndex;
                    setup.Close();
                }
            };
            timer.Start();
            // Switches to the alarm panel first so its settings button can be clicked.
            main.operationsPanel.TS_BTN_Alarms.PerformClick();
            main.alarmLoopPanel.BTN_AlarmSetting.PerformClick();
            timer.Dispose();
            Assert.Equal(1, tab);
        }

        [Fact]
        public void DrivesAndLimitAreListedAndOKSendsTheLimit()
        {
            using (FRM_ApplicationSetup setup = Open())
            {
                // The user turns to the tab after the drives came in.
                Get<DevExpress.XtraTab.XtraTabControl>(setup, "xtraTabControl1").SelectedTabPageIndex = 3;
                // Lets the newly selected page create and lay out its drive controls.
                Application.DoEvents();
                Control drives = Get<Control>(setup, "xtraScrollableControl1");
                // One control per fixed drive that is ready.
                Assert.Equal(DriveInfo.GetDrives().Count(d => d.DriveType == DriveType.Fixed && d.IsReady), drives.Controls.Count);
                foreach (Control drive in drives.Controls)
                    Assert.Matches("^[0-9.,]+ " + Translation.FreeOf + " [0-9.,]+ GB$", drive.Controls[1].Text);
                DevExpress.XtraEditors.SpinEdit limit = Get<DevExpress.XtraEditors.SpinEdit>(setup, "spinEdit1");
                // The limit is expected to start at 100 for a fresh service.
                Assert.Equal(100, limit.Value);
                limit.Value = 2000;
                Assert.Empty(ClickOK(setup));
            }
            // The limit is stored by the service and shown again when the dialog is reopened.
            Assert.Equal(2000, ServiceState().DriveSpaceLimit);
            using (FRM_ApplicationSetup setup = Open(3))
                Assert.Equal(2000, Get<DevExpress.XtraEditors.SpinEdit>(setup, "spinEdit1").Value);
        }
    }
}
