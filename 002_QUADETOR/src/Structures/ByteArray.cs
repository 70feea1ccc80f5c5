/*
 * Holds a byte buffer and reads or writes fixed-size integers, floats, timestamps and sub-arrays
 * in it, either at an explicit offset or at a shared cursor (counter) that the parameterless
 * overloads advance. Big-endian (_BE) and little-endian variants exist for most widths, plus a
 * word-swapped float order described as Modbus. A frame can be built by allocating a buffer,
 * appending fields, then calling genCrc or genSum to fill the trailing check bytes; a received
 * frame is validated with checkCrc or checkSum and its payload cut out by the getMessageBody
 * methods. One cursor serves both reading and writing, so a caller that writes and then reads the
 * same object must reset counter in between. The read and write methods do no bounds checks of
 * their own; a bad offset surfaces as an exception from the array access.
 */
using System;
using QUADETOR.Types;
using QUADETOR.Communication;
using log4net;

namespace QUADETOR.Structures
{
    /// <summary>
    /// Subclasses such as Message use the protected _bytes directly; ByteArray itself gives the
    /// bytes no meaning beyond the check-byte positions used by the CRC and sum helpers.
    /// </summary>
    public class ByteArray
    {
        #region VARIABLES

        /// <summary>
        /// Backing buffer; the parameterless constructor leaves it null until a subclass assigns
        /// it, and until then every member that touches it throws NullReferenceException.
        /// </summary>
        protected byte[] _bytes;
        /// <summary>
        /// Shared read/write cursor; as a ushort it can address offsets up to 65535.
        /// </summary>
        private ushort _counter = 0;
        protected static readonly ILog Log = LogManager.GetLogger(typeof(ByteArray));

        #endregion

        #region INICIALIZATION

        /// <summary>
        /// Concatenates the two buffers into a new ByteArray; neither operand is modified and the
        /// result's cursor starts at 0 whatever the operands' counters were. Example: {01 02} +
        /// {03} gives {01 02 03}.
        /// </summary>
        public static ByteArray operator +(ByteArray ba1, ByteArray ba2)
        {
            byte[] b1 = ba1.bytes;
            byte[] b2 = ba2.bytes;

            byte[] nb = new byte[b1.Length + b2.Length];
            Array.Copy(b1, 0, nb, 0, b1.Length);
            Array.Copy(b2, 0, nb, b1.Length, b2.Length);
            return new ByteArray(nb);
        }

        public byte[] bytes
        {
            get { return _bytes; }
        }

        public ByteArray()
        {
        }

        public ByteArray(byte[] bytes)
        {
            // Keeps the caller's array itself, not a copy, so writes through this object are
            // visible to the caller and the other way round.
            this._bytes = bytes;
        }

        /// <summary>
        /// Copies the half-open range [start, stop); e.g. start 2 and stop 5 copy bytes 2, 3 and 4.
        /// If stop is below start, the negative size makes the allocation throw.
        /// </summary>
        public ByteArray(byte[] bytes, ushort start, ushort stop)
        {
            this._bytes = new byte[stop - start];
            for (int i = 0; i < (stop - start); i++)
            {
                this._bytes[i] = bytes[start + i];
            }
        }

		/// <summary>
		/// Same half-open copy as the ushort overload, for offsets beyond the ushort range, done
		/// with Array.Copy.
		/// </summary>
		public ByteArray(byte[] bytes, long start, long stop) {
			this._bytes = new byte[stop - start];
			Array.Copy(bytes, start, _bytes, 0, stop - start);
		}

        /// <summary>
        /// Zero-filled buffer of the given size, ready for the append methods to fill from cursor
        /// 0.
        /// </summary>
        public ByteArray(ushort length)
        {
            _bytes = new byte[length];
        }

        #endregion

        #region GETTER AND SETTER

        /// <summary>
        /// Lets callers rewind or position the cursor, for example back to 0 between writing a
        /// frame and reading it.
        /// </summary>
        public ushort counter
        {
          get { return _counter; }
          set   { _counter=value; }
        }

        #endregion

        #region FNCTIONS

        /// <summary>
        /// Kontroluje 'NULL' a velikost byte[] pole 'structure' ve struktuře 'structureName'
        /// </summary>
        /// <param name="structure"></param>
        /// <param name="structureName"></param>
        /// <param name="length"></param>
        public static void checkNullAndLength(ByteArray structure, String structureName, params int[] length)
        {
            // A null wrapper or null buffer always fails. With no lengths passed only this null
            // check applies; otherwise the buffer length must equal one of the listed values, e.g.
            // lengths 8 and 12 accept an 8- or 12-byte buffer and reject a 10-byte one.
            if (structure == null || structure.bytes == null)
            {
                throw new InvalidStructureException(structureName, structure);
            }
            if (length!=null && length.Length > 0)
            {
                bool isValid = false;
                for (int i = 0; i < length.Length; i++)
                {
                    if (structure.bytes.Length == length[i])
                    {
                        isValid = true;
                        break;
                    }
                }
                if (isValid == false)
                {
                    throw new InvalidStructureException(structureName, structure);
                }
            }
        }

        /// <summary>
        /// Kontroluje 'NULL' a velikost byte[] pole 'structure' ve struktuře 'structureName'
        /// </summary>
        /// <param name="structure"></param>
        /// <param name="structureName"></param>
        /// <param name="length"></param>
        public static void checkNullAndLength(ByteArray structure, String structureName, int length)
        {
            // A call with exactly one int binds to this overload rather than the params one, since
            // C# prefers the non-expanded form; both give the same result for a single length.
            if (structure == null || structure.bytes == null || structure.bytes.Length != length)
            {
                throw new InvalidStructureException(structureName, structure);
            }
        }

        #endregion

        #region CRC, SUM FUNCTIONS

        /// <summary>
        /// Computes a CRC-16 over [start, stop) with start value 0xFFFF and the reflected
        /// polynomial 0xA001, shifting right and XORing the polynomial whenever the bit shifted out
        /// is 1; these are the parameters of the CRC-16 used by Modbus. The buffer is not changed.
        /// </summary>
        public ushort calcCrc(ushort start, ushort stop)
        {
            // stop is exclusive; equal start and stop leave the result at 0xFFFF.
            ushort length = (ushort)(stop - start);
            ulong remainder = 0xFFFF;
            ulong core = 0xA001;

            for (int byteNum = 0; byteNum < length; byteNum++)
            {
                remainder = remainder ^ (ushort)(_bytes[start + byteNum]);
                for (int i = 0; i < 8; i++)
                {
                    // remainder % 2 is the low bit, the one about to be shifted out.
                    ulong test_bit = remainder % 2;
                    remainder = remainder >> 1;
                    if (test_bit == 1)
                    {
                        remainder = remainder ^ core;
                    }
                }
            }
            return (ushort)remainder;
        }

        /// <summary>
        /// Stores the one-byte sum of [start, stop) at index stop, right after the summed range.
        /// </summary>
        public void genSum(ushort start, ushort stop)
        {
            _bytes[stop] = calcSum(start, stop);
        }
        /// <summary>
        /// Sums every byte but the last and writes the result into the last one; e.g. {01 02 03 00}
        /// becomes {01 02 03 06}.
        /// </summary>
        public void genSum()
        {
            _bytes[_bytes.Length - 1] = calcSum(0, (ushort)(bytes.Length - 1));
        }

        /// <summary>
        /// Writes the CRC of [start, stop) into stop and stop+1, high byte first, the order
        /// checkCrc reads back.
        /// </summary>
        public void genCrc(ushort start, ushort stop)
        {
            ushort crc = calcCrc(start, stop);
            _bytes[stop] = (byte)(crc >> 8);
            _bytes[stop + 1] = (byte)(crc);
        }
        /// <summary>
        /// Uses the last two bytes as the CRC slot: the CRC of everything before them is written
        /// there big-endian, e.g. in a 10-byte buffer bytes 0 to 7 are covered and 8 to 9 receive
        /// it. The cursor is not moved.
        /// </summary>
        public void genCrc()
        {
            append_u16_BE((ushort)(_bytes.Length-2),calcCrc(0,(ushort)(_bytes.Length - 2)));
        }
        /// <summary>
        /// Same computation and byte order as genCrc().
        /// </summary>
        public void genCrc_BE() {
			append_u16_BE((ushort)(_bytes.Length - 2), calcCrc(0, (ushort)(_bytes.Length - 2)));
		}

        /// <summary>
        /// Adds the bytes of [start, stop) in a byte accumulator, so the result is the sum modulo
        /// 256; e.g. F0 and 20 give 10.
        /// </summary>
        public byte calcSum(ushort start, ushort stop)
        {
            ushort length = (ushort)(stop - start);
            byte sum = 0;
            for (int byteNum = 0; byteNum < length; byteNum++)
            {
                sum += (_bytes[start + byteNum]);
            }
            return sum;
        }

        /// <summary>
        /// True when the CRC of [start, stop) equals the big-endian value at stop and stop+1, the
        /// layout genCrc(start, stop) produces.
        /// </summary>
        public bool checkCrc(ushort start, ushort stop)
        {
            return (calcCrc(start, stop) == read_u16_BE(stop));
        }

        //QUADETOR-SHORT
        public bool checkCrc()
        {
            // Treats the final two bytes as the CRC of all preceding bytes, so the buffer needs at
            // least two bytes.
            return checkCrc(0, (ushort)(_bytes.Length - 2));
        }

        public bool checkSum(ushort start, ushort stop)
        {
            // Compares with the byte stored at stop, matching genSum(start, stop).
            return (calcSum(start, stop) == _bytes[stop]);
        }

        //QUADETOR-SHORT
        public bool checkSum()
        {
            // Treats the last byte as the sum of all the others.
            return checkSum(0, (ushort)(_bytes.Length - 1));
        }

        #endregion

        #region APPEND FUNCTIONS

        /// <summary>
        /// Offset overloads write at the given index and leave counter alone; cursor overloads such
        /// as the next one write at counter and advance it by the field size.
        /// </summary>
        public void append_u8(ushort where, byte what)
        {
            _bytes[where] = what;
        }

        public void append_u8(byte what)
        {
            _bytes[_counter] = what;
            _counter++;
        }

        /// <summary>
        /// The byte cast keeps the two's-complement bits, so -1 is stored as FF.
        /// </summary>
        public void append_s8(ushort where, sbyte what)
        {
            _bytes[where] = (byte)(what);
        }

        public void append_s8(sbyte what)
        {
            _bytes[_counter] = (byte)(what);
            _counter++;
        }

        /// <summary>
        /// Most significant byte first: 0x0102030405060708 is stored as 01 02 03 04 05 06 07 08.
        /// </summary>
        public void append_u64_BE(ushort where, ulong what)
        {
            _bytes[where] = (byte)(what >> 56);
            _bytes[where + 1] = (byte)(what >> 48);
            _bytes[where + 2] = (byte)(what >> 40);
            _bytes[where + 3] = (byte)(what >> 32);
            _bytes[where + 4] = (byte)(what >> 24);
            _bytes[where + 5] = (byte)(what >> 16);
            _bytes[where + 6] = (byte)(what >> 8);
            _bytes[where + 7] = (byte)(what);
        }

        public void append_u64_BE(ulong what)
        {
            _bytes[_counter] = (byte)(what >> 56);
            _bytes[_counter+1] = (byte)(what >> 48);
            _bytes[_counter+2] = (byte)(what >> 40);
            _bytes[_counter+3] = (byte)(what >> 32);
            _bytes[_counter+4] = (byte)(what >> 24);
            _bytes[_counter+5] = (byte)(what >> 16);
            _bytes[_counter+6] = (byte)(what >> 8);
            _bytes[_counter + 7] = (byte)(what);
            _counter += 8;
        }

        /// <summary>
        /// append_u64_BE(where, ...) leaves the cursor alone, so this method advances it by the 8
        /// bytes itself. The stored value is whatever QUADETORTime.timeToMiliseconds returns,
        /// written big-endian.
        /// </summary>
        public void append_DateTime_BE(DateTime what)
        {
            append_u64_BE(_counter, QUADETORTime.timeToMiliseconds(what));
            _counter += 8;
        }

        public void append_DateTime_BE(ushort where, DateTime what)
        {
            append_u64_BE(where, QUADETORTime.timeToMiliseconds(what));
        }

        /// <summary>
        /// Least significant byte first: 0x0102030405060708 is stored as 08 07 06 05 04 03 02 01.
        /// </summary>
        public void append_u64(ushort where, ulong what)
        {
            _bytes[where] = (byte)(what);
            _bytes[where + 1] = (byte)(what >> 8);
            _bytes[where + 2] = (byte)(what >> 16);
            _bytes[where + 3] = (byte)(what >> 24);
            _bytes[where + 4] = (byte)(what >> 32);
            _bytes[where + 5] = (byte)(what >> 40);
            _bytes[where + 6] = (byte)(what >> 48);
            _bytes[where + 7] = (byte)(what >> 56);
        }

        public void append_u64(ulong what)
        {
            _bytes[_counter] = (byte)(what);
            _bytes[_counter + 1] = (byte)(what >> 8);
            _bytes[_counter + 2] = (byte)(what >> 16);
            _bytes[_counter + 3] = (byte)(what >> 24);
            _bytes[_counter + 4] = (byte)(what >> 32);
            _bytes[_counter + 5] = (byte)(what >> 40);
            _bytes[_counter + 6] = (byte)(what >> 48);
            _bytes[_counter + 7] = (byte)(what >> 56);
            _counter += 8;
        }

        /// <summary>
        /// Big-endian: 0x11223344 becomes 11 22 33 44.
        /// </summary>
        public void append_u32_BE(ushort where, uint what)
        {
            _bytes[where] = (byte)(what >> 24);
            _bytes[where + 1] = (byte)(what >> 16);
            _bytes[where + 2] = (byte)(what >> 8);
            _bytes[where + 3] = (byte)(what);
        }

        public void append_u32_BE(uint what)
        {
            _bytes[_counter] = (byte)(what >> 24);
            _bytes[_counter + 1] = (byte)(what >> 16);
            _bytes[_counter + 2] = (byte)(what >> 8);
            _bytes[_counter+3] = (byte)(what);
            _counter += 4;
        }

        /// <summary>
        /// Shifting the signed value right fills with sign bits, but each byte cast keeps only the
        /// low eight bits, so the bytes match the unsigned encoding; -2 becomes FF FF FF FE.
        /// </summary>
        public void append_s32_BE(int what)
        {
            _bytes[_counter] = (byte)(what >> 24);
            _bytes[_counter + 1] = (byte)(what >> 16);
            _bytes[_counter + 2] = (byte)(what >> 8);
            _bytes[_counter + 3] = (byte)(what);
            _counter += 4;
        }

        /// <summary>
        /// Little-endian: 0x11223344 becomes 44 33 22 11.
        /// </summary>
        public void append_u32(ushort where, uint what)
        {
            _bytes[where] = (byte)(what);
            _bytes[where + 1] = (byte)(what >> 8);
            _bytes[where + 2] = (byte)(what >> 16);
            _bytes[where + 3] = (byte)(what >> 24);
        }

        public void append_u32(uint what)
        {
            _bytes[_counter] = (byte)(what);
            _bytes[_counter + 1] = (byte)(what >> 8);
            _bytes[_counter + 2] = (byte)(what >> 16);
            _bytes[_counter + 3] = (byte)(what >> 24);
            _counter += 4;
        }

        public void append_u16_BE(ushort where, ushort what)
        {
            _bytes[where] = (byte)(what >> 8);
            _bytes[where + 1] = (byte)(what);
        }

        public void append_u16_BE(ushort what)
        {
            _bytes[_counter] = (byte)(what >> 8);
            _bytes[_counter + 1] = (byte)(what);
            _counter += 2;
        }

        /// <summary>
        /// The cast to ushort happens before the shift, so the high byte comes from the 16-bit
        /// pattern; -2 is written as FF FE, the same bytes append_s16_BE gives.
        /// </summary>
        public void append_u16_BE(short what)
        {
            _bytes[_counter] = (byte)((ushort)what >> 8);
            _bytes[_counter + 1] = (byte)((ushort)what);
            _counter += 2;
        }

        public void append_s16_BE(short what)
        {
            _bytes[_counter] = (byte)(what >> 8);
            _bytes[_counter + 1] = (byte)(what);
            _counter += 2;
        }

        /// <summary>
        /// Low byte at where, high byte at where+1; 0x1234 becomes 34 12.
        /// </summary>
        public void append_u16(ushort where, ushort what)
        {
            _bytes[where + 1] = (byte)(what >> 8);
            _bytes[where] = (byte)(what);
        }

        public void append_u16(ushort what)
        {
            _bytes[_counter + 1] = (byte)(what >> 8);
            _bytes[_counter] = (byte)(what);
            _counter += 2;
        }

        /// <summary>
        /// Each half is assembled in an int, which goes negative when its top byte is 80 or more.
        /// low_x is cast to uint so it is not sign-extended into the upper 32 bits, and any sign
        /// extension of high_x is shifted out by the &lt;&lt; 32. Example: 00 00 00 01 80 00 00 00
        /// gives 0x0000000180000000.
        /// </summary>
        public ulong read_u64_BE(ushort where)
        {
            int high_x = _bytes[where] << 24 | _bytes[where + 1] << 16 | _bytes[where + 2] << 8 | _bytes[where + 3];
            int low_x = _bytes[where + 4] << 24 | _bytes[where + 5] << 16 | _bytes[where + 6] << 8 | _bytes[where + 7];
            return (uint)low_x | ((ulong)high_x << 32);
        }

        /// <summary>
        /// Same assembly as the offset overload, reading at counter and then advancing it by 8.
        /// </summary>
        public ulong read_u64_BE()
        {
            int high_x = _bytes[_counter] << 24 | _bytes[_counter + 1] << 16 | _bytes[_counter + 2] << 8 | _bytes[_counter + 3];
            int low_x = _bytes[_counter + 4] << 24 | _bytes[_counter + 5] << 16 | _bytes[_counter + 6] << 8 | _bytes[_counter + 7];
            ulong value = (uint)low_x | ((ulong)high_x << 32);
            _counter += 8;
            return value;
        }

		/// <summary>
		/// Reads a big-endian u64 and passes it to QUADETORTime.milisecondsToTime, the counterpart
		/// of append_DateTime_BE.
		/// </summary>
		public DateTime read_DateTime_BE(ushort where) {
			return QUADETORTime.milisecondsToTime(read_u64_BE(where));
		}

		public DateTime read_DateTime_BE() {
			return QUADETORTime.milisecondsToTime(read_u64_BE());
		}

        /// <summary>
        /// Little-endian: the byte at where is the least significant, mirroring append_u64.
        /// </summary>
        public ulong read_u64(ushort where)
        {
            ulong value = ((ulong)_bytes[where + 7] << 56) | ((ulong)_bytes[where + 6] << 48) | ((ulong)_bytes[where + 5] << 40) | ((ulong)_bytes[where + 4] << 32) | ((ulong)_bytes[where + 3] << 24) | ((ulong)_bytes[where + 2] << 16) | ((ulong)_bytes[where + 1] << 8) | _bytes[where];
            return value;
        }

        public ulong read_u64()
        {
            ulong value = ((ulong)_bytes[_counter + 7] << 56) | ((ulong)_bytes[_counter + 6] << 48) | ((ulong)_bytes[_counter + 5] << 40) | ((ulong)_bytes[_counter + 4] << 32) | ((ulong)_bytes[_counter + 3] << 24) | ((ulong)_bytes[_counter + 2] << 16) | ((ulong)_bytes[_counter + 1] << 8) | _bytes[_counter];
            _counter += 8;
            return value;
        }

        public uint read_u32_BE(ushort where)
        {
            return (uint)_bytes[where] << 24 | (uint)_bytes[where + 1] << 16 | (uint)_bytes[where + 2] << 8 | (uint)_bytes[where + 3];
        }

        public uint read_u32_BE()
        {
            uint value = (uint)_bytes[_counter] << 24 | (uint)_bytes[_counter + 1] << 16 | (uint)_bytes[_counter + 2] << 8 | (uint)_bytes[_counter + 3];
            _counter += 4;
            return value;
        }

        /// <summary>
        /// The composed uint is cast to int; in C#'s default unchecked context this reinterprets
        /// the bits, so FF FF FF FE reads as -2.
        /// </summary>
        public int read_s32_BE()
        {
            int value = (int)((uint)_bytes[(int)_counter] << 24 | (uint)_bytes[_counter + 1] << 16 | (uint)_bytes[_counter + 2] << 8 | (uint)_bytes[_counter + 3]);
            _counter += 4;
            return value;
        }

        public uint read_u32(ushort where)
        {
            return (uint)_bytes[where + 3] << 24 | (uint)_bytes[where + 2] << 16 | (uint)_bytes[where + 1] << 8 | (uint)_bytes[where];
        }

        public uint read_u32()
        {
            uint value = (uint)_bytes[_counter + 3] << 24 | (uint)_bytes[_counter + 2] << 16 | (uint)_bytes[_counter + 1] << 8 | (uint)_bytes[_counter];
            _counter += 4;
            return value;
        }

        public ushort read_u16_BE(ushort where)
        {
            return (ushort)(_bytes[where] << 8 | _bytes[where + 1]);
        }

        public ushort read_u16_BE()
        {
            ushort value =   (ushort)(_bytes[_counter] << 8 | _bytes[_counter + 1]);
            _counter += 2;
            return value;
        }

        public short read_s16_BE()
        {
            // The composed value is at most 0xFFFF; casting to short reinterprets it, so FF FE
            // reads as -2 where read_u16_BE would give 65534.
            short value = (short)(_bytes[_counter] << 8 | _bytes[_counter + 1]);
            _counter += 2;
            return value;
        }

        public ushort read_u16(ushort where)
        {
            return (ushort)(_bytes[where + 1] << 8 | _bytes[where]);
        }

        public ushort read_u16()
        {
            ushort value = (ushort)(_bytes[_counter + 1]<<8 | _bytes[_counter]);
            _counter += 2;
            return value;
        }

        /// <summary>
        /// The float is first written into temp through a pointer in host byte order and then
        /// copied reversed; on a little-endian host this yields big-endian order, e.g. 1.0f as 3F
        /// 80 00 00. Unlike read_float_be, which builds the bits arithmetically, the result here
        /// depends on host byte order.
        /// </summary>
        public unsafe void append_float_be(ushort start, float what)
        {
            byte[] temp = new byte[4];
            fixed (byte* local = temp)
            {
                *((float*)local) = what;
            }

            _bytes[start] = temp[3];
            _bytes[start + 1] = temp[2];
            _bytes[start + 2] = temp[1];
            _bytes[start + 3] = temp[0];
        }

        public unsafe void append_float_be(float what)
        {
            byte[] temp = new byte[4];
            fixed (byte* local = temp)
            {
                *((float*)local) = what;
            }

            _bytes[_counter] = temp[3];
            _bytes[_counter + 1] = temp[2];
            _bytes[_counter + 2] = temp[1];
            _bytes[_counter + 3] = temp[0];

            _counter += 4;
        }

        /// <summary>
        /// Writes the float's bytes straight into the buffer at start in host byte order; fixed
        /// pins _bytes so the pointer stays valid during the write. On a little-endian host 1.0f
        /// becomes 00 00 80 3F.
        /// </summary>
        public unsafe void append_float(ushort start, float what)
        {
            fixed (byte* local = _bytes)
            {
                *((float*)(local + start)) = what;
            }
        }

        public unsafe void append_float(float what)
        {
            fixed (byte* local = _bytes)
            {
                *((float*)(local + _counter)) = what;
            }

            _counter += 4;
        }

        /// <summary>
        /// Builds the 32-bit pattern with the first byte most significant and reinterprets those
        /// bits as a float; 3F 80 00 00 reads as 1.0f.
        /// </summary>
        public unsafe float read_float_be(ushort where)
        {
            int num = _bytes[where] << 24 | _bytes[where + 1] << 16 | _bytes[where + 2] << 8 | _bytes[where + 3];
            return *((float*)(&num));
        }

        /// <summary>
        /// Float dle Modbus protokolu
        /// </summary>
        /// <returns></returns>
        public unsafe float read_float_modbus(ushort where)
        {
            // Bytes are swapped within each 16-bit word: significance runs where+1, where,
            // where+3, where+2, so 80 3F 00 00 reads as 1.0f.
            int num = _bytes[where + 1] << 24 | _bytes[where] << 16 | _bytes[where + 3] << 8 | _bytes[where + 2];
            return *((float*)(&num));
        }

        public unsafe float read_float_be()
        {
            int num = _bytes[_counter] << 24 | _bytes[_counter + 1] << 16 | _bytes[_counter + 2] << 8 | _bytes[_counter + 3];
            _counter += 4;
            return *((float*)(&num));
        }

        /// <summary>
        /// Float dle Modbus protokolu
        /// </summary>
        /// <returns></returns>
        public unsafe float read_float_modbus()
        {
            int num = _bytes[_counter + 1] << 24 | _bytes[_counter] << 16 | _bytes[_counter + 3] << 8 | _bytes[_counter + 2];
            _counter += 4;
            return *((float*)(&num));
        }

        /// <summary>
        /// Little-endian: the byte at where is least significant, so 00 00 80 3F reads as 1.0f.
        /// </summary>
        public unsafe float read_float(ushort where)
        {
            int num = _bytes[where + 3] << 24 | _bytes[where + 2] << 16 | _bytes[where + 1] << 8 | _bytes[where];
            return *((float*)(&num));
        }

        public unsafe float read_float()
        {
            int num = _bytes[_counter + 3] << 24 | _bytes[_counter + 2] << 16 | _bytes[_counter + 1] << 8 | _bytes[_counter];
            _counter += 4;
            return *((float*)(&num));
        }

        /// <summary>
        /// Copies [start, stop) into a new ByteArray whose cursor starts at 0; this object's
        /// counter is unchanged.
        /// </summary>
        public ByteArray read_ByteArray(ushort start, ushort stop)
        {
            int length = stop - start;
            byte[] dest = new byte[length];
            for (int i = 0; i < length; i++)
            {
                dest[i] = _bytes[start + i];
            }
            return new ByteArray(dest);
        }

        /// <summary>
        /// Copies length bytes from the cursor and advances it; Array.Copy throws if fewer than
        /// length bytes remain.
        /// </summary>
        public ByteArray read_ByteArray(ushort length)
        {
            byte[] dest = new byte[length];
            Array.Copy(_bytes, _counter, dest, 0, length);
            _counter += length;
            return new ByteArray(dest);
        }

        /// <summary>
        /// Like read_ByteArray(ushort length) but returns the raw array.
        /// </summary>
        public byte[] read_Bytes(ushort length)
        {
            byte[] dest = new byte[length];
            Array.Copy(_bytes, _counter, dest, 0, length);
            _counter += length;
            return dest;
        }

        /// <summary>
        /// A null array writes nothing; otherwise the bytes go to start onward without moving the
        /// cursor.
        /// </summary>
        public void append_ByteArray(ushort start, byte[] what)
        {
            if (what != null)
            {
                for (ushort i = 0; i < what.Length; i++)
                {
                    _bytes[i + start] = what[i];
                }
            }
        }

        /// <summary>
        /// The cursor moves only when something was written, so a null array leaves it in place.
        /// </summary>
        public void append_ByteArray(byte[] what)
        {
            append_ByteArray(_counter, what);
            if (what != null)
            {
                _counter = (ushort)(what.Length +_counter);
            }
        }

        /// <summary>
        /// Each sbyte keeps its bit pattern, so -1 is written as FF; the cursor then advances by
        /// the array length.
        /// </summary>
        public void append_SbyteArray(sbyte[] what)
        {
            byte[] ba = new byte[what.Length];
            for (int i = 0; i < what.Length; i++)
            {
                ba[i] = (byte)what[i];
            }
            append_ByteArray(counter, ba);
            _counter = (ushort)(what.Length + _counter);
        }

        /// <summary>
        /// Appends another ByteArray's buffer at the cursor and advances past it.
        /// </summary>
        public void append_ByteArray(ByteArray whatBA)
        {
            byte[] what = whatBA.bytes;
            append_ByteArray(_counter, what);
            _counter += (ushort)(what.Length);
        }

        /// <summary>
        /// Each byte becomes two uppercase hex digits preceded by a space, so {0A FF} gives " 0A
        /// FF"; an empty buffer returns null, not an empty string.
        /// </summary>
        public string toHexString()
        {
            string param = null;
            for (int i = 0; i < _bytes.Length; i++)
            {
                param = param + " " + String.Format(String.Format("{0:X2}", _bytes[i]));
            }
            return param;
        }

        public byte read_u8(ushort where)
        {
            return _bytes[where];
        }

        public byte read_u8()
        {
            byte value = _bytes[_counter];
            _counter++;
            return value;
        }

        /// <summary>
        /// The cast reinterprets the bits: 80 reads as -128.
        /// </summary>
        public sbyte read_s8()
        {
            sbyte value = (sbyte)_bytes[_counter];
            _counter++;
            return value;
        }

        public sbyte read_s8(ushort where)
        {
            return (sbyte)_bytes[where];
        }

        /// <summary>
        /// Get MessageBody from ByteArray in QUADETOR-LONG form
        /// </summary>
        /// <returns></returns>
        public byte[] getMessageBodyQUADETORLong()
        {
            // Drops the first four bytes and the last two, where checkCrc() expects the CRC; a
            // 10-byte frame yields bytes 4 to 7. A frame shorter than six bytes makes the
            // allocation size negative and throws.
            byte[] messageBody = new byte[_bytes.Length - 6];
            for (int i = 4; i < _bytes.Length - 2; i++)
            {
                messageBody[i - 4] = _bytes[i];
            }
            return messageBody;
        }

        /// <summary>
        /// Get MessageBody from ByteArray in QUADETOR-SHORT form
        /// </summary>
        /// <returns></returns>
        public byte[] getMessageBodyQUADETORShort()
        {
            // Drops the first three bytes and the last one, where checkSum() expects the sum; a
            // 10-byte frame yields bytes 3 to 8.
            byte[] messageBody = new byte[_bytes.Length - 4];
            for (int i = 3; i < _bytes.Length - 1; i++)
            {
                messageBody[i - 3] = _bytes[i];
            }
            return messageBody;
        }

        /// <summary>
        /// Each char becomes one byte and a terminating 0 is appended, so "AB" becomes 41 42 00;
        /// Convert.ToByte throws OverflowException for a char above 255.
        /// </summary>
        public static byte[] stringToBytes(string word)
        {
            byte[] bytes = new byte[word.Length + 1];
            for (int i = 0; i < word.Length; i++)
            {
                bytes[i] = System.Convert.ToByte(word[i]);
            }
            bytes[word.Length] = 0;
            return bytes;
        }

        /// <summary>
        /// Reads up to the first 0 byte or the end of the array, mapping each byte to the char with
        /// the same code; returns null, not an empty string, when the first byte is 0 or the array
        /// is empty.
        /// </summary>
        public static string bytesToString(byte[] bytes)
        {
            string word = null;
            for (int i = 0; i < bytes.Length; i++)
            {
                if (bytes[i] == 0)
                {
                    break;
                }
                else
                {
                    word = word + System.Convert.ToChar(bytes[i]);
                }
            }
            return word;
        }

        /// <summary>
        /// Konverje cislo, ktere je v BCD do dec cisla
        /// </summary>
        /// <param name="cislo"></param>
        /// <returns></returns>
        public static int BCDToDec(int cislo)
        {
            // The high nibble is the tens digit and the low nibble the units: 0x25 (37) gives 2 *
            // 10 + 5 = 25.
            int mezivypocet = cislo / 16 * 10 + cislo % 16;
            return mezivypocet;
        }

        /// <summary>
        /// Konverje cislo, ktere je v dec do BCD
        /// </summary>
        /// <param name="cislo"></param>
        /// <returns></returns>
        public static byte decToBCD(int cislo)
        {
            // Inverse of BCDToDec for 0 to 99: 25 gives 2 * 16 + 5 = 0x25.
            byte mezivypocet = (byte)(cislo / 10 * 16 + cislo % 10);
            return mezivypocet;
        }

        public sbyte[] ToSbyteArray()
        {
            // Returns a new array; each byte keeps its bit pattern, so FF becomes -1.
            sbyte[] temp = new sbyte[_bytes.Length];
            for (int i = 0; i < _bytes.Length; i++)
            {
                temp[i] = (sbyte)_bytes[i];
            }
            return temp;
        }

        /// <summary>
        /// Returns a copy, so changes to it do not reach this buffer, unlike the array returned by
        /// the bytes property.
        /// </summary>
        public byte[] TobyteArray()
        {
            byte[] temp = new byte[_bytes.Length];
            for (int i = 0; i < _bytes.Length; i++)
            {
                temp[i] = _bytes[i];
            }
            return temp;
        }
        #endregion
    }
}
