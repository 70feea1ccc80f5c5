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
using QUADETOR.Communication;
using QUADETOR.Lib;
using QUADETOR.Remoting.Structures;
using QUADETOR.Structures.SMP;
using Xunit;

namespace ENVIS.Tests
{
    public class LicenseTests
    {
        static object Get(object o, string name)
        {
            // Walks up the base types, as GetField on the runtime type does not return private
            // fields declared in a base class; the first match wins, and no match throws
            // MissingFieldException.
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null)
                    return f.GetValue(o);
            }
            throw new MissingFieldException(name);
        }

        static object Call(object o, string name, params object[] args)
        {
            // The method must be a non-public instance method of the runtime type; GetMethod with
            // these flags finds nothing else.
            return o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, args);
        }

        static void WaitFor(Func<bool> done)
        {
            // Turns a timeout of Ui.WaitFor into a failed assertion.
            Assert.True(Ui.WaitFor(done));
        }

        static string[] Rows(DataGridView dgv)
        {
            // One string per row, name=quantity, from the first two cells.
            return dgv.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value + "=" + r.Cells[1].Value).ToArray();
        }

        /// <summary>
        /// Runs click while answering the modal dialogs it opens: the file dialog (its proposed name is
        /// returned) gets path, a message box is closed and its text returned.
        /// </summary>
        static List<string> Answer(FileDialog dialog, string path, Action click)
        {
            List<string> messages = new List<string>();
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                // The timer ticks on the UI thread, also inside the loop a modal dialog runs, so
                // it can act while click is still blocked.
                timer.Tick += delegate
                {
                    // ToArray takes a snapshot first, because closing a form changes
                    // Application.OpenForms while the loop runs.
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
                    {
                        messages.Add((string)Get(f, "msgbox_text"));
                        f.Close();
                    }
                    // The dialog's proposed name is recorded before path is typed in and
                    // confirmed.
                    if (dialog != null && ((Form)Get(dialog, "form")).Visible)
                    {
                        messages.Add("file:" + dialog.FileName);
                        ((ComboBox)Get(dialog, "fileNameComboBox")).Text = path;
                        ((Button)Get(dialog, "openSaveButton")).PerformClick();
                    }
                };
                timer.Start();
                click();
                // After click returns, events are pumped for another 300 ms, so message boxes
                // shown afterwards are still caught and closed.
                DateTime end = DateTime.Now.AddMilliseconds(300);
                while (DateTime.Now < end)
                    Application.DoEvents();
            }
            return messages;
        }

        /// <summary>
        /// Opens the licence dialog from the main window's menu, with a service stand-in holding devices on a
        /// free loopback port, and runs body while it is open.
        /// </summary>
        static void WithLicenseDialog(List<AvailableDevice> devices, Action<License_Form> body)
        {
            Exception error = null;
            using (ServiceStandIn service = new ServiceStandIn(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml"), devices))
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                Devices_Form main = service.Main;
                timer.Tick += delegate
                {
                    // Polls until the dialog opened by the menu click appears.
                    License_Form lf = Application.OpenForms.OfType<License_Form>().FirstOrDefault();
                    if (lf == null)
                        return;
                    // Stopping first keeps the next tick from running body again while it waits.
                    timer.Stop();
                    try
                    {
                        // The dialog fills MacList from the service; body runs only after at least
                        // one MAC has arrived.
                        WaitFor(() => ((List<byte[]>)Get(lf, "MacList")).Count > 0);
                        body(lf);
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                    lf.Close();
                };
                timer.Start();
                // The menu item is found by its translated text.
                main.MainMenuStrip.Items.Cast<ToolStripItem>().First(i => i.Text == Translation.PurchLic).PerformClick();
            }
            if (error != null)
                throw error;
        }

        // Compose: a type added twice is one row with the summed quantity, a row is removed, and a
        // quantity that is not positive goes back to 1 with the OnlyPosNmbr error.
        [Fact]
        public void RequestRowsSumUpAndBadQuantityGoesBackToOne()
        {
            using (License_Form lf = new License_Form())
            {
                lf.Show();
                ComboBox cb = (ComboBox)Get(lf, "CB_devtype");
                NumericUpDown ud = (NumericUpDown)Get(lf, "UD_quantity");
                Button add = (Button)Get(lf, "BTN_addrow");
                DataGridView dgv = (DataGridView)Get(lf, "DGV_table");
                // Adding SMY/Z twice merges into one row, 3+2 = 5, kept at its first position.
                cb.SelectedItem = License_Form.STRING_SMY_Z; ud.Value = 3; add.PerformClick();
                cb.SelectedItem = License_Form.STRING_NOVAR; ud.Value = 1; add.PerformClick();
                cb.SelectedItem = License_Form.STRING_SMY_Z; ud.Value = 2; add.PerformClick();
                Assert.Equal(new[] { "SMY/Z=5", "NOVAR=1" }, Rows(dgv));

                foreach (string bad in new[] { "-4", "0", "x" })
                {
                    // Setting Value does not raise CellEndEdit, so the handler is called directly
                    // for column 1, row 1.
                    dgv.Rows[1].Cells["Quantity"].Value = bad;
                    Call(lf, "DGV_table_CellEndEdit", dgv, new DataGridViewCellEventArgs(1, 1));
                    // Negative, zero and non-numeric text are each reset to 1 and marked with the
                    // error text.
                    Assert.Equal("1", dgv.Rows[1].Cells["Quantity"].Value.ToString());
                    Assert.Equal(Translation.OnlyPosNmbr, dgv.Rows[1].Cells["Quantity"].ErrorText);
                }

                // The selection is cleared so that only row 0 is removed.
                dgv.ClearSelection();
                dgv.Rows[0].Selected = true;
                ((Button)Get(lf, "BTN_removerow")).PerformClick();
                Assert.Equal(new[] { "NOVAR=1" }, Rows(dgv));
            }
        }

        // Write: without a company name the message is shown and nothing is written; with it the
        // encrypted request carries the rows, the service machine's MACs and the company lines, once each.
        [Fact]
        public void RequestFileCarriesRowsMacsAndCompany()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".lrf");
            try
            {
                WithLicenseDialog(new List<AvailableDevice>(), lf =>
                {
                    ((ComboBox)Get(lf, "CB_devtype")).SelectedItem = License_Form.STRING_SML_M_N;
                    ((NumericUpDown)Get(lf, "UD_quantity")).Value = 4;
                    ((Button)Get(lf, "BTN_addrow")).PerformClick();
                    Button create = (Button)Get(lf, "BTN_lcsreq");
                    SaveFileDialog sfd = (SaveFileDialog)Get(lf, "SFD_savefile");
                    ((TextBox)Get(lf.PANEL_LicenseCompanyInfo, "TXB_Address")).Text = "1 Main Street";

                    // Only the address is filled, so the click shows the mandatory company name
                    // message and the file dialog never opens.
                    Assert.Equal(new[] { Translation.CompanyNameFieldIsMandatoryYouHaveToFillItToCompleteTheRequest }, Answer(sfd, path, create.PerformClick));
                    Assert.False(File.Exists(path));

                    lf.PANEL_LicenseCompanyInfo.TXB_CompanyName.Text = "Acme Ltd";
                    // The proposed file name drops the space from the company name and ends in
                    // today's date as ddMMyyyy; the success and send texts then arrive as one
                    // message.
                    Assert.Equal(new[] { "file:LicReq_AcmeLtd_" + DateTime.Now.ToString("ddMMyyyy"), Translation.ReqGenSucc + Environment.NewLine + Translation.ReqSend },
                        Answer(sfd, path, create.PerformClick));
                });

                // Decrypting the written file gives back the request structure.
                LicStruct lic = new EncryptDecryptLicense().Decrypt_DeserializeRequest(File.ReadAllBytes(path));
                // 0x1000 and 0x30 are the SML/M/N code pair from the name table below, and 4 is
                // the quantity.
                Assert.Equal(new uint[] { 0x1000, 0x30, 4 }, lic.ReqDevices.Single());
                Assert.Empty(lic.LicensedDevices);
                Assert.Equal(new MyETH().ETH.Select(e => e.MAC.ToString()), lic.MACs.Select(m => new System.Net.NetworkInformation.PhysicalAddress(m).ToString()));
                Assert.Contains("#$COMPANY$#Acme Ltd", lic.ListVersionInfo);
                Assert.Single(lic.ListVersionInfo, "#$ADDRESS$#1 Main Street");
                // Two version lines, plus one address line and the company line as entered.
                Assert.Equal(2, lic.ListVersionInfo.Count(s => s.StartsWith("#$VERSION$#")));
            }
            finally
            {
                File.Delete(path);
            }
        }

        // Load: a request file's rows merge into the table; a damaged file shows the message.
        [Fact]
        public void LoadedRequestMergesAndDamagedFileIsReported()
        {
            string good = Path.GetTempFileName(), bad = Path.GetTempFileName();
            try
            {
                // 0x900/0x30 is SMY/Z; 4660/48 matches no known type.
                LicStruct req = new LicStruct { ReqDevices = new List<uint[]> { new uint[] { 0x900, 0x30, 2 }, new uint[] { 4660, 48, 1 } } };
                MemoryStream ms = new MemoryStream();
                new XmlSerializer(typeof(LicStruct)).Serialize(ms, req);
                File.WriteAllBytes(good, new EncryptDecryptLicense().EncryptRequest(ms));
                // Sixteen bytes that are not a valid encrypted request.
                File.WriteAllBytes(bad, new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16 });

                using (License_Form lf = new License_Form())
                {
                    lf.Show();
                    // A row of 3 goes in first so that the loaded 2 has a row to merge into.
                    lf.AddToReq(new List<uint[]> { new uint[] { 0x900, 0x30, 3 } });
                    DataGridView dgv = (DataGridView)Get(lf, "DGV_table");
                    Button load = lf.BTN_loadreqfile;
                    // The open dialog proposes no name, hence the bare file: entry; a good file
                    // brings no message box.
                    Assert.Equal(new[] { "file:" }, Answer(lf.OFD_openlicfile, good, load.PerformClick));
                    // The loaded 2 merges with 3 into 5, and the unknown pair shows as
                    // Unknown[a][b].
                    Assert.Equal(new[] { "SMY/Z=5", "Unknown[4660][48]=1" }, Rows(dgv));

                    // The damaged file gives one message box and leaves the table as it was.
                    Assert.Equal(new[] { "file:", "License Request file is corupted" }, Answer(lf.OFD_openlicfile, bad, load.PerformClick));
                    Assert.Equal(new[] { "SMY/Z=5", "Unknown[4660][48]=1" }, Rows(dgv));
                }
            }
            finally
            {
                File.Delete(good);
                File.Delete(bad);
            }
        }

        // Licensed and used devices from the service: it holds no licence, so nothing is licensed and
        // a licence file offered to it is refused; the used devices are counted from those it holds, each type
        // in a row of its own (licensed 0), which Remove counts and Undo brings back as it was.
        [Fact]
        public void ServiceListsNoLicenceAndRefusesLicenceFile()
        {
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(file, new byte[] { 1, 2, 3 });
                List<AvailableDevice> devices = new List<AvailableDevice>();
                // The type codes repeat: two 0x4000 devices and one 0x1000.
                foreach (ushort type in new ushort[] { 0x4000, 0x1000, 0x4000 })
                    devices.Add(new AvailableDevice { Identify = new SmpIdentify { Identifycation = new CIdentification((ushort)0x30, type) } });
                WithLicenseDialog(devices, lf =>
                {
                    DataGridView dgv = (DataGridView)Get(lf, "DGV_Licensed");
                    Func<string[]> used = () => dgv.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value + "=" + r.Cells[1].Value + "/" + r.Cells[2].Value).ToArray();
                    // Used counts are grouped by type in order of first appearance, each with
                    // licensed 0.
                    Assert.Equal(new[] { "SMP/PQ/V=0/2", "SML/M/N=0/1" }, used());
                    Assert.Equal(new[] { new uint[] { 0x4000, 0x30, 2 }, new uint[] { 0x1000, 0x30, 1 } }, (List<uint[]>)Get(lf, "UsedList"));
                    dgv.ClearSelection();
                    dgv.Rows[1].Selected = true;
                    ((Button)Get(lf, "BTN_RmvLic")).PerformClick();
                    // The removed row had licensed 0, so the removed count stays 0.
                    Assert.Equal(new[] { "0", "SMP/PQ/V=0/2" }, new[] { ((Label)Get(lf, "LBL_RemDevs")).Text }.Concat(used()));
                    lf.BTN_UndoChngs.PerformClick();
                    Assert.Equal(new[] { "SMP/PQ/V=0/2", "SML/M/N=0/1" }, used());
                    // These three bytes are no licence the service accepts.
                    Answer(lf.OFD_openlicfile, file, lf.BTN_loadlcsfile.PerformClick);
                    Label error = (Label)Get(lf, "LBL_Error");
                    // The service's answer arrives asynchronously, so the error text is awaited.
                    WaitFor(() => error.Text == Translation.LicsNotLoad);
                });
            }
            finally
            {
                File.Delete(file);
            }
        }

        // Usage goes onto the licensed rows, unknown types included; removing a licensed row adds its quantity
        // to LBL_RemDevs; Undo brings the rows and their usage back and resets the count.
        [Fact]
        public void RemovedLicensedRowIsCountedAndUndone()
        {
            using (License_Form lf = new License_Form())
            {
                lf.Show();
                lf.SetLicensedList(new List<uint[]> { new uint[] { 0x4000, 0x30, 5 }, new uint[] { 0x2000, 0x30, 2 }, new uint[] { 4660, 48, 1 } });
                // Usage set after the licensed list lands on the matching rows; the 0x2000 row
                // gets none.
                lf.SetUsedList(new List<uint[]> { new uint[] { 0x4000, 0x30, 3 }, new uint[] { 4660, 48, 1 } });
                DataGridView dgv = (DataGridView)Get(lf, "DGV_Licensed");
                Label removed = (Label)Get(lf, "LBL_RemDevs");
                Assert.Equal("3", dgv.Rows[0].Cells["Used"].Value.ToString());
                Assert.Equal("1", dgv.Rows[2].Cells["Used"].Value.ToString());

                dgv.ClearSelection();
                dgv.Rows[0].Selected = true;
                ((Button)Get(lf, "BTN_RmvLic")).PerformClick();
                // The count is the removed row's licensed quantity, 5, not its usage of 3.
                Assert.Equal("5", removed.Text);
                Assert.Equal(new[] { "SMU=2", "Unknown[4660][48]=1" }, Rows(dgv));

                lf.BTN_UndoChngs.PerformClick();
                Assert.Equal("0", removed.Text);
                Assert.Equal(new[] { "SMP/PQ/V=5", "SMU=2", "Unknown[4660][48]=1" }, Rows(dgv));
                // Undo restores the usage of the restored row as well.
                Assert.Equal("3", dgv.Rows[0].Cells["Used"].Value.ToString());
            }
        }

        // Every device type name maps to its code pair (GetDev) and the pair back to a name; an unknown pair
        // travels as Unknown[a][b].
        [Theory]
        [InlineData(License_Form.STRING_SMP_PQ_V, 0x4000u, 0x30u, License_Form.STRING_SMP_PQ_V)]
        [InlineData(License_Form.STRING_NOVAR, 0u, 0x40u, License_Form.STRING_NOVAR)]
        [InlineData(License_Form.STRING_SMU, 0x2000u, 0x30u, License_Form.STRING_SMU)]
        [InlineData(License_Form.STRING_SMY_Z, 0x900u, 0x30u, License_Form.STRING_SMY_Z)]
        [InlineData(License_Form.STRING_SML_M_N, 0x1000u, 0x30u, License_Form.STRING_SML_M_N)]
        [InlineData(License_Form.STRING_SIMON341, 0x9000u, 0x18u, License_Form.STRING_SIMON341)]
        [InlineData(License_Form.STRING_SIMONPQ, 0x8000u, 0x18u, License_Form.STRING_SIMONPQ)]
        [InlineData(License_Form.STRING_KWZ_ZPA, 0x1u, 0x1001u, License_Form.STRING_GENERICELMER)]
        [InlineData(License_Form.STRING_GENERICELMER, 0x1u, 0x1001u, License_Form.STRING_GENERICELMER)]
        [InlineData(License_Form.STRING_IOMODULES, 0x1u, 0x2000u, License_Form.STRING_IOMODULES)]
        [InlineData(License_Form.STRING_GPRS, 0x1u, 0x80u, License_Form.STRING_GPRS)]
        [InlineData(License_Form.STRING_NRC, 0x81u, 0x90u, License_Form.STRING_NRC)]
        [InlineData(License_Form.STRING_SMC_D_PA, 0x1118u, 0x50u, License_Form.STRING_SMC_D_PA)]
        [InlineData("Unknown[4660][48]", 4660u, 48u, "Unknown[4660][48]")]
        public void DeviceNamesMapToCodesAndBack(string name, uint code0, uint code1, string back)
        {
            using (License_Form lf = new License_Form())
            {
                // GetDev is private, hence the reflective Call.
                Assert.Equal(new[] { code0, code1 }, (uint[])Call(lf, "GetDev", name));
                // Adding the pair with quantity 1 shows the name it maps back to; the pair shared
                // by STRING_KWZ_ZPA and STRING_GENERICELMER shows as the latter.
                lf.AddToReq(new List<uint[]> { new uint[] { code0, code1, 1 } });
                Assert.Equal(new[] { back + "=1" }, Rows((DataGridView)Get(lf, "DGV_table")));
            }
        }
    }
}
