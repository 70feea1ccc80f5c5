/*
 * Decodes and encodes one block of live readings: phase voltages, currents, active and reactive
 * power, phase angles, THD values, temperature, frequency and two status bytes. fromByteArray
 * walks the buffer in a fixed big-endian order. It stores floats after passing them through
 * OsetriFloat and keeps shorts as raw integers. toByteArray writes the same fields back in the
 * same order. The C-suffixed read-only properties turn the stored raw values into scaled
 * quantities, either through DbToFloat or by dividing a short, and derive apparent power,
 * three-phase totals and power factor from them.
 */
#region

using System;
using DevExpress.Xpo;
using QUADETOR.Structures;

#endregion

namespace QUADETOR.Structures.SML_M_N
{
    /// <summary>
    /// Accepts blocks of 90 or 94 bytes. The 94-byte form carries a fourth current, i4, after i3,
    /// and every field after it shifts by four bytes.
    /// </summary>
    [NonPersistent]
    public class SmlmnAllActData : QuadetorStructure
    {
        /// <summary>
        /// The backing fields hold values exactly as decoded: floats already passed through
        /// OsetriFloat and shorts untouched. Scaled forms exist only in the C-suffixed getters.
        /// </summary>
        private short _fi1;
        private short _fi2;
        private short _fi3;
        private float _i1;
        private float _i2;
        private float _i3;
        private float _i4;
        private byte _CFGChng;
        private byte _ErrStat;
        private float _p1;
        private float _p2;
        private float _p3;
        private float _uLL1;
        private float _uLL2;
        private float _uLL3;
        private float _uLN1;
        private float _uLN2;
        private float _uLN3;
        private float _var1;
        private float _var2;
        private float _var3;
        private short _uTHD1;
        private short _uTHD2;
        private short _uTHD3;
        private short _iTHD1;
        private short _iTHD2;
        private short _iTHD3;
        private short _uTHDA1;
        private short _uTHDA2;
        private short _uTHDA3;
        private short _temperature;

        private short _frequency;

        /// <summary>
        /// Set by the two constructors that take a SmlmnConfig, always before fromByteArray runs.
        /// </summary>
        [NonPersistent]
        public SmlmnConfig confN;

        /// <summary>
        /// Leaves every reading at its numeric default of zero, because fromByteArray is not called
        /// here.
        /// </summary>
        public SmlmnAllActData(Session session) : base(session)
        {
        }

        public SmlmnAllActData(ByteArray structure)
        {
            fromByteArray(structure);
        }

        public SmlmnAllActData(ByteArray structure, SmlmnConfig conf)
        {
            confN = conf;
            fromByteArray(structure);
        }

        public SmlmnAllActData(ByteArray structure, SmlmnConfig conf, Session session) : base(session)
        {
            confN = conf;
            fromByteArray(structure);
        }

        public override void fromByteArray(ByteArray structure)
        {
            // The buffer is checked against the allowed lengths 90 and 94 before reading. The
            // counter is reset so parsing always starts at byte 0, even if the same ByteArray was
            // read before.
            ByteArray.checkNullAndLength(structure, "SmlmnAllActdata", new[] {90, 94});
            structure.counter = 0;
            // Sizes for 94 bytes: 13 floats (52), 12 shorts (24), 3 floats (12), 2 shorts (4) and
            // 2 bytes (2). The 90-byte block lacks i4, giving 48 + 24 + 12 + 4 + 2 = 90.
            bool is94 = structure.bytes.Length == 94;


            uLN1 = QUADETOR.Types.QUADETORConvert.OsetriFloat(structure.read_float_be());
            uLN2 = QUADETOR.Types.QUADETORConvert.OsetriFloat(structure.read_float_be());
            uLN3 = QUADETOR.Types.QUADETORConvert.OsetriFloat(structure.read_float_be());
            i1 = QUADETOR.Types.QUADETORConvert.OsetriFloat(structure.read_float_be());
            i2 = QUADETOR.Types.QUADETORConvert.OsetriFloat(structure.read_float_be());
            i3 = QUADETOR.Types.QUADETORConvert.OsetriFloat(structure.read_float_be());
            // For a 90-byte block no bytes are consumed here and NaN is passed to OsetriFloat
            // instead. This keeps uLL1 at offset 24 rather than 28.
            i4 = QUADETOR.Types.QUADETORConvert.OsetriFloat(is94 ? structure.read_float_be() : float.NaN);
            uLL1 = QUADETOR.Types.QUADETORConvert.OsetriFloat(structure.read_float_be());
            uLL2 = QUADETOR.Types.QUADETORConvert.OsetriFloat(structure.read_float_be());
            uLL3 = QUADETOR.Types.QUADETORConvert.OsetriFloat(structure.read_float_be());
            p1 = QUADETOR.Types.QUADETORConvert.OsetriFloat(structure.read_float_be());
            p2 = QUADETOR.Types.QUADETORConvert.OsetriFloat(structure.read_float_be());
            p3 = QUADETOR.Types.QUADETORConvert.OsetriFloat(structure.read_float_be());

            // Angles and THD values stay as signed raw integers; scaling and the limit-value test
            // happen only in the C-suffixed getters.
            fi1 = structure.read_s16_BE();
            fi2 = structure.read_s16_BE();
            fi3 = structure.read_s16_BE();
            uTHD1 = structure.read_s16_BE();
            uTHD2 = structure.read_s16_BE();
            uTHD3 = structure.read_s16_BE();
            iTHD1 = structure.read_s16_BE();
            iTHD2 = structure.read_s16_BE();
            iTHD3 = structure.read_s16_BE();
            uTHDA1 = structure.read_s16_BE();
            uTHDA2 = structure.read_s16_BE();
            uTHDA3 = structure.read_s16_BE();

            // In both sizes the reactive powers follow the 24 bytes of shorts. They sit at offsets
            // 76, 80 and 84 in the 94-byte form, and at 72, 76 and 80 in the 90-byte form.
            var1 = QUADETOR.Types.QUADETORConvert.OsetriFloat(structure.read_float_be());
            var2 = QUADETOR.Types.QUADETORConvert.OsetriFloat(structure.read_float_be());
            var3 = QUADETOR.Types.QUADETORConvert.OsetriFloat(structure.read_float_be());

            temperature = structure.read_s16_BE();
            frequency = structure.read_s16_BE();
            // CFGChng and ErrStat are single bytes at the very end; ErrStat drives the four
            // error-flag properties further down.
            CFGChng = structure.read_u8();
            ErrStat = structure.read_u8();
        }

        public float uLN1
        {
            get { return _uLN1; }
            set { _uLN1 = value; }
        }

        public float uLN2
        {
            get { return _uLN2; }
            set { _uLN2 = value; }
        }

        public float uLN3
        {
            get { return _uLN3; }
            set { _uLN3 = value; }
        }

        public float uLL1
        {
            get { return _uLL1; }
            set { _uLL1 = value; }
        }

        public float uLL2
        {
            get { return _uLL2; }
            set { _uLL2 = value; }
        }

        public float uLL3
        {
            get { return _uLL3; }
            set { _uLL3 = value; }
        }

        public float p1
        {
            get { return _p1; }
            set { _p1 = value; }
        }

        public float p2
        {
            get { return _p2; }
            set { _p2 = value; }
        }

        public float p3
        {
            get { return _p3; }
            set { _p3 = value; }
        }

        public float var1
        {
            get { return _var1; }
            set { _var1 = value; }
        }

        public float var2
        {
            get { return _var2; }
            set { _var2 = value; }
        }

        public float var3
        {
            get { return _var3; }
            set { _var3 = value; }
        }

        public float i1
        {
            get { return _i1; }
            set { _i1 = value; }
        }

        public float i2
        {
            get { return _i2; }
            set { _i2 = value; }
        }

        public float i3
        {
            get { return _i3; }
            set { _i3 = value; }
        }

        public float i4
        {
            get { return _i4; }
            set { _i4 = value; }
        }

        public short fi1
        {
            get { return _fi1; }
            set { _fi1 = value; }
        }

        public short fi2
        {
            get { return _fi2; }
            set { _fi2 = value; }
        }

        public short fi3
        {
            get { return _fi3; }
            set { _fi3 = value; }
        }

        public short uTHD1
        {
            get { return _uTHD1; }
            set { _uTHD1 = value; }
        }

        public short uTHD2
        {
            get { return _uTHD2; }
            set { _uTHD2 = value; }
        }

        public short uTHD3
        {
            get { return _uTHD3; }
            set { _uTHD3 = value; }
        }

        public short iTHD1
        {
            get { return _iTHD1; }
            set { _iTHD1 = value; }
        }

        public short iTHD2
        {
            get { return _iTHD2; }
            set { _iTHD2 = value; }
        }

        public short iTHD3
        {
            get { return _iTHD3; }
            set { _iTHD3 = value; }
        }

        public short uTHDA1
        {
            get { return _uTHDA1; }
            set { _uTHDA1 = value; }
        }

        public short uTHDA2
        {
            get { return _uTHDA2; }
            set { _uTHDA2 = value; }
        }

        public short uTHDA3
        {
            get { return _uTHDA3; }
            set { _uTHDA3 = value; }
        }

        /// <summary>
        /// From here on the setters use SetPropertyValue with the property name, whereas every
        /// setter above writes its field directly.
        /// </summary>
        public short temperature
        {
            get { return _temperature; }
            set { SetPropertyValue<short>("temperature", ref _temperature, value); }
        }

        public short frequency
        {
            get { return _frequency; }
            set { SetPropertyValue<short>("frequency", ref _frequency, value); }
        }

        [NonPersistent]
        public byte CFGChng
        {
            get { return _CFGChng; }
            set { SetPropertyValue<byte>("CFGChng", ref _CFGChng, value); }
        }

        public byte ErrStat
        {
            get { return _ErrStat; }
            set { SetPropertyValue<byte>("ErrStat", ref _ErrStat, value); }
        }

        /// <summary>
        /// All three helpers give the same result, each forwarding to DbToFloat. Voltage, current
        /// and power getters call different helpers but get the same conversion.
        /// </summary>
        private float mulMTN(float f)
        {
            return QUADETOR.Types.QUADETORConvert.DbToFloat(f);
        }

        private float mulMTP(float f)
        {
            return QUADETOR.Types.QUADETORConvert.DbToFloat(f);
        }

        private float mulMTPMTN(float f)
        {
            return QUADETOR.Types.QUADETORConvert.DbToFloat(f);
        }

        /// <summary>
        /// Each C-suffixed getter converts from the stored raw value on every read, and nothing is
        /// cached, so setting uLN1 changes uLN1C at once. The attribute strings give a short name,
        /// a unit and a group key.
        /// </summary>
        [QuantityDescript("ULN1", "V", "U")]
        public float uLN1C
        {
            get { return mulMTN(_uLN1); }
        }

        [QuantityDescript("ULN2", "V", "U")]
        public float uLN2C
        {
            get { return mulMTN(_uLN2); }
        }

        [QuantityDescript("ULN3", "V", "U")]
        public float uLN3C
        {
            get { return mulMTN(_uLN3); }
        }

        [QuantityDescript("ULL1", "V", "U")]
        public float uLL1C
        {
            get { return mulMTN(_uLL1); }
        }

        [QuantityDescript("ULL2", "V", "U")]
        public float uLL2C
        {
            get { return mulMTN(_uLL2); }
        }

        [QuantityDescript("ULL3", "V", "U")]
        public float uLL3C
        {
            get { return mulMTN(_uLL3); }
        }

        [QuantityDescript("I1", "A", "I")]
        public float i1C
        {
            get { return mulMTP(_i1); }
        }

        [QuantityDescript("I2", "A", "I")]
        public float i2C
        {
            get { return mulMTP(_i2); }
        }

        [QuantityDescript("I3", "A", "I")]
        public float i3C
        {
            get { return mulMTP(_i3); }
        }

        [QuantityDescript("IN", "A", "I")]
        public float i4C
        {
            get { return mulMTP(_i4); }
        }

        [QuantityDescript("P1", "W", "P")]
        public float p1C
        {
            get { return mulMTPMTN(_p1); }
        }

        [QuantityDescript("P2", "W", "P")]
        public float p2C
        {
            get { return mulMTPMTN(_p2); }
        }

        [QuantityDescript("P3", "W", "P")]
        public float p3C
        {
            get { return mulMTPMTN(_p3); }
        }

        /// <summary>
        /// The three-phase total is the plain sum of the converted phase values; for example, 100 +
        /// 200 + 300 W gives 600.
        /// </summary>
        [QuantityDescript("3P", "W", "P")]
        public float p3PC
        {
            get { return p1C + p2C + p3C; }
        }

        [QuantityDescript("Q1", "var", "Q")]
        public float var1C
        {
            get { return mulMTPMTN(_var1); }
        }

        [QuantityDescript("Q2", "var", "Q")]
        public float var2C
        {
            get { return mulMTPMTN(_var2); }
        }

        [QuantityDescript("Q3", "var", "Q")]
        public float var3C
        {
            get { return mulMTPMTN(_var3); }
        }

        [QuantityDescript("3Q", "var", "Q")]
        public float var3PC
        {
            get { return var1C + var2C + var3C; }
        }

        /// <summary>
        /// Apparent power per phase is the converted line-to-neutral voltage times the phase
        /// current; for example, 230 V times 2 A gives 460 VA. No stored apparent value is read.
        /// </summary>
        [QuantityDescript("S1", "VA", "S")]
        public float S1C
        {
            get { return uLN1C*i1C; }
        }

        [QuantityDescript("S2", "VA", "S")]
        public float S2C
        {
            get { return uLN2C*i2C; }
        }

        [QuantityDescript("S3", "VA", "S")]
        public float S3C
        {
            get { return uLN3C*i3C; }
        }

        /// <summary>
        /// This is the sum of the three per-phase products, not the product of totals.
        /// </summary>
        [QuantityDescript("3S", "VA", "S")]
        public float S3PC
        {
            get { return S1C + S2C + S3C; }
        }

        /// <summary>
        /// Power factor is |P| / S. The sign of P is dropped, but S keeps its own sign; for
        /// example, p1C = -115 and S1C = 230 give 0.5. When S1C is exactly 0 the getter returns
        /// NegativeInfinity instead of dividing.
        /// </summary>
        [QuantityDescript("PF1", "", "PF")]
        public float PF1C
        {
            get
            {
                if (S1C != 0)
                    return (float)Math.Abs(p1C)/S1C;
                return float.NegativeInfinity;
            }
        }

        [QuantityDescript("PF2", "", "PF")]
        public float PF2C
        {
            get
            {
                if (S2C != 0)
                    return (float)Math.Abs(p2C) / S2C;
                return float.NegativeInfinity;
            }
        }

        [QuantityDescript("PF3", "", "PF")]
        public float PF3C
        {
            get
            {
                if (S3C != 0)
                    return (float)Math.Abs(p3C) / S3C;
                return float.NegativeInfinity;
            }
        }

        /// <summary>
        /// Takes the absolute value of the summed active power over the summed apparent power, so
        /// phase powers of opposite sign cancel before Abs is applied; for example, P values of 100
        /// and -100 give 0.
        /// </summary>
        [QuantityDescript("3PF", "", "PF")]
        public float PF3PC
        {
            get
            {
                if (S3PC != 0)
                    return (float)Math.Abs(p3PC) / S3PC;
                return float.NegativeInfinity;
            }
        }

        /// <summary>
        /// The short limits -32768 and 32767 are treated as no value and mapped to
        /// NegativeInfinity. Any other value is in hundredths; for example, 345 gives 3.45.
        /// </summary>
        [QuantityDescript("THDU1", "%(THD)", "THDU")]
        public float uTHD1C
        {
            get { return _uTHD1 != -32768 && _uTHD1 != 32767 ? _uTHD1 / 100.0f : float.NegativeInfinity; }
        }

        [QuantityDescript("THDU2", "%(THD)", "THDU")]
        public float uTHD2C
        {
            get { return _uTHD2 != -32768 && _uTHD2 != 32767 ? _uTHD2 / 100.0f : float.NegativeInfinity; }
        }

        [QuantityDescript("THDU3", "%(THD)", "THDU")]
        public float uTHD3C
        {
            get { return _uTHD3 != -32768 && _uTHD3 != 32767 ? _uTHD3 / 100.0f : float.NegativeInfinity; }
        }

        [QuantityDescript("THDI1", "%(THD)", "THDI")]
        public float iTHD1C
        {
            get { return _iTHD1 != -32768 && _iTHD1 != 32767 ? _iTHD1 / 100.0f : float.NegativeInfinity; }
        }

        [QuantityDescript("THDI2", "%(THD)", "THDI")]
        public float iTHD2C
        {
            get { return _iTHD2 != -32768 && _iTHD2 != 32767 ? _iTHD2 / 100.0f : float.NegativeInfinity; }
        }

        [QuantityDescript("THDI3", "%(THD)", "THDI")]
        public float iTHD3C
        {
            get { return _iTHD3 != -32768 && _iTHD3 != 32767 ? _iTHD3 / 100.0f : float.NegativeInfinity; }
        }

        /// <summary>
        /// Same scaling as the phase THD values, but taken from the uTHDA fields and labelled with
        /// the line pairs 12, 23 and 31.
        /// </summary>
        [QuantityDescript("THDU12", "%(THD)", "THDU")]
        public float uTHDA1C
        {
            get { return _uTHDA1 != -32768 && _uTHDA1 != 32767 ? _uTHDA1 / 100.0f : float.NegativeInfinity; }
        }

        [QuantityDescript("THDU23", "%(THD)", "THDU")]
        public float uTHDA2C
        {
            get { return _uTHDA2 != -32768 && _uTHDA2 != 32767 ? _uTHDA2 / 100.0f : float.NegativeInfinity; }
        }

        [QuantityDescript("THDU31", "%(THD)", "THDU")]
        public float uTHDA3C
        {
            get { return _uTHDA3 != -32768 && _uTHDA3 != 32767 ? _uTHDA3 / 100.0f : float.NegativeInfinity; }
        }

        /// <summary>
        /// Angles use a divisor of 10000 instead of 100; for example, 15708 gives 1.5708. The same
        /// two limit values give NegativeInfinity.
        /// </summary>
        [QuantityDescript("fi1", "°", "fi")]
        public float fi1C
        {
            get { return _fi1 != -32768 && _fi1 != 32767 ? _fi1/10000.0f : float.NegativeInfinity; }
        }

        [QuantityDescript("fi2", "°", "fi")]
        public float fi2C
        {
            get { return _fi2 != -32768 && _fi2 != 32767 ? _fi2/10000.0f : float.NegativeInfinity; }
        }

        [QuantityDescript("fi3", "°", "fi")]
        public float fi3C
        {
            get { return _fi3 != -32768 && _fi3 != 32767 ? _fi3/10000.0f : float.NegativeInfinity; }
        }

        /// <summary>
        /// Frequency is in hundredths, so 5000 gives 50.00; the limit values give NegativeInfinity.
        /// </summary>
        [QuantityDescript("f", "Hz", "other")]
        public float frequencyc
        {
            get { return _frequency != -32768 && _frequency != 32767 ? _frequency/100.0f : float.NegativeInfinity; }
        }

        /// <summary>
        /// Temperature is in hundredths as well, so 2350 gives 23.5.
        /// </summary>
        [QuantityDescript("Temp", "°C", "other")]
        public float temperatutec
        {
            get
            {
                return _temperature != -32768 && _temperature != 32767 ? _temperature/100.0f : float.NegativeInfinity;
            }
        }

        /// <summary>
        /// Each error flag tests a single bit of ErrStat: masks 1, 2, 4 and 128, that is, bits 0,
        /// 1, 2 and 7. Bits 3 to 6 have no property here. For example, ErrStat = 0x81 sets only
        /// NonConfiguredDevice and FrequecyNotDetect.
        /// </summary>
        [QuantityDescript("NonConfigured", "IO", "Error status")]
        public bool NonConfiguredDevice
        {
            get { return (ErrStat & 1) > 0; }
        }

        [QuantityDescript("EEPROM CheckSum", "IO", "Error status")]
        public bool EEPROMCheckSum
        {
            get { return (ErrStat & 2) > 0; }
        }

        [QuantityDescript("EEPROM Restored", "IO", "Error status")]
        public bool EEPROMRestored
        {
            get { return (ErrStat & 4) > 0; }
        }

        [QuantityDescript("Frequency", "IO", "Error status")]
        public bool FrequecyNotDetect
        {
            get { return (ErrStat & 128) > 0; }
        }

        public override ByteArray toByteArray()
        {
            // Always produces the 94-byte layout and writes i4 even if the object was read from a
            // 90-byte block. In that case i4 holds whatever OsetriFloat returned for NaN.
            ByteArray structure = new ByteArray(94);
            structure.counter = 0;

            // Writes the stored raw values, not the C-suffixed conversions, in exactly the order
            // fromByteArray reads them. Changing one order without the other misaligns every later
            // field.
            structure.append_float_be(uLN1);
            structure.append_float_be(uLN2);
            structure.append_float_be(uLN3);
            structure.append_float_be(i1);
            structure.append_float_be(i2);
            structure.append_float_be(i3);
            structure.append_float_be(i4);
            structure.append_float_be(uLL1);
            structure.append_float_be(uLL2);
            structure.append_float_be(uLL3);
            structure.append_float_be(p1);
            structure.append_float_be(p2);
            structure.append_float_be(p3);
            structure.append_s16_BE(fi1);
            structure.append_s16_BE(fi2);
            structure.append_s16_BE(fi3);
            structure.append_s16_BE(uTHD1);
            structure.append_s16_BE(uTHD2);
            structure.append_s16_BE(uTHD3);
            structure.append_s16_BE(iTHD1);
            structure.append_s16_BE(iTHD2);
            structure.append_s16_BE(iTHD3);
            structure.append_s16_BE(uTHDA1);
            structure.append_s16_BE(uTHDA2);
            structure.append_s16_BE(uTHDA3);
            structure.append_float_be(var1);
            structure.append_float_be(var2);
            structure.append_float_be(var3);
            structure.append_s16_BE(temperature);
            structure.append_s16_BE(frequency);
            // The two status bytes end the block at offsets 92 and 93.
            structure.append_u8(CFGChng);
            structure.append_u8(ErrStat);

            return structure;
        }
    }
}
