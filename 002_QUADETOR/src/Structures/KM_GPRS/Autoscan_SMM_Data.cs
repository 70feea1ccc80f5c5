/*
 * Holds the state of one autoscan session: the channel, the expected devices, a prebuilt frame
 * that switches the unit into autoscan mode, and a separator that collects incoming bytes.
 * SendRequest writes that frame, and ReadData passes each chunk read from the channel to the
 * separator. Both lock on the channel object, so this class never runs them at once.
 * OperationStoped and FatalError are raised through control.Invoke when control is set, otherwise
 * directly.
 */
using System;
using System.Collections.Generic;
using QUADETOR.Communication;
using QUADETOR.Types;
using QUADETOR.Structures;
using QUADETOR.Structures.KM_GPRS;
using System.Xml.Serialization;
using QUADETOR.Lib;

namespace QUADETOR.Structures.KM_GPRS
{
    public class Autoscan_SMM_Data
    {
        public DeviceUrl deviceUrl;
        public AbstractChannel cm;
        public ASCType gpr;
        public MessageQuadetorLong setASmodeMessage;
        public Autoscan_Mesage_Executor Mexecutor;
        public Autoscan_Mesage_Separrer separrer;

        public IInvocable control;
        public int NumberOfDevices;
        public int PozadovanaDelkaSpravy;
        public List<byte> DeviceAddresses;
        public EStatus Status;
        public bool Konec;
        public DownloadManager dow;

        private delegate void ReportCallback();

        public event EventHandler<EventArgs> OperationStoped;
        /// <summary>
        /// Does nothing when there are no subscribers. Otherwise the event is raised through
        /// control.Invoke if control is set, or directly. onOperationStoped checks again because
        /// subscribers may change before the invoked call runs.
        /// </summary>
        public virtual void OnOperationStoped()
        {
            if (OperationStoped != null)
            {
                if (control != null)
                {
                    control.Invoke(new ReportCallback(onOperationStoped), new object[0]);
                    return;
                }
                onOperationStoped();
            }
        }
        private void onOperationStoped()
        {
            if (OperationStoped != null)
            {
                OperationStoped(this, new EventArgs());
            }
        }

        public event EventHandler<EventArgs> FatalError;
        public virtual void OnFatalError()
        {
            if (FatalError != null)
            {
                if (control != null)
                {
                    control.Invoke(new ReportCallback(onFatalError), new object[0]);
                    return;
                }
                onFatalError();
            }
        }
        private void onFatalError()
        {
            if (FatalError != null)
            {
                FatalError(this, new EventArgs());
            }
        }

        public Autoscan_SMM_Data(IInvocable control, DeviceUrl deviceUrl, byte GPRS_Address)
        {
            this.deviceUrl = deviceUrl;
            cm = CommunicationChannelFactory.GetAbstractChannel(deviceUrl);
            gpr = new ASCType();
            Mexecutor = new Autoscan_Mesage_Executor(this);
            separrer = new Autoscan_Mesage_Separrer(GPRS_Address);
            DeviceAddresses = new List<byte>();
            this.control = control;
            // The frame layout matches the header that CommIO parses: unit address, big-endian
            // length bytes 0 and 4, type 0x40, four body bytes and two trailing zero bytes. genCrc
            // is then run over the frame.
            setASmodeMessage = new MessageQuadetorLong(new byte[] { GPRS_Address, 0, 4, 0x40, 0x55, 0xAA, 0xC3, 0x3C, 0, 0 });
            setASmodeMessage.genCrc();
        }
        public void AddDevice(byte DeviceAddress)
        {
            DeviceAddresses.Add(DeviceAddress);
            NumberOfDevices++;
        }
        /// <summary>
        /// AddDevice only records an address. This method instead queues a command in gpr and adds
        /// 90 to the expected reply length for each device, so three calls give
        /// PozadovanaDelkaSpravy 270. Both methods count toward NumberOfDevices.
        /// </summary>
        public void AddDevice_ServiceBll(byte DeviceAddress)
        {
            gpr.commandField.AddCommand(MessageQuadetorShort.getSMLMNActData(DeviceAddress));
            PozadovanaDelkaSpravy += 90;
            NumberOfDevices++;
        }
        /// <summary>
        /// If the channel is closed, it is closed again, given 200 ms and reopened, with errors
        /// from both steps ignored. The frame is then written anyway, and the result of write is
        /// discarded.
        /// </summary>
        public void SendRequest()
        {
            lock (cm)
            {
                if (!cm.isOpen)
                {
                    try
                    {
                        cm.close();
                        System.Threading.Thread.Sleep(200);
                    }
                    catch { }

                    try
                    {
                        cm.open();
                    }
                    catch
                    {
                    }
                }
                cm.write(null, setASmodeMessage);

            }
        }
        /// <summary>
        /// Reopens the channel the same way as SendRequest, then reads NumberOfBytes and passes the
        /// result to the separator. It returns false only when an exception escapes; a null result
        /// from the channel's read is still passed on.
        /// </summary>
        public bool ReadData(int NumberOfBytes)
        {
            lock (cm)
            {
                if (!cm.isOpen)
                {
                    try
                    {
                        cm.close();
                        System.Threading.Thread.Sleep(200);
                    }
                    catch { }

                    try
                    {
                        cm.open();
                    }
                    catch
                    {
                    }
                }
                try
                {
                    ByteArray er = cm.read(null, NumberOfBytes);

                    separrer.AddData(er);
                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// True when this session's command field is a prefix of the device's: each of the first
        /// Len bytes must match, and the device may hold more. A local field of [a, b] matches a
        /// device field of [a, b, c], and an empty local field matches any device field.
        /// </summary>
        public bool SpravnyASCconfig(ASCType gpr_device)
        {
            if (gpr.commandField.Len > gpr_device.commandField.Len)
            {
                return false;
            }
            for (int i = 0; i < gpr.commandField.Len; i++)
            {
                if (gpr.commandField.ba.bytes[i] != gpr_device.commandField.ba.bytes[i])
                {
                    return false;
                }
            }
            return true;
        }
        public byte GPRS_Address = 250;	//adresa jednotky
        public enum EStatus
        {
            Inicialized,
            GetingIdentify,
            GetingConfig,
            InitializingDB,
            ScanModeStarting,
            ScanMode,
            Stoped
        }
	}
}
