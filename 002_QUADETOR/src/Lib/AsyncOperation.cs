using System;
using System.Globalization;
using System.ComponentModel;
using System.Threading;

namespace QUADETOR.Lib
{
    /// <summary>
    /// Each DoWork call creates a new BackgroundWorker and replaces bw, so a previous worker can no
    /// longer be cancelled through this field.
    /// </summary>
    public class AsyncOperation
    {
        public BackgroundWorker bw;
        public String Lang = "";//odkaz na jazyk threadu
        /// <summary>
        /// Metoda pro spusteni slozitych vypoctu resenych v pozadi
        /// </summary>
        /// <param name="dw">Funkce obsahujici provadene vypocty zapsano tak jak do bw_DoWork</param>
        /// <param name="pr">Funkce obsahujici aktualizaci stavu simulaci zapsano tak jak do bw_ProgressChanged</param>
        /// <param name="cw">Funkce obsahujici postupnost instrukci po dokonceni zapsano tak jak do  bw_RunWorkerCompleted</param>
        /// <param name="param">Parametr na kterem bude provadena operace v pozadi</param>
        public void DoWork(DoWorkEventHandler dw, ProgressChangedEventHandler pr, RunWorkerCompletedEventHandler cw, AsyncParams param)
        {
            bw = new BackgroundWorker();
            bw.WorkerSupportsCancellation = true;
            bw.WorkerReportsProgress = true;

            // The culture handler is attached first, so it runs before dw on the same worker
            // thread.
            bw.DoWork += bw_DoWork;
            bw.DoWork += dw;

            if (pr != null)
                bw.ProgressChanged += pr;
            if (cw != null)
                bw.RunWorkerCompleted += cw;

            // The param object reaches dw as e.Argument.
            bw.RunWorkerAsync(param);
        }

        private void bw_DoWork(Object sender, DoWorkEventArgs e)
        {
            // A culture name that is not valid is ignored, and the thread keeps its default UI
            // culture.
            if (!String.IsNullOrEmpty(this.Lang))
            {
                try
                {
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(this.Lang);
                }
                catch
                {
                }
            }
        }
    }
}
