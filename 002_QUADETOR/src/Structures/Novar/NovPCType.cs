/*
 * Maps a parameter block between its big-endian byte form and public fields. fromByteArray checks
 * the buffer length, resets the read cursor and decodes each field in a fixed order; toByteArray
 * appends the same fields in that same order. The wire order comes from these two methods, not
 * from the field declarations, so any edit must change both in step. GetCMD, SetCMD and HasPin
 * override base members with constant values.
 */
using System;
using QUADETOR.Types;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;

namespace QUADETOR.Structures.Novar
{
   /// <summary>
   /// NonPersistent keeps XPO from mapping this class to a table; instances only carry decoded
   /// bytes.
   /// </summary>
   [NonPersistent]
    public class NovPCType : CMstructure
    {
        /// <summary>
        /// One of two parameter sets. On the wire each takes 38 bytes: Mode (1), ReqPF (4), two
        /// SwitchDelay values (4), ReqCosBandWidth (4), six OffsetCLVal floats (24) and res0 (1).
        /// </summary>
        public class RegParType
        {
            public byte Mode;
            /// <summary>
            /// These array sizes fix how many values toByteArray writes, since it loops over
            /// Length. fromByteArray reads fixed counts.
            /// </summary>
            public ushort[] SwitchDelay = new ushort[2];
            public float ReqPF;
            public float[] OffsetCLVal = new float[6];
            public float ReqCosBandWidth;
            public byte res0;

            public RegParType()
            {
            }
        }

        public uint RegMode;
        public byte AvgRegTime;
        /// <summary>
        /// Two sets are created up front so a new instance serializes without null entries;
        /// fromByteArray replaces both.
        /// </summary>
        public RegParType[] RegPar = new RegParType[] { new RegParType(), new RegParType() };
        public byte Group;
        public byte[] DischargeTime = new byte[2];
        /// <summary>
        /// Indexed [j, i] with j in 0..5 and i in 0..17. On the wire, the six j values for each i
        /// are consecutive.
        /// </summary>
        public float[,] CLVal = new float[6, 18];
        public uint FixedSteps;
        public uint FixedStepValue;
        public float ChokePFMargin;
        public byte Fast1;
        public byte Fast2;
        public uint AlarmSig;
        public uint AlarmAction;
        public uint AlarmCQ;
        public Int16[] AlarmLimit = new Int16[15];
        public Int16 AlarmLimitOE;
        public byte[] AlarmDelay = new byte[15];
        public UInt16 FixedStepsFHA;
        public byte[] TFANLimit = new byte[2];
        public byte[] THEATLimit = new byte[2];
        public byte[] ULimit = new byte[2];
        public byte[] THDLimit = new byte[2];
        public byte CHLLimit;
        public byte TLimit;
        public byte SwitchNoLimit;
        public UInt16 PWeight;
        public UInt16 QLWeight;
        public UInt16 QCWeight;
        public byte RemoteControl;
        public byte[] ExtCosValue = new byte[5];
        public byte[] ExtCosValueRes = new byte[2];
        public Byte RemoteControlTimeout;
        public Byte OutputTypeClassification;
        public Byte OutputTypeClassificationTolerance;
        public UInt16 OutputTypeClassificationToleranceAbs;
        public Byte OutputMaxMinRatio;
        public Byte OutputTypeCheckTolerance;
        public Byte OutputTypeCheckAttempts;

        public NovPCType()
        {
        }

        public NovPCType(Session session)
            : base(session)
        {
        }

        /// <summary>
        /// The ByteArray constructors decode immediately, so construction fails whenever
        /// fromByteArray does.
        /// </summary>
        public NovPCType(ByteArray structure, Session session)
            : base(session)
        {
            this.fromByteArray(structure);
        }

        public NovPCType(ByteArray structure)
        {
            this.fromByteArray(structure);
        }

        public static UInt16 GetLength()
        {
            return 628;
        }

        public override void fromByteArray(ByteArray ba)
        {
            // Checks the buffer against GetLength() before any read. Resetting counter then makes
            // decoding start at byte 0 even if the buffer was read before.
            QUADETOR.Structures.ByteArray.checkNullAndLength(ba, this.ClassInfo.FullName, GetLength());
            ba.counter = 0;

            // Offsets: RegMode at 0-3, AvgRegTime at 4, the RegPar blocks at 5 and 43, Group at
            // 81, DischargeTime at 82-83, and CLVal from 84.
            RegMode = ba.read_u32_BE();
            AvgRegTime = ba.read_u8();
            for (int i = 0; i < 2; i++)
            {
                // Fresh RegParType objects replace any references a caller held. ReqPF is read
                // before SwitchDelay even though it is declared after it.
                RegPar[i] = new RegParType();
                RegPar[i].Mode = ba.read_u8();
                RegPar[i].ReqPF = ba.read_float_be();
                for (int j = 0; j < 2; j++)
                {
                    RegPar[i].SwitchDelay[j] = ba.read_u16_BE();
                }
                RegPar[i].ReqCosBandWidth = ba.read_float_be();
                for (int j = 0; j < 6; j++)
                {
                    RegPar[i].OffsetCLVal[j] =  ba.read_float_be();
                }

                RegPar[i].res0 = ba.read_u8();
             
            }
            Group = ba.read_u8();
            for (int i = 0; i < DischargeTime.Length; i++)
            {
                DischargeTime[i] = ba.read_u8();
            }
            // Column order: the loop reads CLVal[0,0]..CLVal[5,0], then CLVal[0,1], and so on. So
            // CLVal[j,i] sits at offset 84 + (i*6 + j)*4; for CLVal[1,2] that is 84 + 13*4 = 136.
            for (int i = 0; i < 18; i++)
            {
                for (int j = 0; j < 6; j++)
                {
                    CLVal[j,i] = ba.read_float_be();
                }
            }
            // FixedSteps starts at offset 516 and is followed by two u32 values, a float and two
            // single bytes, which puts AlarmLimit at offset 542.
            FixedSteps = ba.read_u32_BE();
            FixedStepValue = ba.read_u32_BE();
            ChokePFMargin = ba.read_float_be();
            Fast1 = ba.read_u8();
            Fast2 = ba.read_u8();
            AlarmSig = ba.read_u32_BE();
            AlarmAction = ba.read_u32_BE();
            AlarmCQ = ba.read_u32_BE();
            for (int i = 0; i < 15; i++)
            {
                // The unsigned read is reinterpreted as signed, so 0xFFFF becomes -1 and 0x8000
                // becomes -32768.
                AlarmLimit[i] = (Int16)ba.read_u16_BE();
            }
            AlarmLimitOE = (Int16)ba.read_u16_BE();

            // Uses AlarmDelay.Length rather than 15, so a reassigned array of another size shifts
            // every later field.
            for (int i = 0; i < AlarmDelay.Length; i++)
            {
                AlarmDelay[i] = ba.read_u8();
            }
            FixedStepsFHA = ba.read_u16_BE();
            for (int i = 0; i < 2; i++)
            {
                TFANLimit[i] = ba.read_u8();
            }
            for (int i = 0; i < 2; i++)
            {
                THEATLimit[i] = ba.read_u8();
            }
            for (int i = 0; i < 2; i++)
            {
                ULimit[i] = ba.read_u8();
            }
            for (int i = 0; i < 2; i++)
            {
                THDLimit[i] = ba.read_u8();
            }
            CHLLimit = ba.read_u8();
            TLimit = ba.read_u8();
            SwitchNoLimit = ba.read_u8();
            PWeight = ba.read_u16_BE();
            QLWeight = ba.read_u16_BE();
            QCWeight = ba.read_u16_BE();
            RemoteControl = ba.read_u8();
            for (int i = 0; i < 5; i++)
            {
                ExtCosValue[i] = ba.read_u8();
            }
            for (int i = 0; i < 2; i++)
            {
                ExtCosValueRes[i] = ba.read_u8();
            }
            RemoteControlTimeout =  ba.read_u8();
            OutputTypeClassification = ba.read_u8();
            OutputTypeClassificationTolerance = ba.read_u8();
            // This is the only two-byte value in the trailing run of single bytes.
            OutputTypeClassificationToleranceAbs = ba.read_u16_BE();
            OutputMaxMinRatio = ba.read_u8();
            OutputTypeCheckTolerance = ba.read_u8();
            OutputTypeCheckAttempts = ba.read_u8();
        }

        public override ByteArray toByteArray()
        {
            // The bytes written come from the appends below. Their loop counts follow each array's
            // current Length, so they match the decode only while the arrays keep their initial
            // sizes.
            ByteArray structure = new ByteArray(GetLength());

            structure.append_u32_BE(this.RegMode);
            structure.append_u8(this.AvgRegTime);
            // Each RegPar entry must be non-null, or the Mode access throws
            // NullReferenceException.
            for (int i = 0; i < this.RegPar.Length; i++)
            {
                structure.append_u8(this.RegPar[i].Mode);
                structure.append_float_be(this.RegPar[i].ReqPF);
                for (int j = 0; j < this.RegPar[i].SwitchDelay.Length; j++)
                {
                    structure.append_u16_BE(this.RegPar[i].SwitchDelay[j]);
                }
                structure.append_float_be(this.RegPar[i].ReqCosBandWidth);
                for (int j = 0; j < this.RegPar[i].OffsetCLVal.Length ; j++)
                {
                    structure.append_float_be(this.RegPar[i].OffsetCLVal[j]);
                }
                structure.append_u8(this.RegPar[i].res0 );
            }
            structure.append_u8(this.Group);
            for (int i = 0; i < this.DischargeTime.Length; i++)
            {
                structure.append_u8(this.DischargeTime[i]);
            }
            // Same column order as the decode: i over 18 in the outer loop, j over 6 in the inner
            // loop.
            for (int i = 0; i < 18; i++)
            {
                
                for (int j = 0; j < 6; j++)
                {
                    structure.append_float_be(this.CLVal[j,i]);
                }
            }
            structure.append_u32_BE(this.FixedSteps);
            structure.append_u32_BE(this.FixedStepValue);
            structure.append_float_be(this.ChokePFMargin);
            structure.append_u8(this.Fast1);
            structure.append_u8(this.Fast2);
            structure.append_u32_BE(this.AlarmSig);
            structure.append_u32_BE(this.AlarmAction);
            structure.append_u32_BE(this.AlarmCQ);
            for (int i = 0; i < this.AlarmLimit.Length; i++)
            {
                // Casting back to UInt16 keeps the bit pattern, so -1 is written as 0xFFFF.
                structure.append_u16_BE((UInt16)this.AlarmLimit[i]);
            }
            structure.append_u16_BE((UInt16)this.AlarmLimitOE);
            for (int i = 0; i < this.AlarmDelay.Length; i++)
            {
                structure.append_u8(this.AlarmDelay[i]);
            }
            structure.append_u16_BE(this.FixedStepsFHA);
            for (int i = 0; i < this.TFANLimit.Length; i++)
            {
                structure.append_u8(this.TFANLimit[i]);
            }
            for (int i = 0; i < this.THEATLimit.Length; i++)
            {
                structure.append_u8(this.THEATLimit[i]);
            }
            for (int i = 0; i < this.ULimit.Length; i++)
            {
                structure.append_u8(this.ULimit[i]);
            }
            for (int i = 0; i < this.THDLimit.Length; i++)
            {
                structure.append_u8(this.THDLimit[i]);
            }
            structure.append_u8(this.CHLLimit);
            structure.append_u8(this.TLimit);
            structure.append_u8(this.SwitchNoLimit);
            structure.append_u16_BE(this.PWeight);
            structure.append_u16_BE(this.QLWeight);
            structure.append_u16_BE(this.QCWeight);
            structure.append_u8(this.RemoteControl);
            for (int i = 0; i < this.ExtCosValue.Length; i++)
            {
                structure.append_u8(this.ExtCosValue[i]);
            }
            for (int i = 0; i < this.ExtCosValueRes.Length; i++)
            {
                structure.append_u8(this.ExtCosValueRes[i]);
            }
            structure.append_u8(this.RemoteControlTimeout);
            structure.append_u8(this.OutputTypeClassification);
            structure.append_u8(this.OutputTypeClassificationTolerance);
            structure.append_u16_BE(this.OutputTypeClassificationToleranceAbs);
            structure.append_u8(this.OutputMaxMinRatio);
            structure.append_u8(this.OutputTypeCheckTolerance);
            structure.append_u8(this.OutputTypeCheckAttempts);

            return structure;
        }

        public override byte GetCMD()
        {
            return 0x41;
        }

        public override byte SetCMD()
        {
            return 0x42;
        }

        public override bool HasPin()
        {
            return true;
        }
    }
}
