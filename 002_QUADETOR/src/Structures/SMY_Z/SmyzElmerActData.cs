/*
 * Decodes a fixed 94-byte energy record into non-persistent fields and writes it back in the same
 * layout. fromByteArray keeps the first 48 bytes raw, converts five six-byte time stamps through
 * QUADETORTime and reads four 32-bit power values. GetElmerValue later extracts one big-endian
 * counter from the raw bytes by tariff and value index. toByteArray appends the same pieces in the
 * same order.
 */
using System;
using QUADETOR.Communication;
using System.Xml.Serialization;
using QUADETOR.Types;
using DevExpress.Xpo;

namespace QUADETOR.Structures.SMY_Z
{
    /// <summary>
    /// !!! To niezapisywany w bazie obiekt służący do odczytu energii QH !!!
    /// 
    /// USTAWIENIA
    /// Bajt [ 0-47]:   Energia QH do kompletu
    /// Bajt [48-53]:   Czas kasowania licznika
    /// Bajt [54-69]:   Moc maksymalna    
    /// Bajt [70-93]:   Czas mocy maksymalnej   
    /// </summary>
    [NonPersistent]
    public class SmyzElmerActData : QuadetorStructure
    {
        private byte[] _elmerEnergy;
        private DateTime _ElmerClearTime;
        private Int32 _QHMaxPwr1;
        private Int32 _QHMaxPwr2;
        private Int32 _QHMaxPwr3;
        private Int32 _QHMaxPwr4;
        private DateTime _QHMaxPwrTime1;
        private DateTime _QHMaxPwrTime2;
        private DateTime _QHMaxPwrTime3;
        private DateTime _QHMaxPwrTime4;


        /// <summary>
        /// Leaves every field at its default, so _elmerEnergy stays null until fromByteArray or the
        /// setter assigns it.
        /// </summary>
        public SmyzElmerActData(Session session) : base(session) { }

        public SmyzElmerActData(ByteArray structure)
        {
            fromByteArray(structure);
        }

        public SmyzElmerActData(ByteArray structure, Session session)
            : base(session)
        {
            fromByteArray(structure);
        }

        public override void fromByteArray(ByteArray structure)
        {
            ByteArray.checkNullAndLength(structure, "SmyzElmerData", 94);
            // Resetting counter makes decoding start at byte 0 even if the buffer was read before.
            structure.counter = 0;

            _elmerEnergy = new byte[4 * 4 * 3];
            // The 48 bytes (3 tariffs × 4 values × 4 bytes) are kept as read and decoded only on
            // demand by GetElmerValue.
            _elmerEnergy = structure.read_ByteArray(48).bytes;                                                               // BYTE 0-47
            _ElmerClearTime = QUADETORTime.SMYZtimeToDateTime(structure.read_ByteArray(6).bytes);                                          // BYTE 48-53
            // read_u32 is used here, while GetElmerValue assembles big-endian bytes by hand. The
            // (int) cast turns values above Int32.MaxValue negative, and the (uint) cast in
            // toByteArray restores the bits.
            _QHMaxPwr1 = (int)structure.read_u32();                                                                     // BYTE 54-57
            _QHMaxPwr2 = (int)structure.read_u32();                                                                     // BYTE 58-61
            _QHMaxPwr3 = (int)structure.read_u32();                                                                     // BYTE 62-65
            _QHMaxPwr4 = (int)structure.read_u32();                                                                     // BYTE 66-69
            _QHMaxPwrTime1 = QUADETORTime.SMYZtimeToDateTime(structure.read_ByteArray(6).bytes);                                           // BYTE 70-75
            _QHMaxPwrTime2 = QUADETORTime.SMYZtimeToDateTime(structure.read_ByteArray(6).bytes); 
            _QHMaxPwrTime3 = QUADETORTime.SMYZtimeToDateTime(structure.read_ByteArray(6).bytes); 
            _QHMaxPwrTime4 = QUADETORTime.SMYZtimeToDateTime(structure.read_ByteArray(6).bytes); 

        }
        /// <summary>
        /// The offset is (Tariff*4 + value)*4, so Tariff 0..2 and value 0..3 stay inside the 48
        /// bytes. For Tariff 1 and value 2, tmp is 24, and bytes 24..27 holding 00 00 01 02 give
        /// 258. Tariff 3 reaches index 48 and throws IndexOutOfRangeException. Calling this before
        /// any decode throws NullReferenceException, because _elmerEnergy is then null.
        /// </summary>
        public ulong GetElmerValue(int Tariff, int value)
        {
            int tmp = (Tariff * 4 + value) * 4;
            ulong result = ((ulong)_elmerEnergy[tmp] << 24) + ((ulong)_elmerEnergy[tmp + 1] << 16) + ((ulong)_elmerEnergy[tmp + 2] << 8) + (ulong)_elmerEnergy[tmp + 3];
            return result;
        }

        #region Properties
        /// <summary>
        /// 0x64   (BYTE 0-47) - ELM_ENERGY3
        /// </summary>
        public byte[] elmerEnergy
        {
            // The setter accepts any length; toByteArray resizes the array to 48 bytes.
            get { return _elmerEnergy; }
            set { _elmerEnergy = value; }
        }
        /// <summary>
        /// 0x64   (BYTE 48-53) - ELM_CLEAR_TIME
        /// </summary>
        [QuantityDescript("Clear time", "s", "time")]
        public DateTime ElmerClearTime
        {
            get { return _ElmerClearTime; }
            set { _ElmerClearTime = value; }
        }
        /// <summary>
        /// 0x7A   (BYTE 54-57)
        /// </summary>
        public Int32 QHMaxPwr1
        {
            get { return _QHMaxPwr1; }
            set { _QHMaxPwr1 = value; }
        }
        /// <summary>
        /// 0x7A   (BYTE 58-61)
        /// </summary>
        public Int32 QHMaxPwr2
        {
            get { return _QHMaxPwr2; }
            set { _QHMaxPwr2 = value; }
        }
        /// <summary>
        /// 0x7A   (BYTE 62-65)
        /// </summary>
        public Int32 QHMaxPwr3
        {
            get { return _QHMaxPwr3; }
            set { _QHMaxPwr3 = value; }
        }
        /// <summary>
        /// 0x7A   (BYTE 66-69)
        /// </summary>
        public Int32 QHMaxPwr4
        {
            get { return _QHMaxPwr4; }
            set { _QHMaxPwr4 = value; }
        }
        /// <summary>
        /// 0x7B   (BYTE 70-75)
        /// </summary>
        [QuantityDescript("time", "s", "Max power", "P1")]
        public DateTime QHMaxPwrTime1
        {
            get { return _QHMaxPwrTime1; }
            set { _QHMaxPwrTime1 = value; }
        }
        /// <summary>
        /// 0x7B   (BYTE 76-81)
        /// </summary>
        [QuantityDescript("time", "s", "Max power", "P2")]
        public DateTime QHMaxPwrTime2
        {
            get { return _QHMaxPwrTime2; }
            set { _QHMaxPwrTime2 = value; }
        }
        /// <summary>
        /// 0x7B   (BYTE 82-87)
        /// </summary>
        [QuantityDescript("time", "s", "Max power", "P3")]
        public DateTime QHMaxPwrTime3
        {
            get { return _QHMaxPwrTime3; }
            set { _QHMaxPwrTime3 = value; }
        }
        /// <summary>
        /// 0x7B   (BYTE 88-93)
        /// </summary>
        [QuantityDescript("time", "s", "Max power", "3P")]
        public DateTime QHMaxPwrTime4
        {
            get { return _QHMaxPwrTime4; }
            set { _QHMaxPwrTime4 = value; }
        }
        #endregion

        public override ByteArray toByteArray()
        {
            ByteArray structure = new ByteArray(94);

            // Array.Resize forces exactly 48 bytes: longer arrays are truncated, shorter ones are
            // zero-padded and null becomes a zeroed array, which keeps the 94-byte layout. The
            // field itself is replaced, so the caller-visible array changes.
            Array.Resize(ref _elmerEnergy, 4 * 4 * 3);
            structure.append_ByteArray(this.elmerEnergy);
            // Each DateTime goes back through dateTimeToSMYZtime, the counterpart of
            // SMYZtimeToDateTime used when decoding.
            structure.append_ByteArray(QUADETORTime.dateTimeToSMYZtime(this.ElmerClearTime));
            // Casting to uint keeps the bit pattern, so a negative power is written as its
            // two's-complement u32.
            structure.append_u32((uint)this.QHMaxPwr1);
            structure.append_u32((uint)this.QHMaxPwr2);
            structure.append_u32((uint)this.QHMaxPwr3);
            structure.append_u32((uint)this.QHMaxPwr4);
            structure.append_ByteArray(QUADETORTime.dateTimeToSMYZtime(this.QHMaxPwrTime1));
            structure.append_ByteArray(QUADETORTime.dateTimeToSMYZtime(this.QHMaxPwrTime2));
            structure.append_ByteArray(QUADETORTime.dateTimeToSMYZtime(this.QHMaxPwrTime3));
            structure.append_ByteArray(QUADETORTime.dateTimeToSMYZtime(this.QHMaxPwrTime4));

            return structure;
        }
    }
}
