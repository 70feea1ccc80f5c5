/*
 * Turns raw byte buffers into structures. SmpInfoWDG and SmpInfoRAWarchive parse fixed-size
 * big-endian blocks in fromByteArray and throw InvalidStructureException when the leading u32 does
 * not fit. SmpInfoRAWarchiveA holds a raw buffer and finds CRC-checked records inside it.
 * FindbyLengthAndCRC scans for windows of a given length that start with a zero byte and end with
 * a matching big-endian CRC, and GetElmer and GetLog copy each hit into a new ByteArray to build
 * their record types.
 */
using System;
using System.Collections.Generic;

namespace QUADETOR.Structures.SMP
{
    [DevExpress.Xpo.NonPersistent]
    public class SmpInfoWDG : Structures.QuadetorStructure 
    {
        public SmpInfoWDG(ByteArray structure) { fromByteArray(structure); }
        public SmpInfoWDG() { }
        public SmpInfoWDG(ByteArray structure, DevExpress.Xpo.Session session) : base(session) 
        { 
            fromByteArray(structure); 
        }


        #region public properties
        public int Index { get; set; }
        public List<DateTime> Time { get; set; }
        public List<int> Reason { get; set; }
        #endregion

        public override void fromByteArray(ByteArray structure)
        {
            // The leading u32 must equal 7. After it come an index byte and ten pairs of a
            // timestamp and a u16 reason, stored in fresh lists, so a second call replaces the
            // earlier values.
            ByteArray.checkNullAndLength(structure, ClassInfo.FullName, 105);

            if (structure.read_u32_BE() != 0x00000007)
            {
                throw new QUADETOR.Communication.InvalidStructureException(ClassInfo.FullName, structure);
            }
            Time = new List<DateTime>();
            Reason = new List<int>();
            Index = structure.read_u8();
            for (int f = 0; f < 10; f++)
            {
                Time.Add(structure.read_DateTime_BE());
                Reason.Add(structure.read_u16_BE());
            }
        }
        public override ByteArray toByteArray()
        {
            throw new NotImplementedException("");
        }
    }

    [DevExpress.Xpo.NonPersistent]
    public class SmpInfoRAWarchive : QuadetorStructure
    {
        public UInt32 adr;
        public Byte[] Data;

        public SmpInfoRAWarchive() { }
        public SmpInfoRAWarchive(ByteArray structure) { fromByteArray(structure); }
        public SmpInfoRAWarchive(ByteArray structure, DevExpress.Xpo.Session session) : base(session) { fromByteArray(structure); }

        public override void fromByteArray(ByteArray structure)
        {
            // 6148 is the u32 plus the 6144 data bytes read below.
            ByteArray.checkNullAndLength(structure, ClassInfo.FullName, 6148);
            UInt32 data;

            data = structure.read_u32_BE();
            // Values under 1000 are rejected, which also keeps the unsigned subtraction from
            // wrapping; 1005 becomes adr 5.
            if (data < 1000)
            {
                throw new QUADETOR.Communication.InvalidStructureException(ClassInfo.FullName, structure);
            }
            adr = data - 1000;
            Data = structure.read_Bytes(6144);
        }
        public override ByteArray toByteArray()
        {
            throw new NotImplementedException("");
        }
    }


    /// <summary>
    /// Holds a raw Data buffer; its methods return false, null or an empty list instead of
    /// throwing.
    /// </summary>
    public class SmpInfoRAWarchiveA
    {
        public Byte[] Data;

        public SmpInfoRAWarchiveA()
        {
            OK_CRC = 0;
            ERR_CRC = 0;
            ERR_ADR = new List<int>();
            ERR_ADRy = new List<int>();
            ERR_ADRx = new List<int>();
        }

        public int OK_CRC { get; set; }
        public int ERR_CRC { get; set; }
        public int LEN { get; set; }


        public List<int> ERR_ADR { get; set; }
        public List<int> ERR_ADRy { get; set; }
        public List<int> ERR_ADRx { get; set; }


        /// <summary>
        /// Computes the CRC of all bytes except the last two and compares it with those two taken
        /// high byte first, so trailing 0x12, 0x34 mean 0x1234. Null Data gives false, and so does
        /// any exception, such as one from Data shorter than two bytes.
        /// </summary>
        public bool CheckCRC
        {
            get
            {
                try
                {
                    if (Data == null)
                    {
                        return false;
                    }
                    ByteArray ba = new ByteArray(Data);

                    ushort crc = ba.calcCrc(0, (UInt16)(Data.Length - 2));
                    if (crc == ((Data[Data.Length - 2] << 8) | (Data[Data.Length - 1])))
                    {
                        return true;
                    }
                }
                catch (Exception)
                {
                }
                return false;
            }
        }

        public SmpArchiveMain GetArchive(SmpArcConfig arcConfig)
        {
            try
            {
                if (Data == null)
                {
                    return null;
                }
                ByteArray ba = new ByteArray(Data);

                // Same CRC test as CheckCRC; only on success are getArchiveLength() bytes read
                // from offset 0 into an SmpArchiveMain, with no base data.
                UInt16 crc = ba.calcCrc(0, (UInt16)(Data.Length - 2));
                if (crc != ((Data[Data.Length - 2] << 8) | (Data[Data.Length - 1])))
                {
                    return null;
                }

                int len = arcConfig.getArchiveLength();
                // Resets the read position so the record is read from the first byte.
                ba.counter = 0;

                ByteArray baseData = null;
                SmpArchiveMain arc = new SmpArchiveMain(baseData, ba.read_ByteArray((UInt16)len), arcConfig);
                return arc;
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Tests only offsets where a full window of len bytes fits and the first byte is 0. The
        /// stored CRC is the window's last two bytes, high byte first, and a stored value of 0 is
        /// never accepted.
        /// </summary>
        public List<int> FindbyLengthAndCRC(int len)
        {
            List <int>find = new List<int>();
            try
            {
                if (Data == null)
                {
                    return find;
                }

                ByteArray ba = new ByteArray(Data);

                UInt16 crc;

                for (int f = 0; f <= (Data.Length - len); f++)
                {
                    if (Data[f] == 0)
                    {
                        crc = (UInt16)((Data[f + len - 2] << 8) | (Data[f + len - 1]));
                        ba.calcCrc((UInt16)f, (UInt16)(f + len - 2));

                        if (crc != 0 && crc == ba.calcCrc((UInt16)f, (UInt16)(f + len - 2)))
                        {
                            find.Add(f);
                            // Together with the loop's increment, the scan resumes just past the
                            // window, so hits never overlap: a 29-byte hit at 0 makes 29 the next
                            // offset tested.
                            f += len - 1;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return find;
        }

        public List<SmpArchiveElmer> GetElmer()
        {
            List<SmpArchiveElmer> vysl = new List<SmpArchiveElmer>();
            try
            {
                // Fixed record size of 107 bytes; b is refilled for each hit before a new
                // ByteArray wraps it.
                int len = 107;
                List<int> find = FindbyLengthAndCRC(len);
                byte[] b = new byte[len];
                ByteArray session = null;
                ByteArray ba2 = null;

                for (int f = 0; f < find.Count; f++)
                {
                    try
                    {
                        for (int p = 0; p < len; p++)
                        {
                            b[p] = Data[find[f] + p];
                        }

                        ba2 = new ByteArray(b);
                        ba2.counter = 0;

                        // A record whose constructor throws is dropped, and scanning goes on with
                        // the next hit.
                        vysl.Add(new SmpArchiveElmer(session, ba2));
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
            return vysl;
        }

        /// <summary>
        /// Same steps as GetElmer, but with 29-byte windows producing SmpArchiveLog records.
        /// </summary>
        public List<SmpArchiveLog> GetLog()
        {
            List<SmpArchiveLog> vysl = new List<SmpArchiveLog>();
            try
            {
                int len = 29;
                List<int> find = FindbyLengthAndCRC(len);
                byte[] b = new byte[len];
                ByteArray session = null;
                ByteArray ba2 = null;
                
                for (int f = 0; f < find.Count; f++)
                {
                    try
                    {
                        for (int p = 0; p < len; p++)
                        {
                            b[p] = Data[find[f] + p];
                        }

                        ba2 = new ByteArray(b);
                        ba2.counter = 0;

                            vysl.Add(new SmpArchiveLog(session, ba2));
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
            return vysl;
        }

    }
}
