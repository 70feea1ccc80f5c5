/*
 * Holds the settings and delivery state of one scheduled report as plain properties: recipients,
 * databases, MnameObjects, which sections and statistics to include, header text, the send
 * schedule, a list of past Result entries with a failure counter, and folders for stored reports.
 * Every property reads and writes its backing field directly, with no checks, so null lists and
 * any numbers pass through unchanged. XmlElement and XmlAttribute set the XML names of two members
 * for XmlSerializer. OtherSetting is the only computed value, and SortDescendingTime orders the
 * result list newest first for List.Sort.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;


namespace QUADETOR.Remoting.Structures
{
    public class ReportSetting
    {

        #region Persistent Variables

        /// <summary>
        /// The list setters store the reference they are given, so a caller that keeps a list and
        /// edits it later changes these settings too; null is accepted and kept.
        /// </summary>
        private List<string> emailAddressList;
        private List<ToDB> databases;
        private List<MnameObject> mnameObjects;
        private int evaluatingTime;

        private bool showMain;

        private bool showElmer;

        private bool showPQ;

        private bool showArchives;

        private bool showDevices;

        private bool headerCreate;
        private string headerText;
        private string headerReporter;
        private string headerDescription;

        private bool statACurrent;
        private bool statAOther;
        private bool statAPower;
        private bool statAVoltage;

        private bool stateReport;
        private bool deviceStatus;
        private DateTime sendTime;
        private bool senabled;
        private int id;
        private DateTime lastSend;
        private DateTime nextSend;

        /// <summary>
        /// Filled and read by callers through ListResults; SortDescendingTime below is the
        /// comparison for ordering it.
        /// </summary>
        private List<Result> results;
        /// <summary>
        /// Only stored here; nothing in this class raises or resets the count.
        /// </summary>
        private int consecutiveFailures;

        private bool storeReports;
        private string backupFolder;
        private string storeFolder;

        #endregion
        /// <summary>
        /// With XmlElement on a list, XmlSerializer writes each address as its own EmailAddrList
        /// element, with no wrapping element around them.
        /// </summary>
        [XmlElement("EmailAddrList")]
        public List<string> EmailAddrList
        {
            get
            {
                return emailAddressList;
            }
            set
            {
                emailAddressList = value;
            }
        }
        public List<ToDB> Databases
        {
            get
            {
                return databases;
            }
            set
            {
                databases = value;
            }
        }
        public List<MnameObject> MnameObjects
        {
            get
            {
                return mnameObjects;
            }
            set
            {
                mnameObjects = value;
            }
        }

        public int EvaluatingTime
        {
            get { return evaluatingTime; }
            set { evaluatingTime = value; }
        }

        public bool ShowMain
        {
            get { return showMain; }
            set { showMain = value; }
        }

        public bool ShowElmer
        {
            get { return showElmer; }
            set { showElmer = value; }
        }

        public bool ShowPQ
        {
            get { return showPQ; }
            set { showPQ = value; }
        }

        public bool ShowArchives
        {
            get { return showArchives; }
            set { showArchives = value; }
        }
        public bool ShowDevices
        {
            get { return showDevices; }
            set { showDevices = value; }
        }

        public bool HeaderCreate
        {
            get { return headerCreate; }
            set { headerCreate = value; }
        }

        public string HeaderText
        {
            get { return headerText; }
            set { headerText = value; }
        }
        public string HeaderReporter
        {
            get { return headerReporter; }
            set { headerReporter = value; }
        }

        public string HeaderDescription
        {
            get { return headerDescription; }
            set { headerDescription = value; }
        }

        public bool StatACurrent
        {
            get { return statACurrent; }
            set { statACurrent = value; }
        }

        
        public bool StatAOther
        {
            get { return statAOther; }
            set { statAOther = value; }
        }

        public bool StatAPower
        {
            get { return statAPower; }
            set { statAPower = value; }
        }

        public bool StatAVoltage
        {
            get { return statAVoltage; }
            set { statAVoltage = value; }
        }


        /// <summary>
        /// If true one of report options is selected.
        /// </summary>
        public bool OtherSetting
        {
            // The non-short-circuit | on two plain fields gives the same result as ||; for
            // example, StateReport false and DeviceStatus true gives true. Having no setter, the
            // property is left out by XmlSerializer, which writes only public read-write members.
            get { return stateReport | deviceStatus ; }
        }

        public bool StateReport
        {
            get { return stateReport; }
            set { stateReport = value; }
        }

        public bool DeviceStatus
        {
            get { return deviceStatus; }
            set { deviceStatus = value; }
        }
      

        #region PLANNER Properties

        public DateTime SendTime
        {
            get { return sendTime; }
            set { sendTime = value; }
        }

        /// <summary>
        /// If true report will be delivered. 
        /// </summary>
        public bool enabled
        {
            // Lower-case name kept as is; stored in senabled, and nothing in this class reads it.
            get { return senabled; }
            set { senabled = value; }
        }

        /// <summary>
        /// Written by XmlSerializer as an attribute named ID on this object's element, not as a
        /// child element.
        /// </summary>
        [XmlAttribute("ID")]
        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        public DateTime LastSend
        {
            get { return lastSend; }
            set { lastSend = value; }
        }

        public DateTime NextSend
        {
            get { return nextSend; }
            set { nextSend = value; }
        }

        public bool StoreReports
        {
            get { return storeReports; }
            set { storeReports = value; }
        }

        public List<Result> ListResults
        {
            get { return results; }
            set { results = value; }
        }

        public int ConsecutiveFailures
        {
            get { return consecutiveFailures; }
            set { consecutiveFailures = value; }
        }

        public string BackupFolder
        {
            get { return backupFolder; }
            set { backupFolder = value; }
        }

        public string StoreFolder
        {
            get { return storeFolder; }
            set { storeFolder = value; }
        }

        #endregion

        #region EXTRA FUNCTIONS

        /// <summary>
        /// Comparison for List.Sort over results. Nulls sort first; otherwise later times come
        /// first. Example: results at 09:00 and 10:00 sort as 10:00, 09:00.
        /// </summary>
        public int SortDescendingTime(Result x, Result y)
        {
            // A null x sorts before any non-null y and counts as equal to another null.
            if (x == null)
            {
                if (y == null)
                    return 0;
                else
                    return -1;
            }
            else
            {
                // A non-null x against a null y returns 1, so the null goes first.
                if (y == null)
                    return 1;
                else
                {
                    // Only Ticks are compared, so DateTimeKind is ignored; x at 10:00 against y at
                    // 09:00 returns -1 and places x first. Equal ticks return 0, and List.Sort is
                    // not stable, so such results may end up in either order.
                    if (x.Time.Ticks > y.Time.Ticks)
                        return -1;

                    if (y.Time.Ticks > x.Time.Ticks)
                        return 1;

                    return 0;
                }
            }
        }

        #endregion
    }
}
