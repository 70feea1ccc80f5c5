/*
 * Shows a PNL_DBExport panel filling the whole form, titles the form with the application name and
 * the translated data-export label, and loads the panel's settings once it is added. When the form
 * closes, and only if the panel holds a DataSource, the default XPO session is replaced with a
 * freshly initialised one and that data source is closed.
 */
using System;
using System.Drawing;
using System.Resources;

using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraTab;

using Client.Panels;
using DevExpress.XtraEditors.Controls;

namespace Client
{
    public partial class FRM_DBExport : DevExpress.XtraEditors.XtraForm
    {

        public PNL_DBExport PNL_DBExport;
        public FRM_DBExport(Devices_Form main)
        {
            InitializeComponent();

            PNL_DBExport = new PNL_DBExport(main)
            {
                Location = new Point(0, 0),
                Dock = DockStyle.Fill
            };

            this.Text = string.Format("{0} {1}", main.AppName, Client.Resources.Translation.DataExport);
            this.Controls.Add(PNL_DBExport);
            PNL_DBExport.BringToFront();
            PNL_DBExport.GetSetting();

            // This button is never added to Controls; it serves only as the form's CancelButton,
            // whose click closes the form; closing runs the session-restoring handler.
            Button btn = new Button();
            btn.Click += (s, e) => this.Close();
            this.CancelButton = btn;
            this.FormClosing += Close;
        }

        /// <summary>
        /// The steps run in a fixed order: disconnect and dispose the old default session, build a
        /// new one with DefaultSessionInit, and close the panel's data source last. Any exception
        /// is swallowed, so a failure at one step skips the steps after it and the form still
        /// closes.
        /// </summary>
        private void Close(object sender, EventArgs e)
        {            
            try
            {
                if (PNL_DBExport.DataSource != null)
                {
                    DevExpress.Xpo.XpoDefault.Session.Disconnect();
                    DevExpress.Xpo.XpoDefault.Session.Dispose();
                    QUADETOR.Lib.DbInitialization.DefaultSessionInit();
                    PNL_DBExport.DataSource.Close();
                }
            }
            catch { }

        }
    }
}
