/*
 * Builds encrypted license request files. One grid lists the device types and quantities being
 * asked for, and a second lists licensed types with their usage; rows can be dropped from the
 * second grid and the drop undone. Devices move through the form as uint arrays of [type code,
 * property code, count]. Four matching if-chains turn a code pair into a display name, and GetDev
 * turns a name back into a pair, so incoming lists and loaded request files end up as grid rows
 * and come back out as arrays. Other code feeds the form through SetMacList, AddServiceVersion,
 * SetLicensedList, SetUsedList and AddToReq, and several of these use BeginInvoke to reach the UI
 * thread. SetLicensedList has to run before SetUsedList so that usage lands in the licensed rows.
 * A file is written only when a MAC list is present and a company name has been entered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using log4net;
using QUADETOR.Remoting.Structures;
using System.Xml.Serialization;
using System.IO;
using QUADETOR.Structures;
using Client.Resources;
using QUADETOR.Lib;

namespace Client
{
    public partial class License_Form : DevExpress.XtraEditors.XtraForm
    {

        #region Variables
        /// <summary>
        /// Shared by every instance of the form; CreateFile logs the exception here when writing
        /// the request fails.
        /// </summary>
        protected static readonly log4net.ILog log = LogManager.GetLogger(typeof(License_Form));

        public bool edited = true;
        /// <summary>
        /// These display names are the only link between grid rows and device codes. GetDev and the
        /// four mapping chains compare them by exact text, so changing a string also changes how
        /// existing rows are converted back into codes.
        /// </summary>
        public const String STRING_NOVAR                                = "NOVAR";
        public const String STRING_SMP_PQ_V                             = "SMP/PQ/V";
        public const String STRING_SMU                                  = "SMU";
        public const String STRING_SMY_Z                                = "SMY/Z";
        public const String STRING_SML_M_N                              = "SML/M/N";
        /// <summary>
        /// FillDevCB does not offer STRING_SMU, STRING_SIMON341, STRING_SIMONPQ or STRING_KWZ_ZPA.
        /// The first three appear only when an incoming code pair maps to them; GetDev still
        /// accepts all four.
        /// </summary>
        public const String STRING_SIMON341                             = "SIMON341+";
        public const String STRING_SIMONPQ                              = "SIMONPQ";
        public const String STRING_KWZ_ZPA                              = "KWZ/ZPA";
        public const String STRING_GPRS                                 = "GPRS";
        public const String STRING_NRC                                  = "NRC";
        public const String STRING_Unknown                              = "Unknown";
        public const String STRING_GENERICELMER                         = "Generic ElMeter";
        public const String STRING_IOMODULES 	                        = "IO Modules";

        
        public const String STRING_SMC_D_PA = "SMC/D, PA";

        /// <summary>
        /// MacList comes from SetMacList and is sent as-is in the request; a null or empty list
        /// stops any file from being written. LicensedList and UsedList keep the last lists
        /// received so BTN_UndoChngs can rebuild the licensed grid. VersionList holds the marked
        /// version lines followed by the company strings.
        /// </summary>
        private List<Byte[]> MacList = new List<byte[]>();
        private List<uint[]> LicensedList = new List<uint[]>();
        private List<uint[]> UsedList = new List<uint[]>();
        private List<string> VersionList = new List<string>();
        

        //On Communication panel
        public const ushort PROP_SMC = 0x0050;
        public const ushort PROP_SMD = 0x0058;
        public const ushort PROP_NOVAR = 0x0040;
        public const ushort PROP_SM = 0x0030; 
        public const ushort PROP_MODEM = 0x0080;
        public const ushort PROP_SIMON = 0x0018; 
        public const ushort PROP_KWZ = 0x1001;
        public const ushort PROP_ZPA = 0x1002;
        public const ushort PROP_NRC = 0x0090;
        public const ushort PROP_GENELM = 0x1000;
        public const ushort PROP_IOMODULES = 0x2000;

        /// <summary>
        /// Several of these names share a value: KM_GPRS, ZPA and IOmodules are defined as KWZ
        /// (0x0001), and COMAR is SMC_Comar. A const may refer to one declared further down, as
        /// KM_GPRS does with KWZ.
        /// </summary>
        public const ushort SMC_Comar = 0x1118;
        public const ushort PA = 0xA000;
        public const ushort SMD = 0x2100;
        public const ushort NOVAR = 0x0000;
        public const ushort SMZ = 0x1100;
        public const ushort SMY = 0x900;
        public const ushort KM_GPRS = KWZ;
        public const ushort ES_MODULE = 0x0002;
        public const ushort KWZ = 0x0001;
        public const ushort SML_M_N = 0x1000;
        public const ushort SMP = 0x4000;
        public const ushort SMPQ = 0x6000;
        public const ushort SMV = 0x3000;
        public const ushort SMU = 0x2000;
        public const ushort SIMONPQ = 0x8000;
        public const ushort COMAR = SMC_Comar;
        public const ushort SIMON_PLUS = 0x9000;
        public const ushort ZPA = KWZ;
        public const ushort NRC = 0x0081;
        public const ushort IOmodules = KWZ;
        #endregion

        #region Init
        public License_Form()
        {
            InitializeComponent();

           
            // Puts the remaining-licenses label 2 pixels to the right of the end of label3,
            // whatever width label3 ends up with after resources are applied.
            int pixels=2;
            LBL_RemDevs.Location = new System.Drawing.Point(label3.Location.X+label3.Width+pixels, LBL_RemDevs.Location.Y);

            // TOOLTIPS
            BtnTooltip = new ToolTip(new System.ComponentModel.Container());
            BtnTooltip.SetToolTip(BTN_lcsreq, Client.Resources.Translation.ReqSend);
            BtnTooltip.SetToolTip(BTN_loadlcsfile, Client.Resources.Translation.LoadLicFile);
   

            // This selects the first item the designer loaded from resources; FillDevCB below then
            // replaces that list and selects index 0 again.
            CB_devtype.SelectedIndex = 0;
            
            
            // Let ESC close the window
            System.Windows.Forms.Button b = new System.Windows.Forms.Button();
            // The Close(object, EventArgs) overload below is used as the handler because the
            // parameterless Form.Close does not fit the EventHandler signature.
            b.Click += new EventHandler(Close);
            this.CancelButton = b;

            // Replaces the resource-loaded items so the combo shows the STRING_ constants, which
            // are the texts GetDev can turn back into codes.
            FillDevCB();
        }

        /// <summary>
        /// The order here sets the order of the drop-down, and index 0 (STRING_SMP_PQ_V) is the
        /// default selection.
        /// </summary>
        private void FillDevCB()
        {
           
              //Fill items
              CB_devtype.Items.Clear();
              CB_devtype.Items.Add(STRING_SMP_PQ_V);
              CB_devtype.Items.Add(STRING_SMY_Z);
              CB_devtype.Items.Add(STRING_NOVAR);
              CB_devtype.Items.Add(STRING_SML_M_N);
              CB_devtype.Items.Add(STRING_SMC_D_PA);
              CB_devtype.Items.Add(STRING_GENERICELMER);
              CB_devtype.Items.Add(STRING_GPRS);
              CB_devtype.Items.Add(STRING_NRC);
              CB_devtype.Items.Add(STRING_IOMODULES);
              //Choose default
              CB_devtype.SelectedIndex = 0;

        }


        #endregion
        /// <summary>
        /// Only an adapter for event wiring. The inner call binds to the parameterless Form.Close,
        /// so it does not call itself.
        /// </summary>
        private void Close(object sender, EventArgs e)
        {
            this.Close();
        }

      
        /// <summary>
        /// Can be called from any thread. Off the UI thread it queues itself with BeginInvoke and
        /// returns at once, so the rows are not yet cleared when the call returns.
        /// </summary>
        public void ClearReqTab()
        {
            if (DGV_table.InvokeRequired)
            {
                DGV_table.BeginInvoke(new delegat2(ClearReqTab));
                return;
            }

            DGV_table.Rows.Clear();
        }

        /// <summary>
        /// Shows text on LBL_Error for 10 seconds. The timer is stopped before the text is set, so
        /// each new message starts the countdown again and ResetLabel clears the label 10 s after
        /// the latest message.
        /// </summary>
        public void SetErrorLabel(string text)
        {
            if (LBL_Error.InvokeRequired)
            {
                LBL_Error.BeginInvoke(new delegat3(SetErrorLabel), new object[] {text});
                return;
            }

            // tmr is a Windows Forms timer, so Tick, and therefore ResetLabel, runs on the UI
            // thread that owns the label.
            tmr.Stop();

            LBL_Error.Text = text;
            
            
                tmr.Interval = 10000;
                tmr.Tick += new EventHandler(ResetLabel);
                tmr.Start();
           
        }

        /// <summary>
        /// Clears the label and stops the timer, so the message disappears once and the timer does
        /// not keep ticking.
        /// </summary>
        public void ResetLabel(object s, EventArgs e)
        {
            LBL_Error.Text = "";
            tmr.Stop();
        }

        /// <summary>
        /// Rows are merged by display name. If the name is already in DGV_table, rw[1] is added to
        /// its Quantity; otherwise rw is added as a new row. For example, "SMY/Z" with 3 and then
        /// "SMY/Z" with 2 give one row with 5. After a merge the cell holds an int rather than a
        /// string, which is why readers call ToString before parsing.
        /// </summary>
        public void AddRowToTable(String[] rw)
        {
            int rownum = 0;
            bool row_exists = false;
            if (DGV_table.Rows.Count > 0)
            {
                foreach (DataGridViewRow row in DGV_table.Rows)
                {
                    // DevType is read-only and users cannot add rows, so every row comes from code
                    // and has a name here.
                    if (row.Cells["DevType"].Value.ToString() == rw[0])
                    {
                        rownum = row.Index;
                        row_exists = true;
                        break;
                    }
                }
            }


            if (row_exists)
            {
                DGV_table.Rows[rownum].Cells["Quantity"].Value = int.Parse(DGV_table.Rows[rownum].Cells["Quantity"].Value.ToString()) + int.Parse(rw[1]);
            }
            else
            {
                DGV_table.Rows.Add(rw);
            }
        }

        /// <summary>
        /// Keeps a reference to the caller's list rather than a copy. Passing null or an empty list
        /// makes BTN_lcsreq_Click and CreateFile do nothing.
        /// </summary>
        public void SetMacList(List<byte[]> maclist)
        {
            this.MacList = maclist;
        }

        private void BTN_addrow_Click(object sender, EventArgs e)
        {
            // The quantity comes from UD_quantity, which is limited to 1 through 9999, so a new
            // row always starts with a positive count.
            if (CB_devtype.SelectedItem != null)
            {
                String[] s = new String[2];
                s[0] = CB_devtype.SelectedItem.ToString();
                s[1] = UD_quantity.Value.ToString();
                AddRowToTable(s);
            }
        }

        private void BTN_removerow_Click(object sender, EventArgs e)
        {
            try
            {
                // MultiSelect is off, so there is at most one selected row. Any exception from the
                // removal is caught and ignored.
                if (DGV_table.SelectedRows != null && DGV_table.SelectedRows.Count > 0)
                {
                    DGV_table.Rows.Remove(DGV_table.SelectedRows[0]);
                }
            }
            catch
            {
                
            }

            
        }

        /// <summary>
        /// Replaces the whole list, including any company strings, with two lines: the service
        /// version and this client's version. Both carry the "#$VERSION$#" prefix, which
        /// AddCompanyInfo relies on to keep them when it swaps company strings. The lock matches
        /// the one in AddCompanyInfo.
        /// </summary>
        public void AddServiceVersion(String ServVersion)
        {
            lock (VersionList)
            {
                VersionList.Clear();
                VersionList.Add("#$VERSION$#" + ServVersion);
                VersionList.Add("#$VERSION$#" + VersionInformation.FullVersionInfo);
            }
        }

        /// <summary>
        /// Turns each requested row into [type code, property code, quantity] through GetDev. Rows
        /// whose names map to the same pair are merged by adding their quantities. STRING_KWZ_ZPA
        /// and STRING_GENERICELMER both map to (0x1, 0x1001), so rows of 2 and 5 for them become
        /// one entry of 7.
        /// </summary>
        List<uint[]> GetReqDevices()
        {
            List<uint[]> ReqDev = new List<uint[]>();


            foreach(DataGridViewRow row in DGV_table.Rows)
            {
                uint[] dev;
                uint[] reqdev=new uint[3];
                dev = GetDev(row.Cells["DevType"].Value.ToString());
                reqdev[0] = dev[0];
                reqdev[1]= dev[1];
                // DGV_table_CellEndEdit turns any non-integer or sub-1 edit into 1, so Quantity
                // always parses as a positive number here.
                reqdev[2]= uint.Parse(row.Cells["Quantity"].Value.ToString());

                bool dev_exists = false;
                foreach (uint[] d in ReqDev)
                {
                    if (d[0] == reqdev[0] && d[1] == reqdev[1])
                    {
                        dev_exists = true;
                        d[2] += reqdev[2];
                        break;
                    }
                }
                if (!dev_exists)
                {
                    ReqDev.Add(reqdev);
                }
                
            }

            return ReqDev;
        }

        /// <summary>
        /// Works the same way as GetReqDevices, but over the rows left in DGV_Licensed after any
        /// removals. Rows with a null or empty name are skipped.
        /// </summary>
        List<uint[]> GetLicDevices()
        {
            List<uint[]> LicDev = new List<uint[]>();


            foreach (DataGridViewRow row in DGV_Licensed.Rows)
            {
                if (row.Cells["DevType2"].Value != null && row.Cells["DevType2"].Value.ToString() != "")
                {
                    uint[] dev;
                    uint[] reqdev = new uint[3];
                    dev = GetDev(row.Cells["DevType2"].Value.ToString());
                    reqdev[0] = dev[0];
                    reqdev[1] = dev[1];
                    // Rows that SetUsedList added for a type with no license carry "0" in
                    // Quantity2, so they produce entries with a count of 0.
                    reqdev[2] = uint.Parse(row.Cells["Quantity2"].Value.ToString());

                    bool dev_exists = false;
                    foreach (uint[] d in LicDev)
                    {
                        if (d[0] == reqdev[0] && d[1] == reqdev[1])
                        {
                            dev_exists = true;
                            d[2] += reqdev[2];
                            break;
                        }
                    }
                    if (!dev_exists)
                    {
                        LicDev.Add(reqdev);
                    }
                }
            }


            return LicDev;
        }

        /// <summary>
        /// Does nothing unless a MAC list is set. It fills a LicStruct from the two device lists,
        /// the removal counter and VersionList, XML-serializes it into memory, lets the user pick a
        /// .lrf file name, and then writes the bytes returned by EncryptRequest. A failure while
        /// writing is shown to the user and logged; cancelling the dialog writes nothing.
        /// </summary>
        void CreateFile(List<uint[]> req, List<uint[]> lic)
        {

            if (MacList != null && MacList.Count>0)
            {
                QUADETOR.Remoting.Structures.EncryptDecryptLicense lic_handler = new EncryptDecryptLicense();

                QUADETOR.Remoting.Structures.LicStruct lic_struct = new QUADETOR.Remoting.Structures.LicStruct();
                lic_struct.MACs = this.MacList;
                lic_struct.ReqDevices = req;
                lic_struct.LicensedDevices = lic;
                // The counter text is set to "0" by BTN_loadlcsfile_Click, BTN_UndoChngs_Click and
                // SetLicensedList, and BTN_RmvLic_Click increases it.
                lic_struct.RemovedLicenses = int.Parse(LBL_RemDevs.Text);
                lic_struct.ListVersionInfo = this.VersionList;

                XmlSerializer serializer = new XmlSerializer(typeof(LicStruct));
                MemoryStream ms = new MemoryStream();




                using (ms)
                {
                        String validName = this.GetValidName();
                        String date = this.GetDate();
                        serializer.Serialize(ms, lic_struct);
                        SFD_savefile.Filter = "License request file|*.lrf";
                        // The suggested name is "LicReq_" followed by the cleaned company name, an
                        // underscore and GetDate's ddMMyyyy string. OverwritePrompt asks before
                        // replacing an existing file.
                        SFD_savefile.FileName = "LicReq_" + validName + "_" + date;
                        SFD_savefile.OverwritePrompt = true;
                        if (SFD_savefile.ShowDialog() == DialogResult.OK)
                        {
                            try
                            {
                                // FileMode.Create truncates an existing file, so a shorter request
                                // never leaves old bytes behind.
                                using (FileStream writer = new FileStream(SFD_savefile.FileName, FileMode.Create))
                                {
                                    byte[] chypertext = lic_handler.EncryptRequest(ms);
                                    writer.Write(chypertext, 0, chypertext.Length);
                                    writer.Flush();
                                    ms.Close();
                                    writer.Close();

                                }

                                MessageBox.Show(Client.Resources.Translation.ReqGenSucc + Environment.NewLine + Client.Resources.Translation.ReqSend);
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show(Client.Resources.Translation.ErrOcurLicReq);
                                log.Error(ex);
                            }
                        }
                }
            }
           
        }

        /// <summary>
        /// In the code shown, this click only resets the removal counter and clears the error text.
        /// </summary>
        private void BTN_loadlcsfile_Click(object sender, EventArgs e)
        {
            LBL_RemDevs.Text = "0";
            LBL_Error.Text = "";
        }

        /// <summary>
        /// Adds the selected row's licensed quantity to the removal counter and then drops the row.
        /// For example, with a counter of "2" and a selected row with Quantity2 5, the counter
        /// becomes "7". Exceptions, such as a quantity that cannot be parsed, are caught and leave
        /// the grid unchanged.
        /// </summary>
        private void BTN_RmvLic_Click(object sender, EventArgs e)
        {
            try
            {
                if (DGV_Licensed.SelectedRows != null && DGV_Licensed.SelectedRows.Count > 0)
                {
                    LBL_RemDevs.Text = (int.Parse(LBL_RemDevs.Text) + int.Parse(DGV_Licensed.SelectedRows[0].Cells["Quantity2"].Value.ToString())).ToString();
                    DGV_Licensed.Rows.Remove(DGV_Licensed.SelectedRows[0]);
                }
            }
            catch
            {
                
            }
        }

        private void BTN_UndoChngs_Click(object sender, EventArgs e)
        {
            // Restores the rows removed from DGV_Licensed with their usage, and resets the counter.
            // The grid is emptied first: SetLicensedList keeps it when nothing is licensed, and the
            // usage would be added twice.
            DGV_Licensed.Rows.Clear();
            SetLicensedList(LicensedList);
            SetUsedList(UsedList);
            LBL_RemDevs.Text = "0";
        }

        /// <summary>
        /// Turns the company name into part of a file name. Characters invalid in file names and
        /// all spaces are removed, so "A B/C" becomes "ABC". An empty result is replaced by "Null".
        /// </summary>
        private String GetValidName()
        {
            String companyName = String.Empty;
            companyName = PANEL_LicenseCompanyInfo.TXB_CompanyName.Text;
            StringBuilder sb = new StringBuilder(companyName);
            foreach (char c in Path.GetInvalidFileNameChars())
            {
               
                sb.Replace(c.ToString(), string.Empty);
            }
            sb.Replace(" ", string.Empty);
            if (sb.Length> 0)
                return sb.ToString();
            return "Null";
        }

        /// <summary>
        /// Builds day, month and year with no separators and pads day and month to two digits. For
        /// example, day 5 and month 3 give "0503", followed by the year.
        /// </summary>
        private String GetDate()
        {



            String ds;
            String ms;

            String date;

            ds = DateTime.Now.Day.ToString();

            ms = DateTime.Now.Month.ToString();


            if (ds.Length < 2)
                ds = "0" + ds;

            if (ms.Length < 2)
                ms = "0" + ms;


            date = ds + ms + DateTime.Now.Year;
            return date;
        }


        /// <summary>
        /// Collects both device lists and refreshes the company strings in VersionList before any
        /// check runs. With no MAC list the click silently does nothing. A missing company name
        /// stops the request with a message, and an empty request list asks for confirmation before
        /// a file with no requested devices is written.
        /// </summary>
        private void BTN_lcsreq_Click(object sender, EventArgs e)
        {
            List<uint[]> reqdevs=null;
            List<uint[]> lincdevs=null;

            reqdevs = this.GetReqDevices();
            lincdevs = this.GetLicDevices();

            // Company strings replace those of an earlier click; the version lines stay.
            this.AddCompanyInfo();
            if (MacList != null && MacList.Count > 0)
            {

                // CheckCompName returns true when the name is missing, so true here means stop.
                if (this.CheckCompName() == true)
                {
                    MessageBox.Show(Client.Resources.Translation.CompanyNameFieldIsMandatoryYouHaveToFillItToCompleteTheRequest);
                    return;
                }

                if ((reqdevs == null) || (reqdevs.Count == 0))
                {
                    DialogResult res = MessageBox.Show(Client.Resources.Translation.NotReqNewLic, Client.Resources.Translation.GenLicense, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (res != DialogResult.Yes)
                        return;
                }

                CreateFile(reqdevs, lincdevs);
            }
        }

        /// <summary>
        /// Returns true when the company name is empty or only spaces, and false when it has any
        /// other character.
        /// </summary>
        bool CheckCompName()
        {
            string cn = PANEL_LicenseCompanyInfo.TXB_CompanyName.Text;
            cn = cn.Replace(" ", "");
            if (cn.Length> 0)
            {
                return false;

            }
            return true;
        }

        /// <summary>
        /// If the panel returns null, VersionList is left as it is. Otherwise every entry without
        /// the version prefix is removed and the panel's strings are appended after the version
        /// lines.
        /// </summary>
        void AddCompanyInfo()
        {
            List<string> list=null;

            list = PANEL_LicenseCompanyInfo.GetStrings();

            if (list != null)
            {
                // Locks the same list as AddServiceVersion, so the remove-and-append step and the
                // clear-and-add step cannot interleave.
                lock (VersionList)
                {
                    VersionList.RemoveAll(s => !s.StartsWith("#$VERSION$#"));
                    VersionList.AddRange(list);
                }
            }
        }


        /// <summary>
        /// Reads a chosen .lrf file, decrypts and deserializes it, and merges its requested devices
        /// into DGV_table. Existing rows are added to, not replaced. Any exception while reading or
        /// decoding shows a message, and lic then stays null, so nothing is added.
        /// </summary>
        private void BTN_loadreqfile_Click(object sender, EventArgs e)
        {
            OFD_openlicfile.Filter = "License request file|*.lrf";
            OFD_openlicfile.FileName = "";
            if (OFD_openlicfile.ShowDialog() == DialogResult.OK)
            {
                LicStruct lic=null;
                try
                {
                    byte[] buff = File.ReadAllBytes(OFD_openlicfile.FileName);
                    QUADETOR.Remoting.Structures.EncryptDecryptLicense lic_handler = new EncryptDecryptLicense();

                    

                    lic = lic_handler.Decrypt_DeserializeRequest(buff);
                    

                }
                catch (Exception)
                {
                    MessageBox.Show("License Request file is corupted");
                }
                if (lic != null)
                    AddToReqTable(lic);
            }

        }

        private void groupBox1_Enter(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// These delegate types exist only so the public setters can pass themselves to BeginInvoke
        /// with the right signature when they are called off the UI thread.
        /// </summary>
        private delegate void delegat2();
        private delegate void delegat3(string s);

        
        private System.Windows.Forms.Timer tmr = new System.Windows.Forms.Timer();

        private delegate void delegat(List<uint[]> list);
        /// <summary>
        /// Merges per-type usage into DGV_Licensed and keeps the list for undo. Each entry is [type
        /// code, property code, used count]. A null or empty list leaves the grid untouched.
        /// </summary>
        public void SetUsedList(List<uint[]> useddev)
        {
            

                if (DGV_Licensed.InvokeRequired)
                {
                    DGV_Licensed.BeginInvoke(new delegat(SetUsedList), new object[] {useddev});
                    return;
                }
            

                UsedList = useddev;
                int rownum = 0;
                bool row_exists = false;
                if (useddev != null && useddev.Count > 0)
                {
                 
                    foreach (uint[] dev in useddev)
                    {
                        // Entries have three elements, so rw has two: rw[0] is the display name
                        // and rw[1] is the count.
                        String[] rw = new String[dev.Length - 1];


                        // The order of these tests matters because the masked tests look only at
                        // dev[1]. For example, (0x1000, 0x30) is caught by the STRING_SML_M_N test
                        // before the mask can be applied, while (0x1, 0x1001) gives 0x1001 &
                        // 0xFFFFF000 = 0x1000 and maps to STRING_GENERICELMER.
                        if ((dev[0] == 0x4000 || dev[0] == 0x3000 || dev[0] == 0x6000) &&
                            dev[1] == 0x30)
                        {
                            rw[0] = STRING_SMP_PQ_V;
                        }
                        else if ((dev[0] == 0x2000) && (dev[1] == 0x30))
                        {
                            rw[0] = STRING_SMU;
                        }
                        else if ((dev[0] == 0x900 || dev[0] == 0x1100) &&
                            (dev[1] == 0x30))
                        {
                            rw[0] = STRING_SMY_Z;
                        }
                        else if ((dev[0] == 0) && (dev[1] == 0x40))
                        {
                            rw[0] = STRING_NOVAR;
                        }
                        else if ((dev[0] == 0x1000) && (dev[1] == 0x30))
                        {
                            rw[0] = STRING_SML_M_N;
                        }
                        else if ((dev[0] == 0x9000) && (dev[1] == 0x18))
                        {
                            rw[0] = STRING_SIMON341;
                        }
                        else if ((dev[0] == 0x8000) && (dev[1] == 0x18))
                        {
                            rw[0] = STRING_SIMONPQ;
                        }
                        else if((dev[1] & 0xFFFFF000) == 0x1000)
                        {
                            rw[0] = STRING_GENERICELMER;
                        }
                        else if((dev[1] & 0xFFFFF000) == 0x2000) 
                        {
                            rw[0] = STRING_IOMODULES;
                        }
                        else if ((dev[0] == 0x0001) && (dev[1] == 0x0080))
                        {
                            rw[0] = STRING_GPRS;
                        }
                        else if ((dev[0] == 0x0081) && (dev[1] == 0x0090))
                        {
                            rw[0] = STRING_NRC;
                        }
                        else if (((dev[0] == 0xA000) && (dev[1] == 0x30)) ||
                            ((dev[0] == 0x2100) && (dev[1] == 0x58)) ||
                            ((dev[0] == 0x1118) && (dev[1] == 0x50)))
                        {
                            rw[0] = STRING_SMC_D_PA;
                        }
                      
                        else
                        {
                            // An unmatched pair becomes "Unknown[a][b]" with both codes in
                            // decimal. GetDev splits this text on the brackets to get a and b
                            // back, so unknown types survive the round trip through the grid.
                            rw[0] = STRING_Unknown + "[" + dev[0] + "]" + "[" + dev[1] + "]";
                        }
                     
                        rw[1] = dev[2].ToString();
                        row_exists = false;

                        // Usage is merged into the row SetLicensedList created for the type; a type
                        // without one gets a row of its own with a licensed quantity of 0.
                        if (DGV_Licensed.Rows.Count > 0)
                        {
                            foreach (DataGridViewRow row in DGV_Licensed.Rows)
                            {
                                if (row.Cells["DevType2"].Value.ToString() == rw[0])
                                {
                                    rownum = row.Index;
                                    row_exists = true;
                                    break;
                                }
                            }
                        }

                        if (row_exists)
                        {
                            // An empty Used cell counts as the column's NullValue "0", so the
                            // first addition starts from zero (Mono's FormattedValue gives "").
                            DGV_Licensed.Rows[rownum].Cells["Used"].Value = int.Parse((DGV_Licensed.Rows[rownum].Cells["Used"].Value ?? Used.DefaultCellStyle.NullValue).ToString()) + int.Parse(rw[1]);
                        }
                        else
                        {
                            // The three values fill DevType2, Quantity2 and Used in order, giving
                            // a row that is used but has a licensed quantity of 0.
                            DGV_Licensed.Rows.Add(rw[0], "0", rw[1]);
                        }
                    }


                }
           
        }

        /// <summary>
        /// Uses the same code-to-name chain as SetUsedList and the same merge-by-name rule as
        /// AddRowToTable, so the quantities in a loaded request are added to any matching rows
        /// already in DGV_table.
        /// </summary>
        private void AddToReqTable(LicStruct lic)
        {
            

            int rownum = 0;
            bool row_exists = false;
            // A request with no ReqDevices (null or empty) adds nothing.
            if (lic.ReqDevices != null && lic.ReqDevices.Count > 0)
            {
                foreach (uint[] dev in lic.ReqDevices)
                {
                    String[] rw = new String[dev.Length - 1];


                    if ((dev[0] == 0x4000 || dev[0] == 0x3000 || dev[0] == 0x6000) &&
                        dev[1] == 0x30)
                    {
                        rw[0] = STRING_SMP_PQ_V;
                    }
                    else if((dev[0] == 0x2000) && (dev[1] == 0x30))
                    {
                        rw[0] = STRING_SMU;
                    }
                    else if ((dev[0] == 0x900 || dev[0] == 0x1100) &&
                        (dev[1] == 0x30))
                    {
                        rw[0] = STRING_SMY_Z;
                    }
                    else if ((dev[0] == 0) && (dev[1] == 0x40))
                    {
                        rw[0] = STRING_NOVAR;
                    }
                    else if ((dev[0] == 0x1000) && (dev[1] == 0x30))
                    {
                        rw[0] = STRING_SML_M_N;
                    }
                    else if ((dev[0] == 0x9000) && (dev[1] == 0x18))
                    {
                        rw[0] = STRING_SIMON341;
                    }
                    else if ((dev[0] == 0x8000) && (dev[1] == 0x18))
                    {
                        rw[0] = STRING_SIMONPQ;
                    }
                    else if ((dev[1] & 0xFFFFF000) == 0x1000)
                    {
                        rw[0] = STRING_GENERICELMER;
                    }
                    else if ((dev[1] & 0xFFFFF000) == 0x2000)
                    {
                        rw[0] = STRING_IOMODULES;
                    }
                    else if ((dev[0] == 0x0001) && (dev[1] == 0x0080))
                    {
                        rw[0] = STRING_GPRS;
                    }
                    else if ((dev[0] == 0x0081) && (dev[1] == 0x0090))
                    {
                        rw[0] = STRING_NRC;
                    }
                    else if (((dev[0] == 0xA000) && (dev[1] == 0x30)) || 
                             ((dev[0] == 0x2100) && (dev[1] == 0x58)) || 
                             ((dev[0] == 0x1118) && (dev[1] == 0x50)))
                    {
                        rw[0] = STRING_SMC_D_PA;
                    }
                    else
                    {
                        rw[0] = STRING_Unknown + "[" + dev[0] + "]" + "[" + dev[1] + "]";
                    }
                    
                    
                    
                    
                    
                    rw[1] = dev[2].ToString();
                    row_exists = false;
                    if (DGV_table.Rows.Count > 0)
                    {
                        foreach (DataGridViewRow row in DGV_table.Rows)
                        {
                            if (row.Cells["DevType"].Value.ToString() == rw[0])
                            {
                                rownum = row.Index;
                                row_exists = true;
                                break;
                            }
                        }
                    }

                    if (row_exists)
                    {
                        DGV_table.Rows[rownum].Cells["Quantity"].Value = int.Parse(DGV_table.Rows[rownum].Cells["Quantity"].Value.ToString()) + int.Parse(rw[1]);
                    }
                    else
                    {
                        DGV_table.Rows.Add(rw);
                    }
                }


            }
        }

        /// <summary>
        /// Rebuilds DGV_Licensed from [type code, property code, licensed count] entries and resets
        /// the removal counter. The list is stored before the thread check, so LicensedList already
        /// holds it when the call returns, even though the grid update is queued to the UI thread.
        /// </summary>
        public void SetLicensedList(List<uint[]> licensdev)
        {
            LicensedList = licensdev;

            if (DGV_Licensed.InvokeRequired)
            {
                DGV_Licensed.BeginInvoke(new delegat(SetLicensedList), new object[] {licensdev});
                return;
            }

            if (licensdev != null && licensdev.Count > 0)
            {
                // The grid is rebuilt from scratch, so any rows removed with BTN_RmvLic reappear
                // and the removal count starts again.
                DGV_Licensed.Rows.Clear();
                LBL_RemDevs.Text = "0";
                foreach (uint[] d in licensdev)
                {
                    String[] rw = new String[d.Length - 1];



                    if ((d[0] == 0x4000 || d[0] == 0x3000 || d[0] == 0x6000) &&
                        d[1] == 0x30)
                    {
                        rw[0] = STRING_SMP_PQ_V;
                    }
                    else if ((d[0] == 0x2000) && (d[1] == 0x30))
                    {
                        rw[0] = STRING_SMU;
                    }
                    else if ((d[0] == 0x900 || d[0] == 0x1100) &&
                        (d[1] == 0x30))
                    {
                        rw[0] = STRING_SMY_Z;
                    }
                    else if ((d[0] == 0) && (d[1] == 0x40))
                    {
                        rw[0] = STRING_NOVAR;
                    }
                    else if ((d[0] == 0x1000) && (d[1] == 0x30))
                    {
                        rw[0] = STRING_SML_M_N;
                    }
                    else if ((d[0] == 0x9000) && (d[1] == 0x18))
                    {
                        rw[0] = STRING_SIMON341;
                    }
                    else if ((d[0] == 0x8000) && (d[1] == 0x18))
                    {
                        rw[0] = STRING_SIMONPQ;
                    }
                    else if ((d[1] & 0xFFFFF000) == 0x1000)
                    {
                        rw[0] = STRING_GENERICELMER;
                    }
                    else if ((d[1] & 0xFFFFF000) == 0x2000)
                    {
                        rw[0] = STRING_IOMODULES;
                    }
                    else if ((d[0] == 0x0001) && (d[1] == 0x0080))
                    {
                        rw[0] = STRING_GPRS;
                    }
                    else if ((d[0] == 0x0081) && (d[1] == 0x0090))
                    {
                        rw[0] = STRING_NRC;
                    }
                    else if (((d[0] == 0xA000) && (d[1] == 0x30)) ||
                             ((d[0] == 0x2100) && (d[1] == 0x58)) ||
                             ((d[0] == 0x1118) && (d[1] == 0x50)))
                    {
                        rw[0] = STRING_SMC_D_PA;
                    }
                    else
                    {
                        rw[0] = STRING_Unknown + "[" + d[0] + "]" + "[" + d[1] + "]";
                    }
                    


                    rw[1] = d[2].ToString();

                    // The two values fill DevType2 and Quantity2. Used is left empty and shows the
                    // column's NullValue "0" until SetUsedList adds to it.
                    DGV_Licensed.Rows.Add(rw);
                }
            }
        }

        /// <summary>
        /// Adds code-pair entries to the request grid through AddRowToTable, so each count is added
        /// to any row with the same display name instead of creating a duplicate row.
        /// </summary>
        public void AddToReq(List<uint[]> licensdev)
        {
            if (DGV_table.InvokeRequired)
            {
                DGV_table.BeginInvoke(new delegat(AddToReq), new object[] { licensdev });
                return;
            }

            if (licensdev != null && licensdev.Count > 0)
            {
                foreach (uint[] d in licensdev)
                {
                    String[] rw = new String[d.Length - 1];

                    if ((d[0] == 0x4000 || d[0] == 0x3000 || d[0] == 0x6000) &&
                        d[1] == 0x30)
                    {
                        rw[0] = STRING_SMP_PQ_V;
                    }
                    else if ((d[0] == 0x2000) && (d[1] == 0x30))
                    {
                        rw[0] = STRING_SMU;
                    }
                    else if ((d[0] == 0x900 || d[0] == 0x1100) &&
                        (d[1] == 0x30))
                    {
                        rw[0] = STRING_SMY_Z;
                    }
                    else if ((d[0] == 0) && (d[1] == 0x40))
                    {
                        rw[0] = STRING_NOVAR;
                    }
                    else if ((d[0] == 0x1000) && (d[1] == 0x30))
                    {
                        rw[0] = STRING_SML_M_N;
                    }
                    else if ((d[0] == 0x9000) && (d[1] == 0x18))
                    {
                        rw[0] = STRING_SIMON341;
                    }
                    else if ((d[0] == 0x8000) && (d[1] == 0x18))
                    {
                        rw[0] = STRING_SIMONPQ;
                    }
                    else if ((d[1] & 0xFFFFF000) == 0x1000)
                    {
                        rw[0] = STRING_GENERICELMER;
                    }
                    else if ((d[1] & 0xFFFFF000) == 0x2000)
                    {
                        rw[0] = STRING_IOMODULES;
                    }
                    else if ((d[0] == 0x0001) && (d[1] == 0x0080))
                    {
                        rw[0] = STRING_GPRS;
                    }
                    else if ((d[0] == 0x0081) && (d[1] == 0x0090))
                    {
                        rw[0] = STRING_NRC;
                    }
                    else if (((d[0] == 0xA000) && (d[1] == 0x30)) ||
                             ((d[0] == 0x2100) && (d[1] == 0x58)) ||
                             ((d[0] == 0x1118) && (d[1] == 0x50)))
                    {
                        rw[0] = STRING_SMC_D_PA;
                    }
                    else
                    {
                        rw[0] = STRING_Unknown + "[" + d[0] + "]" + "[" + d[1] + "]";
                    }

                    rw[1] = d[2].ToString();

                    AddRowToTable(rw);
                }
            }
        }


        /// <summary>
        /// The reverse of the mapping chains. Several codes share one name, so a name always comes
        /// back as one chosen pair: STRING_SMP_PQ_V gives (0x4000, 0x30) even if the row came from
        /// 0x6000, and STRING_SMC_D_PA gives (0x1118, 0x50). A name that matches nothing gives (0,
        /// 0).
        /// </summary>
        private uint[] GetDev(string dev)
        {
            uint[] r = new uint[2];
     
            if (dev == STRING_SMP_PQ_V)
            {
                r[0] = 0x4000;
                r[1] = 0x30;
            }
            if (dev == STRING_NOVAR)
            {
                r[0] = 0;
                r[1] = 0x40;
            }
            if (dev == STRING_SMU)
            {
                r[0] = 0x2000;
                r[1] = 0x30;
            }
            if (dev == STRING_SMY_Z)
            {
                r[0] = 0x900;
                r[1] = 0x30;
            }
            if (dev == STRING_SML_M_N)
            {
                r[0] = 0x1000;
                r[1] = 0x30;
            }
            if (dev == STRING_SIMON341)
            {
                r[0] = 0x9000;
                r[1] = 0x18;
            }
            if (dev == STRING_SIMONPQ)
            {
                r[0] = 0x8000;
                r[1] = 0x18;
            }
            if (dev == STRING_KWZ_ZPA)
            {
                r[0] = 0x1;
                r[1] = 0x1001;
            }
            if (dev == STRING_GENERICELMER)
            {
                r[0] = 0x1;
                r[1] = 0x1001;
            }
            if (dev == STRING_IOMODULES)
            {
                r[0] = 0x1;
                r[1] = 0x2000;
            }
            if (dev == STRING_GPRS)
            {
                r[0] = 0x1;
                r[1] = 0x80;
            }
            if (dev == STRING_NRC)
            {
                r[0] = 0x81;
                r[1] = 0x90;
            }
            if (dev == STRING_SMC_D_PA)
            {
                r[0] = 0x1118;
                r[1] = 0x50;
            }
            // For "Unknown[5][7]" the split without empty entries gives "Unknown", "5" and "7", so
            // the result is (5, 7). If a part does not parse, TryParse sets that element to 0.
            if (dev.Contains(STRING_Unknown))
            {
                String[] subs = dev.Split(new char[] { '[', ']' }, StringSplitOptions.RemoveEmptyEntries);
                if (subs.Length > 2)
                {
                    uint.TryParse(subs[1], out r[0]);
                    uint.TryParse(subs[2], out r[1]);
                }
            }
            


            return r;


        }

        private void License_Form_KeyUp(object sender, KeyEventArgs e)
        {

        }

        private void License_Form_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Only Quantity can be edited, since DevType is read-only. The error text is cleared first
        /// so a valid edit removes an earlier warning. An empty or non-integer value becomes 1 with
        /// a warning, and so does any value below 1. For example, "abc" and "0" both become 1,
        /// while "7" is kept as typed.
        /// </summary>
        private void DGV_table_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            DGV_table.Rows[e.RowIndex].Cells[e.ColumnIndex].ErrorText = "";
            int u;
            if (DGV_table.Rows[e.RowIndex].Cells[e.ColumnIndex].Value == null || !int.TryParse(DGV_table.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString(),out u))
            {
                DGV_table.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = 1;
                DGV_table.Rows[e.RowIndex].Cells[e.ColumnIndex].ErrorText = Client.Resources.Translation.OnlyPosNmbr;
                return;
            }
            else if (u < 1)
            {
                DGV_table.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = 1;
                DGV_table.Rows[e.RowIndex].Cells[e.ColumnIndex].ErrorText = Client.Resources.Translation.OnlyPosNmbr;
            }
        }

        
    }
}
