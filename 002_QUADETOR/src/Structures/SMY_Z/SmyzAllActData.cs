/*
 * Holds one snapshot of an SMY_Z device's current readings and converts it to and from a 218-byte
 * big-endian layout. The layout holds RamErr; U, I, PF, Kos, Upp, P, Q and S for three phases; Fr,
 * T and Contacts; and ThdU and ThdI, each followed by three 24-byte harmonic tables. fromByteArray
 * and toByteArray walk the same field order, so they must change together. Raw values are kept as
 * read, and the properties ending in c convert them to floats anew on each access. HarmUc and
 * HarmIc build 3 by 24 harmonic matrices from the same tables.
 */
using System;
using QUADETOR.Communication;
using QUADETOR.Types;

namespace QUADETOR.Structures.SMY_Z
{
    [DevExpress.Xpo.NonPersistent]
    public class SmyzAllActData : SmyzBaseData
    {

        private byte _RamErr;
      
        private UInt16 _Upp1;

        private UInt16 _Upp2;

        private UInt16 _Upp3;

        private Int32 _Q1;

        private Int32 _Q2;

        private Int32 _Q3;

        private Int32 _S1;

        private Int32 _S2;

        private Int32 _S3;

        private byte _Contacts;

        private byte[] _Kos;

        public SmyzAllActData() { }

        /// <summary>
        /// This constructor does not assign confN.
        /// </summary>
        public SmyzAllActData(ByteArray structure)
        {
            this.fromByteArray(structure);
        }

        /// <summary>
        /// confN is assigned before parsing, so it is already in place while fromByteArray runs.
        /// </summary>
        public SmyzAllActData(ByteArray structure, SmyzConfig conf)
        {
            this.confN = conf;
            this.fromByteArray(structure);
        }

        public override void fromByteArray(ByteArray structure)
        {

            // 218 is exactly what the reads below consume: 1 + 6 + 2 + 6 + 2 + 3 + 1 + 1 + 1 + 3 +
            // 6 + 36 + 3 + 72 + 3 + 72. Reading restarts at offset 0 whatever the counter was
            // before.
            ByteArray.checkNullAndLength(structure, "SmyzAllActData", 218);
            structure.counter = 0;

            this.RamErr = structure.read_u8();
            this.U1 = structure.read_u16_BE();
            this.U2 = structure.read_u16_BE();
            this.U3 = structure.read_u16_BE();

            // Two-byte gap before the currents, read and discarded only to advance the counter.
            structure.read_u16();
            // Currents are signed: the big-endian 16-bit word is reinterpreted as Int16, so 0xFFFF
            // becomes -1.
            this.I1 = (Int16)structure.read_u16_BE();
            this.I2 = (Int16)structure.read_u16_BE();
            this.I3 = (Int16)structure.read_u16_BE();
            // A second two-byte gap, after the currents.
            structure.read_u16_BE();


            this.PF = new byte[3];
            PF = structure.read_ByteArray(3).bytes;
            this.Fr = structure.read_u8();
            this.T = structure.read_u8();
            this.Contacts = structure.read_u8();
            this.Kos = new byte[3];
            this.Kos = structure.read_ByteArray(3).bytes;
            this.Upp1 = structure.read_u16_BE();
            this.Upp2 = structure.read_u16_BE();
            this.Upp3 = structure.read_u16_BE();
            // P, Q and S for each phase are signed 32-bit big-endian values.
            this.P1 = structure.read_s32_BE();
            this.P2 = structure.read_s32_BE();
            this.P3 = structure.read_s32_BE();
            this.Q1 = structure.read_s32_BE();
            this.Q2 = structure.read_s32_BE();
            this.Q3 = structure.read_s32_BE();
            this.S1 = structure.read_s32_BE();
            this.S2 = structure.read_s32_BE();
            this.S3 = structure.read_s32_BE();

            // Three THD bytes and then three 24-byte harmonic tables for U, followed by the same
            // shape for I; calculateHarm and getHarmU rely on each table holding 24 entries.
            this.ThdU = structure.read_ByteArray(3).bytes;

            this.HarU1 = structure.read_ByteArray(24).bytes;
            this.HarU2 = structure.read_ByteArray(24).bytes;
            this.HarU3 = structure.read_ByteArray(24).bytes;

            this.ThdI = structure.read_ByteArray(3).bytes;
            this.HarI1 = structure.read_ByteArray(24).bytes;
            this.HarI2 = structure.read_ByteArray(24).bytes;
            this.HarI3 = structure.read_ByteArray(24).bytes;

        }

        public byte RamErr
        {
            get { return this._RamErr; }
            // RamErr, Contacts and Kos go through XPO's SetPropertyValue, which raises change
            // notification; the other setters here only store the value.
            set { SetPropertyValue("RamErr", ref _RamErr, value); }
        }

        /// <summary>
        /// The Upp values are protected; outside code reaches them only through Upp1c to Upp3c.
        /// </summary>
        protected UInt16 Upp1
        {
            get { return this._Upp1; }
            set { this._Upp1 = value; }
        }

        protected UInt16 Upp2
        {
            get { return this._Upp2; }
            set { this._Upp2 = value; }
        }

        protected UInt16 Upp3
        {
            get { return this._Upp3; }
            set { this._Upp3 = value; }
        }

        public Int32 Q1
        {
            get { return this._Q1; }
            set { this._Q1 = value; }
        }
        public Int32 Q2
        {
            get { return this._Q2; }
            set { this._Q2 = value; }
        }
        public Int32 Q3
        {
            get { return this._Q3; }
            set { this._Q3 = value; }
        }
        public Int32 S1
        {
            get { return this._S1; }
            set { this._S1 = value; }
        }
        public Int32 S2
        {
            get { return this._S2; }
            set { this._S2 = value; }
        }
        public Int32 S3
        {
            get { return this._S3; }
            set { this._S3 = value; }
        }

        public byte Contacts
        {
            get { return this._Contacts; }
            set { SetPropertyValue("Contacts", ref _Contacts, value); }
        }

        public byte[] Kos
        {
            get { return this._Kos; }
            set { SetPropertyValue("Kos", ref _Kos, value); }
        }

        /// <summary>
        /// Built anew on every read: row 0, 1 or 2 is the phase and the column is the harmonic
        /// index.
        /// </summary>
        public float[,] HarmUc
        {
            get
            {
                return calculateHarm(HarU1, HarU2, HarU3);

            }
        }
        public float[,] HarmIc
        {
            get
            {
                return calculateHarm(HarI1, HarI2, HarI3);
            }
        }

        /// <summary>
        /// Each array must hold at least 24 bytes or indexing throws; the arrays set by
        /// fromByteArray hold exactly 24.
        /// </summary>
        private float[,] calculateHarm(byte[] Harm1, byte[] Harm2, byte[] Harm3)
        {
            float[,] res = new float[3, 24];

            for (int i = 0; i < 24; i++)
            {
                res[0, i] = QUADETORConvert.calculateHarm(Harm1[i]);
                res[1, i] = QUADETORConvert.calculateHarm(Harm2[i]);
                res[2, i] = QUADETORConvert.calculateHarm(Harm3[i]);

            }

            return res;
        }

        /// <summary>
        /// Looks up one value without building the whole matrix. phase is 0 to 2 and index is 0 to
        /// 23; any other phase, or an index of 24 or more, returns NaN instead of throwing.
        /// </summary>
        public float getHarmU(byte phase, byte index)
        {
            if(index<24)
            switch (phase)
            {
                case 0: return QUADETORConvert.calculateHarm(HarU1[index]);
                case 1: return QUADETORConvert.calculateHarm(HarU2[index]);
                case 2: return QUADETORConvert.calculateHarm(HarU3[index]);

            }
            return float.NaN;
        }

        public float U1c
        {
            get
            {
                return calculateU(U1);
            }
        }

        public float U2c
        {
            get
            {
                return calculateU(U2);
            }
        }

        public float U3c
        {
            get
            {
                return calculateU(U3);
            }
        }

        public float Upp1c
        {

            get
            {
                return calculateU(Upp1);
            }
        }
        public float Upp2c
        {

            get
            {
                return calculateU(Upp2);
            }
        }
        public float Upp3c
        {

            get
            {
                return calculateU(Upp3);
            }
        }

        /// <summary>
        /// The raw signed current is divided by 3200 and scaled by MTPc; e.g. I1 = 6400 with MTPc =
        /// 1 gives 2.0, and I1 = -3200 gives -1.0.
        /// </summary>
        public float I1c
        {
            get
            {
                return I1 / 3200f * MTPc;
            }
        }
        public float I2c
        {
            get
            {
                return I2 / 3200f * MTPc;
            }
        }
        public float I3c
        {
            get
            {
                return I3 / 3200f * MTPc;
            }
        }

        public float Frc
        {
            get
            {
                return calculateFr(Fr);
            }
        }

        public float Tc
        {
            get
            {
                return calculateTc(T);
            }

        }

        public float P1c
        {
            get
            {
                return calculatePower(P1);
            }
        }
        public float P2c
        {
            get
            {
                return calculatePower(P2);
            }
        }
        public float P3c
        {
            get
            {
                return calculatePower(P3);
            }
        }
        public float Q1c
        {
            get
            {
                return calculatePower(Q1);
            }
        }

        public float Q2c
        {

            get
            {
                return calculatePower(Q2);
            }
        }
        public float Q3c
        {

            get
            {
                return calculatePower(Q3);
            }
        }

        public float S1c
        {

            get
            {
                return calculatePower(S1);
            }
        }
        public float S2c
        {
            get
            {
                return calculatePower(S2);
            }
        }
        public float S3c
        {

            get
            {
                return calculatePower(S3);
            }
        }

        public float PF1c
        {
            get
            {
                return calculatePF(PF[0]);
            }
        }
        public float PF2c
        {
            get
            {
                return calculatePF(PF[1]);
            }
        }
        public float PF3c
        {
            get
            {
                return calculatePF(PF[2]);
            }
        }

        /// <summary>
        /// Kos bytes are converted with the same calculatePF used for the PF bytes.
        /// </summary>
        public float Cos1c
        {
            get
            {
                return calculatePF(Kos[0]);
            }
        }
        public float Cos2c
        {
            get
            {
                return calculatePF(Kos[1]);
            }
        }
        public float Cos3c
        {
            get
            {
                return calculatePF(Kos[2]);
            }
        }

        /// <summary>
        /// Mirrors fromByteArray field for field and adds no checksum. Signed values are cast to
        /// unsigned so their two's-complement bits are written unchanged; e.g. I1 = -1 goes out as
        /// 0xFFFF.
        /// </summary>
        public override ByteArray toByteArray()
        {
            ByteArray array = new ByteArray(218);

            array.counter = 0;

            array.append_u8(RamErr);
            array.append_u16_BE(U1);
            array.append_u16_BE(U2);
            array.append_u16_BE(U3);

            // The first gap uses append_u16, matching the read_u16 in fromByteArray; since it is
            // 0, byte order makes no difference.
            array.append_u16(0);
            array.append_u16_BE((UInt16)I1);
            array.append_u16_BE((UInt16)I2);
            array.append_u16_BE((UInt16)I3);
            array.append_u16_BE((Int16)0);


            // The output matches the 218-byte layout only when PF, Kos, ThdU, ThdI and the
            // harmonic arrays have the lengths fromByteArray gives them (3 or 24 bytes).
            array.append_ByteArray(PF);
            array.append_u8(Fr);
            array.append_u8(T);
            array.append_u8(Contacts);
            array.append_ByteArray(Kos);
            array.append_u16_BE(Upp1);
            array.append_u16_BE(Upp2);
            array.append_u16_BE(Upp3);
            array.append_u32_BE((UInt32)P1);
            array.append_u32_BE((UInt32)P2);
            array.append_u32_BE((UInt32)P3);
            array.append_u32_BE((UInt32)Q1);
            array.append_u32_BE((UInt32)Q2);
            array.append_u32_BE((UInt32)Q3);
            array.append_u32_BE((UInt32)S1);
            array.append_u32_BE((UInt32)S2);
            array.append_u32_BE((UInt32)S3);

            array.append_ByteArray(ThdU);

            array.append_ByteArray(HarU1);
            array.append_ByteArray(HarU2);
            array.append_ByteArray(HarU3);

            array.append_ByteArray(ThdI);
            array.append_ByteArray(HarI1);
            array.append_ByteArray(HarI2);
            array.append_ByteArray(HarI3);

            return array;
        }
    }
}
