/*
 * Holds one decoded set of live measurements from an SMP device: header status, per-phase
 * voltages, currents, powers, flicker, THD, harmonic spectra, phasors, calibration factors and
 * waveform samples. fromByteArray first picks a packet variant from the buffer's total length and
 * sizes the arrays through createArrays. It then reads big-endian fields in a fixed order, and
 * SmpMsgCfgInt flags decide which blocks and which phases are present. After the phasors are read,
 * it derives the unbalance values through CalculateUnb. toByteArray walks the same configuration
 * flags to write the common layout back, so both methods must be changed together whenever a field
 * is added or moved.
 */
using System;
using DevExpress.Xpo;
using System.ComponentModel;

namespace QUADETOR.Structures.SMP {
    /// <summary>
    /// XPO's NonPersistent attribute keeps this class from being mapped to a database table, even
    /// though it offers Session constructors.
    /// </summary>
    [NonPersistent]
    public class SmpActData : QuadetorStructure {
        /// <summary>
        /// Decoded from the first 32-bit word of every packet. Its flags select the optional blocks
        /// and phases that fromByteArray reads and toByteArray writes, so it must be set before
        /// toByteArray is called.
        /// </summary>
        private SmpMsgCfgInt _msgCfgInt;
        private byte _configChange;
        private UInt16 _errCode;
        private Byte _overfl;
        private Byte _underfl;
        private UInt16 _inputOutput;
        private UInt16 _freq;
        private Single _analogValue;
        private Single _unbU;
        private Single _unbI;
        private Single _fiUnbI;
        private Byte _phaseOrder;
        /// <summary>
        /// Four slots. The main layout fills them per enabled phase, and the supply layout fills
        /// the first three.
        /// </summary>
        private UInt16[] _uLN;
        private UInt16[] _uLL;
        /// <summary>
        /// Five slots: 0–3 are filled per enabled phase, while slot 4 is read from the fixed header
        /// rather than from the per-phase block.
        /// </summary>
        private UInt16[] _iL;
        /// <summary>
        /// Power arrays have five slots. In the main layout phase index 3 is stored in slot 4, so
        /// slot 3 is not written there. The supply layout fills slots 0–3 directly.
        /// </summary>
        private Single[] _pwr;
        private Single[] _pwrfh;
        private Single[] _var;
        private Single[] _varfh;
        /// <summary>
        /// Flicker in whole units after dividing the raw hundredths by 100; 10000 marks a raw
        /// 65535.
        /// </summary>
        private Single[] _pst;
        private Single[] _plt;
        private UInt16[] _uTHD;
        private UInt16[] _iTHD;
        /// <summary>
        /// Harmonic tables are indexed [phase][order], 4 by 64, with the order index running up to
        /// HarmonicCount.
        /// </summary>
        private UInt16[][] _HsgU;
        private UInt16[][] _HsgI;
        /// <summary>
        /// Signed harmonic phase shifts, reinterpreted from the raw 16-bit words, so 0xFFFF becomes
        /// -1.
        /// </summary>
        private Int16[][] _FiHsgUI;
        private UInt16[][] _IHsgU;
        private UInt16[][] _IHsgI;
        private StructPhasors _Phasors;
        private Single _kalibracniU;
        private Single _kalibracniI;
        private UInt16 _flags;
        private Int32 _actMPX;

        /// <summary>
        /// Eight channels of signed samples, 64 or 128 per channel depending on the packet variant.
        /// </summary>
        private Int16[][] _waveSamples;

        /// <summary>
        /// The Category attributes group these properties for display in a property grid and play
        /// no part in parsing.
        /// </summary>
        [Category("Configuration")]
        public SmpMsgCfgInt msgCfgInt {
            get { return _msgCfgInt; }
            set { _msgCfgInt = value; }
        }

        [Category("General Information")]
        public byte configChange {
            get { return _configChange; }
            set { _configChange = value; }
        }

        [Category("General Information")]
        public UInt16 errCode {
            get { return _errCode; }
            set { _errCode = value; }
        }

        [Category("General Information")]
        public Byte overfl {
            get { return _overfl; }
            set { _overfl = value; }
        }

        [Category("General Information")]
        public Byte underfl {
            get { return _underfl; }
            set { _underfl = value; }
        }

        [Category("General Information")]
        public UInt16 inputOutput {
            get { return _inputOutput; }
            set { _inputOutput = value; }
        }

        [Category("General Information")]
        public UInt16 freq {
            get { return _freq; }
            set { _freq = value; }
        }

        [Category("General Information")]
        public Single analogValue {
            get { return _analogValue; }
            set { _analogValue = value; }
        }

        [Category("Unbalance and Flicker")]
        public Single unbU {
            get { return _unbU; }
            set { _unbU = value; }
        }

        [Category("Unbalance and Flicker")]
        public Single unbI {
            get { return _unbI; }
            set { _unbI = value; }
        }

        [Category("Unbalance and Flicker")]
        public Single fiUnbI {
            get { return _fiUnbI; }
            set { _fiUnbI = value; }
        }

        [Category("General Information")]
        public Byte phaseOrder {
            get { return _phaseOrder; }
            set { _phaseOrder = value; }
        }

        [Category("Voltages")]
        public UInt16[] uLN {
            get { return _uLN; }
            set { _uLN = value; }
        }

        [Category("Voltages")]
        public UInt16[] uLL {
            get { return _uLL; }
            set { _uLL = value; }
        }

        [Category("Currents")]
        public UInt16[] iL {
            get { return _iL; }
            set { _iL = value; }
        }

        [Category("Powers")]
        public Single[] pwr {
            get { return _pwr; }
            set { _pwr = value; }
        }

        [Category("Powers")]
        public Single[] pwrfh {
            get { return _pwrfh; }
            set { _pwrfh = value; }
        }

        [Category("Powers")]
        public Single[] @var {
            get { return _var; }
            set { _var = value; }
        }

        [Category("Powers")]
        public Single[] varfh {
            get { return _varfh; }
            set { _varfh = value; }
        }

        [Category("Unbalance and Flicker")]
        public Single[] pst {
            get { return _pst; }
            set { _pst = value; }
        }

        [Category("Unbalance and Flicker")]
        public Single[] plt {
            get { return _plt; }
            set { _plt = value; }
        }

        [Category("Harmonics and Interharmonics")]
        public UInt16[] uTHD {
            get { return _uTHD; }
            set { _uTHD = value; }
        }

        [Category("Harmonics and Interharmonics")]
        public UInt16[] iTHD {
            get { return _iTHD; }
            set { _iTHD = value; }
        }

        [Category("Harmonics and Interharmonics")]
        public UInt16[][] HsgU {
            get { return _HsgU; }
            set { _HsgU = value; }
        }

        [Category("Harmonics and Interharmonics")]
        public UInt16[][] HsgI {
            get { return _HsgI; }
            set { _HsgI = value; }
        }

        [Category("Harmonics and Interharmonics")]
        public Int16[][] FiHsgUI {
            get { return _FiHsgUI; }
            set { _FiHsgUI = value; }
        }

        [Category("Harmonics and Interharmonics")]
        public UInt16[][] IHsgU {
            get { return _IHsgU; }
            set { _IHsgU = value; }
        }

        [Category("Harmonics and Interharmonics")]
        public UInt16[][] IHsgI {
            get { return _IHsgI; }
            set { _IHsgI = value; }
        }

        [Category("Phasors")]
        public StructPhasors Phasors {
            get { return _Phasors; }
            set { _Phasors = value; }
        }

        /// <summary>
        /// Calibration factors are fixed constants for one packet variant. Otherwise they are read
        /// from the packet when the top byte of the config word is non-zero, and are left at their
        /// previous value when it is zero.
        /// </summary>
        public Single KalibracniU {
            get { return _kalibracniU; }
            set { _kalibracniU = value; }
        }

        public Single KalibracniI {
            get { return _kalibracniI; }
            set { _kalibracniI = value; }
        }

        public UInt16 flags {
            get { return _flags; }
            set { _flags = value; }
        }

        /// <summary>
        /// Read from the header byte after iL[4]. The variant with the 512-word auxiliary block
        /// reads a second byte that overwrites it.
        /// </summary>
        public Int32 ActMPX {
            get { return _actMPX; }
            set { _actMPX = value; }
        }

        [Category("Wave Samples")]
        public Int16[][] waveSamples {
            get { return _waveSamples; }
            set { _waveSamples = value; }
        }

        /// <summary>
        /// Analog input and output values, eight slots each. Only the first four are filled, and
        /// only for the variant with analog I/O, where readings below -55 become NaN.
        /// </summary>
        public Single[] analogValueI = new Single[8];
        public Single[] analogValueO = new Single[8];
        /// <summary>
        /// Four values per index for the EN50160 variant, read interleaved as dQ, rlQ, rcQ,
        /// regTimeStart, regTime for each index in turn.
        /// </summary>
        public Single[] dQ = new Single[4];
        public Single[] rlQ = new Single[4];
        public Single[] rcQ = new Single[4];
        public Single[] regTime = new Single[4];
        public Single[] regTimeStart = new Single[4];

        /// <summary>
        /// Set by fromByteArray when the packet carries the 512-word auxiliary block instead of
        /// waveform samples; pomocnaData then holds those signed words.
        /// </summary>
        public bool PomocnaData = false;
        public Int16[] pomocnaData = new Int16[512];

        /// <summary>
        /// Four magnitudes and four signed angles each for voltage and current. The angles are in
        /// units of 1/4096 radian, as CalculateUnb reads them.
        /// </summary>
        public class StructPhasors {
            public UInt16[] Uf;
            public UInt16[] If;
            public Int16[] FiU;
            public Int16[] FiI;
        }


        /// <summary>
        /// The last buffer passed to fromByteArray, kept by reference.
        /// </summary>
        public ByteArray BA;

        /// <summary>
        /// No arrays are created here, because fromByteArray allocates them itself before reading.
        /// </summary>
        public SmpActData(ByteArray ba) {
            this.fromByteArray(ba);
        }

        public SmpActData() : base() {
            createArrays(64);
        }

        public SmpActData(Session session)
            : base(session) {
            createArrays(64);
        }

        /// <summary>
        /// The session constructor first allocates 64-sample arrays, then fromByteArray replaces
        /// them with arrays sized for the packet.
        /// </summary>
        public SmpActData(ByteArray ba, Session session)
            : this(session)  {
            this.fromByteArray(ba);
        }


        /// <summary>
        /// Works on three phasors given as magnitudes and angles in 1/4096-radian counts. With Fi
        /// false, it returns the magnitude of the plain phasor sum as a percentage of the larger of
        /// two rotated sums, capped at 100. With Fi true, it returns the angle of that larger
        /// rotated sum relative to fiU1, in degrees.
        /// </summary>
        private Single CalculateUnb(Int16 fi1, Int16 fi2, Int16 fi3, Single val1, Single val2, Single val3, bool Fi, Single fiU1) {

            // Counts to radians: 4096 counts is one radian, so 8579 counts is about 2.094 rad.
            Single fir1 = (Single)fi1 / 4096f;
            Single fir2 = (Single)fi2 / 4096f;
            Single fir3 = (Single)fi3 / 4096f;
            Single x1 = 0, y1 = 0, f = 0, y = 0, n = 0, f2 = 0, x3 = 0, f3 = 0, y3 = 0;
            x1 = val1 * (Single)Math.Cos(fir1);
            y1 = val1 * (Single)Math.Sin(fir1);
            // n, the plain phasor sum, is needed only for the percentage result, so it is not
            // computed when Fi is true.
            if (Fi == false) {
                f = x1 + val2 * (Single)Math.Cos(fir2) + val3 * (Single)Math.Cos(fir3);
                y = y1 + val2 * (Single)Math.Sin(fir2) + val3 * (Single)Math.Sin(fir3);
                n = (Single)Math.Sqrt(f * f + y * y);
            }
            // f2 rotates phase 2 by 2.094395 rad (120°) and phase 3 by 4.18879 rad (240°); f3 uses
            // the opposite rotations. Which sum is larger depends on the phase sequence, so taking
            // the larger one works for either rotation.
            f = x1 + val2 * (Single)Math.Cos((fir2 + 2.094395f)) + val3 * (Single)Math.Cos((fir3 + 4.18879f));
            y = y1 + val2 * (Single)Math.Sin((fir2 + 2.094395f)) + val3 * (Single)Math.Sin((fir3 + 4.18879f));
            f2 = (Single)Math.Sqrt(f * f + y * y);
            x3 = x1 + val2 * (Single)Math.Cos((fir2 + 4.18879f)) + val3 * (Single)Math.Cos((fir3 + 2.094395f));
            y3 = y1 + val2 * (Single)Math.Sin((fir2 + 4.18879f)) + val3 * (Single)Math.Sin((fir3 + 2.094395f));
            f3 = (Single)Math.Sqrt(x3 * x3 + y3 * y3);
            Single k;


            // Example: magnitudes 100, 100, 100 at 0, 17157 and 8579 counts (0°, 240°, 120°) give
            // a plain sum near 0 and f2 near 300, so k is about 0. One phase of 100 with the
            // others 0 gives n = f2 = f3 = 100, so k = 100. If all magnitudes are zero, the
            // division is 0/0, a NaN, which the cap leaves unchanged.
            if (Fi == false) {
                if (f3 > f2) {
                    k = n / f3 * 100;
                    if (k > 100) k = 100;
                } else {
                    k = n / f2 * 100;
                    if (k > 100) k = 100;
                }
                return k;
            } else {
                // fiU1 is converted from 4096-per-radian counts so the angle is relative to
                // voltage phase 1.
                if (f3 > f2) {
                    k = (Single)Math.Atan2(y3, x3) - fiU1 / 4096;
                } else {
                    k = (Single)Math.Atan2(y, f) - fiU1 / 4096;
                }

                // Angles above π/2 are folded to π minus the angle. For example, 2.0 rad becomes
                // 1.1416 rad, reported as about 65.4°.
                if (k > 1.570796f) k = 3.141592f - k;
                return k * 180 / (Single)Math.PI;
            }
        }

        /// <summary>
        /// Allocates every array to the fixed sizes the parsers index into: four phases for
        /// voltages, THD and flicker, five slots for currents and powers, 4×64 harmonic tables, and
        /// eight waveform channels of pocetVzorku samples. A HarmonicCount above 64 would index
        /// past these tables.
        /// </summary>
        private void createArrays(int pocetVzorku) {
            this.uLL = new UInt16[4];
            this.uLN = new UInt16[4];
            this.iL = new UInt16[5];
            this.pwr = new Single[5];
            this.pwrfh = new Single[5];
            this.var = new Single[5];
            this.varfh = new Single[5];
            this.uTHD = new UInt16[4];
            this.iTHD = new UInt16[4];
            this.pst = new Single[4];
            this.plt = new Single[4];
            this.HsgU = new UInt16[4][];
            this.HsgI = new UInt16[4][];
            this.IHsgU = new UInt16[4][];
            this.IHsgI = new UInt16[4][];
            this.FiHsgUI = new Int16[4][];
            this.waveSamples = new Int16[8][];
            this.Phasors = new StructPhasors();
            this.Phasors.Uf = new UInt16[4];
            this.Phasors.If = new UInt16[4];
            this.Phasors.FiU = new Int16[4];
            this.Phasors.FiI = new Int16[4];

            for (int i = 0; i < 4; i++) {
                this.HsgU[i] = new UInt16[64];
                this.HsgI[i] = new UInt16[64];
                this.FiHsgUI[i] = new Int16[64];
                this.IHsgU[i] = new UInt16[64];
                this.IHsgI[i] = new UInt16[64];
                // Channels 0–3 and 4–7 are allocated in the same pass, so all eight channels get
                // the same length.
                this.waveSamples[i] = new Int16[pocetVzorku];
                this.waveSamples[i + 4] = new Int16[pocetVzorku];
            }

        }

        /// <summary>
        /// Decodes one packet. The variant is chosen from ba.bytes.Length alone, and any other
        /// length is parsed as the default layout with 64 samples per channel and none of the
        /// variant blocks.
        /// </summary>
        public override void fromByteArray(ByteArray ba) {
            this.BA = ba;

            bool isBElectrotest = false;
            int pocetVzorku = 64;
            PomocnaData = false;
            bool isBElectrotest2 = false;
            bool isSupplyVoltFrequ= false;
            bool isPMUSAVE = false;
            bool isEN50160 = false;

            // Each length check is an exact match, so at most one applies; 3774 sets the value the
            // flag already has.
            if (ba.bytes.Length == 3774)
                isBElectrotest = false;
            if (ba.bytes.Length == 3766)
                isBElectrotest = true;
            if (ba.bytes.Length == 4798)
                pocetVzorku = 128;
            if (ba.bytes.Length == 3776)
                PomocnaData = true;
            if (ba.bytes.Length == 3775)
                isBElectrotest2 = true;
            if (ba.bytes.Length == 4830) {
                pocetVzorku = 128;
                isPMUSAVE = true;
            }
            if (ba.bytes.Length == 67)
                isSupplyVoltFrequ = true;
            if (ba.bytes.Length == 4878)
                isEN50160 = true;
            if (ba.bytes.Length == 3856)
                PomocnaData = true;

            // Array contents from a previous packet are discarded here. Scalar fields, the
            // calibration factors, and the analog, EN50160 and auxiliary arrays are not reset and
            // keep old values until overwritten.
            this.createArrays(pocetVzorku);
            ba.counter = 0;
            // In every variant the config word is the first four bytes, big-endian, read from
            // position 0.
            this.msgCfgInt = new SmpMsgCfgInt(ba.read_u32_BE());

            
            // Short supply layout: no error code, flags or header block, three phases of voltage
            // and current, and four power values.
            if (isSupplyVoltFrequ) {
                this.configChange = ba.read_u8();
                this.freq = ba.read_u16_BE();
                for (int i = 0; i < 3; i++)
                    this.uLN[i] = ba.read_u16_BE();

                for (int j = 0; j < 3; j++)
                    this.uLL[j] = ba.read_u16_BE();

                for (int k = 0; k < 3; k++)
                    this.iL[k] = ba.read_u16_BE();

                // Powers are signed 16-bit quarter units, so raw 0xFFF8 is -8 and becomes -2.0.
                // pwrfh below is read unsigned, so the same word would give 16382.0.
                for (int m = 0; m < 4; m++)
                    this.pwr[m] = (Single)(Int16)ba.read_u16_BE() / 4f;

                for (int n = 0; n < 4; n++)
                    this.var[n] = (Single)(Int16)ba.read_u16_BE() / 4f;

                for (int o = 0; o < 4; o++)
                    this.pwrfh[o] = (Single)ba.read_u16_BE() / 4f;

                this.uTHD[0] = ba.read_u16_BE();
                this.uTHD[1] = ba.read_u16_BE();
                this.uTHD[2] = ba.read_u16_BE();
                this.iTHD[0] = ba.read_u16_BE();
                this.iTHD[1] = ba.read_u16_BE();
                this.iTHD[2] = ba.read_u16_BE();
                // Three trailing words are read and discarded. The read position is then put back
                // to 0, and the phasor, harmonic and waveform fields stay as createArrays left
                // them.
                ba.read_u16_BE();
                ba.read_u16_BE();
                ba.read_u16_BE();
                ba.counter = 0;
                return;
            } else {
                this.configChange = ba.read_u8();
                this.errCode = ba.read_u16_BE();
                this.flags = ba.read_u16_BE();
                this.overfl = ba.read_u8();
                this.underfl = ba.read_u8();
                this.inputOutput = ba.read_u16_BE();
                this.freq = ba.read_u16_BE();
                this.analogValue = ba.read_float_be();
                // Only the 4830-byte variant carries four analog input and four analog output
                // floats at this point.
                if (isPMUSAVE) {
                    this.analogValueI[0] = ba.read_float_be();
                    this.analogValueI[1] = ba.read_float_be();
                    this.analogValueI[2] = ba.read_float_be();
                    this.analogValueI[3] = ba.read_float_be();

                    this.analogValueO[0] = ba.read_float_be();
                    this.analogValueO[1] = ba.read_float_be();
                    this.analogValueO[2] = ba.read_float_be();
                    this.analogValueO[3] = ba.read_float_be();

                    // Readings below -55 are stored as NaN instead of as a number.
                    for (int i = 0; i < 4; i++) {
                        if (analogValueI[i] < -55)
                            analogValueI[i] = float.NaN;

                        if (analogValueO[i] < -55)
                            analogValueO[i] = float.NaN;
                    }


                }

                // iL[4] comes from the fixed header, not from the per-phase current block below.
                this.iL[4] = ba.read_u16_BE();
                this.ActMPX = ba.read_u8();
                // One header byte is skipped here, and toByteArray writes 0 in its place.
                ba.read_u8();
                this.phaseOrder = ba.read_u8();
                // createArrays already ran with 64 samples, so the waveform channels are
                // reallocated at 128 for this variant.
                if (isEN50160) {
                    pocetVzorku = 128;
                    for (int i = 0; i < 4; i++) {   
                        this.waveSamples[i] = new Int16[pocetVzorku];
                        this.waveSamples[i + 4] = new Int16[pocetVzorku];
                    }
                    // Twenty floats follow, grouped by index: all five values for index 0, then
                    // for index 1, and so on.
                    for (byte b = 0; b < 4; b++) {
                        this.dQ[b] = ba.read_float_be();
                        this.rlQ[b] = ba.read_float_be();
                        this.rcQ[b] = ba.read_float_be();
                        this.regTimeStart[b] = ba.read_float_be();
                        this.regTime[b] = ba.read_float_be();
                    }
                }
                // Each block reads one value per phase whose isPhase bit is set. A disabled phase
                // therefore shifts every later field and keeps its zero from createArrays.
                if (this.msgCfgInt.isActualData) {
                    for (byte phase = 0; phase < 4; phase++) {
                        if (this.msgCfgInt.isPhase(phase))
                            this.uLN[phase] = ba.read_u16_BE();
                    }

                    // Line-to-line voltages have only three entries, phases 0–2.
                    for (byte phase = 0; phase < 3; phase++) {
                        if (this.msgCfgInt.isPhase(phase))
                            this.uLL[phase] = ba.read_u16_BE();
                    }

                    for (byte phase = 0; phase < 4; phase++) {
                        if (this.msgCfgInt.isPhase(phase))
                            this.iL[phase] = ba.read_u16_BE();
                    }

                    // Phase index 3 goes to slot 4 of the five-slot power arrays, so slot 3 stays
                    // zero in this layout.
                    for (byte phase = 0; phase < 4; phase++) {
                        if (this.msgCfgInt.isPhase(phase))
                            this.pwr[phase != 3 ? phase : 4] = ba.read_float_be();
                    }

                    for (byte phase = 0; phase < 4; phase++) {
                        if (this.msgCfgInt.isPhase(phase))
                            this.pwrfh[phase != 3 ? phase : 4] = ba.read_float_be();
                    }

                    for (byte phase = 0; phase < 4; phase++) {
                        if (this.msgCfgInt.isPhase(phase))
                            this.var[phase != 3 ? phase : 4] = ba.read_float_be();
                    }

                    for (byte phase = 0; phase < 4; phase++) {
                        if (this.msgCfgInt.isPhase(phase))
                            this.varfh[phase != 3 ? phase : 4] = ba.read_float_be();
                    }

                    for (byte phase = 0; phase < 3; phase++) {
                        if (this.msgCfgInt.isPhase(phase)) {
                            UInt16 tmp = ba.read_u16_BE();
                            // Raw 65535 is stored as 10000. Other values are hundredths, so 123
                            // becomes 1.23.
                            if (tmp == 65535)
                                this.pst[phase] = 10000;
                            else
                                this.pst[phase] = tmp / 100f;
                        }
                    }

                    for (byte phase = 0; phase < 3; phase++) {
                        if (this.msgCfgInt.isPhase(phase)) {
                            UInt16 tmp = ba.read_u16_BE();
                            if (tmp == 65535)
                                this.plt[phase] = 10000;
                            else
                                this.plt[phase] = tmp / 100f;
                        }
                    }

                    // Two words per enabled phase among phases 0–2 are read and discarded;
                    // toByteArray writes zeros in their place.
                    for (byte phase = 0; phase < 3; phase++) {
                        if (this.msgCfgInt.isPhase(phase)) {
                            ba.read_u16_BE();
                            ba.read_u16_BE();
                        }
                    }

                    for (byte phase = 0; phase < 4; phase++) {
                        if (this.msgCfgInt.isPhase(phase))
                            this.uTHD[phase] = ba.read_u16_BE();
                    }

                    for (byte phase = 0; phase < 4; phase++) {
                        if (this.msgCfgInt.isPhase(phase))
                            this.iTHD[phase] = ba.read_u16_BE();
                    }
                }

                // Every harmonic table uses this count and the same parity rule: even indices are
                // always read, and odd ones only when isOdd is set. With harCount 8 and isOdd
                // false, indices 0, 2, 4 and 6 are read, four words per enabled phase, and the odd
                // slots stay zero.
                byte harCount = this.msgCfgInt.HarmonicCount;
                if (this.msgCfgInt.isHarmonicVoltage) {
                    for (byte phase = 0; phase < 4; phase++) {
                        if (this.msgCfgInt.isPhase(phase)) {
                            for (int har = 0; har < harCount; har++) {
                                if (har % 2 == 0 || har % 2 == 1 && this.msgCfgInt.isOdd)
                                    this.HsgU[phase][har] = ba.read_u16_BE();
                            }
                        }
                    }
                }

                if (this.msgCfgInt.isHarmonicCurrent) {
                    for (byte phase = 0; phase < 4; phase++) {
                        if (this.msgCfgInt.isPhase(phase)) {
                            for (int har = 0; har < harCount; har++) {
                                if (har % 2 == 0 || har % 2 == 1 && this.msgCfgInt.isOdd)
                                    this.HsgI[phase][har] = ba.read_u16_BE();
                            }
                        }
                    }
                }

                if (this.msgCfgInt.isHarmonicPhaseShift) {
                    for (byte phase = 0; phase < 4; phase++) {
                        if (this.msgCfgInt.isPhase(phase)) {
                            for (int har = 0; har < harCount; har++) {
                                // The raw word is reinterpreted as signed, so 0xFFFF is stored as
                                // -1.
                                if (har % 2 == 0 || har % 2 == 1 && this.msgCfgInt.isOdd)
                                    this.FiHsgUI[phase][har] = (Int16)ba.read_u16_BE();
                            }
                        }
                    }
                }

                if (this.msgCfgInt.isInterharmonicVoltage) {
                    for (byte phase = 0; phase < 4; phase++) {
                        if (this.msgCfgInt.isPhase(phase)) {
                            for (int har = 0; har < harCount; har++) {
                                if (har % 2 == 0 || har % 2 == 1 && msgCfgInt.isOdd)
                                    this.IHsgU[phase][har] = ba.read_u16_BE();
                            }
                        }
                    }
                }

                if (this.msgCfgInt.isInterharmonicCurrent) {
                    for (byte phase = 0; phase < 4; phase++) {
                        if (this.msgCfgInt.isPhase(phase)) {
                            for (int har = 0; har < harCount; har++) {
                                if (har % 2 == 0 || har % 2 == 1 && this.msgCfgInt.isOdd)
                                    this.IHsgI[phase][har] = ba.read_u16_BE();
                            }
                        }
                    }
                }

                // All four phasor entries are read regardless of isPhase, unlike the per-phase
                // blocks above.
                if (this.msgCfgInt.isPhasors) {
                        for (int i = 0; i < 4; i++)
                            this.Phasors.Uf[i] = ba.read_u16_BE();

                        for (int i = 0; i < 4; i++)
                            this.Phasors.If[i] = ba.read_u16_BE();

                        for (int i = 0; i < 4; i++)
                            this.Phasors.FiU[i] = (Int16)ba.read_u16_BE();

                        for (int i = 0; i < 4; i++)
                            this.Phasors.FiI[i] = (Int16)ba.read_u16_BE();

                            // The unbalance values use only the first three phasors: voltage and
                            // current percentages, then the current angle relative to the angle of
                            // voltage phase 1.
                            unbU = CalculateUnb(this.Phasors.FiU[0], this.Phasors.FiU[1], this.Phasors.FiU[2], this.Phasors.Uf[0], this.Phasors.Uf[1], this.Phasors.Uf[2], false, 0);
                            unbI = CalculateUnb(this.Phasors.FiI[0], this.Phasors.FiI[1], this.Phasors.FiI[2], this.Phasors.If[0], this.Phasors.If[1], this.Phasors.If[2], false, 0);
                            fiUnbI = CalculateUnb(this.Phasors.FiI[0], this.Phasors.FiI[1], this.Phasors.FiI[2], this.Phasors.If[0], this.Phasors.If[1], this.Phasors.If[2], true, this.Phasors.FiU[0]);
                } else {
                    // Without phasors, the three unbalance values are set to 0 and every phasor
                    // entry is zeroed.
                    unbU = 0;
                    unbI = 0;
                    fiUnbI = 0;
                    for (int i = 0; i < 4; i++) {
                        this.Phasors.Uf[i] = 0;
                        this.Phasors.If[i] = 0;
                        this.Phasors.FiU[i] = 0;
                        this.Phasors.FiI[i] = 0;
                    }
                }

                // This variant uses fixed calibration factors and reads nothing from the buffer
                // for them.
                if (isBElectrotest) {
                    this.KalibracniU = 0.0348920449614525f;
                    this.KalibracniI = 0.000341762534528971f;
                } else {
                    // Two calibration floats are present only when the top byte of the config word
                    // is non-zero; otherwise the previous values are kept.
                    if ((this.msgCfgInt.Value & 0xFF000000) != 0) {
                        this.KalibracniU = ba.read_float_be();
                        this.KalibracniI = ba.read_float_be();
                    }
                }

                // This variant reads ActMPX again, overwriting the header value, and carries 512
                // signed words in place of waveform samples.
                if (isBElectrotest2) {
                    this.ActMPX = ba.read_u8();
                    PomocnaData = true;
                    for (int i = 0; i < 512; i++) {
                        pomocnaData[i] = (Int16)ba.read_u16_BE();
                    }
                } else {
                    // The auxiliary block is 512 signed words followed by one discarded word,
                    // again in place of waveform samples.
                    if (PomocnaData) {
                        for (int i = 0; i < 512; i++) {
                            pomocnaData[i] = (Int16)ba.read_u16_BE();
                        }
                        ba.read_u16_BE();
                    } else {
                        // Each channel flagged by isWavesamples contributes pocetVzorku signed
                        // samples, 64 or 128, in channel order.
                        for (byte ch = 0; ch < 8; ch++) {
                            if (this.msgCfgInt.isWavesamples(ch)) {
                                for (int x = 0; x < pocetVzorku; x++) {
                                    this.waveSamples[ch][x] = (Int16)ba.read_u16_BE();
                                }
                            }
                        }
                    }


                }
            }
        }

        /// <summary>
        /// Writes the fields in the same order fromByteArray reads them. Only the default
        /// 64-sample waveform layout is produced, and no analog I/O, EN50160 or auxiliary blocks
        /// are written.
        /// </summary>
        public override ByteArray toByteArray() {
            // The buffer is sized at SmpDevice.CommBufLength, and counter tracks the write
            // position used to trim the result.
            ByteArray res = new ByteArray(SmpDevice.CommBufLength);
            res.counter = 0;
            res.append_u32_BE(this.msgCfgInt.Value);
            res.append_u8(this.configChange);
            res.append_u16_BE(this.errCode);
            res.append_u16_BE(this.flags);
            res.append_u8(this.overfl);
            res.append_u8(this.underfl);
            res.append_u16_BE(this.inputOutput);
            res.append_u16_BE(this.freq);
            res.append_float_be(this.analogValue);
            // These are the header fields in the order fromByteArray reads them for the main
            // layout; the analog I/O floats are not written.
            res.append_u16_BE(this.iL[4]);
            res.append_u8((byte)this.ActMPX);
            res.append_u8(0);
            res.append_u8(this.phaseOrder);

            if (this.msgCfgInt.isActualData) {
                for (byte phase = 0; phase < 4; phase++) {
                    if (this.msgCfgInt.isPhase(phase))
                        res.append_u16_BE(this.uLN[phase]);
                }

                for (byte phase = 0; phase < 3; phase++) {
                    if (this.msgCfgInt.isPhase(phase))
                        res.append_u16_BE(this.uLL[phase]);
                }

                for (byte phase = 0; phase < 4; phase++) {
                    if (this.msgCfgInt.isPhase(phase))
                        res.append_u16_BE(this.iL[phase]);
                }

                // Slot 4 is written for phase index 3, matching the mapping used when reading.
                for (byte phase = 0; phase < 4; phase++) {
                    if (this.msgCfgInt.isPhase(phase))
                        res.append_float_be(this.pwr[phase != 3 ? phase : 4]);
                }

                for (byte phase = 0; phase < 4; phase++) {
                    if (this.msgCfgInt.isPhase(phase))
                        res.append_float_be(this.pwrfh[phase != 3 ? phase : 4]);
                }

                for (byte phase = 0; phase < 4; phase++) {
                    if (this.msgCfgInt.isPhase(phase))
                        res.append_float_be(this.var[phase != 3 ? phase : 4]);
                }

                for (byte phase = 0; phase < 4; phase++) {
                    if (this.msgCfgInt.isPhase(phase))
                        res.append_float_be(this.varfh[phase != 3 ? phase : 4]);
                }

                for (byte phase = 0; phase < 3; phase++) {
                    // Flicker is written in hundredths. A stored invalid value of 10000 is written
                    // as the 65535 marker it was read from.
                    if (this.msgCfgInt.isPhase(phase))
                        res.append_u16_BE(this.pst[phase] == 10000 ? (UInt16)65535 : (UInt16)Math.Round(this.pst[phase] * 100f));
                }

                for (byte phase = 0; phase < 3; phase++) {
                    if (this.msgCfgInt.isPhase(phase))
                        res.append_u16_BE(this.plt[phase] == 10000 ? (UInt16)65535 : (UInt16)Math.Round(this.plt[phase] * 100f));
                }

                // Zeros fill the two words per phase that fromByteArray discards.
                for (byte phase = 0; phase < 3; phase++) {
                    if (this.msgCfgInt.isPhase(phase)) {
                        res.append_u16_BE((Int16)0);
                        res.append_u16_BE((Int16)0);
                    }
                }

                for (byte phase = 0; phase < 4; phase++) {
                    if (this.msgCfgInt.isPhase(phase))
                        res.append_u16_BE(this.uTHD[phase]);
                }

                for (byte phase = 0; phase < 4; phase++) {
                    if (this.msgCfgInt.isPhase(phase))
                        res.append_u16_BE(this.iTHD[phase]);
                }
            }

            // Uses the same count and parity rule as the reader, so the written harmonic words
            // line up with what fromByteArray expects.
            byte harCount = this.msgCfgInt.HarmonicCount;
            if (this.msgCfgInt.isHarmonicVoltage) {
                for (byte phase = 0; phase < 4; phase++) {
                    if (this.msgCfgInt.isPhase(phase)) {
                        for (int har = 0; har < harCount; har++) {
                            if (har % 2 == 0 || har % 2 == 1 && this.msgCfgInt.isOdd)
                                res.append_u16_BE(this.HsgU[phase][har]);
                        }
                    }
                }
            }

            if (this.msgCfgInt.isHarmonicCurrent) {
                for (byte phase = 0; phase < 4; phase++) {
                    if (this.msgCfgInt.isPhase(phase)) {
                        for (int har = 0; har < harCount; har++) {
                            if (har % 2 == 0 || har % 2 == 1 && this.msgCfgInt.isOdd)
                                res.append_u16_BE(this.HsgI[phase][har]);
                        }
                    }
                }
            }

            if (this.msgCfgInt.isHarmonicPhaseShift) {
                for (byte phase = 0; phase < 4; phase++) {
                    if (this.msgCfgInt.isPhase(phase)) {
                        for (int har = 0; har < harCount; har++) {
                            if (har % 2 == 0 || har % 2 == 1 && this.msgCfgInt.isOdd)
                                res.append_u16_BE((UInt16)this.FiHsgUI[phase][har]);
                        }
                    }
                }
            }

            if (this.msgCfgInt.isInterharmonicVoltage) {
                for (byte phase = 0; phase < 4; phase++) {
                    if (this.msgCfgInt.isPhase(phase)) {
                        for (int har = 0; har < harCount; har++) {
                            if (har % 2 == 0 || har % 2 == 1 && this.msgCfgInt.isOdd)
                                res.append_u16_BE(this.IHsgU[phase][har]);
                        }
                    }
                }
            }

            if (this.msgCfgInt.isInterharmonicCurrent) {
                for (byte phase = 0; phase < 4; phase++) {
                    if (this.msgCfgInt.isPhase(phase)) {
                        for (int har = 0; har < harCount; har++) {
                            if (har % 2 == 0 || har % 2 == 1 && this.msgCfgInt.isOdd)
                                res.append_u16_BE(this.IHsgI[phase][har]);
                        }
                    }
                }
            }

            if (this.msgCfgInt.isPhasors) {
                for (int i = 0; i < 4; i++)
                    res.append_u16_BE(this.Phasors.Uf[i]);

                for (int i = 0; i < 4; i++)
                    res.append_u16_BE(this.Phasors.If[i]);

                for (int i = 0; i < 4; i++)
                    res.append_u16_BE((UInt16)this.Phasors.FiU[i]);

                for (int i = 0; i < 4; i++)
                    res.append_u16_BE((UInt16)this.Phasors.FiI[i]);
            }

            // Calibration factors are written under the same top-byte condition the reader checks.
            if ((this.msgCfgInt.Value & 0xFF000000) != 0) {
                res.append_float_be(this.KalibracniU);
                res.append_float_be(this.KalibracniI);
            }

            // Exactly 64 samples are written per enabled channel, so for a 128-sample packet only
            // the first half of each channel is written.
            for (byte ch = 0; ch < 8; ch++) {
                if (this.msgCfgInt.isWavesamples(ch)) {
                    for (int i = 0; i < 64; i++) {
                        res.append_u16_BE((UInt16)this.waveSamples[ch][i]);
                    }
                }
            }


            return new ByteArray(res.bytes, 0, res.counter);
        }
    }
}
