/*
 * Reads fixed-length big-endian device blocks into public fields for three structures derived from
 * CMstructure. Every fromByteArray first hands the buffer, the class name and GetLength to
 * ByteArray.checkNullAndLength. It then rewinds the read position to zero and reads the fields one
 * after another, so the read order, not the field declaration order, defines the layout. GetCMD
 * gives each structure its own code (0x3E, 0x3F, 0x40), SetCMD returns 0x00 for all three, and
 * toByteArray returns an empty ByteArray.
 */
using System;
using Xpo = DevExpress.Xpo;

namespace QUADETOR.Structures.Novar
{
    /// <summary>
    /// The arrays are allocated at their final sizes when the object is built, so fromByteArray
    /// fills existing elements and never resizes them.
    /// </summary>
    [Xpo.NonPersistent]
    public class NovPstate : CMstructure
    {
        public byte State;                     //AutoReg.B 20
        public byte ManStateTime;              //the interval time for duration of StepMan operation B 198
        public byte[] Con_SwitchDelay = new byte[18];    //A 22;  Delay counters of Switch Controller
        public uint Con_ActualSwitchState;    //U 40
        public uint Con_DesirableSwitchState; //U 44
        public uint[] OutputSwitchOFFTime = new uint[18];   //A 48
        public byte[] BadStepsCount = new byte[18];//A 84
        /// <summary>
        /// Indexed as [value, output]: the buffer holds the six 32-bit values of output 0 first,
        /// then the six of output 1, and so on.
        /// </summary>
        public int[,] Con_SumValue = new int[6, 18];     //A 102 ; Last 10 state and 6 outputs for processing of analysis, voltage values X1, X2
        public byte[] Con_SumCnt = new byte[18];     //A 390 
        public UInt64 AORtime;                 //U 408  the interval time for duration of AOR operation
        public float[] Reg_Time = new float[4];          //A 416  stores the data for 4 steps, consist time
        public ushort[] Start_Reg_Time = new ushort[4];    //A 432  stores the data for 4 steps, step time
        public bool[] Start_Reg_Type = new bool[4];    //A 440
        public uint[] LastRegState = new uint[3];       //U 444  states when calculated the exceeded timings
        public byte[] OverC = new byte[4];              // 468  for photoresistor
        public byte[] currRange= new byte[3];          //A 564   Current Range
        public byte[] range = new byte[3];             //A 570 
        public ushort[] flags = new ushort[3];           //I 576
        public uint Alarm;                    //D 582  Prenormal alarms
        public ushort[] AlarmTime = new ushort[15];      //I 586  30B the Alarm duration time

        /// <summary>
        /// This size goes to the length check before parsing, so it has to change together with any
        /// change to the read sequence below.
        /// </summary>
        public static UInt16 GetLength() { return 667; }
        public NovPstate() { }
        public NovPstate(DevExpress.Xpo.Session session) : base(session) { }
        public NovPstate(ByteArray structure, DevExpress.Xpo.Session session) : base(session) { fromByteArray(structure); }
        public NovPstate(ByteArray structure) { fromByteArray(structure); }
        
        public override void fromByteArray(ByteArray ba)
        {
            ByteArray.checkNullAndLength(ba, this.ClassInfo.FullName, GetLength());
            // Parsing always starts at byte 0, whatever position earlier reads left in the same
            // ByteArray.
            ba.counter = 0;
            State = ba.read_u8();
            ManStateTime = ba.read_u8();

            for (int i = 0; i < 18; i++) { Con_SwitchDelay[i] = ba.read_u8(); }

            Con_ActualSwitchState = ba.read_u32_BE();
            Con_DesirableSwitchState = ba.read_u32_BE();

            // Each of the 18 entries takes four bytes, so this array covers bytes 28 to 99 of the
            // buffer.
            for (int i = 0; i < 18; i++) { OutputSwitchOFFTime[i] = ba.read_u32_BE(); }
            for (int i = 0; i < 18; i++) { BadStepsCount[i] = ba.read_u8(); }
            
            // The outer loop runs over the 18 outputs and the inner loop over the 6 values, so
            // element [j, i] comes from byte 118 + (i * 6 + j) * 4; for example [2, 1] starts at
            // byte 150.
            for (int i = 0; i < 18; i++)
            {
                for (int j = 0; j < 6; j++)
                {
                    Con_SumValue[j, i] = (int)ba.read_u32_BE();
                }
            }

            for (int i = 0; i < 18; i++) { Con_SumCnt[i] = ba.read_u8(); }

            AORtime = ba.read_u64_BE();
            for (int i = 0; i < 4; i++) Reg_Time[i] = ba.read_float_be();
            for (int i = 0; i < 4; i++) Start_Reg_Time[i] = ba.read_u16_BE();
            // Only a byte of exactly 1 gives true; 0, 2 or any other value gives false.
            for (int i = 0; i < 4; i++) Start_Reg_Type[i] = ba.read_u8() == 1;
            for (int i = 0; i < 3; i++) LastRegState[i] = ba.read_u32_BE();
            for (int i = 0; i < 4; i++) OverC[i] = ba.read_u8();
            for (int i = 0; i < 3; i++) currRange[i] = ba.read_u8();
            for (int i = 0; i < 3; i++) range[i] = ba.read_u8();
            for (int i = 0; i < 3; i++) flags[i] = ba.read_u8();

            Alarm = ba.read_u32_BE();

            for (int i = 0; i < 15; i++) AlarmTime[i] = ba.read_u16_BE();
        }

        public override ByteArray toByteArray()
        {
            return new ByteArray(0);
        }

        public override byte GetCMD() { return 0x3E; }

        public override byte SetCMD() { return 0x00; }

        public override bool HasPin() { return false; }


    }




    /// <summary>
    /// A 30-byte block for command 0x3F: one status byte, three 32-bit words, a second status byte,
    /// then three more 32-bit words, all big-endian.
    /// </summary>
    [Xpo.NonPersistent]
    public class NovPSType : CMstructure
    {
        public byte HWError;                  //U 0
        public uint Event;                    //D 1
        public uint ActRelayState;            //D 5
        public uint ReqRelayState;            //D 9
        public byte State;                     //U 13
        public uint AlarmSigActive;           //D 14
        public uint AlarmActionActive;        //D 18
        public uint BadSteps;                 //D 22
        public static UInt16 GetLength() { return 30; }
        public NovPSType() { }
        public NovPSType(DevExpress.Xpo.Session session) : base(session) { }
        public NovPSType(ByteArray structure, DevExpress.Xpo.Session session) : base(session) { fromByteArray(structure); }
        public NovPSType(ByteArray structure) { fromByteArray(structure); }

        public override void fromByteArray(ByteArray ba)
        {
            ByteArray.checkNullAndLength(ba, this.ClassInfo.FullName, GetLength());
            ba.counter = 0;
            HWError = ba.read_u8();
            Event = ba.read_u32_BE();
            ActRelayState = ba.read_u32_BE();
            ReqRelayState = ba.read_u32_BE();
            State = ba.read_u8();
            AlarmSigActive = ba.read_u32_BE();
            AlarmActionActive = ba.read_u32_BE();
            BadSteps = ba.read_u32_BE();
        }

        public override ByteArray toByteArray()
        {
            return new ByteArray(0);
        }

        public override byte GetCMD() { return 0x3F; }

        public override byte SetCMD() { return 0x00; }

        public override bool HasPin() { return false; }
    }


    /// <summary>
    /// Block for command 0x40 with two 18-entry arrays of 32-bit values and two single 32-bit
    /// counters.
    /// </summary>
    [Xpo.NonPersistent]
    public class NovPEESType : CMstructure
    {
        public uint[] OutputSwitchNo = new uint[18]; //| S 378
        public uint[] OutputSwitchOnTime = new uint[18]; //I 1502-1538
        public uint PrecisedSteps;            //U 1534
        public uint ManualStepValue;          //U 1538

        public static UInt16 GetLength() { return 156; }
        public NovPEESType() { }
        public NovPEESType(DevExpress.Xpo.Session session) : base(session) { }
        public NovPEESType(ByteArray structure, DevExpress.Xpo.Session session) : base(session) { fromByteArray(structure); }
        public NovPEESType(ByteArray structure) { fromByteArray(structure); }

        public override void fromByteArray(ByteArray ba)
        {
            ByteArray.checkNullAndLength(ba, this.ClassInfo.FullName, GetLength());
            ba.counter = 0;
            // The two scalars come first in the buffer, ahead of both arrays, although the class
            // declares them after the arrays.
            PrecisedSteps = ba.read_u32_BE();
            ManualStepValue = ba.read_u32_BE();
            for (int i = 0; i < 18; i++) OutputSwitchNo[i] = ba.read_u32_BE();
            for (int i = 0; i < 18; i++) OutputSwitchOnTime[i] = ba.read_u32_BE();
        }

        public override ByteArray toByteArray()
        {
            return new ByteArray(0);
        }

        public override byte GetCMD() { return 0x40; }

        public override byte SetCMD() { return 0x00; }

        public override bool HasPin() { return false; }
    }
}
