/*
 * Maps two fixed-size binary blocks onto XPO objects: each class reads its fields from a ByteArray
 * in a fixed order in fromByteArray and writes them back in the same order in toByteArray, so the
 * two methods must change together. Both set the ByteArray counter to 0 first, so work starts at
 * the first byte whatever was read before. Property setters go through XPO's SetPropertyValue
 * instead of writing the fields directly. NovStatus can also be built from a Session alone,
 * leaving its fields at their defaults.
 */
using System;
using DevExpress.Xpo;
using System.Data.SqlClient;


namespace QUADETOR.Structures.Novar
{
    /// <summary>
    /// Status block of 34 bytes, read in the host byte order of read_u16.
    /// </summary>
    public class NovStatus :  QuadetorStructure
    {
        private byte _HWError;
        private byte[] _OutputSwitchNo;
        private UInt16 _Event;
        private UInt16 _ActRelayState;
        private UInt16 _ReqRelayState;
        private byte _State;
        private UInt16 _AlarmSigActive;
        private UInt16 _AlarmActionActive;
        private UInt16 _BadSteps;
        private UInt16 _SoftVersion;
        private UInt16 _DeviceType;
        private UInt16 _DeviceNo;

        /// <summary>
        /// Leaves every field at its default, including a null OutputSwitchNo, so fromByteArray or
        /// the setters must fill it before toByteArray.
        /// </summary>
        public NovStatus(Session session)
            : base(session)
        {
        }

        /// <summary>
        /// Parses at once, so a block that fails parsing fails the construction too.
        /// </summary>
        public NovStatus(ByteArray structure)
            : base()
        {
            fromByteArray(structure);
        }
        public NovStatus(ByteArray structure, Session session)
            : base(session)
        {
            fromByteArray(structure);
        }

        public override void fromByteArray(ByteArray structure)
        {
            // Accepts exactly the 1 + 14 + 3×2 + 1 + 6×2 = 34 bytes of the fields.
            ByteArray.checkNullAndLength(structure, "NovStatus", 34);
            // Each read starts where the last ended: HWError at byte 0, OutputSwitchNo 1–14, Event
            // 15, ActRelayState 17, ReqRelayState 19, State 21, AlarmSigActive 22,
            // AlarmActionActive 24, BadSteps 26, SoftVersion 28, DeviceNo 30, DeviceType 32.
            structure.counter = 0;
            this.HWError = structure.read_u8();
            this.OutputSwitchNo = new byte[14];
            this.OutputSwitchNo = structure.read_ByteArray(14).bytes;
            this.Event = structure.read_u16();
            this.ActRelayState = structure.read_u16();
            this.ReqRelayState = structure.read_u16();
            this.State = structure.read_u8();
            this.AlarmSigActive = structure.read_u16();
            this.AlarmActionActive = structure.read_u16();
            this.BadSteps = structure.read_u16();
            this.SoftVersion = structure.read_u16();
            // DeviceNo comes before DeviceType in the block, the reverse of the field
            // declarations; toByteArray keeps the same order.
            this.DeviceNo = structure.read_u16();
            this.DeviceType = structure.read_u16();
        }

        public byte HWError
        {
            get { return _HWError; }
            // Each setter stores through SetPropertyValue with the property's own name, so XPO
            // sees the change; the name string must match the property.
            set { SetPropertyValue<byte>("HWError", ref _HWError, value); }
        }
        public byte[] OutputSwitchNo
        {
            get { return _OutputSwitchNo; }
            set { SetPropertyValue<byte[]>("OutputSwitchNo", ref _OutputSwitchNo, value); }
        }
        public UInt16 Event
        {
            get { return _Event; }
            set { SetPropertyValue<UInt16>("Event", ref _Event, value); }
        }
        public UInt16 ActRelayState
        {
            get { return _ActRelayState; }
            set { SetPropertyValue<UInt16>("ActRelayState", ref _ActRelayState, value); }
        }
        public UInt16 ReqRelayState
        {
            get { return _ReqRelayState; }
            set { SetPropertyValue<UInt16>("ReqRelayState", ref _ReqRelayState, value); }
        }
        public byte State
        {
            get { return _State; }
            set { SetPropertyValue<byte>("State", ref _State, value); }
        }
        public UInt16 AlarmSigActive
        {
            get { return _AlarmSigActive; }
            set { SetPropertyValue<UInt16>("AlarmSigActive", ref _AlarmSigActive, value); }
        }
        public UInt16 AlarmActionActive
        {
            get { return _AlarmActionActive; }
            set { SetPropertyValue<UInt16>("AlarmActionActive", ref _AlarmActionActive, value); }
        }
        public UInt16 BadSteps
        {
            get { return _BadSteps; }
            set { SetPropertyValue<UInt16>("BadSteps", ref _BadSteps, value); }
        }
        /// <summary>
        /// NonPersistent: XPO does not store these three in the database, but they still occupy
        /// bytes 28–33 of the block and are read and written like the others.
        /// </summary>
        [NonPersistent()]
        public UInt16 SoftVersion
        {
            get { return _SoftVersion; }
            set { SetPropertyValue<UInt16>("SoftVersion", ref _SoftVersion, value); }
        }
        [NonPersistent()]
        public UInt16 DeviceType
        {
            get { return _DeviceType; }
            set { SetPropertyValue<UInt16>("DeviceType", ref _DeviceType, value); }
        }
        [NonPersistent()]
        public UInt16 DeviceNo
        {
            get { return _DeviceNo; }
            set { SetPropertyValue<UInt16>("DeviceNo", ref _DeviceNo, value); }
        }

        public override ByteArray toByteArray()
        {
            // Sized for the same 34 bytes; the appends follow fromByteArray's order so the layout
            // matches the one it reads.
            ByteArray arr = new ByteArray(34);

            arr.counter = 0;
            arr.append_u8(this.HWError);        
            // Appends the whole array; the 34-byte layout holds only when it has 14 bytes.
            arr.append_ByteArray(OutputSwitchNo);
            arr.append_u16(this.Event);
            arr.append_u16(this.ActRelayState);
            arr.append_u16(this.ReqRelayState);
            arr.append_u8(this.State);
            arr.append_u16(this.AlarmSigActive);
            arr.append_u16(this.AlarmActionActive);
            arr.append_u16(this.BadSteps);
            arr.append_u16(this.SoftVersion);
            arr.append_u16(this.DeviceNo);
            arr.append_u16(this.DeviceType);

            return arr;
        }
    }

    /// <summary>
    /// Block of 110 bytes; its only constructor takes a ByteArray, so every instance is parsed on
    /// creation.
    /// </summary>
    public class NovESSType : QuadetorStructure
    {
        private UInt16 _PrecisedSteps;
        private byte[] _MaxTHD;
        private byte _MaxCHL;
        private byte[] _MaxHar;
        private byte _Res0;
        private byte _Res1;
        private char _MaxT;
        private char _MinCos;
        private Int32 _MaxAveP;
        private Int32 _MaxAveQ;
        private Int32 _MaxAveDeltaQ;
        private float[] _AveP;
        private float[] _AveQ;
        private float _AveDeltaQ;
        private UInt16[] _OutputSwitchNo64;
        private UInt16[] _OutputSwitchOnTime2H;
        private UInt16 _ManualStepValue;
        private UInt32[] _AvePQCounter;

        public NovESSType(ByteArray structure)
            : base()
        {
            fromByteArray(structure);
        }

        public override void fromByteArray(ByteArray structure)
        {
            // 110 is the total of the reads below: 2 + 2 + 1 + 9 + 4×1 + 3×2 + 5 floats of 4 + 2×4
            // + 14×2 + 14×2 + 2.
            ByteArray.checkNullAndLength(structure, "NovESSType", 110);
            
            structure.counter = 0;
            this.PrecisedSteps = structure.read_u16();
            this.MaxTHD = new byte[2];
            this.MaxTHD = structure.read_ByteArray(2).bytes;
            this.MaxCHL = structure.read_u8();
            this.MaxHar = new byte[9];
            this.MaxHar = structure.read_ByteArray(9).bytes;
            this.Res0 = structure.read_u8();
            this.Res1 = structure.read_u8();
            // Single bytes become chars, so both hold 0–255.
            this.MaxT = (char)structure.read_u8();
            this.MinCos = (char)structure.read_u8();
            // Three 16-bit values go into Int32 properties, so parsed values are 0–65535.
            this.MaxAveP = structure.read_u16();
            this.MaxAveQ = structure.read_u16();
            this.MaxAveDeltaQ = structure.read_u16();
            this.AveP = new float[2];
            this.AveP[0] = structure.read_float();
            this.AveP[1] = structure.read_float();
            this.AveQ = new float[2];
            this.AveQ[0] = structure.read_float();
            this.AveQ[1] = structure.read_float();
            this.AveDeltaQ = structure.read_float();
            // AvePQCounter sits after AveDeltaQ in the block, at bytes 44–51, although it is
            // declared last.
            this.AvePQCounter = new uint[2];
            this.AvePQCounter[0] = structure.read_u32();
            this.AvePQCounter[1] = structure.read_u32();
            this.OutputSwitchNo64 = new ushort[14];
            // Fourteen 16-bit values per array, bytes 52–79 and then 80–107; ManualStepValue
            // closes the block at 108–109.
            for (int i = 0; i < 14; i++)
            {
                this.OutputSwitchNo64[i] = structure.read_u16();                
            }
            this.OutputSwitchOnTime2H = new ushort[14];
            for (int i = 0; i < 14; i++)
            {
                this.OutputSwitchOnTime2H[i] = structure.read_u16();
            }
            this.ManualStepValue = structure.read_u16();
        }

        public UInt16 PrecisedSteps
        {
            get { return _PrecisedSteps; }
            set { SetPropertyValue<UInt16>("PrecisedSteps", ref _PrecisedSteps, value); }
        }
        public byte[] MaxTHD
        {
            get { return _MaxTHD; }
            set { SetPropertyValue<byte[]>("MaxTHD", ref _MaxTHD, value); }
        }
        public byte MaxCHL
        {
            get { return _MaxCHL; }
            set { SetPropertyValue<byte>("MaxCHL", ref _MaxCHL, value); }
        }
        public byte[] MaxHar
        {
            get { return _MaxHar; }
            set { SetPropertyValue<byte[]>("MaxHar", ref _MaxHar, value); }
        }
        public byte Res0
        {
            get { return _Res0; }
            set { SetPropertyValue<byte>("Res0", ref _Res0, value); }
        }
        public byte Res1
        {
            get { return _Res1; }
            set { SetPropertyValue<byte>("Res1", ref _Res1, value); }
        }
        public char MaxT
        {
            get { return _MaxT; }
            set { SetPropertyValue<char>("MaxT", ref _MaxT, value); }
        }
        public char MinCos
        {
            get { return _MinCos; }
            set { SetPropertyValue<char>("MinCos", ref _MinCos, value); }
        }
        public Int32 MaxAveP
        {
            get { return _MaxAveP; }
            set { SetPropertyValue<int>("MaxAveP", ref _MaxAveP, value); }
        }
        public Int32 MaxAveQ
        {
            get { return _MaxAveQ; }
            set { SetPropertyValue<int>("MaxAveQ", ref _MaxAveQ, value); }
        }
        public Int32 MaxAveDeltaQ
        {
            get { return _MaxAveDeltaQ; }
            set { SetPropertyValue<int>("MaxAveDeltaQ", ref _MaxAveDeltaQ, value); }
        }
        public float[] AveP
        {
            get { return _AveP; }
            set { SetPropertyValue<float[]>("AveP", ref _AveP, value); }
        }
        public float[] AveQ
        {
            get { return _AveQ; }
            set { SetPropertyValue<float[]>("AveQ", ref _AveQ, value); }
        }
        public float AveDeltaQ
        {
            get { return _AveDeltaQ; }
            set { SetPropertyValue<float>("AveDeltaQ", ref _AveDeltaQ, value); }
        }
        public UInt16[] OutputSwitchNo64
        {
            get { return _OutputSwitchNo64; }
            set { SetPropertyValue<UInt16[]>("OutputSwitchNo64", ref _OutputSwitchNo64, value); }
        }
        public UInt16[] OutputSwitchOnTime2H
        {
            get { return _OutputSwitchOnTime2H; }
            set { SetPropertyValue<UInt16[]>("OutputSwitchOnTime2H", ref _OutputSwitchOnTime2H, value); }
        }
        public UInt16 ManualStepValue
        {
            get { return _ManualStepValue; }
            set { SetPropertyValue<UInt16>("ManualStepValue", ref _ManualStepValue, value); }
        }
        public UInt32[] AvePQCounter
        {
            get { return _AvePQCounter; }
            set { SetPropertyValue<UInt32[]>("AvePQCounter", ref _AvePQCounter, value); }
        }

        public override ByteArray toByteArray()
        {
            // Writes the fields back in read order. AveP, AveQ and AvePQCounter need at least 2
            // entries and both UInt16 arrays at least 14, else indexing throws; MaxTHD and MaxHar
            // must hold 2 and 9 bytes for the 110-byte layout.
            ByteArray arr = new ByteArray(110);
            arr.counter = 0;
            arr.append_u16(this.PrecisedSteps);
            arr.append_ByteArray(this.MaxTHD);
            arr.append_u8(this.MaxCHL);
            arr.append_ByteArray(this.MaxHar);
            arr.append_u8(this.Res0);
            arr.append_u8(this.Res1);
            // Chars go back as their low 8 bits.
            arr.append_u8((byte)this.MaxT);
            arr.append_u8((byte)this.MinCos);
            // The casts keep only the low 16 bits, e.g. a MaxAveP of 70000 is written as 4464;
            // values read from a block always fit.
            arr.append_u16((ushort)this.MaxAveP);
            arr.append_u16((ushort)this.MaxAveQ);
            arr.append_u16((ushort)this.MaxAveDeltaQ);
            arr.append_float(this.AveP[0]);
            arr.append_float(this.AveP[1]);
            arr.append_float(this.AveQ[0]);
            arr.append_float(this.AveQ[1]);
            arr.append_float(this.AveDeltaQ);
            arr.append_u32(this.AvePQCounter[0]);
            arr.append_u32(this.AvePQCounter[1]);
            for (int i = 0; i < 14; i++)
            {
                arr.append_u16(this.OutputSwitchNo64[i]);
            }
            for (int i = 0; i < 14; i++)
            {
                arr.append_u16(this.OutputSwitchOnTime2H[i]);
            }
            arr.append_u16(this.ManualStepValue);

            return arr;
        }



    }
}
