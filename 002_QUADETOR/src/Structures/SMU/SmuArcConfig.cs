/*
 * Decodes and encodes a 20-byte archive configuration block with this layout: a big-endian 16-bit
 * record interval, nine one-byte settings, one skipped byte, four more one-byte settings and a
 * 4-byte packed start time (2 + 9 + 1 + 4 + 4 = 20). fromByteArray and toByteArray walk the same
 * offsets, so a field added to one must go into the other at the same position. Each property
 * setter passes its own name to the base class's SetPropertyValue. SmuStatus builds one of these
 * from the last 20 bytes of its status block.
 */
using QUADETOR.Types;

namespace QUADETOR.Structures.SMU
{
    /// <summary>
    /// Структура хранит конфигурацию архивных документов
    /// </summary>
    public class SmuArcConfig : QuadetorStructure
    {
        #region поля
        private byte _uLN;
        private byte _uLL;
        private byte _iL;
        private byte _uTHD;
        private byte _iTHD;
        private byte _cos_FI;
        private byte _pwr;
        private byte _var;
        private byte _VA;
        private byte _Freq_Temp;
        private byte _harm;
        private byte _harm_degree;
        private byte _RecordMode;
        /// <summary>
        /// Comes from the final 4 bytes, offsets 16 to 19.
        /// </summary>
        private System.DateTime _StartRecTime;
        /// <summary>
        /// Stored as int but carried as 16 bits: fromByteArray reads an unsigned 16-bit value and
        /// toByteArray casts to ushort, so only 0..65535 round-trips.
        /// </summary>
        private int _RecInterval;
        #endregion

        /// <summary>
        /// The only constructor, so every instance starts from a complete 20-byte block.
        /// </summary>
        public SmuArcConfig(ByteArray structure)
        {
            fromByteArray(structure);
        }

        public override void fromByteArray(ByteArray structure)
        {
            // The expected length, 20, is also exactly the number of bytes the reads below
            // consume.
            ByteArray.checkNullAndLength(structure, "SmuArcConfig", 20);
            // Offsets below count from the start of the block, wherever the counter was left.
            structure.counter = 0;
            this.RecInterval = structure.read_u16_BE();
            this.uLN = structure.read_u8();
            this.uLL = structure.read_u8();
            this.iL = structure.read_u8();
            this.uTHD = structure.read_u8();
            this.iTHD = structure.read_u8();
            this.cos_FI = structure.read_u8();
            this.pwr = structure.read_u8();
            this.var = structure.read_u8();
            this.VA = structure.read_u8();
            structure.counter++; //если этого нету , то начитыватся 'рез'
            // Because offset 11 is skipped, Freq_Temp comes from offset 12, harm from 13,
            // harm_degree from 14 and RecordMode from 15.
            this.Freq_Temp = structure.read_u8();
            this.harm = structure.read_u8();
            this.harm_degree = structure.read_u8();
            this.RecordMode = structure.read_u8();
            //массив ненужных байт заменяем на вычисление startTime
            this.StartRecTime = QUADETORTime.packedTimeToDateTime(structure.read_ByteArray(4).bytes, 0x00);
        }

        public byte uLN
        {
            get { return _uLN; }
            set { SetPropertyValue<byte>("uLN", ref _uLN, value); }
        }
        public byte uLL
        {
            get { return _uLL; }
            set { SetPropertyValue<byte>("uLL", ref _uLL, value); }
        }
        public byte iL
        {
            get { return _iL; }
            set { SetPropertyValue<byte>("iL", ref _iL, value); }
        }
        public byte uTHD
        {
            get { return _uTHD; }
            set { SetPropertyValue<byte>("uTHD", ref _uTHD, value); }
        }
        public byte iTHD
        {
            get { return _iTHD; }
            set { SetPropertyValue<byte>("iTHD", ref _iTHD, value); }
        }
        public byte cos_FI
        {
            get { return _cos_FI; }
            set { SetPropertyValue<byte>("cos_FI", ref _cos_FI, value); }
        }
        public byte pwr
        {
            get { return _pwr; }
            set { SetPropertyValue<byte>("pwr", ref _pwr, value); }
        }
        public byte var
        {
            get { return _var; }
            set { SetPropertyValue<byte>("var", ref _var, value); }
        }
        public byte VA
        {
            get { return _VA; }
            set { SetPropertyValue<byte>("VA", ref _VA, value); }
        }
        public byte Freq_Temp
        {
            get { return _Freq_Temp; }
            set { SetPropertyValue<byte>("Freq_Temp", ref _Freq_Temp, value); }
        }
        public byte harm
        {
            get { return _harm; }
            set { SetPropertyValue<byte>("harm", ref _harm, value); }
        }
        public byte harm_degree
        {
            get { return _harm_degree; }
            set { SetPropertyValue<byte>("harm_degree", ref _harm_degree, value); }
        }
        public byte RecordMode
        {
            get { return _RecordMode; }
            set { SetPropertyValue<byte>("RecordMode", ref _RecordMode, value); }
        }
        public System.DateTime StartRecTime
        {
            get { return _StartRecTime; }
            set { SetPropertyValue<System.DateTime>("StartRecTime", ref _StartRecTime, value); }
        }
        public int RecInterval
        {
            get { return _RecInterval; }
            set { SetPropertyValue<int>("RecInterval", ref _RecInterval, value); }
        }

        public override ByteArray toByteArray()
        {
            // Sized to the same 20 bytes that fromByteArray requires.
            ByteArray arc_conf = new ByteArray(20);
            arc_conf.counter = 0;
            arc_conf.append_u16_BE((ushort)this.RecInterval);
            arc_conf.append_u8(this.uLN);
            arc_conf.append_u8(this.uLL);
            arc_conf.append_u8(this.iL);
            arc_conf.append_u8(this.uTHD);
            arc_conf.append_u8(this.iTHD);
            arc_conf.append_u8(this.cos_FI);
            arc_conf.append_u8(this.pwr);
            arc_conf.append_u8(this.var);
            arc_conf.append_u8(this.VA);
            // Steps over offset 11 without writing it, mirroring the byte fromByteArray skips.
            arc_conf.counter++;
            arc_conf.append_u8(this.Freq_Temp);
            arc_conf.append_u8(this.harm);
            arc_conf.append_u8(this.harm_degree);
            arc_conf.append_u8(this.RecordMode);
            // No extra byte follows the 4 time bytes in this block, whereas SmuStatus reads one
            // after each packed time and passes it to the conversion. Here fromByteArray passes a
            // constant 0x00 in that place instead.
            arc_conf.append_ByteArray(QUADETORTime.dateTimeToPackedTime(this.StartRecTime, false));

            return arc_conf;
        }
    }

}
