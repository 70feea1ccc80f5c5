/*
 * Holds the settings and results of one archive download job and turns its outcome into log and
 * report text. DownloadManager collects the download type, destination, archive numbers and time
 * or record ranges, checks them in Test, and logs a start header in LogStart; when its
 * BackgroundWorker completes, LogEnd logs the summary. LogStart creates the DownloadRepport that
 * LogEnd and OnReportEvent read, so it has to run first. DownloadRequest.DownloadData fetches one
 * archive range from the device in repeated requests, moving the start address forward until
 * enough records arrive, the user stops, or retries run out. The smaller classes decode device
 * error bits, pick stored structures by type and name device families.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.SqlClient;

using types = QUADETOR.Types;
using QUADETOR.Structures;
using QUADETOR.Structures.SMP;

using DevExpress.Xpo;
using log4net;

namespace QUADETOR.Lib
{
    /// <summary>
    /// Setup state for one download; callers fill it through the constructors and the Typ_Set,
    /// Dest_Set and SetArcConfig methods, then call Test before starting the worker.
    /// </summary>
    public class DownloadManager
    {

        /// <summary>
        /// One logger shared by every instance; LogStart, LogEnd and their catch blocks write to
        /// it.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(typeof(DownloadManager));

        /*Navratova hodnota vraceneho helperu*/
        public enum EDownloadResul
        {
            /// <summary>
            /// Result is never initialised explicitly, so a new manager reports NotStarted until
            /// something assigns it.
            /// </summary>
            NotStarted = 0,
            Completed_OK = 1,
            StopedByUser = 2,
            /// <summary>
            /// Running is the only value bw_RunWorkerCompleted overwrites, turning it into BWQuit.
            /// </summary>
            Running = 3,
            NotConnected = 4,
            NotIdentified = 5,
            CannotConnectToDB = 6,
            ProblemWithFile = 7,
            BadSettings = 8,
            UndefinedError = 9,
            /// <summary>
            /// Set only when the worker finished while Result still said Running.
            /// </summary>
            BWQuit = 10
        };

        /// <summary>
        /// Handlers receive the manager's current downloadReport, which stays null until LogStart
        /// has run.
        /// </summary>
        public delegate void ReportEventHandler(DownloadRepport rep);
        public event ReportEventHandler ReportEvent;
        /// <summary>
        /// Raises ReportEvent only when at least one handler is attached; it passes the
        /// downloadReport field as it is at the moment of the call.
        /// </summary>
        public void OnReportEvent()
        {
            if (ReportEvent != null)
                ReportEvent(downloadReport);
        }

        /// <summary>
        /// Supplies the connected device, its address and the archive list that LogStart and
        /// DownloadRepport.CreateReport use for names.
        /// </summary>
        public DeviceManager devM;
        /// <summary>
        /// Sequence number taken from CreateIndexGlobal in either constructor, so managers can be
        /// told apart by creation order.
        /// </summary>
        public int CreateIndex;

        BackgroundWorker _bw;
        /// <summary>
        /// Assigning a non-null worker hooks its completion to bw_RunWorkerCompleted, so LogEnd
        /// runs when that worker finishes; assigning null only clears the field.
        /// </summary>
        public BackgroundWorker bw
        {
            get
            {
                return _bw;
            }
            set
            {
                _bw = value;
                if (value != null)
                {
                    _bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
                }
                
            }
        }
       
        /// <summary>
        /// Test has no case for AllData, so the default type passes validation without any range
        /// being set.
        /// </summary>
        public types.EZpusobStahovani TypStahovani = types.EZpusobStahovani.AllData;
        public types.EDestinationStahovani DestStahovani;

        /*Podmnozina archivu mer. stanic, tzv. typu archvivu*/
        public List<int> ArchiveNumbers;
        /// <summary>
        /// Holds the first archive number as a byte; the (byte) casts keep the low 8 bits in the
        /// default unchecked context, so 300 becomes 44.
        /// </summary>
        public byte Archive;


        /*Parametry potrebne pro stahovani podle casu*/
        public DateTime time1 = DateTime.MinValue;
        /// <summary>
        /// DateTime.MinValue marks an unset bound; Test rejects FromTime downloads while either
        /// time1 or time2 still holds it.
        /// </summary>
        public DateTime time2 = DateTime.MinValue;

        /*Destination byt Database nebo File*/
        public types.EFileType FilterIndex;
        /// <summary>
        /// Starts empty so that Test's IsNullOrEmpty check catches a File destination whose name
        /// was never set.
        /// </summary>
        public string FileName = "";
        /// <summary>
        /// Server and DB appear in the start log; User and Password are only stored here.
        /// </summary>
        public string Server;
        public string DB;
        public string User;
        public string Password;


        /*Parametry nutne stahovani dat z jedne stanice*/
        public SmpArcConfig arcConfig;

        /*Pokud chci stahovat zaznamy dle cisla zaznamu*/
        public int StartRec;
        /// <summary>
        /// StartRec and StopRec are written into the start header; Test does not check them.
        /// </summary>
        public int StopRec;
        /// <summary>
        /// Test requires RecInMsg and RecRepeat to be non-zero for FromRec downloads; negative
        /// values still pass.
        /// </summary>
        public int RecInMsg;
        public int RecRepeat;
        public bool AutoRecInMsg;

        public bool DisableRecordCompression = false;

        /*Objekt s ktery jsem spusten*/
        public object GUI;

        /*Parametr pro sledovani stavu stahovani, muzu prerusit stahovani*/
        public types.DownloadProgressSummary summary1, summary2;

        /*Kontroluje a prenasi ruzne udalosti*/
        public CommunicationControl cmControl = new CommunicationControl();

        /*Cas kdy se stahovani zacalo */
        public DateTime TimeOfStart = DateTime.Now;

        /*Prirazeni potrebnych struktur pro stahovani dat z AutoScanu*/
        QUADETOR.Structures.KM_GPRS.Autoscan_SMM_Data _ASCdata;
        /// <summary>
        /// The setter links the AutoScan data back to this manager through its dow field before
        /// storing it; null is stored without that step.
        /// </summary>
        public QUADETOR.Structures.KM_GPRS.Autoscan_SMM_Data ASCdata
        {
            get
            {
                return _ASCdata;
            }
            set
            {
                if (value != null)
                {
                    value.dow = this;
                }
                _ASCdata = value;
            }
        }

        /*DB*/
        public Session session = null;

        /*True pokud dochazelo k vypnuti stahovani pomoci predcasne ukonceni operace*/
        public bool Stop = false;

        /// <summary>
        /// LogStart resets this to false; while it stays false, LogEnd also passes FileName to
        /// CreateLogFile.
        /// </summary>
        public bool FunctionDownloadAllArchives = false;

        /*Parametry pro novy notebook*/
        public string MeasName = "DEFAULT";
        /// <summary>
        /// Stays "DEFAULT", like MeasName, until SetNewNotebook replaces both.
        /// </summary>
        public string Objekt = "DEFAULT";

        public object DownloadMaker;

        public object deviceInformation;
        public object deviceInformationSMY;
        public object deviceInformationSMM_ScanMode;

        /// <summary>
        /// Written by StopDownload and bw_RunWorkerCompleted here; the value appears in the end
        /// summary.
        /// </summary>
        public EDownloadResul Result;

        /// <summary>
        /// Static lock shared by all instances so that reading and incrementing CreateIndexGlobal
        /// happen as one step.
        /// </summary>
        static object MyLock = new object();
        public static int CreateIndexGlobal = 0;

        /// <summary>
        /// Single-archive form: ArchiveNumbers becomes a new list containing just this number.
        /// </summary>
        public DownloadManager(DeviceManager devM, BackgroundWorker bw, types.EZpusobStahovani TypStahovani, types.EDestinationStahovani DestStahovani, int Archive)
        {
            this.devM = devM;
            this.bw = bw;
            this.TypStahovani = TypStahovani;
            this.DestStahovani = DestStahovani;
            
            this.Archive = (byte) Archive;
            ArchiveNumbers = new List<int>();
            ArchiveNumbers.Add(Archive);
            // Under the lock two managers built at the same time still get different indexes: with
            // the counter at 4, this one takes 4 and leaves 5.
            lock (MyLock)
            {
                CreateIndex = CreateIndexGlobal;
                CreateIndexGlobal++;
            }
        }

        /// <summary>
        /// List form: the caller's list is kept by reference, so later changes to it show up here.
        /// </summary>
        public DownloadManager(DeviceManager devM, BackgroundWorker bw, types.EZpusobStahovani TypStahovani, types.EDestinationStahovani DestStahovani, List<int> ArchiveNumbers)
        {
            this.devM = devM;
            this.bw = bw;
            this.TypStahovani = TypStahovani;
            this.ArchiveNumbers = ArchiveNumbers;
            this.DestStahovani = DestStahovani;
            // A non-empty list sets Archive to its first entry; an empty list keeps Archive at 0
            // and ArchiveNumbers empty.
            if (ArchiveNumbers != null)
            {
                this.ArchiveNumbers = ArchiveNumbers;
                if (ArchiveNumbers.Count > 0)
                {
                    Archive = (byte)ArchiveNumbers[0];
                }
            }
            else
            {
                // A null list becomes a one-entry list holding archive 0.
                Archive = 0;
                this.ArchiveNumbers = new List<int>();
                this.ArchiveNumbers.Add((int)Archive);
            }            
            lock (MyLock)
            {
                CreateIndex = CreateIndexGlobal;
                CreateIndexGlobal++;
            }
        }

        /// <summary>
        /// Runs when the worker completes; any result already set, such as StopedByUser or
        /// Completed_OK, is kept, and LogEnd writes the summary.
        /// </summary>
        void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (Result == EDownloadResul.Running)
            {
                Result = EDownloadResul.BWQuit;
            }

            LogEnd();
        }

        /*Vyhodnotit co je nastaveno za verze zaznamu*/
        public void Typ_Set(DateTime time1, DateTime time2)
        {
            // Only stores the bounds; the download type is not changed, and Test looks at them
            // only when the type is FromTime.
            this.time1 = time1;
            this.time2 = time2;
            
        }

        /*Pokud stahuji dle zaznamu*/
        public void Typ_Set(int StartRec, int StopRec, int RecInMsg, int RecRepeat, bool AutoRecInMsg)
        {
            // Stores the record parameters without switching the download type to FromRec.
            this.StartRec = StartRec;
            this.StopRec = StopRec;
            this.RecInMsg = RecInMsg;
            this.RecRepeat = RecRepeat;
            this.AutoRecInMsg = AutoRecInMsg;
        }

        public void Dest_Set(string FileName, types.EFileType FilterIndex)
        {
            // Sets the file target without changing DestStahovani.
            this.FileName = FileName;
            this.FilterIndex = FilterIndex;
        }

        public void Dest_Set(string Server, string DB, string User, string Password)
        {
            // Sets the database target without changing DestStahovani.
            this.Server = Server;
            this.DB = DB;
            this.User = User;
            this.Password = Password;
        }

        public void SetArcConfig(SmpArcConfig arcConfig)
        {
            this.arcConfig = arcConfig;
        }

        /// <summary>
        /// Throws on the first missing setting it finds, checking the destination before the type;
        /// a DB destination and an AllData download pass without checks.
        /// </summary>
        public void Test()
        {
            switch(DestStahovani)
            {
                case types.EDestinationStahovani.File:
                    {
                        if (string.IsNullOrEmpty(FileName))
                        {
                            throw new Exception("Neni nastaveno jmeno souboru");
                        }
                        break;
                    }
            }

            switch (TypStahovani)
            {
                case types.EZpusobStahovani.FromTime:
                    {
                        // Both bounds must have been set through Typ_Set; their order is not
                        // checked.
                        if (time1 == DateTime.MinValue)
                        {
                            throw new Exception("Cas neni nastaven");
                        }

                        if (time2 == DateTime.MinValue)
                        {
                            throw new Exception("Cas neni nastaven");
                        }
                        break;
                    }
                case types.EZpusobStahovani.FromRec:
                    {
                        if (RecInMsg == 0 || RecRepeat == 0)
                        {
                            throw new Exception("Interval zaznamu neni spravne nastaven");
                        }
                        break;
                    }
                case types.EZpusobStahovani.GPRS_AutoScan:
                    {
                        // An AutoScan download cannot run without the data object supplied through
                        // ASCdata.
                        if (ASCdata == null)
                        {
                            throw new Exception("ASCdata neni nastaven");
                        }
                        break;
                    }
            }

        }

        /// <summary>
        /// DownloadData reads Stop after each device request and leaves its loop; because Result
        /// becomes StopedByUser, the completion handler will not replace it with BWQuit.
        /// </summary>
        public void StopDownload()
        {
            Stop = true;
            Result = EDownloadResul.StopedByUser;

          
            switch(TypStahovani)
            {
                case types.EZpusobStahovani.GPRS_AutoScan:
                    {
                        if (ASCdata != null)
                        {
                            // AutoScan data is signalled through its own Konec flag, set only when
                            // ASCdata exists.
                            ASCdata.Konec = true;
                        }
                        break;
                    }
            }
          
        }

        /// <summary>
        /// Builds the archive, destination and download-type texts, writes the start log and
        /// creates a fresh downloadReport with the header; any exception is only logged, which can
        /// leave downloadReport null or from an earlier run.
        /// </summary>
        public void LogStart()
        {
            try
            {
                string NameOfArchive = "";
                // Without an archive list the archive type text stays empty; each number is looked
                // up with GetByNumber.
                if (devM.aList != null)
                {
                    for (int a = 0; a < ArchiveNumbers.Count; a++)
                    {
                        NameOfArchive += devM.aList.GetByNumber(ArchiveNumbers[a]).ArchiveType;
                        // A separator goes after every name except the last, so archives 1 and 3
                        // give "first, second".
                        if (a < ArchiveNumbers.Count - 1)
                        {
                            NameOfArchive += ", ";
                        }
                    }
                }

                // Stays empty for any destination other than DB and File.
                string Destinatination = "";
                switch (DestStahovani)
                {
                    case types.EDestinationStahovani.DB:
                        {
                            Destinatination = "DB: Server: " + Server + " ,DB: " + DB;
                            break;
                        }
                    case types.EDestinationStahovani.File:
                        {
                            Destinatination = "File: " + FileName;
                            break;
                        }
                }

                // Starts with the enum name and appends the range only for FromTime and FromRec.
                string TypeOfDownload = TypStahovani.ToString();
                switch (TypStahovani)
                {
                    case types.EZpusobStahovani.FromTime:
                        {
                            TypeOfDownload += ": Start: " + time1.ToString() + " , Stop: " + time2.ToString();
                            break;
                        }
                    case types.EZpusobStahovani.FromRec:
                        {
                            TypeOfDownload += ": Start: " + StartRec + " , Stop: " + StopRec;
                            break;
                        }
                }

                // The log entry uses single \n breaks, while the report header below uses blank
                // \r\n lines and a dd.MM.yy HH:mm:ss stamp.
                log.Info(string.Format("------Download Started------\nDevice={0}\nDeviceUrl={1}\nArchive cnt={2},\nArchive types={3}\nDestination={4}\nType of Download={5}",
                        devM.DeviceConnected.GetDeviceTypeString(false), devM.deviceUrl.UrlString, ArchiveNumbers.Count,
                        NameOfArchive, Destinatination, TypeOfDownload));

                string repHeader = String.Format(
                                "Download Started: {0}\r\n" +
                                "\r\n" +
                                "Device={1}\r\n" +
                                "\r\n" +
                                "DeviceUrl={2}\r\n" +
                                "\r\n" +
                                "Archive cnt={3},\r\n" +
                                "\r\n" +
                                "Archive types={4}\r\n" +
                                "\r\n" +
                                "Destination={5}\r\n" +
                                "\r\n" +
                                "Type of Download={6}\r\n", System.DateTime.Now.ToString("dd.MM.yy HH:mm:ss"),
                        devM.DeviceConnected.GetDeviceTypeString(false), devM.deviceUrl.UrlString, ArchiveNumbers.Count,
                        NameOfArchive, Destinatination, TypeOfDownload);

                // Resetting here means LogEnd hands FileName to CreateLogFile unless a caller sets
                // the flag again after LogStart.
                FunctionDownloadAllArchives = false;

                // A new report per start, so counters and archive entries from a previous run are
                // not carried over.
                downloadReport = new DownloadRepport(this);
                downloadReport.Hlavicka = repHeader;
                downloadReport.list = new List<DownloadRepport.ArchiveInfo>();

            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
        }

        /// <summary>
        /// Writes the end summary to the log and, unless FunctionDownloadAllArchives is set, calls
        /// CreateLogFile; exceptions are logged, not thrown.
        /// </summary>
        public void LogEnd()
        {
            try
            {
                string endString = CreateEndString();
                
                // Collapsing the doubled line breaks keeps the log entry compact, while
                // downloadReport.Konec keeps the spaced form.
                log.Info(endString.Replace("\r\n\r\n","\r\n"));
                if (!FunctionDownloadAllArchives)
                {
                    CreateLogFile(FileName);
                }
            }
            catch(Exception ex)
            {
                log.Error(ex.Message);
            }
        }

        /// <summary>
        /// Reads counters from downloadReport, so it throws when LogStart never created one; LogEnd
        /// catches that.
        /// </summary>
        private string CreateEndString()
        {
            string tosting = "------Download Finished------";
            tosting += "  Result=" + Result.ToString();
            tosting += "\r\n\r\nDownloaded Archives: " + downloadReport.RecordsStored;
            tosting += "\r\nBad Archives: " + downloadReport.BadRecords;
            // The per-archive ranges from CreateReport follow the two totals, and the whole text
            // is kept in Konec.
            tosting += "\r\n\r\n" + downloadReport.CreateReport() + "\r\n";

            downloadReport.Konec = tosting;

            return tosting;
        }

        public void CreateLogFile(string file)
        {
        }

        public bool UseNewNotebook = false;
        /// <summary>
        /// Switches the job to a new notebook and replaces the default names.
        /// </summary>
        public void SetNewNotebook(string MeasName, string Objekt)
        {
            UseNewNotebook = true;
            this.MeasName = MeasName;
            this.Objekt = Objekt;
        }

        public bool UseTimeIntervalByMainArchive = false;
        public DateTime MA_StartTime = DateTime.Now;
        public DateTime MA_EndTime = DateTime.Now;

        /// <summary>
        /// Until this is called the flag is false and both bounds hold the time the manager was
        /// created.
        /// </summary>
        public void SetMainTimeInterval(DateTime start, DateTime end)
        {
            UseTimeIntervalByMainArchive = true;
            MA_StartTime = start;
            MA_EndTime = end;
        }

        public DownloadRepport downloadReport;

        public bool isXMLTreeSaved = false;
    }

    /// <summary>
    /// Shared stop flag; each DownloadRequest takes the manager's instance, so all requests of one
    /// job see the same object.
    /// </summary>
    public class CommunicationControl
    {       
        public CommunicationControl()
        {
        }
        public bool Stop = false;
    }

    /// <summary>
    /// Counters and texts for one download run; DownloadManager creates it in LogStart and reads it
    /// in CreateEndString.
    /// </summary>
    public class DownloadRepport
    {
        public DownloadManager DowM;
        public int AllRecordsToDownload;
        public int AllRecordsDownloaded;
        public int CurrentRecordsToDownload;
        public int CurrentRecordsDownloaded;
        public int EmptyRecords;
        public int BadRecords;
        public int RecordsToStore;
        public int RecordsStored;
        public int CannotStoreRecords;
        /// <summary>
        /// DownloadData ends a request early when this equals the request's archive.
        /// </summary>
        public types.EArchiveType ArchiveToSkip = types.EArchiveType.Undefined;
        public types.EArchiveType CurentArchive = types.EArchiveType.Undefined;
        public EDownloadAction DownloadAction;
        /// <summary>
        /// Filled by LogStart, while Konec is filled by CreateEndString.
        /// </summary>
        public string Hlavicka = "";
        public string Konec = "";

        /// <summary>
        /// LogStart replaces this list with an empty one at each start.
        /// </summary>
        public List<ArchiveInfo> list = new List<ArchiveInfo>();

        public DownloadRepport(DownloadManager DowM)
        {
            this.DowM = DowM;
        }

        /// <summary>
        /// A run of records from Start to Start + Length - 1.
        /// </summary>
        public struct ArchiveItem
        {
            public int Start;
            public int Length;

            public ArchiveItem(int start, int len)
            {
                Start = start;
                Length = len;
            }
        }

        /// <summary>
        /// Record ranges of one archive plus a count of empty ones; CreateReport lists it.
        /// </summary>
        public class ArchiveInfo
        {
            public int Archive;
            public List<ArchiveItem> list = new List<ArchiveItem>();
            public int EmptyArchives = 0;

            /// <summary>
            /// Merges the new range into the first stored range it touches, otherwise appends it:
            /// with {10,5} stored, adding {15,3} gives {10,8}, and adding {7,3} gives {7,8}. Only
            /// one neighbour is joined per call, and overlapping ranges are appended unchanged.
            /// </summary>
            public void Add(ArchiveItem item)
            {
                bool Add = true;

                for (int a = 0; a < list.Count; a++)
                {
                    ArchiveItem i = list[a];
                    if (i.Start == item.Start + item.Length)
                    {
                        i.Start = item.Start;
                        i.Length = i.Length + item.Length;
                        // ArchiveItem is a struct, so the changed copy has to be written back into
                        // the list.
                        list[a] = i;
                        Add = false;
                        break;
                    }
                    else
                    {
                        if (i.Start + i.Length == item.Start)
                        {
                            i.Length = i.Length + item.Length;
                            list[a] = i;
                            Add = false;
                            break;
                        }
                    }                    
                }

                if (Add)
                {
                    list.Add(item);
                }
            }

            /// <summary>
            /// Total records across all ranges, the sum of their lengths.
            /// </summary>
            public int Count()
            {
                int count = 0;
                foreach (ArchiveItem item in list)
                {
                    count += item.Length;
                }

                return count;
            }

            /// <summary>
            /// Orders the ranges by length, shortest first; List.Sort does not keep the order of
            /// ranges with equal length.
            /// </summary>
            public void Sort()
            {
                list.Sort(ItemComapare);
            }

            private static int ItemComapare(ArchiveItem a, ArchiveItem b)
            {
                if (a.Length == b.Length)
                {
                    return 0;
                }
                else
                {
                    if (a.Length < b.Length)
                    {
                        return -1;
                    }
                    else
                    {
                        return 1;
                    }
                }
            }
        }

        public enum EDownloadAction
        {
            None = 0,
            DownloadingInformation = 1,
            FindingArchives = 2,
            Downloading = 3,
            Compresing = 4,
            Completed = 5
        }

        /// <summary>
        /// For each archive that has ranges, adds its name, the total count, up to five ranges with
        /// inclusive ends and the empty count; archives with no ranges are left out, and devM.aList
        /// must be present.
        /// </summary>
        public string CreateReport()
        {
            string String = "";

            foreach (ArchiveInfo ai in list)
            {
                if (ai.list.Count == 0)
                    continue;

                ai.Sort();
                String += "\r\n";
                String += DowM.devM.aList.GetByNumber(ai.Archive).ArchiveName + "\r\n";
                String += Resources.Translation.Count + ": " + ai.Count() + "\r\n";

                int Count = ai.list.Count;
                // With more than five ranges only the first five after sorting are printed.
                if (Count > 5)
                {
                    Count = 5;
                }

                for (int b = 0; b < Count; b++)
                {
                    // The end is inclusive, so {7,8} prints as "<7 - 14>".
                    String += String.Format("<{0} - {1}>", ai.list[b].Start, ai.list[b].Start + ai.list[b].Length - 1);
                }

                if (ai.EmptyArchives > 0)
                {
                    String += "\r\n" + Resources.Translation.Empty + ": " + ai.EmptyArchives;
                }                
            }          

            return String;
        }
    }

    /// <summary>
    /// One request for a range of records from one archive; DownloadData shifts the address and
    /// counts as parts arrive.
    /// </summary>
    public class DownloadRequest
    {
        /*
         Trida slouzi k tomu aby pretahovala data z par. stanic
         
         */

        public DownloadManager dowM;
        public DeviceManager devM;


        public types.EArchiveType archive;
        public byte        archiveType;
        /// <summary>
        /// Pocatecni adresa archivu, ktery je vyzadan
        /// </summary>
        public uint  archiveStartAddress;
        /// <summary>
        /// pocet archivu, ktery je vyzadan jednim dotazem
        /// </summary>
        public ushort archiveCount;
        public byte        replyCount;
        public types.DownloadProgressSummary summary;
        public SmpArcConfig arcConfig;
        public CommunicationControl cmControl;

        public bool AcceptBadRecords = false;
        public int BadRecordsAdr = 0;
        public int BadRecords = 0;
        public int EmptyRecords = 0;
        public int DownloadedArchives = 0;
        /// <summary>
        /// Target number of records; DownloadData stops once stored, empty and bad records together
        /// reach it.
        /// </summary>
        public int RecInDR = 0;
        public bool SkipBadRecords = false;
        public bool SkipArchive = false;

        /// <summary>
        /// Result of DownloadData, null when nothing was received or an exception occurred.
        /// </summary>
        public List<SmpArchiveBase> Dlist;
        /// <summary>
        /// Exception caught by DownloadData; callers check this instead of a thrown error.
        /// </summary>
        public Exception ErrEx = null;

        public bool FirstArchive = false;
        public bool FirstRecordinArchive = false;
        public bool LastRecordinArchive = false;
        public bool LastArchive = false;

        /// <summary>
        /// Repeats device requests for one archive, adding each part to one list and moving the
        /// request window after each pass; results and errors go back into DR.
        /// </summary>
        public static void DownloadData(DownloadRequest DR, types.Delegates.DelegateTryAgainSkipBadRecordsSkipWholeArchiveQuestion TASBRSWAQ)
        {
            try
            {
                /*Vysledny dlist pro danny archiv, nebot mohu vice krat prerusit stahovani a datovat znovu*/
                List<SmpArchiveBase> Dlist = null;
                // Gathers each part before it is added to Dlist, since a download can be broken
                // off and resumed.
                List<SmpArchiveBase> PartialDlist = null;

                // The original start, reply count and record count per reply are kept, because the
                // next window is always computed from them and the total received so far.
                uint adress = DR.archiveStartAddress;
                int ReplyCount = DR.replyCount;
                int ArchiveCount = DR.archiveCount;
                int BadCounter = 0;
                int TaskCounter = 0;
                bool TaskEND = false;

                // Clears previous results so a reused request does not report stale data.
                DR.Dlist = null;
                DR.DownloadedArchives = 0;
                DR.ErrEx = null;

                // Stops after a SkipArchive answer, after 21 passes, once BadCounter passes 3, or
                // when stored, empty and bad records reach RecInDR; a Stop or skip signal breaks
                // out earlier.
                do
                {
                    // Both counters rise on every pass; only a TryAgain answer resets BadCounter,
                    // and TaskCounter is never reset.
                    BadCounter++;
                    TaskCounter++;

                    // The device layer reads this request's current address, record count and
                    // reply count.
                    PartialDlist = DR.devM.devOp.getSmpArchive(DR);
                    // The first non-null part becomes the shared list, later parts are appended,
                    // and a null part adds nothing.
                    if (Dlist == null)
                    {
                        Dlist = PartialDlist;
                    }
                    else if(PartialDlist != null)
                    {
                        Dlist.AddRange(PartialDlist);
                    }

                    if (Dlist != null)
                    {
                        // Next address is the original start plus everything received: start 1000
                        // with 25 stored, 3 empty and 2 bad gives 1030.
                        uint adress2 = (uint)(adress + Dlist.Count + DR.EmptyRecords + DR.BadRecords);
                        // Replies used are the received total divided by records per reply,
                        // rounded up: 4 replies of 10 records with 30 received leaves 4 - 3 = 1.
                        int ReplyCount2 = ReplyCount - ((Dlist.Count + DR.EmptyRecords + DR.BadRecords + ArchiveCount - 1) / ArchiveCount);
                        int ArchiveCount2 = ArchiveCount;

                        // With no replies left, one reply is asked for the rest of the last block:
                        // 37 received with blocks of 10 asks for 10 - 7 = 3 records.
                        if (ReplyCount2 <= 0)
                        {
                            ArchiveCount2 = ArchiveCount - ((Dlist.Count + DR.EmptyRecords + DR.BadRecords) % ArchiveCount);
                            ReplyCount2 = 1;
                        }

                        if (ArchiveCount2 > ArchiveCount)
                        {
                            ArchiveCount2 = ArchiveCount;
                        }

                        DR.archiveStartAddress = adress2;
                        // Written back as byte and ushort for the next device call.
                        DR.replyCount = (byte)(ReplyCount2);
                        DR.archiveCount = (ushort)(ArchiveCount2);
                    }

                    // Leaves at once, but the totals after the loop are still stored.
                    if (DR.dowM.Stop || DR.dowM.downloadReport.ArchiveToSkip == DR.archive)
                    {
                        break;
                    }

                    // Once more than three passes have gone by, the user is asked how to go on,
                    // unless bad records are already being skipped or no callback is given;
                    // without an answer that resets BadCounter the loop then ends.
                    if (BadCounter > 3 && TASBRSWAQ != null && !DR.SkipBadRecords)
                    {
                        DelegateQuestionResult qr = (DelegateQuestionResult)TASBRSWAQ(Resources.Translation.DeviceIsNotAnsweringCorrectly, Resources.Translation.TryAgainDownloadSameRecordsSkipAllBadArchivesOrSkipCurrentArchive);
                        switch(qr)
                        {
                            case DelegateQuestionResult.TryAgain:
                                {
                                    BadCounter = 0;
                                    break;
                                }
                            case DelegateQuestionResult.SkipBadArchives:
                                {
                                    DR.SkipBadRecords = true;
                                    break;
                                }
                            case DelegateQuestionResult.SkipArchive:
                                {
                                    TaskEND = true;
                                    break;
                                }
                            // Sets both flags; BadCounter stays above 3, so the loop ends after
                            // this pass.
                            case DelegateQuestionResult.SkipArchiveAndBad:
                                {
                                    DR.SkipBadRecords = true;
                                    DR.SkipArchive = true;
                                    break;
                                }
                        }
                    }

                } while (!TaskEND && TaskCounter <= 20 && BadCounter <= 3 && (Dlist == null || (Dlist.Count + DR.EmptyRecords + DR.BadRecords) < DR.RecInDR));
                
                // The processed count includes empty and bad records, matching the loop's exit
                // check.
                if (Dlist != null)
                {
                    DR.DownloadedArchives = Dlist.Count + DR.EmptyRecords + DR.BadRecords;
                }
                else
                {
                    DR.DownloadedArchives = DR.EmptyRecords + DR.BadRecords;
                }

                DR.Dlist = Dlist;
            }
            catch (Exception ex)
            {
                // Dlist stays null and the error is kept for the caller.
                DR.ErrEx = ex;
            }
        }

        /// <summary>
        /// Takes devM and cmControl from the manager; RecInDR stays 0, so unless a caller sets it
        /// DownloadData stops after the first pass that returns a list.
        /// </summary>
        public DownloadRequest(DownloadManager dowM, byte archiveType, uint archiveStartAddress, ushort archiveCount, byte replyCount, types.DownloadProgressSummary summary, SmpArcConfig arcConfig)
        {
            this.dowM = dowM;
            devM = dowM.devM;
            cmControl = dowM.cmControl;
            this.archiveType = archiveType;
            this.archiveStartAddress = archiveStartAddress;
            this.archiveCount = archiveCount;
            this.replyCount = replyCount;

            this.summary = summary;
            this.arcConfig = arcConfig;

            AcceptBadRecords = false;
            EmptyRecords = 0;
            BadRecords = 0;
            BadRecordsAdr = 0;
        }

        public object PartialTaskListForArchive;
        public object TaskListForArchive;
        public object TaskList;
    }
    
    /// <summary>
    /// Turns a device error bit mask into a readable list for DT1_SMP devices.
    /// </summary>
    public class ErrorCodeClass
    {
        public DeviceManager devM;
        public bool DownloadWarning = false;
        /// <summary>
        /// Int32.MaxValue marks an unset code, which ToString shows as "N/A".
        /// </summary>
        public int errCode = Int32.MaxValue;
        public CIdentification DeviceConnected = new CIdentification((ushort)0, (ushort)0);

        public ErrorCodeClass(DeviceManager devM, int errCode)
        {
            this.devM = devM;
            this.errCode = errCode;
            // The constructor replaces the placeholder identification with the manager's connected
            // device.
            DeviceConnected = devM.DeviceConnected;
            DownloadWarning = false;
        }

        public override string ToString()
        {
            string Chyba = "";

            // Unset codes and devices of other types both give "N/A".
            if (errCode == Int32.MaxValue)
                return "N/A";

            if (DeviceConnected.isDeviceType(EDeviceType.DT1_SMP))
            {


                /*Chyba spojeni*/
                if ((errCode & (1 << 0)) != 0)
                {
                    Chyba = (Chyba == null ? "" : Chyba);  
                }

                /*Archiv config*/
                if ((errCode & (1 << 1)) != 0)
                {
                    // Bits 1, 2, 4 and 7 each add their resource text followed by ", ".
                    Chyba += Resources.Translation.Config + ", ";
                }

                /*Archiv calib*/
                if ((errCode & (1 << 2)) != 0)
                {
                    Chyba += Resources.Translation.Calibration + ", ";
                }

                /*Archiv 10Min*/
                if ((errCode & (1 << 3)) != 0)
                {
                    Chyba = (Chyba == null ? "" : Chyba);
                }

                /*Archiv Time*/
                if ((errCode & (1 << 4)) != 0)
                {
                    Chyba += Resources.Translation.Time + ", ";
                }

                /*Archiv Min*/
                if ((errCode & (1 << 5)) != 0)
                {
                    Chyba = (Chyba == null ? "" : Chyba);
                }

                /*Archiv Flash state*/
                if ((errCode & (1 << 6)) != 0)
                {
                    Chyba = (Chyba == null ? "" : Chyba);
                }

                /*Archiv CRC*/
                if ((errCode & (1 << 7)) != 0)
                {
                    Chyba += Resources.Translation.CRCInArchive + ", ";
                }

                // Drops the comma of the last ", " but keeps its space: errCode 6 (bits 1 and 2)
                // gives the Config and Calibration texts, then " (6)" after that space.
                if (Chyba.Length > 2)
                {
                    if (Chyba[Chyba.Length - 2] == ',')
                    {
                        Chyba = Chyba.Remove(Chyba.Length - 2, 1);
                    }
                }

                // The numeric code is always appended, so errCode 1, which adds no text, gives "
                // (1)".
                Chyba += " (" + errCode.ToString() + ")";
            

                return Chyba;
            }
            else
                return "N/A";
        }
    }

    /// <summary>
    /// Caption text with an error flag and a free tag object.
    /// </summary>
    public class BackGroundInfo
    {
        public string Caption = "";
        public bool Error = false;
        
        public BackGroundInfo(string Caption)
        {
            this.Caption = Caption;
            Error = false;
        }

        public BackGroundInfo(string Caption, bool Error)
        {
            this.Caption = Caption;
            this.Error = Error;
        }
        public object tag;
    }

    /// <summary>
    /// Keeps a set of structures and their runtime types in parallel arrays t and con.
    /// </summary>
    public class ConfigManager
    {
        public Type[] t = new Type[0];
        public QuadetorStructure[] con = new QuadetorStructure[0];

        /// <summary>
        /// Returns the first entry whose runtime type is T or derives from it, or default(T) when
        /// none matches; IsSubclassOf is false for interfaces, so an interface T never matches.
        /// </summary>
        public T Get<T>()
        {
            foreach (object ob in con)
            {
                if (ob != null)
                    if (ob.GetType() == typeof(T) || ob.GetType().IsSubclassOf(typeof(T)))
                        return (T)ob;
            }
            return default(T);
        }

        /// <summary>
        /// No arguments or a null first argument clears both arrays even if later arguments are
        /// set; other null entries are kept with a null type.
        /// </summary>
        public void Set(params QuadetorStructure[] val)
        {
            if (val.Length == 0 || val[0] == null)
            {
                t = new Type[0];
                con = new QuadetorStructure[0];
                return;
            }
            t = new Type[val.Length];
            con = new QuadetorStructure[val.Length];
            for (int a = 0; a < val.Length; a++)
            {
                if (val[a] == null)
                    t[a] = null;
                else
                    t[a] = val[a].GetType();
                con[a] = val[a];
            }
        }

        /// <summary>
        /// True only when every requested type is matched by some non-null entry, as the type
        /// itself or a subclass; an empty array returns true.
        /// </summary>
        public bool ContainTypes(Type[] ta)
        {
            foreach (Type a in ta)
            {
                bool found = false;
                foreach (QuadetorStructure pa in con)
                {
                    if (pa != null)
                    {
                        Type pat = pa.GetType();
                        if (pat == a || pat.IsSubclassOf(a))
                        {
                            found = true;
                            break;
                        }
                    }
                }
                if (found == false)
                    return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Text label for a device family; SMC_Comar shows as "SMC" and unlisted values as "N/A".
    /// </summary>
    public class CEpropsTypeString
    {
        public EPropsType propsType = EPropsType.Undefined;
        public override string ToString()
        {
            switch (propsType)
            {
                case EPropsType.SM: { return "SM"; }
                case EPropsType.Simon: { return "Simon"; }
                case EPropsType.Modem: { return "Modem"; }
                case EPropsType.SMC_Comar: { return "SMC"; }
                case EPropsType.SMD: { return "SMD"; }
                case EPropsType.Novar: { return "Novar"; }
                case EPropsType.KWZ: { return "KWZ"; }
                case EPropsType.ZPA: { return "ZPA"; }
                case EPropsType.NZR: { return "NZR"; }
                case EPropsType.RC: { return "RC"; }
                case EPropsType.Pegas: { return "Pegas"; }
                case EPropsType.PQT: { return "PQT"; }
                case EPropsType.Sydam: { return "Sydam"; }
                case EPropsType.Peggy: { return "Peggy"; }
                case EPropsType.Hades: { return "Hades"; }
                default: { return "N/A"; }
            }
        }

        public CEpropsTypeString(EPropsType PT)
        {
            propsType = PT;
        }
    }
}
