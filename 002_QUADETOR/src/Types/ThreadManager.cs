/*
 * Starts BackgroundWorkers on request, keeps those still running in a list, and republishes their
 * progress and completion through its own two events. AddThread prunes finished workers, wires the
 * handlers and starts the worker; CheckThreads and ThreadIsRunning share the same pruning. When
 * Lang is set, each worker thread switches its UI culture before the caller's work runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using QUADETOR.Remoting;
using QUADETOR.Remoting.Structures;
using System.Threading;
using System.Runtime.CompilerServices;

namespace QUADETOR.Types
{
    public class ThreadManager
    {
        private List<BackgroundWorker> list;
        
        #region Variables
        /// <summary>
        /// Empty leaves the worker's UI culture alone; any other value is tried as a culture name.
        /// </summary>
        public string Lang = "";
        #endregion

        #region Constructors
        public ThreadManager()
        {
            list = new List<BackgroundWorker>();
        }
        #endregion

        #region Events

        public event EventHandler<EventArgs> ReportProgress;
        /// <summary>
        /// The payload is passed as the sender with empty EventArgs, so handlers read the data from
        /// the sender argument.
        /// </summary>
        public void OnReportProgress(Object data)
        {
            if (ReportProgress != null)
                ReportProgress(data, new EventArgs());
        }

        public event EventHandler<EventArgs> ReportWorkCompleted;
        public void OnReportWorkCompleted(Object data)
        {
            if (ReportWorkCompleted != null)
                ReportWorkCompleted(data, new EventArgs());
        }

        #endregion

        #region Threads Methods

        /// <summary>
        /// Main method for adding new threads to list.
        /// </summary>
        /// <param name="bw">Background worker</param>
        /// <param name="dw">Function that needs to be done</param>
        /// <param name="argument">Argument which is sent to function</param>
        public void AddThread(BackgroundWorker bw, DoWorkEventHandler dw, Object argument)
        {
            #region Check threads
            CheckThreads();
            #endregion

            #region Add Thread and asssign done function

            list.Add(bw);
            // Subscribed before dw, and handlers run in subscription order, so e.Result starts as
            // the argument and dw may replace it.
            bw.DoWork += new DoWorkEventHandler(bw_DoWork); // This function sends trough arugments to DoWork function
            bw.DoWork += dw;
            // Progress is forwarded only if WorkerReportsProgress was set before this call. Adding
            // the same worker again attaches every handler a second time.
            if (bw.WorkerReportsProgress)
                bw.ProgressChanged += new ProgressChangedEventHandler(bw_ProgressChanged);
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
            #endregion

            #region Run thread

            // RunWorkerAsync throws InvalidOperationException if the worker is already busy, after
            // it has been listed and wired.
            bw.RunWorkerAsync(argument);

            #endregion
        }


        /// <summary>
        /// Works automaticly, done when thread is complete and passes variables to finished function.
        /// </summary>
        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Reading e.Result throws when the work raised an exception or was cancelled, so the
            // completed event is not raised for that run.
            OnReportWorkCompleted(e.Result);
        }

        private void bw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            OnReportProgress(e.UserState);
        }

        /// <summary>
        /// Works automaticly, sends variables to thread.
        /// </summary>
        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = e.Argument;

            if (!String.IsNullOrEmpty(Lang))
            {
                try
                {
                    // An unknown culture name makes CultureInfo throw; the catch drops it and the
                    // thread keeps its culture.
                    Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(Lang);
                }
                catch
                {
                }
            }
        }

        public void CheckThreads()
        {
            #region Clear idle threads

            // i advances only when an entry is kept, because Remove shifts the next entry into
            // slot i; for example, [idle A, busy B] removes A, then checks B at slot 0 and keeps
            // it.
            int i = 0;
            while (i < list.Count)
            {
                BackgroundWorker tb = list[i];
                if (tb == null)
                {
                    list.Remove(tb);
                    continue;
                }

                if (!tb.IsBusy)
                {
                    list.Remove(tb);
                    continue;
                }

                i++;
            }
            #endregion
        }

        /// <summary>
        /// If returns true there are threads still working.
        /// </summary>
        public bool ThreadIsRunning()
        {
            CheckThreads();

            // Only workers added through AddThread that are still busy are counted.
            if (list.Count == 0)
                return false;

            return true;
        }
        
        #endregion


    }
}
