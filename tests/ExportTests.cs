using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Xml.Serialization;
using Client;
using QUADETOR.Communication;
using QUADETOR.Lib;
using QUADETOR.Remoting.Structures;
using Xunit;

namespace ENVIS.Tests
{
    public class ExportTests
    {
        /// <summary>
        /// Opens the export window of a main window whose service stand-in keeps its state in dir, and runs body.
        /// </summary>
        static void WithExportWindow(string dir, Action<FRM_DBExport> body)
        {
            using (ServiceStandIn service = new ServiceStandIn(Path.Combine(dir, "EnvisService.state.xml")))
            using (FRM_DBExport export = new FRM_DBExport(service.Main))
            {
                // The window is shown without a modal loop, so body drives it directly from the
                // test thread.
                export.Show();
                body(export);
            }
        }

        // The window shows the service's export job, and the job saved from it produces its file at the
        // service, with the service's object list.
        [Fact]
        public void ExportJobSetInThePanelProducesItsFileAtTheService()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            string target = Path.Combine(dir, "export.csv");
            // The state file carries the job the window must display: the target path and the CSV
            // type.
            EnvisService.State state = new EnvisService.State { DBExport = new DBExport { filename = target, FileType = QUADETOR.Types.EFileType.csv } };
            using (FileStream f = File.Create(Path.Combine(dir, "EnvisService.state.xml")))
                new XmlSerializer(typeof(EnvisService.State)).Serialize(f, state);
            List<AvailableDevice> devices = new List<AvailableDevice> { new AvailableDevice { DeviceUrl = new DeviceUrl("TCP://127.0.0.1:4001/7") } };
            using (FileStream f = File.Create(Path.Combine(dir, "EnvisService.devices.xml")))
                new XmlSerializer(typeof(List<AvailableDevice>)).Serialize(f, devices);

            WithExportWindow(dir, export =>
            {
                // The job reaches the panel asynchronously, so the text is polled instead of read
                // at once.
                Ui.WaitFor(() => export.PNL_DBExport.TXB_File.Text == target);
                Assert.Equal(target, export.PNL_DBExport.TXB_File.Text);
                export.PNL_DBExport.CHK_InstrumentList.Checked = true;
                export.PNL_DBExport.BTN_Save.PerformClick();
                // Done only when the file exists and the panel's setting records it as the last
                // file.
                Ui.WaitFor(() => File.Exists(target) && export.PNL_DBExport.Setting.LastFileName == target);
            });
            string[] lines = File.ReadAllLines(target);
            // A header line and one line for the single device.
            Assert.Equal(2, lines.Length);
            Assert.StartsWith(devices[0].DeviceUrl.ToString() + ";", lines[1]);
            Directory.Delete(dir, true);
        }

        // A job with no file set shows NoFileIsSet and sends nothing to the service.
        [Fact]
        public void JobWithoutFileShowsNoFileIsSetAndSendsNothing()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            WithExportWindow(dir, export =>
            {
                export.PNL_DBExport.CHK_InstrumentList.Checked = true;
                // Text holding only a blank counts as no file.
                export.PNL_DBExport.TXB_File.Text = " ";
                export.PNL_DBExport.BTN_Save.PerformClick();
                Assert.Equal(Client.Resources.Translation.NoFileIsSet, export.PNL_DBExport.LBL_Error.Text);
                // The condition never holds, so this only gives a send to the service time to
                // happen before the file check.
                Ui.WaitFor(() => false, 1);
            });
            Assert.False(File.Exists(Path.Combine(dir, "EnvisService.state.xml")));
            Directory.Delete(dir, true);
        }

        // Closing the window by its close box, as by Escape, puts back the default session.
        [Fact]
        public void ClosingTheWindowRestoresTheDefaultSession()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            DevExpress.Xpo.Session before = null;
            WithExportWindow(dir, export =>
            {
                export.PNL_DBExport.DataSource = new System.Data.SqlClient.SqlConnection();
                // The default session is captured after the data source is set and before the
                // window closes.
                before = DevExpress.Xpo.XpoDefault.Session;
                export.Close();
            });
            // Closing must leave a different object as the default session.
            Assert.NotSame(before, DevExpress.Xpo.XpoDefault.Session);
            Directory.Delete(dir, true);
        }
    }
}
