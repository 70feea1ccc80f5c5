/*
 * Manages one connection to a measuring device. It holds the DeviceUrl and channel, opens and
 * closes the channel, identifies the connected device, and exposes wrappers over the
 * device-operations object for reading data, archives and error codes. AssignDevice must run first
 * to create the channel. Connect then moves ConnectedState to Connect, and only after that does
 * IdentifyDevice read an identity; both Connect and IdentifyDevice can run on a thread-pool
 * thread. Results are reported through events raised via control.Invoke, and the ident and
 * notebookSMP setters raise IdentifyChangedEvent so listeners see each change. Stop sets the Konec
 * flag and the ComControl.Stop flag to cut long operations short.
 */
using System;
using QUADETOR.Communication;
using QUADETOR.Structures.SMP;
using System.Threading;
using System.ComponentModel;
using System.Globalization;
using QUADETOR.Structures;
using QUADETOR.Types;
using UniversalElmeterData = QUADETOR.Structures.KWZ.UniversalElmeterData;
using QUADETOR.Structures.ZPA;
using QUADETOR.Structures.MBUS;
using QUADETOR.Structures.SMY_Z;
using QUADETOR.Structures.Comar;
using System.Windows.Forms;

namespace QUADETOR.Lib
{
    public class DeviceManager
    {
        /// <summary>
        /// Guards CreateIndexGlobal so that concurrent constructors each take a distinct
        /// CreateIndex. The lock is static, so it is shared by all instances.
        /// </summary>
        static Object MyLock = new Object();
        /// <summary>
        /// Counts the instances created so far. Each constructor copies it into CreateIndex and
        /// then increments it, so the first manager gets 0, the second 1, and so on.
        /// </summary>
        public static int CreateIndexGlobal = 0;
        public int CreateIndex;
        public DeviceUrl deviceUrl;
        public AbstractChannel cm;
        public IInvocable control;
	    /// <summary>
	    /// Cancel flag. Stop sets it, and the starts of Identification and asyncConnect clear it.
	    /// It ends the busy wait in asyncConnect and suppresses the fallback identify read in
	    /// Identification.
	    /// </summary>
	    public bool Konec;
        public AsyncOperation asyncOperation;
        public ThreadManager threadManager;
        public DownloadManager dowMan;
        public object envisBusiness;
        public object ServiceBll;
        Thread _BackGround;
        BackGroundInfo _BackGroundInfo;
        /// <summary>
        /// Assigning a thread also clears BackGroudInfo, which raises BackGroundInfoChangedEvent
        /// through that property's setter.
        /// </summary>
        public Thread BackGround
        {
            set { _BackGround = value; BackGroudInfo = null; }
            get { return _BackGround; }
        }
        public BackGroundInfo BackGroudInfo
        {
            set
            {
                _BackGroundInfo = value;
                // Handler exceptions are swallowed so a failing listener cannot break the code
                // that set the info.
                try { if (BackGroundInfoChangedEvent != null) BackGroundInfoChangedEvent(); }
                catch(Exception) { }
            }
            get { return _BackGroundInfo; }
        }
        public IQuadetorDeviceOperations devOp;
        /// <summary>
        /// Archive list of the identified device. The ident setter replaces it with
        /// DeviceConnected.aList, including the list of CIdentification.none when ident is cleared.
        /// </summary>
        public ArchiveList aList = new ArchiveList();
        private SmpIdentify _ident;
        public string Lang = "";
        /// <summary>
        /// Identification of the connected device, kept in step with ident by its setter. The M-Bus
        /// branch of Identification also writes it directly before ident is set.
        /// </summary>
        public CIdentification DeviceConnected = CIdentification.none;
        public SmpIdentify ident
        {
            set
            {
                // Every assignment, including null, refreshes DeviceConnected and aList before the
                // new value is stored, so IdentifyChangedEvent listeners see consistent values.
                if (value!=null)
                {
                    DeviceConnected = value.Identifycation;
                    aList = DeviceConnected.aList;
                }
                else
                {
                    DeviceConnected = CIdentification.none;
                    aList = DeviceConnected.aList;
                }
                _ident = value;
                // Raised on every assignment, even when the value is unchanged; assigning ident to
                // itself is used below to re-run this setter. Handler exceptions are ignored.
                try { if (IdentifyChangedEvent != null) IdentifyChangedEvent(this); }
                catch(Exception) { }
            }
            get { return _ident;  }
        }
        private SmpNotebook _notebook;
        public CommunicationControl ComControl = new CommunicationControl();
        public SmpNotebook notebookSMP
        {
            // Storing the notebook raises the same IdentifyChangedEvent as ident. Exceptions from
            // handlers are ignored after the value has been stored.
            set
            {
                try
                {
                    _notebook = value;
                    if (IdentifyChangedEvent != null) IdentifyChangedEvent(this);
                }
                catch(Exception) { }
            }
            get { return _notebook; }
        }
        public ZPAidentify identZPA = null;
        public MBUSmeters identMBUS = null;
        public delegate void IdentifyChangedEventHandler(DeviceManager devM);
        public event IdentifyChangedEventHandler IdentifyChangedEvent;
        public delegate void SimpleEventHandler();
        public event SimpleEventHandler BackGroundInfoChangedEvent;

        public string AssemblyName = "";
        public string AssemblyVersion = "";
        /// <summary>
        /// Data-source description used by the KWZ and Modbus identification branches. When it is
        /// null, those branches report failure without talking to the device.
        /// </summary>
        public UniversalElmeterData.DataSource e_uds = null;
        /// <summary>
        /// Cached result of GetErrCode. Null forces the next call to read the status again.
        /// </summary>
        public ErrorCodeClass errCode = null;

        /// <summary>
        /// Last error text. Failed connects and identifications set it, and asyncConnect presets it
        /// to a generic message; no path resets it on success.
        /// </summary>
        public string Error = "";
        public enum EConnectionState
        {
            Connect,
            Disconect,
            Connecting,
        }
        /// <summary>
        /// Starts disconnected. IdentifyDevice does nothing unless this is Connect, and Connect
        /// refuses to start while it is Connecting.
        /// </summary>
        public EConnectionState ConnectedState = EConnectionState.Disconect;
        /// <summary>
        /// This constructor only takes a CreateIndex. devOp, control and the channel stay unset, so
        /// they must be assigned through the public fields before the wrappers or event paths are
        /// used.
        /// </summary>
        public DeviceManager()
        {
            lock (MyLock)
            {
                CreateIndex = CreateIndexGlobal;
                CreateIndexGlobal++;
            }
        }
        /// <summary>
        /// Wires ComControl into the device-operations object so Stop reaches it, and stores the
        /// collaborators. It also gives BackGround a placeholder thread so the property is non-null
        /// after construction.
        /// </summary>
        public DeviceManager(IQuadetorDeviceOperations deviceOperation, object envisBusiness, object ServiceBll, IInvocable control, string AssemblyName, string AssemblyVersion)
        {
            devOp = deviceOperation;
            devOp.ComControl = ComControl;
            this.envisBusiness = envisBusiness;
            this.ServiceBll = ServiceBll;
            this.control = control;
            this.AssemblyName = AssemblyName;
            this.AssemblyVersion = AssemblyVersion;
            BackGround = new Thread(EmptyThread);
            lock (MyLock)
            {
                CreateIndex = CreateIndexGlobal;
                CreateIndexGlobal++;
            }
        }
        /// <summary>
        /// Body of the placeholder thread assigned in the constructor; that thread is not started
        /// here.
        /// </summary>
        void EmptyThread()
        {
        }
        /// <summary>
        /// Binds the manager to a device by building a channel for the URL through the factory. It
        /// then clears the identity, notebook and download manager, which raises
        /// IdentifyChangedEvent twice. ConnectedState is not touched here.
        /// </summary>
        public void AssignDevice(DeviceUrl deviceUrl)
        {
            this.deviceUrl = deviceUrl;
            cm = CommunicationChannelFactory.GetAbstractChannel(deviceUrl);
            ident = null;
            notebookSMP = null;
            dowMan = null;
        }
        public void AssignDownloadManager(DownloadManager dManager)
        {
            dowMan = dManager;
        }

        public event EventHandler<EventArgs> Identificated;
        /// <summary>
        /// Raises Identificated. Every identification path wraps it in a ReportCallback and runs it
        /// through control.Invoke when CreateEvent is set.
        /// </summary>
        private void OnIdentificated()
        {
            if (Identificated != null) Identificated(this, new EventArgs());
        }


        /// <summary>
        /// Re-entry guard. It is true from the start of IdentifyDevice until Identification
        /// finishes, and Disconnect also clears it.
        /// </summary>
        private bool Identificating = false;
        /// <summary>
        /// Starts identification. A call while one is already running returns the current
        /// DeviceConnected at once. When not connected, it sets Error, optionally raises
        /// Identificated and returns. Asynchronous mode queues Identification and returns
        /// DeviceConnected, which ident = null has already reset to CIdentification.none.
        /// Synchronous mode runs the worker inline and returns its result.
        /// </summary>
        public CIdentification IdentifyDevice(bool Asynchronous, bool CreateEvent)
        {
            if (Identificating) return DeviceConnected;
            ident = null;
            Identificating  = true;
            if (ConnectedState != EConnectionState.Connect)
            {
                Error = "Not Connected";
                if (CreateEvent) control.Invoke(new ReportCallback(OnIdentificated));
                Identificating = false;
                return DeviceConnected;
            }
            if (Asynchronous)
            {
                // The worker receives CreateEvent as its state and clears Identificating itself on
                // every exit path.
                System.Threading.ThreadPool.QueueUserWorkItem(Identification, CreateEvent);
                return DeviceConnected;
            }
            else
            {
                // Passing false keeps the worker from raising the event itself, so the event is
                // raised exactly once, just below.
                Identification(false);
                if (CreateEvent) control.Invoke(new ReportCallback(OnIdentificated));
                Identificating = false;
                return DeviceConnected;
            }
        }
        /// <summary>
        /// Worker that reads the device identity, branching on deviceUrl.DeviceID. ZPA, KWZ, M-Bus
        /// and Modbus types use their own readers. Every other type goes through the SMP/SMY
        /// identify reads, followed by a notebook step chosen by device type. Each path ends by
        /// optionally raising Identificated and clearing Identificating. Exceptions that escape the
        /// branches land in the outer catch, which stores the message and clears ident.
        /// </summary>
        void Identification(Object o)
        {
            bool CreateEvent = (bool)o;
            Konec = false;
            ident = null;
            // The UI culture is applied to this worker thread so texts produced during
            // identification follow Lang. An invalid culture name is ignored and the thread keeps
            // its current culture.
            if (Lang != "")
            {
                try
                {
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(Lang);
                }
                catch (System.Exception)
                {
                }
            }
            try
            {
                ByteArray ba;
                // ZPA: one read returns both the identity and the notebook. A null result leaves
                // ident cleared and also sets identZPA to null.
                if (deviceUrl.DeviceID == EDeviceType.DT1_ZPA)
                {
                    if (deviceUrl.isTCP) System.Threading.Thread.Sleep(200);
                    ZPAidentify zpaIdent = this.devOp.GetZPAData(deviceUrl, typeof(ZPAidentify), deviceUrl.AltDevAddr) as ZPAidentify;
                    identZPA = zpaIdent;
                    if (zpaIdent == null)
                    {
                        ident = null;
                        if (CreateEvent) control.Invoke(new ReportCallback(OnIdentificated));
                        Identificating = false;
                        return;
                    }
                    ident = zpaIdent.ident;
                    notebookSMP = zpaIdent.notebookSMP;
                    if (CreateEvent) control.Invoke(new ReportCallback(OnIdentificated));
                    Identificating = false;
                    return;
                }
                // KWZ: the identity is built locally with a fixed CIdentification, and the serial
                // number is taken from the Modbus blocks described by e_uds.
                if (deviceUrl.DeviceID == EDeviceType.DT1_KWZ)
                {
                    if (e_uds == null)
                    {
                        ident = null;
                        if (CreateEvent) control.Invoke(new ReportCallback(OnIdentificated));
                        Identificating = false;
                        return;                    
                    }
                    if (deviceUrl.isTCP) System.Threading.Thread.Sleep(200);
                    ident = new SmpIdentify();
                    ident.Identifycation = new CIdentification(0x1001, 0x0001);
                    // This self-assignment re-runs the ident setter so DeviceConnected and aList
                    // pick up the Identifycation set on the line above. The first assignment only
                    // saw the identification of a fresh SmpIdentify.
                    ident =  ident;

                    // The notebook names come from e_uds, not from the device.
                    notebookSMP = new SmpNotebook(new ByteArray((ushort)64));
                    notebookSMP.measName = e_uds.MeasureName;
                    notebookSMP.objekt = e_uds.ObjectName;

                    try
                    {
                        UniversalElmeterData.DataSource.Element elem = null;
                        bool data_downloaded = false;
                        // Each Modbus block in e_uds is read in one request. A null reply skips
                        // that block and all of its items.
                        for (int i = 0; i < e_uds.list.Count; i++)
                        {
                            if (e_uds.list[i].DataType == UniversalElmeterData.DataSource.EDataType.Modbus)
                            {
                                ba = devOp.GetModbusData(deviceUrl, e_uds.list[i].fnc, e_uds.list[i].StartAddr, e_uds.list[i].Count);
                                if (ba != null)
                                {
                                    for (int j = 0; j < e_uds.list[i].items.Count; j++)
                                    {
                                        try
                                        {
                                            elem = e_uds.list[i].items[j];
                                            // RelativeAddr counts 16-bit registers, so it is
                                            // doubled to get a byte offset; RelativeAddr 3 reads
                                            // from byte 6 of the block.
                                            ba.counter = (ushort)(elem.RelativeAddr * 2);     // byte to ushort pointer
                                            double value;
                                            // Unknown conversion types yield 0 rather than
                                            // failing.
                                            switch (elem.convert)
                                            {
                                                case UniversalElmeterData.DataSource.EConversionType.u16_be:
                                                    value = ba.read_u16_BE();
                                                    break;
                                                case UniversalElmeterData.DataSource.EConversionType.u32_be:
                                                    value = ba.read_u32_BE();
                                                    break;
                                                case UniversalElmeterData.DataSource.EConversionType.float_be:
                                                    value = ba.read_float_be();
                                                    break;
                                                case UniversalElmeterData.DataSource.EConversionType.u16_nbe:
                                                    value = ba.read_u16();
                                                    break;
                                                case UniversalElmeterData.DataSource.EConversionType.u32_nbe:
                                                    value = ba.read_u32();
                                                    break;
                                                case UniversalElmeterData.DataSource.EConversionType.float_nbe:
                                                    value = ba.read_float();
                                                    break;
                                                default:
                                                    value = 0;
                                                    break;
                                            }
                                            // Only SerialNumber is stored; the other destinations
                                            // are accepted but have no effect. The value is
                                            // truncated to uint, so a float 1234.7 becomes 1234.
                                            switch (elem.destGroup)
                                            {
                                                case UniversalElmeterData.DataSource.EDestination.SerialNumber:
                                                    ident.DeviceNo = (uint)value;
                                                    break;
                                                case UniversalElmeterData.DataSource.EDestination.ObjectName:
                                                    break;
                                                case UniversalElmeterData.DataSource.EDestination.MeasureName:
                                                    break;
                                                case UniversalElmeterData.DataSource.EDestination.DeviceAddress:
                                                    break;
                                                default:
                                                    break;
                                            }
                                            // Set once any item decodes without an exception. A
                                            // failing item is skipped and the loop moves on to the
                                            // next.
                                            data_downloaded = true;
                                        }
                                        catch (System.Exception)
                                        {
                                        }
                                    }
                                }
                            }
                        }
                        // If nothing was decoded, the KWZ identification fails and ident is
                        // cleared.
                        if (!data_downloaded)
                        {
                            ident = null;
                            if (CreateEvent) control.Invoke(new ReportCallback(OnIdentificated));
                            Identificating = false;
                            return;
                        }
                        // DeviceNo was changed inside the existing ident object, which bypasses
                        // the setter, so the change event is raised explicitly here.
                        if (IdentifyChangedEvent != null) IdentifyChangedEvent(this);
                    }
                    catch (System.Exception)
                    {
                        ident = null;
                        if (CreateEvent) control.Invoke(new ReportCallback(OnIdentificated));
                        Identificating = false;
                        return;
                    }
                    if (CreateEvent) control.Invoke(new ReportCallback(OnIdentificated));
                    Identificating = false;
                    return;
                }
                // M-Bus: DeviceConnected is preset to a blank identification tagged with the M-Bus
                // type. It is replaced once ident is assigned from the meter data.
                if (deviceUrl.DeviceID == EDeviceType.DT4_CM_EL_MBUS)
                {
                    if (deviceUrl.isTCP) System.Threading.Thread.Sleep(200);
                    DeviceConnected = new CIdentification((ushort)0, (ushort)0);
                    DeviceConnected.deviceTypes.Add(EDeviceType.DT4_CM_EL_MBUS);
                    MBUSmeters meters;
                    // The query with argument 0x01 is tried twice. After a success, queries 0x02
                    // and 0x03 follow and each one replaces meters, so identMBUS and the null
                    // check below both see the 0x03 result.
                    meters = GetData<MBUSmeters>(0x01);
                    if (meters == null) meters = GetData<MBUSmeters>(0x01);  // KLUDGE: try again
                    if (meters != null)
                    {
                        meters = GetData<MBUSmeters>(0x02);
                        meters = GetData<MBUSmeters>(0x03);
                        identMBUS = meters;
                    }
                    if (meters == null)
                    {
                        ident = null;
                        if (CreateEvent) control.Invoke(new ReportCallback(OnIdentificated));
                        Identificating = false;
                        return;
                    }
                    ident = meters.ident;
                    notebookSMP = meters.notebookSMP;
                    if (CreateEvent) control.Invoke(new ReportCallback(OnIdentificated));
                    Identificating = false;
                    return;

                }
                // Modbus: the identity, serial number and names come from e_uds, and reading the
                // blocks can then override DeviceNo.
                if (deviceUrl.DeviceID == EDeviceType.DT4_CM_MODBUS)
                {
                    if (e_uds == null)
                    {
                        ident = null;
                        if (CreateEvent) control.Invoke(new ReportCallback(OnIdentificated));
                        Identificating = false;
                        return;
                    }
                    if (deviceUrl.isTCP) System.Threading.Thread.Sleep(200);
                    ident = new SmpIdentify();
                    ident.Identifycation = new CIdentification(e_uds.PropsType, e_uds.DeviceType);
                    ident.DeviceNo = e_uds.SerialNumber;
                    // Re-runs the setter so DeviceConnected reflects the identification taken from
                    // e_uds.
                    ident = ident;

                    notebookSMP = new SmpNotebook(new ByteArray((ushort)64));
                    notebookSMP.measName = e_uds.MeasureName;
                    notebookSMP.objekt = e_uds.ObjectName;

                    try
                    {
                        UniversalElmeterData.DataSource.Element elem = null;
                        bool data_downloaded = false;
                        for (int i = 0; i < e_uds.list.Count; i++)
                        {
                            if (e_uds.list[i].DataType == UniversalElmeterData.DataSource.EDataType.Modbus)
                            {
                                ba = devOp.GetModbusData(deviceUrl, e_uds.list[i].fnc, e_uds.list[i].StartAddr, e_uds.list[i].Count);
                                if (ba != null)
                                {
                                    for (int j = 0; j < e_uds.list[i].items.Count; j++)
                                    {
                                        try
                                        {
                                            elem = e_uds.list[i].items[j];
                                            // Same register offset rule as in the KWZ branch;
                                            // RelativeAddr 10 points to byte 20.
                                            ba.counter = (ushort)(elem.RelativeAddr * 2);     // byte to ushort pointer
                                            double value;
                                            switch (elem.convert)
                                            {
                                                case UniversalElmeterData.DataSource.EConversionType.u16_be:
                                                    value = ba.read_u16_BE();
                                                    break;
                                                case UniversalElmeterData.DataSource.EConversionType.u32_be:
                                                    value = ba.read_u32_BE();
                                                    break;
                                                case UniversalElmeterData.DataSource.EConversionType.float_be:
                                                    value = ba.read_float_be();
                                                    break;
                                                case UniversalElmeterData.DataSource.EConversionType.u16_nbe:
                                                    value = ba.read_u16();
                                                    break;
                                                case UniversalElmeterData.DataSource.EConversionType.u32_nbe:
                                                    value = ba.read_u32();
                                                    break;
                                                case UniversalElmeterData.DataSource.EConversionType.float_nbe:
                                                    value = ba.read_float();
                                                    break;
                                                default:
                                                    value = 0;
                                                    break;
                                            }
                                            switch (elem.destGroup)
                                            {
                                                case UniversalElmeterData.DataSource.EDestination.SerialNumber:
                                                    ident.DeviceNo = (uint)value;
                                                    break;
                                                case UniversalElmeterData.DataSource.EDestination.ObjectName:
                                                    break;
                                                case UniversalElmeterData.DataSource.EDestination.MeasureName:
                                                    break;
                                                case UniversalElmeterData.DataSource.EDestination.DeviceAddress:
                                                    break;
                                                default:
                                                    break;
                                            }
                                            data_downloaded = true;
                                        }
                                        catch (System.Exception)
                                        {
                                        }
                                    }
                                }
                            }
                        }
                        // Unlike KWZ, a Modbus device with no decoded data still counts as
                        // identified, unless e_uds.Identification requires a successful read.
                        if (e_uds.Identification && !data_downloaded)
                        {
                            ident = null;
                            if (CreateEvent) control.Invoke(new ReportCallback(OnIdentificated));
                            Identificating = false;
                            return;
                        }
                        if (IdentifyChangedEvent != null) IdentifyChangedEvent(this);
                    }
                    catch (System.Exception)
                    {
                        ident = null;
                        if (CreateEvent) control.Invoke(new ReportCallback(OnIdentificated));
                        Identificating = false;
                        return;
                    }
                    if (CreateEvent) control.Invoke(new ReportCallback(OnIdentificated));
                    Identificating = false;
                    return;                    
                }

                // Generic path for the SMP/SMY families. ident is cleared first so that a failed
                // read leaves it null.
                ident = null;
                SmyzIdentify smpyIdent = null;
                SmyzNotebook smpyNb = null;
                if (deviceUrl.isTCP) System.Threading.Thread.Sleep(300);                    // KLUDGE: zpomaleni kvuli stabilite TCP/IP
                // The short QUADETOR type tries the SMY identify first and falls back to SMP; all
                // other types try SMP first and SMY second. The fallback read is skipped once Stop
                // has set Konec. An SMY result is wrapped in an SmpIdentify so the rest of the
                // code handles a single type.
                if (deviceUrl.DeviceID == EDeviceType.DT1_QUADETOR_SHORT)
                {
                    smpyIdent = this.devOp.GetSmyData(deviceUrl, typeof(SmyzIdentify)) as SmyzIdentify;
                    if (!Konec && (smpyIdent == null))
                        ident = this.devOp.GetSmpData(deviceUrl, typeof(SmpIdentify)) as SmpIdentify;
                    if (smpyIdent != null) ident = new SmpIdentify(smpyIdent);
                }
                else
                {
                    ident = this.devOp.GetSmpData(deviceUrl, typeof(SmpIdentify)) as SmpIdentify;
                    if (!Konec && (ident == null))
                        smpyIdent = this.devOp.GetSmyData(deviceUrl, typeof(SmyzIdentify)) as SmyzIdentify;
                    if (smpyIdent != null) ident = new SmpIdentify(smpyIdent);
                }
                // Neither read produced an identity, so failure is reported with a fixed Error
                // text.
                if (ident == null)
                    {
                        Error = "Cannot read Identify";
                        ident = null;
                        if (CreateEvent) control.Invoke(new ReportCallback(OnIdentificated));
                        Identificating = false;
                        return;
                    }

                // id and DeviceConnected hold the same identification here, because the ident
                // setter copied it.
                CIdentification id = ident.Identifycation;
                // These types get an SmpNotebook filled from other sources instead of one read as
                // an SMP notebook.
                if (id.isDeviceType(new EDeviceType[] {
                    EDeviceType.DT1_PA33, EDeviceType.DT1_SMM_SML_SMN, EDeviceType.DT1_NOVAR, EDeviceType.DT1_SMY_SMZ, EDeviceType.DT1_NRC }))
                {
                    // This emulate the SMP configuration
                    notebookSMP = new SmpNotebook();
                    // The listed types get a blank 129-byte SMY notebook whose names are the
                    // device type string, and nothing further is read from the device.
                    if (DeviceConnected.isDeviceType(new EDeviceType[] {
                        EDeviceType.DT1_PA33, EDeviceType.DT1_SMM_SML_SMN, EDeviceType.DT1_NOVAR, EDeviceType.DT1_NRC }))
                    {
                        smpyNb = new SmyzNotebook(new ByteArray((ushort)129)); // Zarizeni maji jednodussi SMYZ nebooky
                        smpyNb.nazevMereni = DeviceConnected.GetDeviceTypeString(false);   // Zarizeni nemaji MeasName
                        smpyNb.objekt = DeviceConnected.GetDeviceTypeString(false);        // Zarizeni nemaji Objekt
                        notebookSMP.objekt = smpyNb.objekt;
                        notebookSMP.measName = smpyNb.nazevMereni;
                        if (CreateEvent) control.Invoke(new ReportCallback(OnIdentificated));
                        if (IdentifyChangedEvent != null) IdentifyChangedEvent(this);
                        Identificating = false;
                        return;
                    }
                    else
                    {
                        // SMY/SMZ devices supply their own notebook. A null reply makes the
                        // dereference below throw, which ends in the outer catch with ident
                        // cleared.
                        smpyNb = GetData<SmyzNotebook>();
                        notebookSMP.objekt = smpyNb.objekt;
                        notebookSMP.measName = smpyNb.nazevMereni;
                        if (CreateEvent) control.Invoke(new ReportCallback(OnIdentificated));
                        if (IdentifyChangedEvent != null) IdentifyChangedEvent(this);
                        Identificating = false;
                        return;
                    }
                }
                // No notebook is read for these modules; both names are set to the device type
                // string.
                if (DeviceConnected.isDeviceType(new EDeviceType[] { EDeviceType.DT1_KM_GPRS, EDeviceType.DT1_ES_MODULE}))
                {
                    // USES GENERIC 64 NOTEBOOK...
                    notebookSMP = new SmpNotebook(new ByteArray((ushort)64));
                    notebookSMP.measName = DeviceConnected.GetDeviceTypeString(false);   // Zarizeni nemaji MeasName
                    notebookSMP.objekt = DeviceConnected.GetDeviceTypeString(false);        // Zarizeni nemaji Objekt
                    if (CreateEvent) control.Invoke(new ReportCallback(OnIdentificated));
                    if (IdentifyChangedEvent != null) IdentifyChangedEvent(this);
                    Identificating = false;
                    return;
                }
                // SMCA/SMD devices keep their notebook text inside SMCconfig. measName is the
                // device type string, and objekt is decoded from the config's notebook bytes, with
                // the literal compared below replaced by DEFAULT. If the config read returns null,
                // objekt keeps the new notebook's default value.
                if (DeviceConnected.isDeviceType(new EDeviceType[] { EDeviceType.DT1_SMCA, EDeviceType.DT1_SMD }))
                {
                    SMCconfig smcc = this.devOp.GetSmpData(deviceUrl, typeof(SMCconfig)) as SMCconfig;
                    notebookSMP = new SmpNotebook(new ByteArray((ushort)64));
                    notebookSMP.measName = DeviceConnected.GetDeviceTypeString(false);
                    if (smcc != null)
                    {
                        string s = Zapamatuj.ByteArrayToString(new ByteArray(smcc.Notebook));
                        if (s == "ÿÿÿÿÿÿÿÿ") s = "DEFAULT";
                        notebookSMP.objekt = s;
                    }
                    if (CreateEvent) control.Invoke(new ReportCallback(OnIdentificated));
                    if (IdentifyChangedEvent != null) IdentifyChangedEvent(this);
                    Identificating = false;
                    return;
                }
                else
                {
                    // Every other device is asked for its own SmpNotebook, and a null reply is
                    // stored as is.
                    notebookSMP = GetData<SmpNotebook>();
                    if (CreateEvent) control.Invoke(new ReportCallback(OnIdentificated));
                    if (IdentifyChangedEvent != null) IdentifyChangedEvent(this);
                    Identificating = false;
                    return;
                }
                
            }
            catch (Exception ex)
            {
                // Any exception from the branches ends here. Its message becomes Error, and ident
                // is cleared, which resets DeviceConnected to none.
                Error = ex.Message;
                ident = null;
            }
            if (CreateEvent) control.Invoke(new ReportCallback(OnIdentificated));
            Identificating = false;
            return;
        }
        /// <summary>
        /// Opens the channel. A call while Connecting fails at once, raising ConnectedFail if
        /// asked. Without a channel from AssignDevice, it returns false and raises no event.
        /// Asynchronous mode marks Connecting and returns true after queuing asyncConnect; the real
        /// outcome arrives later through Connected or ConnectedFail. Synchronous mode opens the
        /// channel under its lock.
        /// </summary>
        public bool Connect(bool Asynchronous, bool CreateEvent)
        {
            // Clears any earlier Stop request so device operations can run again.
            ComControl.Stop = false;
            if (ConnectedState == EConnectionState.Connecting)
            {
                if (CreateEvent) control.Invoke(new ReportCallback(OnConnectionFail));
                return false;
            }
            if (Asynchronous)
            {
                if (cm == null) return false;
                // Set before queuing so that a second Connect during the attempt is rejected by
                // the check above.
                ConnectedState = EConnectionState.Connecting;
                System.Threading.ThreadPool.QueueUserWorkItem(asyncConnect, CreateEvent);
                return true;
            }
            else
            {
                if (cm == null) return false;
                // Locking the channel keeps this open from overlapping with asyncConnect or
                // Disconnect on the same object.
                lock (cm)
                {
                    // Timeouts are copied from the URL on every connect, so changes to deviceUrl
                    // take effect on the next attempt.
                    cm.Timeout_Connection = this.deviceUrl.TimeOut_Connection;
                    cm.Timeout_Byte = this.deviceUrl.TimeOut_Byte;
                    if (!cm.isOpen)
                    {
                        try
                        {
                            // A channel that is not open is closed again and given 500 ms before
                            // reopening. Errors from this close are ignored.
                            cm.close();
                            Thread.Sleep(500);
                        }
                        catch (Exception)
                        {
                        }
                        // attempt at reconnection
                        try
                        {
                            cm.open();
                            ConnectedState = EConnectionState.Connect;
                            if (CreateEvent) control.Invoke(new ReportCallback(OnConnected));
                            return true;
                        }
                        catch (Exception ex)
                        {
                            ConnectedState = EConnectionState.Disconect;
                            Error = ex.Message;
                            if (CreateEvent) control.Invoke(new ReportCallback(OnConnectionFail));
                            return false;
                        }
                    }
                    // The channel is already open, so the state becomes Connect, but no Connected
                    // event is raised on this path.
                    ConnectedState = EConnectionState.Connect;
                }
                return true;
            }
        }
        /// <summary>
        /// Thread-pool body of an asynchronous Connect. It reopens the channel under its lock and
        /// waits for openAsync to complete. It then sets ConnectedState and raises Connected or
        /// ConnectedFail through control.Invoke.
        /// </summary>
        private void asyncConnect(Object o)
        {
            bool CreateEvent = (bool)o;
            bool connected = false;
            Konec = false;
            // Preset message that remains when the channel fails to open without throwing an
            // exception.
            Error = "Connection problem";
            IAsyncResult ar = null;

            lock (cm)
            {
                cm.Timeout_Connection = this.deviceUrl.TimeOut_Connection;
                cm.Timeout_Byte = this.deviceUrl.TimeOut_Byte;
                try
                {
                    // An open channel is closed and given 500 ms before the new asynchronous open
                    // starts.
                    if (cm.isOpen)
                    {
                        cm.close();
                        Thread.Sleep(500);
                    }
                    ar = cm.openAsync();
                    if (ar != null)
                    {
                        // Spins until the open completes or Stop sets Konec. After a stop, the
                        // result is whatever isOpen reports at that moment.
                        do
                        {
                        } while ((ar.IsCompleted == false)&&(Konec==false));
                    }
                    connected = cm.isOpen;
                }
                catch (Exception ex)
                {
                    Error = ex.Message;
                    ar = null;
                    connected = false;
                }
            }
            // This try covers the event raising so an exception there does not escape the
            // thread-pool thread; ConnectedState is already set by then.
            try
            {
                if (connected)
                {
                    ConnectedState = EConnectionState.Connect;
                    if (CreateEvent) control.Invoke(new ReportCallback(OnConnected));
                }
                else
                {
                    ConnectedState = EConnectionState.Disconect;
                    if (CreateEvent) control.Invoke(new ReportCallback(OnConnectionFail));
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Closes the channel and marks the manager disconnected. Clearing Identificating lets a
        /// new IdentifyDevice start even if an earlier one was cut off. Any failure while closing,
        /// including a missing channel, is swallowed, so the state always ends as Disconect and
        /// Disconnected is raised if asked.
        /// </summary>
        public void Disconnect(bool CreateEvent)
        {
            try
            {
                Identificating = false;
                lock (cm)
                {
                    cm.close();
                }
            }
            catch
            {
            }
            ConnectedState = EConnectionState.Disconect;
            if (CreateEvent) control.Invoke(new ReportCallback(OnDisconected));
        }
        /// <summary>
        /// Requests cancellation. ComControl.Stop is the flag handed to devOp in the main
        /// constructor, and Konec stops the async connect wait and the fallback identify read.
        /// Connect clears ComControl.Stop again, and the next Identification or asyncConnect clears
        /// Konec.
        /// </summary>
        public void Stop()
        {
            ComControl.Stop = true;
            Konec = true;

        }
        public event EventHandler<EventArgs> Connected;
        public event EventHandler<EventArgs> ConnectedFail;
        public event EventHandler<EventArgs> Connecting;
        public event EventHandler<EventArgs> Disconnected;
        /// <summary>
        /// These raisers for the connection events are each wrapped in a ReportCallback and run
        /// through control.Invoke.
        /// </summary>
        private void OnConnected()
        {
            if (Connected != null) Connected(this, new EventArgs());
        }
        private void OnDisconected()
        {
            if (Disconnected != null) Disconnected(this, new EventArgs());
        }
        private void OnConnecting()
        {
            if (Connecting != null) Connecting(this, new EventArgs());
        }
        private void OnConnectionFail()
        {
            if (ConnectedFail != null) ConnectedFail(this, new EventArgs());
        }


        // Device Operations Wrappers
        public delegate void ReportCallback();

        /// <summary>
        /// These wrappers pass this manager to devOp, which performs the device exchange. InputData
        /// selects what to read, such as the archive number in GetArchiveFinderInformation.
        /// </summary>
        public T GetData<T>()
        {
            return devOp.GetData<T>(this);
        }
        public T GetData<T>(object InputData)
        {
            return devOp.GetData<T>(this, InputData);
        }
        /// <summary>
        /// Untyped form: the structure type is chosen at run time and no input data is passed.
        /// </summary>
        public QuadetorStructure GetData(System.Type t)
        {
            return GetData(t, null);
        }
        public QuadetorStructure GetData(System.Type t, object InputData)
        {
            return devOp.GetData(this, t, InputData);
        }
        /// <summary>
        /// Writes InputData through devOp, with the third argument fixed at 0.
        /// </summary>
        public bool SetData(object InputData)
        {
            return devOp.SetData(this, InputData, 0);
        }
        public bool ResetCmd(SmpDevice.SmpResetCodes resetCMD)
        {
            return devOp.ResetCmd(this, resetCMD);
        }

        /// <summary>
        /// Builds paging information for archive number Archive (cases 0 to 9). The switch supplies
        /// each archive's record length and interval, and unknown numbers get 0 for both.
        /// ArchiveCount is the buffer size divided by the record length, and the record range comes
        /// from the device's archive header. Any exception or null reply makes the method return
        /// null.
        /// </summary>
        public CArchiveFinderInformation GetArchiveFinderInformation(int Archive)
        {
            CArchiveFinderInformation ret = new CArchiveFinderInformation();
            // The usable buffer is the protocol buffer length minus 25 bytes of overhead, while
            // SIMON_PLUS devices use a fixed 3975 instead.
            int commBuf = SmpDevice.CommBufLength - 19 - 6;        // 19 = pro pøenos ze serveru do klienta
            if (ident != null)
            {
                if (ident.Identifycation.isDeviceType(EDeviceType.DT1_SMP_SIMON_PLUS)) commBuf = 3975;      // 3975 = pro pøenos ze serveru do klienta
            }
            try
            {
                switch (Archive)
                {
                    case 0:
                        SmpStatus smS = GetData<SmpStatus>();
                        if (smS == null) return null;
                        ret.ArchiveLength = smS.ArcConfig.getArchiveLength();
                        ret.RecordInterval = smS.ArcConfig.RecInterval;
                        // A negative configured interval is reported as 0.2 rather than as its raw
                        // value.
                        if (smS.ArcConfig.RecInterval < 0) ret.RecordInterval = 0.2f;     // signifikant change record
                        break;
                    case 1:
                        ret.ArchiveLength = new SmpArchiveSMProfileRec().getArcLen();
                        ret.RecordInterval = 60;
                        break;
                    case 2:
                        ret.ArchiveLength = new SmpArchiveSMProfileRec().getArcLen();
                        ret.RecordInterval = 60;
                        break;
                    case 3:
                        ret.ArchiveLength = new SmpArchiveLog().getArcLen();
                        ret.RecordInterval = 0;
                        break;
                    case 4:
                        ret.ArchiveLength = new SmpArchivePQMain().getArcLen();
                        ret.RecordInterval = 600;
                        break;
                    case 5:
                        ret.ArchiveLength = new SmpArchivePqEvent().getArcLen();
                        ret.RecordInterval = 0;
                        break;
                    case 6:
                        ret.ArchiveLength = new SmpArchiveElmer().getArcLen();
                        SmpElectricityMeterConfig smEmC = GetData<SmpElectricityMeterConfig>();
                        if (smEmC == null) return null;
                        // The configured interval is scaled by 900, so an interval of 2 gives
                        // 1800.
                        ret.RecordInterval = smEmC.interval * 15 * 60;
                        break;
                    case 7:
                        ret.ArchiveLength = new SmpArchivePmax().getArcLen();
                        ret.RecordInterval = 0;
                        break;
                    case 8:
                        ret.ArchiveLength = new SmpArchivePqOscilogram().getArcLen();
                        ret.RecordInterval = 0;
                        break;
                    case 9:
                        ret.ArchiveLength = new SmpArchivePqEventTrendArchive().getArcLen();
                        ret.RecordInterval = 0;
                        break;
                    default:
                        ret.ArchiveLength = 0;
                        ret.RecordInterval = 0;
                        break;
                }
                ret.ArchiveCount = commBuf / ret.ArchiveLength;
                // The archive number is sent as a byte to read the archive header, which holds
                // maxRec and curRec.
                SmpArchiveBase smAb = GetData<SmpArchiveBase>((byte)Archive);
                if (smAb == null) return null;
                ret.MMaxRec = (int)smAb.maxRec;
                // A non-negative curRec means the archive has not wrapped. For example, curRec 5
                // gives StopRec 5, CurRec 4 and MaxRec 5, and curRec 0 gives CurRec 0.
                if (smAb.curRec >= 0)
                {
                    ret.StartRec = 0;
                    ret.StopRec = smAb.curRec;
                    ret.CurRec = smAb.curRec > 0 ? smAb.curRec - 1 : 0;
                    ret.MaxRec = smAb.curRec;
                    ret.isCycling = false;
                }
                else
                {
                    // A negative curRec marks a cycling archive: the whole maxRec range is used
                    // and CurRec keeps the negative value as reported.
                    ret.StartRec = 0;
                    ret.StopRec = (int)smAb.maxRec;
                    ret.CurRec = smAb.curRec;
                    ret.MaxRec = (int)smAb.maxRec;
                    ret.isCycling = true;
                }
            }
            catch (Exception)
            {
                return null;
            }
            return ret;

        }
        /// <summary>
        /// Returns the cached error code unless Refresh is set or nothing has been cached yet.
        /// </summary>
        public ErrorCodeClass GetErrCode(bool Refresh)
        {
            if (errCode == null) Refresh = true;
            if (Refresh)
            {
                // int.MaxValue is the code cached when DeviceConnected is not of the SMP or SIMON
                // class, or when its status read returns null.
                int errcode = int.MaxValue;
                if (DeviceConnected.isDeviceType(EDeviceType.DT3_CLASS_SMP, EDeviceType.DT3_CLASS_SIMON))
                {
                    SmpStatus stat = this.GetData<SmpStatus>();
                    if (stat != null)
                    {
                        errcode = stat.ErrCode;
                        ErrorCodeClass ret = new ErrorCodeClass(this, errcode);
                        // Bits 0x10 and 0x80 of the status error code each set DownloadWarning;
                        // for example, 0x12 has bit 0x10 set and flags the warning, while 0x01
                        // does not.
                        if ((errcode & 0x10) != 0) ret.DownloadWarning = true;
                        if ((errcode & 0x80) != 0) ret.DownloadWarning = true;
                        errCode = ret;
                        return ret;
                    }
                }
                errCode = new ErrorCodeClass(this, errcode);
                return errCode;
            }
            else return errCode;
        }
    }
}
