/*
 * Decodes and encodes a device configuration block in three byte lengths, 66, 80 and 100, which
 * share one prefix and each end in a 16-bit checksum word. fromByteArray picks the layout from the
 * input length, fills the properties and zeroes the fields that the short layout lacks.
 * toByteArray writes either the 66- or the 100-byte layout, chosen by a flag or by the device
 * type. Multi-byte values are big-endian throughout. Most settings are properties set through
 * SetPropertyValue, while the fields found only in the 100-byte layout are plain public fields
 * with fixed-size default arrays.
 */
using QUADETOR.Lib;
using DevExpress.Xpo;

namespace QUADETOR.Structures.Novar
{
    [NonPersistent]
    public class NovConfig : CMstructure
    {
        /// <summary>
        /// These fields belong only to the 100-byte layout. Unless a caller has set them, a
        /// 100-byte write after a 66- or 80-byte read emits their initial zero bytes and zero
        /// arrays.
        /// </summary>
        public byte[] ExtCosValue = new byte[5];
        public byte[] ExtCosValueRes = new byte[4];
        public short[] OffsetCLVal = new short[2];
        public byte[] OffsetRes = new byte[4];
        public byte RemoteControl = 0;
        public byte OffsetMode = 0;
        public byte RemoteControlTimeout = 0;

        public NovConfig() : base() { }
        public NovConfig(Session session) : base(session) { }

        /// <summary>
        /// Builds the object in the given XPO session and then decodes the bytes; fromByteArray
        /// rewinds the counter itself.
        /// </summary>
        public NovConfig(ByteArray structure, Session session)
            : base(session)
        {
            fromByteArray(structure);
        }

        public NovConfig(ByteArray structure)
            : base()
        {
            fromByteArray(structure);
        }

        public override void fromByteArray(ByteArray structure)
        {
            // The input length selects the layout: 66 is the short one and 100 the long one. 80
            // reads the same extended middle fields as 100 but stops before the 100-byte tail, so
            // for 80 both flags below are false.
            ByteArray.checkNullAndLength(structure, "NovConfig", 66, 80, 100);
            bool old = structure.bytes.Length == 66;
            bool newIM = structure.bytes.Length == 100;

            // Reading always starts at offset 0, wherever the caller left the buffer's position.
            structure.counter = 0;
            RegMode = structure.read_u8();
            SwitchBlockDelay2 = structure.read_u8();
            // Two 5-byte sub-blocks at bytes 2 to 11, each parsed by NovRegParType; MTP follows at
            // offset 12.
            RegPar = new NovRegParType[2];
            RegPar[0] = new NovRegParType(structure.read_ByteArray(5));
            RegPar[1] = new NovRegParType(structure.read_ByteArray(5));
            MTP = structure.read_u16_BE();
            SwitchBlockDelay = structure.read_u8();
            UIMode = structure.read_u8();
            CSRatio = structure.read_u8();
            Ck = structure.read_u8();
            Steps = structure.read_u8();
            QuickSteps = structure.read_u8();
            // Fourteen signed big-endian words at bytes 20 to 47; for example, the bytes FF 38
            // read as -200.
            CLVal = new short[14];
            for (int i = 0; i < 14; i++)
                CLVal[i] = structure.read_s16_BE();
            FixedSteps = structure.read_u16_BE();
            FixedStepValue = structure.read_u16_BE();
            LCosMargin = structure.read_s8();
            QuickControlSpeed = structure.read_u8();
            AlarmSig = structure.read_u16_BE();
            AlarmAction = structure.read_u16_BE();
            // The layouts diverge at offset 58. The 66-byte layout stores only two bytes here: the
            // first THDLimit byte and SwitchNoLimit. The other extended fields are zeroed, and
            // THDLimit gets a second byte of 0, so both elements of each limit array can be
            // indexed.
            if (old)
            {
                FixedStepsFH = 0;
                MTN = 0;
                Unom = 0;
                THFLimit = new byte[2] { 0, 0 };
                ULimit = new byte[2] { 0, 0 };
                THDLimit = new byte[2] { structure.read_u8(), 0 };
                CHLLimit = 0;
                TLimit = 0;
                SwitchNoLimit = structure.read_u8();
                TCF = 0;
                ScanFreq = 0;

            }
            else
            {
                // The 80- and 100-byte layouts carry 14 bytes here, offsets 58 to 71, including
                // three 2-byte limit arrays.
                FixedStepsFH = structure.read_u8();
                MTN = structure.read_u8();
                Unom = structure.read_u8();
                THFLimit = structure.read_ByteArray(2).bytes;
                ULimit = structure.read_ByteArray(2).bytes;
                THDLimit = structure.read_ByteArray(2).bytes;
                CHLLimit = structure.read_u8();
                TLimit = structure.read_u8();
                SwitchNoLimit = structure.read_u8();
                TCF = structure.read_u8();
                ScanFreq = structure.read_u8();
            }
            // This four-byte run is common to all layouts again: offsets 60 to 63 in the short
            // layout and 72 to 75 in the longer ones.
            PWeight = structure.read_u8();
            QWeight = structure.read_u8();
            DeviceAddr = structure.read_u8();
            RemoteBdRate = structure.read_u8();
            // Only the longer layouts carry these two bytes, at offsets 76 and 77; the short
            // layout sets both to zero.
            if(old)
            {
               AvePQWindowLength = 0;
               Res0 = 0;
            }
            else
            {
                AvePQWindowLength = structure.read_u8();
                Res0 = structure.read_u8();
            }

            // The 100-byte tail covers offsets 78 to 97, 20 bytes in all. For 66- and 80-byte
            // input these fields keep whatever values the object already held.
            if (newIM)
            {
                RemoteControl = structure.read_u8();
                ExtCosValue = structure.read_Bytes(5);
                ExtCosValueRes = structure.read_Bytes(4);
                OffsetCLVal[0] = structure.read_s16_BE();
                OffsetCLVal[1] = structure.read_s16_BE();
                OffsetMode = structure.read_u8();
                RemoteControlTimeout = structure.read_u8();
                OffsetRes = structure.read_Bytes(4);
            }
            // The last two bytes (offset 64, 78 or 98, depending on the layout) are stored as
            // read; nothing here checks or recomputes them.
            ConfigCRC = structure.read_u16_BE();
        }


        /// <summary>
        /// Each setting below follows one pattern: a backing field plus a property whose setter
        /// passes a name string and the field by reference to SetPropertyValue.
        /// </summary>
        private byte _RegMode;
        public byte RegMode
        {
            get { return _RegMode; }
            set { SetPropertyValue("RegMode", ref _RegMode, value); }
        }

        private byte _SwitchBlockDelay2;
        public byte SwitchBlockDelay2
        {
            get { return _SwitchBlockDelay2; }
            set { SetPropertyValue("SwitchBlockDelay2", ref _SwitchBlockDelay2, value); }
        }

        /// <summary>
        /// [NonPersistent] keeps this out of XPO storage. It sits at offset 77 in the 80- and
        /// 100-byte layouts and is zero after a 66-byte read.
        /// </summary>
        private byte _Res0;
        [NonPersistent]
        public byte Res0
        {
            get { return _Res0; }
            set { SetPropertyValue("Res0", ref _Res0, value); }
        }

        /// <summary>
        /// Holds two entries after fromByteArray; toByteArray indexes both, so the array must be
        /// set before encoding.
        /// </summary>
        private NovRegParType[] _RegPar;
        [NonPersistent]
        public NovRegParType[] RegPar
        {
            get { return _RegPar; }
            set { SetPropertyValue("RegPar", ref _RegPar, value); }
        }

        private ushort _MTP;
        public ushort MTP
        {
            get { return _MTP; }
            set { SetPropertyValue("MTP", ref _MTP, value); }
        }

        private byte _SwitchBlockDelay;
        public byte SwitchBlockDelay
        {
            get { return _SwitchBlockDelay; }
            set { SetPropertyValue("byte", ref _SwitchBlockDelay, value); }
        }

        private byte _UIMode;
        public byte UIMode
        {
            get { return _UIMode; }
            set { SetPropertyValue("UIMode", ref _UIMode, value); }
        }

        private byte _CSRatio;
        public byte CSRatio
        {
            get { return _CSRatio; }
            set { SetPropertyValue("CSRatio", ref _CSRatio, value); }
        }

        private byte _Ck;
        public byte Ck
        {
            get { return _Ck; }
            set { SetPropertyValue("Ck", ref _Ck, value); }
        }

        private byte _Steps;
        public byte Steps
        {
            get { return _Steps; }
            set { SetPropertyValue("Steps", ref _Steps, value); }
        }

        private byte _QuickSteps;
        public byte QuickSteps
        {
            get { return _QuickSteps; }
            set { SetPropertyValue("QuickSteps", ref _QuickSteps, value); }
        }

        private byte _QuickControlSpeed;
        public byte QuickControlSpeed
        {
            get { return _QuickControlSpeed; }
            set { SetPropertyValue("QuickControlSpeed", ref _QuickControlSpeed, value); }
        }

        /// <summary>
        /// Holds fourteen entries after fromByteArray; toByteArray writes indices 0 to 13 and so
        /// needs at least that many.
        /// </summary>
        private short[] _CLVal;
        [NonPersistent]
        public short[] CLVal
        {
            get { return _CLVal; }
            set { SetPropertyValue("CLVal", ref _CLVal, value); }
        }

        private ushort _FixedSteps;
        public ushort FixedSteps
        {
            get { return _FixedSteps; }
            set { SetPropertyValue("FixedSteps", ref _FixedSteps, value); }
        }

        private ushort _FixedStepValue;
        public ushort FixedStepValue
        {
            get { return _FixedStepValue; }
            set { SetPropertyValue("FixedStepValue", ref _FixedStepValue, value); }
        }

        private sbyte _LCosMargin;
        public sbyte LCosMargin
        {
            get { return _LCosMargin; }
            set { SetPropertyValue("LCosMargin", ref _LCosMargin, value); }
        }

        private ushort _AlarmSig;
        public ushort AlarmSig
        {
            get { return _AlarmSig; }
            set { SetPropertyValue("AlarmSig", ref _AlarmSig, value); }
        }

        private ushort _AlarmAction;
        public ushort AlarmAction
        {
            get { return _AlarmAction; }
            set { SetPropertyValue("AlarmAction", ref _AlarmAction, value); }
        }

        private byte _FixedStepsFH;
        public byte FixedStepsFH
        {
            get { return _FixedStepsFH; }
            set { SetPropertyValue("FixedStepsFH", ref _FixedStepsFH, value); }
        }

        private byte _MTN;
        public byte MTN
        {
            get { return _MTN; }
            set { SetPropertyValue("MTN", ref _MTN, value); }
        }

        private byte _Unom;
        public byte Unom
        {
            get { return _Unom; }
            set { SetPropertyValue("Unom", ref _Unom, value); }
        }

        /// <summary>
        /// In the longer layouts each limit array takes exactly two bytes, and toByteArray appends
        /// these arrays whole.
        /// </summary>
        private byte[] _THFLimit;
        public byte[] THFLimit
        {
            get { return _THFLimit; }
            set { SetPropertyValue("THFLimit", ref _THFLimit, value); }
        }

        private byte[] _ULimit;
        public byte[] ULimit
        {
            get { return _ULimit; }
            set { SetPropertyValue("ULimit", ref _ULimit, value); }
        }

        private byte[] _THDLimit;
        public byte[] THDLimit
        {
            get { return _THDLimit; }
            set { SetPropertyValue("THDLimit", ref _THDLimit, value); }
        }

        private byte _CHLLimit;
        public byte CHLLimit
        {
            get { return _CHLLimit; }
            set { SetPropertyValue("CHLLimit", ref _CHLLimit, value); }
        }

        private byte _TLimit;
        public byte TLimit
        {
            get { return _TLimit; }
            set { SetPropertyValue("TLimit", ref _TLimit, value); }
        }

        private byte _SwitchNoLimit;
        public byte SwitchNoLimit
        {
            get { return _SwitchNoLimit; }
            set { SetPropertyValue("SwitchNoLimit", ref _SwitchNoLimit, value); }
        }

        private byte _TCF;
        public byte TCF
        {
            get { return _TCF; }
            set { SetPropertyValue("TCF", ref _TCF, value); }
        }

        private byte _ScanFreq;
        public byte ScanFreq
        {
            get { return _ScanFreq; }
            set { SetPropertyValue("ScanFreqv", ref _ScanFreq, value); }
        }

        private byte _PWeight;
        public byte PWeight
        {
            get { return _PWeight; }
            set { SetPropertyValue("PWeight", ref _PWeight, value); }
        }

        private byte _QWeight;
        public byte QWeight
        {
            get { return _QWeight; }
            set { SetPropertyValue("QWeight", ref _QWeight, value); }
        }

        private byte _DeviceAddr;
        public byte DeviceAddr
        {
            get { return _DeviceAddr; }
            set { SetPropertyValue("DeviceAddr", ref _DeviceAddr, value); }
        }

        private byte _RemoteBdRate;
        public byte RemoteBdRate
        {
            get { return _RemoteBdRate; }
            set { SetPropertyValue("RemoteBdRate", ref _RemoteBdRate, value); }
        }

        private byte _AvePQWindowLength;
        public byte AvePQWindowLength
        {
            get { return _AvePQWindowLength; }
            set { SetPropertyValue("AvePQWindowLength", ref _AvePQWindowLength, value); }
        }

        /// <summary>
        /// Carried through unchanged from read to write.
        /// </summary>
        private ushort _ConfigCRC;
        public ushort ConfigCRC
        {
            get { return _ConfigCRC; }
            set { SetPropertyValue("Res3", ref _ConfigCRC, value); }
        }

        /// <summary>
        /// With no argument, the 100-byte layout is produced.
        /// </summary>
        public override ByteArray toByteArray()
        {
            return toByteArray(false);
        }
        /// <summary>
        /// Device types below 16 get the 66-byte layout, while a null identification or a type of
        /// 16 or more gets 100 bytes; for example, deviceType 12 gives 66 bytes and 21 gives 100.
        /// </summary>
        public ByteArray toByteArray(QUADETOR.Lib.CIdentification devType)
        {
            return toByteArray(devType != null && devType.deviceType < 16);
        }
        /// <summary>
        /// Writes fields in the same order that fromByteArray reads them. Only two sizes come out:
        /// a false flag emits the full 100-byte layout, so an object read from 80 bytes is written
        /// back as 100 bytes with its tail taken from the current field values.
        /// </summary>
        public ByteArray toByteArray(bool old)
        {
            ByteArray ret = new ByteArray((ushort)(old?66:100));
            // Appends start at offset 0 of the freshly sized buffer.
            ret.counter = 0;
            ret.append_u8(RegMode);
            ret.append_u8(SwitchBlockDelay2);
            ret.append_ByteArray(RegPar[0].toByteArray());
            ret.append_ByteArray(RegPar[1].toByteArray());
            ret.append_u16_BE(MTP);
            ret.append_u8(SwitchBlockDelay);
            ret.append_u8(UIMode);
            ret.append_u8(CSRatio);
            ret.append_u8(Ck);
            ret.append_u8(Steps);
            ret.append_u8(QuickSteps);
            for (int i = 0; i < 14; i++)
                ret.append_s16_BE(CLVal[i]);
            ret.append_u16_BE(FixedSteps);
            ret.append_u16_BE(FixedStepValue);
            ret.append_s8(LCosMargin);
            ret.append_u8(QuickControlSpeed);
            ret.append_u16_BE(AlarmSig);
            ret.append_u16_BE(AlarmAction);
            // The short layout writes only THDLimit[0] and SwitchNoLimit here, mirroring the read;
            // the other extended fields are left out.
            if (old)
            {
                ret.append_u8(THDLimit[0]);
                ret.append_u8(SwitchNoLimit);
            }
            else
            {
                ret.append_u8(FixedStepsFH);
                ret.append_u8(MTN);
                ret.append_u8(Unom);
                ret.append_ByteArray(THFLimit);
                ret.append_ByteArray(ULimit);
                ret.append_ByteArray(THDLimit);
                ret.append_u8(CHLLimit);
                ret.append_u8(TLimit);
                ret.append_u8(SwitchNoLimit);
                ret.append_u8(TCF);
                ret.append_u8(ScanFreq);
            }
            ret.append_u8(PWeight);
            ret.append_u8(QWeight);
            ret.append_u8(DeviceAddr);
            ret.append_u8(RemoteBdRate);
            // AvePQWindowLength and Res0 belong to the 80-byte block and the rest to the 100-byte
            // tail; all are written together because no 80-byte output is produced.
            if (!old)
            {
                ret.append_u8(AvePQWindowLength);
                ret.append_u8(Res0);
                ret.append_u8(RemoteControl);
                ret.append_ByteArray(ExtCosValue);
                ret.append_ByteArray(ExtCosValueRes);
                ret.append_s16_BE(OffsetCLVal[0]);
                ret.append_s16_BE(OffsetCLVal[1]);
                ret.append_u8(OffsetMode);
                ret.append_u8(RemoteControlTimeout);
                ret.append_ByteArray(OffsetRes);
            }
            // The stored checksum word goes last, at offset 64 or 98, and is not recalculated from
            // the bytes above it.
            ret.append_u16_BE(ConfigCRC);
            return ret;
        }

        /// <summary>
        /// Returns a constant; GetCMD and SetCMD differ only in their code, 0x16 against 0x17.
        /// </summary>
        public override byte GetCMD()
        {
            return 0x16;
        }

        public override byte SetCMD()
        {
            return 0x17;
        }

        public override bool HasPin()
        {
            return true;
        }
    }
}
