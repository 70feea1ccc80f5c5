/*
 * Decodes device information records from ByteArray buffers into XPO objects marked NonPersistent,
 * so none of them maps to a database table. Each class has a constructor taking a ByteArray, alone
 * or with an XPO Session, that calls fromByteArray at once, so a bad buffer makes construction
 * throw. Every class except SmpInfoBlocks checks the buffer length, requires a leading big-endian
 * u32 identifier with one fixed value per class, and then reads fields strictly in wire order
 * through the buffer's shared read counter. SmpInfoBlocks instead jumps to offset 4, reads a byte
 * count and splits the data that follows into address/slot pairs.
 */
using System;
using System.Collections.Generic;

using DevExpress.Xpo;

using QUADETOR.Types;
using QUADETOR.Communication;

namespace QUADETOR.Structures.SMP
{
    /// <summary>
    /// Bad-block list kept flat: two u16 values per record, address first, slot ID second.
    /// </summary>
    [NonPersistent]
    public class SmpInfoBlocks : QuadetorStructure //0 - BadBlocks
    {
        /// <summary>
        /// A byte count, not a record count; each record takes 4 bytes, so 12 means three records.
        /// </summary>
        private UInt16 _count; //Number of bytes of data

        /// <summary>
        /// No parameterless constructor exists, so every instance is parsed from a buffer when it
        /// is built.
        /// </summary>
        public SmpInfoBlocks(ByteArray structure)
        {
            this.fromByteArray(structure);
        }
        public SmpInfoBlocks(ByteArray structure, DevExpress.Xpo.Session session)
            : base(session)
        {
            this.fromByteArray(structure);
        }
        public override void fromByteArray(ByteArray structure)
        {
            // Jumps to offset 4 and reads the count there without checking the first four bytes as
            // the other records do; records start at offset 6.
            structure.counter = 4;
            count = structure.read_u16_BE();

            
            blockRecord = new List<UInt16>(count / 4);
            // A count that is not a multiple of 4 cannot form whole pairs: 10 throws, while 8
            // yields two records.
            if (count % 4 != 0)
                throw new InvalidStructureException("Number of BadBlock data is not divisible by 4.");
            for (int i = 0; i < count / 4; i++)
            {
                // Record n lands at indices 2n and 2n+1; for count 8 the list reads [addr0, slot0,
                // addr1, slot1].
                blockRecord.Add( structure.read_u16_BE() );//addr
                blockRecord.Add( structure.read_u16_BE() );//slotID
            }                       
        }

        /// <summary>
        /// Setting count does not touch blockRecord, and BadBlockCounter follows count, not the
        /// list length.
        /// </summary>
        public UInt16 count
        {
            get { return _count; }
            set { _count = value; }
        }
        public int BadBlockCounter
        {
            // Integer division of the byte count: 8 gives 2, 12 gives 3.
            get { return _count / 4; }       
        }
        private List<UInt16> _blockRecord;
        /// <summary>
        /// A new list is created on every parse, so a reference taken earlier keeps the old
        /// records.
        /// </summary>
        public List<UInt16> blockRecord
        {
            get { return _blockRecord; }
            set { _blockRecord = value; }
        }

        public override ByteArray toByteArray()
        {
            throw new System.NotImplementedException();
        }
    }

    /// <summary>
    /// Seven u16 task durations behind a u32 identifier that must equal 2.
    /// </summary>
    [NonPersistent]
    public class SmpInfoTimes : QuadetorStructure		//1 - Tasks per one round [ms]
    {
        private UInt16 _TimeAD;
        private UInt16 _TimeCalculation;
        private UInt16 _TimePowerS;
        private UInt16 _TimeDisplay;
        private UInt16 _TimeUserSet;
        private UInt16 _TimeErase;
        private UInt16 _TimeComm;

        public SmpInfoTimes(ByteArray structure)
        {
            this.fromByteArray(structure);
        }
        public SmpInfoTimes()
            : base()
        {
            // This constructor is used when an object is loaded from a persistent storage.
            // Do not place any code here.
        }
        public SmpInfoTimes(ByteArray structure, DevExpress.Xpo.Session session)
            : base(session)
        {
            this.fromByteArray(structure);
        }
        public UInt16 TimeAD
        {
            get { return _TimeAD; }
            set { _TimeAD = value; }
        }
        public UInt16 TimeCalculation
        {
            get { return _TimeCalculation; }
            set { _TimeCalculation = value; }
        }
        public UInt16 TimePowerS
        {
            get { return _TimePowerS; }
            set { _TimePowerS = value; }
        }
        public UInt16 TimeDisplay
        {
            get { return _TimeDisplay; }
            set { _TimeDisplay = value; }
        }
        public UInt16 TimeUserSet
        {
            get { return _TimeUserSet; }
            set { _TimeUserSet = value; }
        }
        public UInt16 TimeErase
        {
            get { return _TimeErase; }
            set { _TimeErase = value; }
        }
        public UInt16 TimeComm
        {
            get { return _TimeComm; }
            set { _TimeComm = value; }
        }

        public override void fromByteArray(ByteArray structure)
        {
            // 18 bytes = 4-byte identifier + seven 2-byte values.
            ByteArray.checkNullAndLength(structure, ClassInfo.FullName, 18);
            // A wrong identifier means the buffer holds another record kind, so decoding stops
            // with InvalidStructureException before any property changes.
            if (structure.read_u32_BE() != 2) throw new InvalidStructureException(ClassInfo.FullName, structure);
            // The lines below follow the wire order; swapping two of them swaps which value lands
            // in which property.
            TimeAD = structure.read_u16_BE();
            TimeCalculation = structure.read_u16_BE();
            TimePowerS = structure.read_u16_BE();
            TimeDisplay = structure.read_u16_BE();
            TimeUserSet = structure.read_u16_BE();
            TimeErase = structure.read_u16_BE();
            TimeComm = structure.read_u16_BE();
        }

        public override ByteArray toByteArray()
        {
            throw new NotImplementedException("");
        }

    }

    /// <summary>
    /// Same layout and size as SmpInfoTimes; only the required identifier differs, 4 instead of 2.
    /// </summary>
    [NonPersistent]
    public class SmpInfoTimesMax : QuadetorStructure		//2 - Max tasks per one round [ms]
    {
        private UInt16 _TimeAD;
        private UInt16 _TimeCalculation;
        private UInt16 _TimePowerS;
        private UInt16 _TimeDisplay;
        private UInt16 _TimeUserSet;
        private UInt16 _TimeErase;
        private UInt16 _TimeComm;

        public SmpInfoTimesMax(ByteArray structure)
        {
            this.fromByteArray(structure);
        }
        public SmpInfoTimesMax()
            : base()
        {
            // This constructor is used when an object is loaded from a persistent storage.
            // Do not place any code here.
        }
        public SmpInfoTimesMax(ByteArray structure, DevExpress.Xpo.Session session)
            : base(session)
        {
            this.fromByteArray(structure);
        }
        public UInt16 TimeAD
        {
            get { return _TimeAD; }
            set { _TimeAD = value; }
        }
        public UInt16 TimeCalculation
        {
            get { return _TimeCalculation; }
            set { _TimeCalculation = value; }
        }
        public UInt16 TimePowerS
        {
            get { return _TimePowerS; }
            set { _TimePowerS = value; }
        }
        public UInt16 TimeDisplay
        {
            get { return _TimeDisplay; }
            set { _TimeDisplay = value; }
        }
        public UInt16 TimeUserSet
        {
            get { return _TimeUserSet; }
            set { _TimeUserSet = value; }
        }
        public UInt16 TimeErase
        {
            get { return _TimeErase; }
            set { _TimeErase = value; }
        }
        public UInt16 TimeComm
        {
            get { return _TimeComm; }
            set { _TimeComm = value; }
        }

        public override void fromByteArray(ByteArray structure)
        {
            ByteArray.checkNullAndLength(structure, ClassInfo.FullName, 18);
            // Identifier 4 is what tells this record apart from SmpInfoTimes, whose bytes
            // otherwise have the same shape.
            if (structure.read_u32_BE() != 4) throw new InvalidStructureException(ClassInfo.FullName, structure);
            TimeAD = structure.read_u16_BE();
            TimeCalculation = structure.read_u16_BE();
            TimePowerS = structure.read_u16_BE();
            TimeDisplay = structure.read_u16_BE();
            TimeUserSet = structure.read_u16_BE();
            TimeErase = structure.read_u16_BE();
            TimeComm = structure.read_u16_BE();
        }

        public override ByteArray toByteArray()
        {
            throw new NotImplementedException("");
        }

    }
    






    /// <summary>
    /// Holds one time span computed from a single timestamp behind a u32 identifier that must equal
    /// 3.
    /// </summary>
    [NonPersistent]
    public class SmpInfoTOU : QuadetorStructure	//3 - Deviation between start of total clock and start of main counter clock [s]
    {
        private TimeSpan _TOU;

        public SmpInfoTOU(ByteArray structure)
        {
            this.fromByteArray(structure);
        }
        public SmpInfoTOU()
            : base()
        {
            // This constructor is used when an object is loaded from a persistent storage.
            // Do not place any code here.
        }
        public SmpInfoTOU(ByteArray structure, DevExpress.Xpo.Session session)
            : base(session)
        {
            this.fromByteArray(structure);
        }
        public TimeSpan TOU
        {
            get { return _TOU; }
            set { _TOU = value; }
        }

        public override void fromByteArray(ByteArray structure)
        {
            // 12 bytes = 4-byte identifier + one 8-byte timestamp.
            ByteArray.checkNullAndLength(structure, ClassInfo.FullName, 12);
            if (structure.read_u32_BE() != 3) throw new InvalidStructureException(ClassInfo.FullName, structure);
            // TOU is the decoded timestamp minus this fixed reference: a timestamp 90 s after def
            // yields 00:01:30, and one before def yields a negative span.
            DateTime def = new DateTime(2000, 1, 1, 0, 0, 0, 0);
            TOU = structure.read_DateTime_BE().Subtract(def);
        }

        public override ByteArray toByteArray()
        {
            throw new NotImplementedException("");
        }
    }

    /// <summary>
    /// Four u32 counters behind a u32 identifier that must equal 5.
    /// </summary>
    [NonPersistent]
    public class SmpInfoECCState : QuadetorStructure		//5 - ECC status
    {
        private UInt32 _Good;
        private UInt32 _OneErrorR;
        private UInt32 _OneErrorW;
        private UInt32 _Bad;

        public SmpInfoECCState(ByteArray structure)
        {
            this.fromByteArray(structure);
        }
        public SmpInfoECCState()
            : base()
        {
            // This constructor is used when an object is loaded from a persistent storage.
            // Do not place any code here.
        }
        public SmpInfoECCState(ByteArray structure, DevExpress.Xpo.Session session)
            : base(session)
        {
            this.fromByteArray(structure);
        }
        public UInt32 Good
        {
            get { return _Good; }
            set { _Good = value; }
        }
        public UInt32 OneErrorR
        {
            get { return _OneErrorR; }
            set { _OneErrorR = value; }
        }
        public UInt32 OneErrorW
        {
            get { return _OneErrorW; }
            set { _OneErrorW = value; }
        }
        public UInt32 Bad
        {
            get { return _Bad; }
            set { _Bad = value; }
        }

        public override void fromByteArray(ByteArray structure)
        {
            // 20 bytes = 4-byte identifier + four 4-byte counters, read in the order Good,
            // OneErrorR, OneErrorW, Bad.
            ByteArray.checkNullAndLength(structure, ClassInfo.FullName, 20);
            if (structure.read_u32_BE() != 5) throw new InvalidStructureException(ClassInfo.FullName, structure);
            Good = structure.read_u32_BE();
            OneErrorR = structure.read_u32_BE();
            OneErrorW = structure.read_u32_BE() ;
            Bad = structure.read_u32_BE();
        }

        public override ByteArray toByteArray()
        {
            throw new NotImplementedException("");
        }
    }

    /// <summary>
    /// Seven communication timestamps plus a 50-byte circular buffer, behind a u32 identifier that
    /// must equal 6.
    /// </summary>
    [NonPersistent]
    public class SmpInfoCommunication : QuadetorStructure	//take a timestamp from communication
    {
        /// <summary>
        /// Timestamps are kept in local time, converted once during parsing.
        /// </summary>
        private DateTime _SomeCommunication;
        private DateTime _ModbusSomething;
        private DateTime _ModbusConnection;
        private DateTime _ModbusData;
        private DateTime _QuadetorLongSomething;
        private DateTime _QuadetorLongConnection;
        private DateTime _QuadetorLongData;

        /// <summary>
        /// The 50 buffer bytes exactly as read; slot 0 is the position marker and slots 1..49 hold
        /// the data.
        /// </summary>
        private byte[] _CommData;

        /// <summary>
        /// The same data reordered by walking backward from the marker.
        /// </summary>
        private byte[] _DCommData;

        private string _CommBuffer;

            public SmpInfoCommunication(ByteArray structure)
            {
                this.fromByteArray(structure);
            }
            public SmpInfoCommunication()
                : base()
            {
                // This constructor is used when an object is loaded from a persistent storage.
                // Do not place any code here.
            }
            public SmpInfoCommunication(ByteArray structure, DevExpress.Xpo.Session session)
                : base(session)
            {
                this.fromByteArray(structure);
            }

        public int MaxBufLength
        {
            get;
            set;
        }
        public string ASomeCommunication
        {
            // Each of these read-only strings shows only the time of day with milliseconds; the
            // date part is dropped.
            get { return _SomeCommunication.ToString("HH:mm:ss.fff"); }
        }
        public string Modbus1Something
        {
            get { return _ModbusSomething.ToString("HH:mm:ss.fff"); }
        }
        public string Modbus2Connection
        {
            get { return _ModbusConnection.ToString("HH:mm:ss.fff"); }
        }
        public string Modbus3Data
        {
            get { return _ModbusData.ToString("HH:mm:ss.fff"); }
        }
        public string QuadetorLong1Something
        {
            get { return _QuadetorLongSomething.ToString("HH:mm:ss.fff"); }
        }
        public string QuadetorLong2Connection
        {
            get { return _QuadetorLongConnection.ToString("HH:mm:ss.fff"); }
        }
        public string QuadetorLong3Data
        {
            get { return _QuadetorLongData.ToString("HH:mm:ss.fff"); }
        }

        /// <summary>
        /// Returns the internal array, not a copy, so a caller writing into it changes this
        /// object's data.
        /// </summary>
        public byte[] XCommData
        {
            get { return _CommData; }
        }
        public byte[] XDCommData
        {
            get { return _DCommData; }
        }
        public string XCommBuffer
        {
            get { return _CommBuffer; }
        }


        public override void fromByteArray(ByteArray structure)
        {
            // 110 bytes = 4-byte identifier + seven 8-byte timestamps (56) + 50 buffer bytes.
            ByteArray.checkNullAndLength(structure, ClassInfo.FullName, 110);
            if (structure.read_u32_BE() != 6) throw new InvalidStructureException(ClassInfo.FullName, structure);
            
            // Each decoded timestamp passes through ToLocalTime before it is stored; the string
            // properties above format these local values.
            _SomeCommunication = structure.read_DateTime_BE().ToLocalTime();
            _ModbusSomething = structure.read_DateTime_BE().ToLocalTime();
            _ModbusConnection = structure.read_DateTime_BE().ToLocalTime();
            _ModbusData = structure.read_DateTime_BE().ToLocalTime();
            _QuadetorLongSomething = structure.read_DateTime_BE().ToLocalTime();
            _QuadetorLongConnection = structure.read_DateTime_BE().ToLocalTime();
            _QuadetorLongData = structure.read_DateTime_BE().ToLocalTime();
            
            // Fresh arrays on every parse, so arrays handed out earlier by XCommData or XDCommData
            // keep the old bytes.
            _CommData = new byte[50];
            _DCommData = new byte[50];

            //Load CommData from Buffer
            for (int i = 0; i < 50; i++)
            {
                // Copied in buffer order with the marker included, so XCommData[0] is the marker.
                _CommData[i] = structure.read_u8();
            }

            //The first byte holds the current buffer position; the data is read backwards from there, wrapping within positions 1..49
            int buffpos = _CommData[0];
            // A marker of 0, or of 50 and above, lies outside the data slots 1..49, so the walk
            // starts at slot 1; a marker byte of 200 behaves like 1.
            if (buffpos >= 50 || buffpos == 0) buffpos = 1;
            
            // Trace with marker 3: outputs 0..2 take slots 3, 2, 1, outputs 3..48 take slots 49
            // down to 4, and output 49 takes slot 3 again, because 50 steps cover 49 slots.
            for (int i = 0; i < 50; i++)
            {
                _DCommData[i] = _CommData[buffpos];
                buffpos--;
                // Wrapping from 1 straight to 49 keeps the marker in slot 0 out of the output.
                if (buffpos == 0) buffpos = 49;
            }
        }
            
            
        
        public override ByteArray toByteArray()
        {
            throw new NotImplementedException("");
        }
    }
}
