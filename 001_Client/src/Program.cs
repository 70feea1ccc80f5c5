using System;
using System.Windows.Forms;
using QUADETOR.Lib;

namespace Client
{
    static class Program
    {
        /// <summary>
        /// Sets the UI language stored by the settings dialog, starts the default data session and runs
        /// the main window.
        /// </summary>
        [STAThread]
        static void Main()
        {
            FRM_ApplicationSetup.setCulture(RegENVIS.Read("Language", null));
            DbInitialization.DefaultSessionInit();
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Devices_Form());
        }
    }
}
