/*
 * Maps the device's 512-byte calibration table to properties. fromByteArray moves the read
 * position to a fixed offset for each group instead of reading front to back. The groups are the
 * device number, ten U/I calibration words, the calibration time, 128 harmonic words, the device
 * type, the hardware version, a 32-bit code and one further word. toByteArray writes the same
 * offsets into a table pre-filled with 0xFF, then runs genCrc. The two harmonic lists are created
 * lazily with 64 zeros, so both directions can index them without setup.
 */
using System;
using System.Collections.Generic;
using QUADETOR.Communication;
using QUADETOR.Types;
using DevExpress.Xpo;
using QUADETOR.Lib;

namespace QUADETOR.Structures.SMP
{
    [Serializable]
    [NonPersistent]
    public class SmpConstants : QuadetorStructure
    {
       /// <summary>
       /// Byte offsets into the table: type 0x14 to 0x15, hardware 0x16 to 0x17, number 0x18 to
       /// 0x19, ten calibration words 0x20 to 0x33, the code 0x34 to 0x37 followed by calHarmFi at
       /// 0x38 to 0x39, and calibration time 0x4C to 0x53. The harmonics run from 0xFE (254)
       /// through 509: 128 words of 2 bytes each, ending just before 510.
       /// </summary>
       private const int DEVICE_TYPE_ADR = 0x14;
       private const int DEVICE_HW_VERSION = 0x16;
       private const int DEVICE_NR_ADR = 0x18;
       private const int CAL_UI_ADR = 0x20;
       private const int CAL_HARM_ADR = 0xFE;
       private const int TABLE_CRC_ADR = 510;
       private const int CALIBR_TABLE_SIZE = 512;
       private const int SMP_PLUS_CODE = 0x34;
       private const int CAL_DATE_TIME = 0x4C;


        ushort _deviceNo;
        ushort _calU1;
        ushort _calU2;
        ushort _calU3;
        ushort _calUn;
        ushort _calI1;
        ushort _calI2;
        ushort _calI3;
        ushort _calIn;
        ushort _kAnal;
        ushort _qAnal;
        List<ushort> _calHarmU;
        List<ushort> _calHarmI;
        /// <summary>
        /// Raw milliseconds as stored in the table; CalibrationTime converts on every get and set.
        /// </summary>
        ulong _CalibrationTime;
        ushort _deviceType;
        ushort _hardwareVersion;
        uint _smpPlusCode;

        public ushort deviceNo
        {
            get { return _deviceNo; }
            set { _deviceNo = value; }
        }
        public ushort calU1
        {
            get { return _calU1; }
            set { _calU1 = value; }
        }
        public ushort calU2
        {
            get { return _calU2; }
            set { _calU2 = value; }
        }
        public ushort calU3
        {
            get { return _calU3; }
            set { _calU3 = value; }
        }
        public ushort calUn
        {
            get { return _calUn; }
            set { _calUn = value; }
        }
        public ushort calI1
        {
            get { return _calI1; }
            set { _calI1 = value; }
        }
        public ushort calI2
        {
            get { return _calI2; }
            set { _calI2 = value; }
        }
        public ushort calI3
        {
            get { return _calI3; }
            set { _calI3 = value; }
        }
        public ushort calIn
        {
            get { return _calIn; }
            set { _calIn = value; }
        }
        public ushort kAnal
        {
            get { return _kAnal; }
            set { _kAnal = value; }
        }
        public ushort qAnal
        {
            get { return _qAnal; }
            set { _qAnal = value; }
        }
        public List<ushort> calHarmU
        {
            get {
                // Built on first access with 64 zeros because fromByteArray and toByteArray index
                // [0] to [63] directly. A list of fewer than 64 entries assigned through the
                // setter makes those indexers throw.
                if (_calHarmU == null)
                {
                    _calHarmU = new List<ushort>(64);
                    for (int i = 0; i < 64; i++)
                    {
                        calHarmU.Add((ushort)0);
                    }
                }
                return _calHarmU; }
            set { _calHarmU = value; }
        }
        public List<ushort> calHarmI
        {
            get
            {
                if (_calHarmI == null)
                {
                    _calHarmI = new List<ushort>(64);
                    for (int i = 0; i < 64; i++)
                    {
                        calHarmI.Add((ushort)0);
                    }
                }
                return _calHarmI;
            }
            set { _calHarmI = value; }
        }
        public DateTime CalibrationTime {
            get { return QUADETORTime.milisecondsToTime(_CalibrationTime); }
            set { _CalibrationTime = QUADETORTime.timeToMiliseconds(value); }
        }

        /// <summary>
        /// Has no offset constant of its own; it is read and written straight after smpPlusCode, at
        /// 0x38.
        /// </summary>
        public ushort calHarmFi { get; set; }

        CIdentification _identifikation = new CIdentification((ushort)0, (ushort)0);
        public CIdentification identifikation {
            get { return _identifikation; }
            // Setting identifikation also copies its deviceType. Setting deviceType alone, as
            // fromByteArray does, leaves identifikation unchanged.
            set { _identifikation = value; deviceType = value.deviceType; }
        }
        public ushort deviceType {
            get { return _deviceType; }
            set { _deviceType = value; }
        }
        public ushort hardwareVersion
        {
            get { return _hardwareVersion; }
            set { _hardwareVersion = value; }
        }
        public uint smpPlusCode
        {
            get { return _smpPlusCode; }
            set { _smpPlusCode = value; }
        }

        public SmpConstants() {}
        public SmpConstants(ByteArray ba, Session session)
            : base(session)
        {
            fromByteArray(ba);
        }
        public SmpConstants(ByteArray ba)
        {
            fromByteArray(ba);
        }

        /// <summary>
        /// Nothing checks length or CRC here. Each group sets counter first, so the order of the
        /// groups does not matter, except that calHarmFi relies on directly following smpPlusCode.
        /// </summary>
        public override void fromByteArray(ByteArray ba)
        {
            ba.counter = DEVICE_NR_ADR;
            deviceNo = ba.read_u16_BE();
            ba.counter = CAL_UI_ADR;
            calU1 = ba.read_u16_BE();
            calU2 = ba.read_u16_BE();
            calU3 = ba.read_u16_BE();
            calUn = ba.read_u16_BE();
            calI1 = ba.read_u16_BE();
            calI2 = ba.read_u16_BE();
            calI3 = ba.read_u16_BE();
            calIn = ba.read_u16_BE();
            kAnal = ba.read_u16_BE();
            qAnal = ba.read_u16_BE();
            ba.counter = CAL_DATE_TIME;
            // Reads into the backing field, so the value stays in raw milliseconds until
            // CalibrationTime is read.
            _CalibrationTime = ba.read_u64_BE();
            ba.counter = CAL_HARM_ADR;
            // 64 voltage words are followed immediately by 64 current words, 256 bytes in total
            // starting at 0xFE.
            for (int i = 0; i < 64; i++)//EN: Harmonics Calibration   HR: Harmonijske vrijednosti kalibracije
            {
                calHarmU[i] = ba.read_u16_BE();
            }
            for (int i = 0; i < 64; i++)
            {
                calHarmI[i] = ba.read_u16_BE();
            }
            ba.counter = DEVICE_TYPE_ADR;
            deviceType=ba.read_u16_BE();
            ba.counter = DEVICE_HW_VERSION;
            hardwareVersion = ba.read_u16_BE();
            ba.counter = SMP_PLUS_CODE;
            smpPlusCode =  ba.read_u32_BE();
            // Continues from 0x38, where reading smpPlusCode left the counter.
            calHarmFi = ba.read_u16_BE();
        }

        public override ByteArray toByteArray()
        {
            ByteArray ba = new ByteArray(CALIBR_TABLE_SIZE);
            ba.counter = 0;
            // Fills the whole table with 0xFF first, so bytes that no field covers, such as 0x00
            // to 0x13 and 0x54 to 0xFD, come out as 0xFF.
            for (ushort i = 0; i < ba.bytes.Length; i++) ba.append_u8(i, 0xFF);
            ba.counter = DEVICE_NR_ADR;
            ba.append_u16_BE(deviceNo);
            ba.counter = CAL_UI_ADR;
            ba.append_u16_BE(calU1);
            ba.append_u16_BE(calU2);
            ba.append_u16_BE(calU3);
            ba.append_u16_BE(calUn);
            ba.append_u16_BE(calI1);
            ba.append_u16_BE(calI2);
            ba.append_u16_BE(calI3);
            ba.append_u16_BE(calIn);
            ba.append_u16_BE(kAnal);
            ba.append_u16_BE(qAnal);
            ba.counter = CAL_DATE_TIME;
            ba.append_u64_BE(_CalibrationTime);
            ba.counter = CAL_HARM_ADR;
            for (int i = 0; i < 64; i++)//HR: Harmonijske vrijednosti kalibracije
            {
                ba.append_u16_BE(calHarmU[i]);
            }
            for (int i = 0; i < 64; i++)
            {
                ba.append_u16_BE(calHarmI[i]);
            }
            ba.counter = DEVICE_TYPE_ADR;
            ba.append_u16_BE(deviceType);
            ba.counter = DEVICE_HW_VERSION;
            ba.append_u16_BE(hardwareVersion);
            ba.counter = SMP_PLUS_CODE;
            ba.append_u32_BE(smpPlusCode);
            ba.append_u16_BE(calHarmFi);
            // The CRC is generated last, after every field has been written.
            ba.genCrc();
            return ba;
        }
    }
}
