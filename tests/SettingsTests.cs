/*
 * Exercises the settings and support helpers one at a time: the INI reader and writer, the
 * per-user registry store and file association, the DAQ connection-setting string, language
 * fallback, version text, log4net file lookup, the background-work wrappers, the default database
 * session, service-start logging and two comparison rules. Temporary files, registry keys and log
 * repositories get GUID-based names and are removed in finally. The test thread's culture and a
 * shared logger's appender are restored there too. Waits on worker threads are capped by Bound.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using DevExpress.Xpo;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using QUADETOR.Communication;
using QUADETOR.Lib;
using QUADETOR.Remoting.Structures;
using QUADETOR.Types;
using Xunit;

namespace ENVIS.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// Upper limit on each wait for background work. A worker that hangs makes WaitOne or
        /// SpinUntil return false, so the test fails instead of blocking the run.
        /// </summary>
        static readonly TimeSpan Bound = TimeSpan.FromSeconds(10);

        [Fact]
        public void Tini_WritesSavesAndReadsBack()
        {
            // The path carries a 32-hex-digit GUID (format N), so parallel or repeated runs do not
            // share a file. The finally block deletes it even when an assert fails.
            string file = Path.Combine(Path.GetTempPath(), "envis-tini-" + Guid.NewGuid().ToString("N") + ".ini");
            try
            {
                TINI ini = new TINI(file);
                // Opening a path that does not exist yet gives an empty line list rather than an
                // error.
                Assert.Empty(ini.lines);
                ini.WriteString("Main", "Name", "ENVIS");
                ini.WriteInt("Main", "Port", 2101);
                ini.WriteBool("Other", "Port", true);
                ini.WriteColor("Main", "Back", Color.FromArgb(255, 10, 20, 30));
                // This is a second write to Main/Port, and the read-back expects 2102. So an
                // existing key is replaced in place, and Other/Port stays a separate entry.
                ini.WriteInt("Main", "Port", 2102);
                ini.Save();

                // A second instance sees only what Save put on disk, so these reads prove the
                // values survived the file round trip.
                TINI back = new TINI(file);
                Assert.Equal("ENVIS", back.ReadString("Main", "Name", null));
                Assert.Equal(2102, back.ReadInt("Main", "Port", 0));
                Assert.True(back.ReadBool("Other", "Port", false));
                // Colours are compared through ToArgb because Color equality also weighs how a
                // colour was created, not just its ARGB value.
                Assert.Equal(Color.FromArgb(255, 10, 20, 30).ToArgb(), back.ReadColor("Main", "Back", Color.Empty).ToArgb());
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void Tini_MissingOrBadValuesGiveDefaults()
        {
            // The file is never created or saved. Lines are filled in memory, so there is nothing
            // to delete.
            TINI ini = new TINI(Path.Combine(Path.GetTempPath(), "envis-none-" + Guid.NewGuid().ToString("N") + ".ini"));
            // Section A holds an empty value, a non-number and a three-part colour. Key Only
            // exists only under B, and section Last is the final line, with no entries.
            ini.lines.AddRange(new[] { "[A]", "Empty=", "Num=x12", "Col=1,2,3", "[B]", "Only=1", "[Last]" });

            // Each read in this group falls back to its default. An empty value counts as absent,
            // and text that does not parse as an int, bool or colour gives the default.
            Assert.Equal("d", ini.ReadString("A", "Empty", "d"));
            Assert.Equal(7, ini.ReadInt("A", "Num", 7));
            Assert.True(ini.ReadBool("A", "Num", true));
            Assert.Equal(Color.Red, ini.ReadColor("A", "Col", Color.Red));
            // Keys are looked up only inside their own section: Only is not found under A, while
            // under B it reads 1.
            Assert.Null(ini.ReadString("A", "Only", null));
            Assert.Equal(1, ini.ReadInt("B", "Only", 0));
            // A trailing empty section and an absent section both give the default.
            Assert.Null(ini.ReadString("Last", "Only", null));
            Assert.Null(ini.ReadString("Missing", "Only", null));
        }

        [Fact]
        public void RegEnvis_StoresValuesUnderItsKey()
        {
            // Each run works under a fresh subkey, and rootName is a value placed directly under
            // the base key. The finally block removes both.
            string key = @"Tests\" + Guid.NewGuid().ToString("N");
            string rootName = "Test" + Guid.NewGuid().ToString("N");
            try
            {
                // Every write reports success with true.
                Assert.True(RegENVIS.writeString(key, "S", "text"));
                Assert.True(RegENVIS.writeInt(key, "I", 42));
                Assert.True(RegENVIS.writeBytes(key, "B", new byte[] { 1, 2, 3 }));
                // The null element reads back as an empty string, as asserted below.
                string[] items = { "a", null, "c" };
                Assert.True(RegENVIS.writeStringArray(key, "M", items));
                // The two-argument form stores the value under the base key itself, which is why
                // cleanup removes it with an empty key path.
                Assert.True(RegENVIS.writeString(rootName, "root"));

                // The Read overload is picked by the type of the default value, hence the typed
                // null casts for byte[] and string[].
                Assert.Equal("text", RegENVIS.Read(key, "S", "d"));
                Assert.Equal(42, RegENVIS.Read(key, "I", 0));
                Assert.Equal(new byte[] { 1, 2, 3 }, RegENVIS.Read(key, "B", (byte[])null));
                Assert.Equal(new[] { "a", "", "c" }, RegENVIS.Read(key, "M", (string[])null));
                Assert.Equal("root", RegENVIS.Read(rootName, "d"));
                // A Read given only a name returns the value without needing a default. Once the
                // value is removed, it returns null.
                Assert.Equal("root", RegENVIS.Read(rootName));

                string[] names;
                object[] values;
                // All four values written under the key come back, with the int boxed in values at
                // the same index as its name in names.
                Assert.True(RegENVIS.ReadAllValuesFromKey(key, out names, out values));
                Assert.Equal(4, names.Length);
                Assert.Equal(42, values[Array.IndexOf(names, "I")]);

                Assert.True(RegENVIS.RemoveValue(key, "S"));
                // After RemoveValue the read falls back to its default.
                Assert.Equal("d", RegENVIS.Read(key, "S", "d"));
            }
            finally
            {
                RegENVIS.RemoveValue("", rootName);
                RegENVIS.RemoveKey(key);
            }
            // This check runs after finally and confirms that the cleanup removed the root-level
            // value.
            Assert.Null(RegENVIS.Read(rootName));
        }

        [Fact]
        public void RegEnvis_OtherKindsAndMissingKeysGiveDefaults()
        {
            string key = @"Tests\" + Guid.NewGuid().ToString("N");
            try
            {
                // Return values are not checked here. The test is about how reads treat a value
                // stored as a different kind.
                RegENVIS.writeString(key, "S", "5");
                RegENVIS.writeString(key, "Null", null);
                // The string "5" is not converted: an int read gives its default, and a
                // string-array read gives null.
                Assert.Equal(-1, RegENVIS.Read(key, "S", -1));
                Assert.Null(RegENVIS.Read(key, "S", (string[])null));
                // Writing a null string stores an empty value, so the read returns "" rather than
                // the default.
                Assert.Equal("", RegENVIS.Read(key, "Null", "d"));
            }
            finally
            {
                // Removing an existing key returns true. The second attempt below returns false
                // because the key is already gone.
                Assert.True(RegENVIS.RemoveKey(key));
            }
            Assert.False(RegENVIS.RemoveKey(key));
            Assert.Equal("d", RegENVIS.Read(key, "S", "d"));
            string[] names;
            object[] values;
            // For a key that does not exist, ReadAllValuesFromKey still returns true but leaves
            // names null. A caller therefore needs the null check, not just the flag.
            Assert.True(RegENVIS.ReadAllValuesFromKey(key, out names, out values));
            Assert.Null(names);
        }

        [Fact]
        public void Association_RegistersTheOpenCommand()
        {
            // Eight GUID digits give an extension unique to this run, and the ProgID is derived
            // from it. Both class keys are deleted in finally.
            string ext = ".envistest" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string progId = "ENVIS.Test" + ext;
            try
            {
                Assert.True(Association.AssociateApplication(ext, progId, "ENVIS data", "envis.ico", "/opt/envis/envis"));
                // The stored open command is the executable path followed by a quoted %1
                // placeholder, which the Windows shell replaces with the opened file's path.
                Assert.Equal("/opt/envis/envis \"%1\"", Association.GetAssociatedApplication(ext));
                // An extension with no registration yields null.
                Assert.Null(Association.GetAssociatedApplication(ext + "x"));
            }
            finally
            {
                // Registrations live under the current user's Software\Classes. Passing false lets
                // cleanup succeed when a key was never created.
                Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\Classes\" + ext, false);
                Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\Classes\" + progId, false);
            }
        }

        [Fact]
        public void DaqConnectionSetting_SettingsStringAndRecentDevices()
        {
            DAQConnectionSetting s = new DAQConnectionSetting();
            s.ReceiveTimeout = 5000;
            s.ModbusType = 2;
            s.AddUrl(new DeviceUrl("com://COM3:9600/7"));
            s.AddUrl(new DeviceUrl("tcp://127.0.0.1:2102/5"));
            // AddUrl(null) is skipped; only two URLs come back below.
            s.AddUrl(null);

            DAQConnectionSetting back = new DAQConnectionSetting();
            // SettingToString and StringToSetting carry the numeric fields and the recent-URL list
            // into a fresh instance.
            back.StringToSetting(s.SettingToString());
            Assert.Equal(5000, back.ReceiveTimeout);
            Assert.Equal(2, back.ModbusType);

            string[] urls = back.GetLastUrls();
            Assert.Equal(2, urls.Length);
            // Lip, Lport and Ldadr describe the last URL added, the TCP one: its host, port 2102
            // and the address 5 from its path. Ltc reads 0 for that URL.
            Assert.Equal(0, back.Ltc);
            Assert.Equal("127.0.0.1", back.Lip);
            Assert.Equal(2102, back.Lport);
            Assert.Equal(5, back.Ldadr);
        }

        [Fact]
        public void DaqConnectionSetting_MalformedStringKeepsWhatParsed()
        {
            DAQConnectionSetting s = new DAQConnectionSetting();
            // Fields are split at '|'. 3000 and 4000 parse, but the third field "x" does not. The
            // first two stay set, while RecInMesgMA and LastDeviceUrls keep their initial values.
            s.StringToSetting("3000|4000|x|1|1|1|1!ignored");
            Assert.Equal(3000, s.ConnectionTimeout);
            Assert.Equal(4000, s.ReceiveTimeout);
            Assert.Equal(0, s.RecInMesgMA);
            Assert.Equal("", s.LastDeviceUrls);
        }

        [Fact]
        public void SystemInfo_SupportedLanguages()
        {
            // The test thread's UI culture is saved and restored in finally, so later tests on
            // this thread see the culture it had before.
            CultureInfo old = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("cs-CZ");
                // A supported name is returned unchanged. An unsupported name, or null, falls back
                // to the current UI culture when that culture is itself supported.
                Assert.Equal("de-AT", SystemInfo.GetSupportedLanguage("de-AT"));
                Assert.Equal("cs-CZ", SystemInfo.GetSupportedLanguage("ja-JP"));
                Assert.Equal("cs-CZ", SystemInfo.GetSupportedLanguage(null));
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("ja-JP");
                // When the UI culture is also unsupported, the fallback is en-GB; this holds for
                // an empty name and an unparsable one too.
                Assert.Equal("en-GB", SystemInfo.GetSupportedLanguage(""));
                Assert.Equal("en-GB", SystemInfo.GetSupportedLanguage("not a culture!"));
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = old;
            }
        }

        [Fact]
        public void VersionInformation_FullVersionInfo()
        {
            // The whole text is compared, so any change in the version numbers makes this
            // assertion fail.
            Assert.Equal("QUADETOR-Lib rev. 1.1.0.0 (1.1.0.5028) R", VersionInformation.FullVersionInfo);
        }

        [Fact]
        public void Log_RollingFileNameOfTheRootAppender()
        {
            // A repository with its own GUID name keeps this configuration away from the default
            // log4net repository and from other tests.
            string repo = "envis-tests-" + Guid.NewGuid().ToString("N");
            string file = Path.Combine(Path.GetTempPath(), repo + ".log");
            LogManager.CreateRepository(repo);
            // Before any appender is configured, the lookup returns null.
            Assert.Null(QUADETOR.Lib.log.GetLogRollingFileName(LogManager.GetLogger(repo, "ENVIS.Daq")));

            RollingFileAppender appender = new RollingFileAppender();
            appender.File = file;
            appender.Layout = new SimpleLayout();
            appender.ActivateOptions();
            // BasicConfigurator attaches the appender to the repository's root logger. ENVIS.Daq
            // has no appender of its own, so the lookup has to walk up through its ancestors to
            // reach it.
            BasicConfigurator.Configure(LogManager.GetRepository(repo), appender);
            try
            {
                Assert.Equal(file, QUADETOR.Lib.log.GetLogRollingFileName(LogManager.GetLogger(repo, "ENVIS.Daq")));
                // A logger between ("ENVIS", as LogSetting.SetLog makes it) has no appender of its own.
                LogManager.GetLogger(repo, "ENVIS");
                Assert.Equal(file, QUADETOR.Lib.log.GetLogRollingFileName(LogManager.GetLogger(repo, "ENVIS.Daq")));
                // A null logger gives null rather than throwing.
                Assert.Null(QUADETOR.Lib.log.GetLogRollingFileName(null));
            }
            finally
            {
                // Shutdown closes the appender and its file, so File.Delete can remove the file.
                LogManager.GetRepository(repo).Shutdown();
                File.Delete(file);
            }
        }

        [Fact]
        public void AsyncOperation_RunsWorkInTheGivenCulture()
        {
            QUADETOR.Lib.AsyncOperation op = new QUADETOR.Lib.AsyncOperation();
            // Lang names the culture applied to the worker thread's UI culture before the work
            // delegate runs. The delegate records that culture in res2.
            op.Lang = "cs-CZ";
            AsyncParams param = new AsyncParams();
            // tag1 carries the boxed input. The work writes its results back into the same
            // AsyncParams, which the test reads after completion.
            param.tag1 = 20;
            ManualResetEvent done = new ManualResetEvent(false);
            int progress = -1;
            op.DoWork(
                delegate (object sender, DoWorkEventArgs e)
                {
                    AsyncParams p = (AsyncParams)e.Argument;
                    p.res1 = (int)p.tag1 + 1;
                    p.res2 = Thread.CurrentThread.CurrentUICulture.Name;
                    ((BackgroundWorker)sender).ReportProgress(50);
                },
                delegate (object sender, ProgressChangedEventArgs e) { progress = e.ProgressPercentage; },
                delegate (object sender, RunWorkerCompletedEventArgs e) { done.Set(); },
                param);

            // The completed handler signals done, and the result fields are read only after that.
            Assert.True(done.WaitOne(Bound));
            Assert.Equal(21, param.res1);
            Assert.Equal("cs-CZ", param.res2);
            // DoWork leaves the underlying BackgroundWorker, bw, able to be cancelled.
            Assert.True(op.bw.WorkerSupportsCancellation);
            // Progress is delivered asynchronously and may arrive after the completion handler has
            // run, so the test spins for it instead of asserting at once.
            SpinWait.SpinUntil(() => progress == 50, Bound);
            Assert.Equal(50, progress);

            // An unknown culture name is ignored and the work still runs.
            op.Lang = "not a culture!";
            done.Reset();
            // A null progress handler is accepted.
            op.DoWork(delegate (object sender, DoWorkEventArgs e) { ((AsyncParams)e.Argument).res3 = true; }, null,
                delegate (object sender, RunWorkerCompletedEventArgs e) { done.Set(); }, param);
            Assert.True(done.WaitOne(Bound));
            Assert.Equal(true, param.res3);
        }

        [Fact]
        public void ThreadManager_TracksWorkersAndRelaysResults()
        {
            ThreadManager tm = new ThreadManager();
            // Lang sets each worker thread's UI culture. The work reports that culture back as the
            // progress user state.
            tm.Lang = "de-DE";
            ManualResetEvent release = new ManualResetEvent(false);
            ManualResetEvent done = new ManualResetEvent(false);
            object completed = null;
            object reported = null;
            // The manager raises ReportProgress with the user state as sender, and
            // ReportWorkCompleted with the result as sender, which is why both handlers keep
            // sender.
            tm.ReportProgress += delegate (object sender, EventArgs e) { reported = sender; };
            tm.ReportWorkCompleted += delegate (object sender, EventArgs e) { completed = sender; done.Set(); };

            BackgroundWorker bw = new BackgroundWorker();
            bw.WorkerReportsProgress = true;
            // AddThread runs the delegate on the worker with the given argument. The release event
            // holds the worker inside the work so that ThreadIsRunning can be seen as true.
            tm.AddThread(bw, delegate (object sender, DoWorkEventArgs e)
            {
                ((BackgroundWorker)sender).ReportProgress(1, Thread.CurrentThread.CurrentUICulture.Name);
                release.WaitOne(Bound);
            }, "argument");

            Assert.True(tm.ThreadIsRunning());
            release.Set();
            Assert.True(done.WaitOne(Bound));
            // The result defaults to the argument when the work sets none.
            Assert.Equal("argument", completed);
            SpinWait.SpinUntil(() => reported != null, Bound);
            Assert.Equal("de-DE", reported);
            // The running flag may clear only after the completed event has fired, so the test
            // waits for it.
            SpinWait.SpinUntil(() => !tm.ThreadIsRunning(), Bound);
            Assert.False(tm.ThreadIsRunning());
        }

        [Fact]
        public void DbInitialization_DefaultSessionOnTheNullStore()
        {
            Session before = XpoDefault.Session;
            // DefaultSessionInit returns true and installs a new default session whose data layer
            // sits on NullDataStore.
            Assert.True(DbInitialization.DefaultSessionInit());
            Assert.NotNull(XpoDefault.Session);
            Assert.NotSame(before, XpoDefault.Session);
            Assert.IsType<DbInitialization.NullDataStore>(XpoDefault.DataLayer.DataStore);

            DbInitialization.NullDataStore store = new DbInitialization.NullDataStore();
            // NullDataStore answers these calls without any data: the schema reports as existing,
            // a select returns null, and a modify returns a single identity entry.
            Assert.Equal(DevExpress.Xpo.DB.UpdateSchemaResult.SchemaExists, store.UpdateSchema(false));
            Assert.Null(store.SelectData());
            Assert.Single(store.ModifyData().Identities);
        }

        [Fact]
        public void SmoHelper_StartServerNamesTheInstanceService()
        {
            // No SQL Server (nor service manager) here: the service that StartServer addresses shows in its log.
            Logger logger = (Logger)QUADETOR.SMO.SmoHelper.log.Logger;
            // The repository's Configured flag and the added MemoryAppender are both undone in
            // finally, so the shared class logger goes back to its earlier state.
            bool configured = logger.Repository.Configured;
            MemoryAppender mem = new MemoryAppender();
            logger.AddAppender(mem);
            logger.Repository.Configured = true;
            try
            {
                // With no server reachable, each call logs a failure naming the service it tried.
                // A bare host name gives the default-instance service, and host\ENVIS gives the
                // instance-prefixed service.
                QUADETOR.SMO.SmoHelper.StartServer("envis-nohost");
                QUADETOR.SMO.SmoHelper.StartServer(@"envis-nohost\ENVIS");
                Assert.Equal(new[] { "Can't start SQLServer:MSSQLSERVER", "Can't start SQLServer:MSSQL$ENVIS" },
                    mem.GetEvents().Select(e => e.RenderedMessage));
            }
            finally
            {
                logger.RemoveAppender(mem);
                logger.Repository.Configured = configured;
            }
        }

        [Fact]
        public void Alarms_IsDigitalAgreesWithAlarmsTypesForEveryType()
        {
            // Every enum value is checked, so a new alarm type has to be classified the same way
            // by the static helper and by the instance property.
            foreach (AlarmsTypes.AlarmTypes type in Enum.GetValues(typeof(AlarmsTypes.AlarmTypes)))
                Assert.True(AlarmsTypes.IsDigital(type) == new Alarms { AlarmType = type }.isDigital, type.ToString());
        }

        [Fact]
        public void ReportSetting_SortDescendingTimePutsNewestFirst()
        {
            DateTime day = new DateTime(2021, 3, 4);
            var results = new System.Collections.Generic.List<Result>();
            // Hours 10, 9 and 11 on one day; the comparison sorts them to 11, 10, 9, latest first.
            foreach (int hour in new[] { 10, 9, 11 })
                results.Add(new Result { Time = day.AddHours(hour) });
            results.Sort(new ReportSetting().SortDescendingTime);
            Assert.Equal(new[] { 11, 10, 9 }, results.ConvertAll(r => r.Time.Hour));
        }
    }
}
