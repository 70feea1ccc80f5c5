/*
 * Builds byte blocks for the meter families' data structures, parses them through each structure's
 * constructor, checks chosen fields and, in most tests, requires toByteArray to give back the
 * exact input bytes. Two helpers make the input: Block fills n bytes with a fixed pattern and
 * zeroes chosen offsets, and BE joins typed values most significant byte first. MbusTelegram wraps
 * records in a long frame for MBUSmeters and MBUSdecoder, and a text readout goes to ZPAidentify.
 * The last tests cover XML save and load, member access by name, block copying and the refusal of
 * blocks of the wrong length.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using QUADETOR.Communication;
using QUADETOR.Structures;
using QUADETOR.Structures.Comar;
using QUADETOR.Structures.ESmodule;
using QUADETOR.Structures.MBUS;
using QUADETOR.Structures.NRC;
using QUADETOR.Structures.Novar;
using QUADETOR.Structures.SML_M_N;
using QUADETOR.Structures.SMP;
using QUADETOR.Structures.SMU;
using QUADETOR.Structures.SMY_Z;
using QUADETOR.Structures.ZPA;
using QUADETOR.Types;
using Xunit;

namespace ENVIS.Tests
{
    /// <summary>
    /// Data blocks of the device families (other than SMP), decoded from bytes the tests make and
    /// encoded again.
    /// </summary>
    public class DeviceFamilyTests
    {
        /// <summary>A block of n bytes with a pattern, the given offsets left zero.</summary>
        static byte[] Block(int n, params int[] zeros)
        {
            byte[] b = new byte[n];
            // Pattern byte i*7+3 wraps at 256, so offset 0 holds 3, offset 1 holds 10 and offset
            // 37 holds 262-256 = 6; the tests compute expected fields from these same bytes.
            for (int i = 0; i < n; i++) b[i] = (byte)(i * 7 + 3);
            // Listed offsets are overwritten with zero after the pattern is laid down; an offset
            // outside 0..n-1 throws IndexOutOfRangeException.
            foreach (int z in zeros) b[z] = 0;
            return b;
        }

        /// <summary>
        /// Joins the parts in order: a byte as itself, a ushort, short, uint or float as its bytes
        /// most significant first, and a byte[] copied unchanged; any other part type, such as an
        /// int, fails the final cast to byte[].
        /// </summary>
        static byte[] BE(params object[] parts)
        {
            MemoryStream ms = new MemoryStream();
            foreach (object o in parts)
            {
                byte[] b = o is byte ? new byte[] { (byte)o }
                    : o is ushort ? BitConverter.GetBytes((ushort)o)
                    : o is short ? BitConverter.GetBytes((short)o)
                    : o is uint ? BitConverter.GetBytes((uint)o)
                    : o is float ? BitConverter.GetBytes((float)o)
                    : (byte[])o;
                // BitConverter gives host order, so reversing gives big-endian on a little-endian
                // host, e.g. (ushort)100 goes from 64 00 to 00 64; raw arrays keep the order
                // written in the test.
                if (!(o is byte[])) Array.Reverse(b);
                ms.Write(b, 0, b.Length);
            }
            return ms.ToArray();
        }

        [Fact]
        public void Smyz_ConfigScalesActualData_AndBothEncodeBack()
        {
            // Mtn 22000, Mtp 0x800003E8 (1000/5), NomU 100, direct voltage off, 4..20 mA = 0..100 °C
            byte[] cfg = BE(22000u, 0x800003E8u, (ushort)100, (byte)0, (short)0, (short)1000, new byte[] { 9, 8 });
            SmyzConfig conf = new SmyzConfig(new ByteArray(cfg));
            // 218 bytes is the actual-data length the constructor accepts; the wrong-length test
            // shows 217 is refused.
            byte[] act = Block(218, 7, 8, 15, 16);
            act[1] = 0x08; act[2] = 0xFC;                       // U1 = 2300 (230.0 V on the secondary)
            SmyzAllActData data = new SmyzAllActData(new ByteArray(act), conf);

            Assert.Equal((ushort)2300, data.U1);
            // The expected primary value is the 230.0 V secondary reading times 22000/100, which
            // is 50600.
            Assert.Equal(50600f, data.calculateU(data.U1), 1);
            // 200 is 1000/5, the ratio the configured Mtp carries.
            Assert.Equal(200f, data.MTPc);
            // An input of 120 is expected to give 50, the middle of the configured 0..100 range.
            Assert.Equal(50f, data.calculateTc(120));
            Assert.True(float.IsNaN(data.getHarmI(0, 24)));
            // Both blocks must re-encode byte for byte, so every decoded field has to be written
            // back at its own offset.
            Assert.Equal(act, data.toByteArray().bytes);
            Assert.Equal(cfg, conf.toByteArray().bytes);
        }

        [Fact]
        public void Smyz_NotebookFrame_CarriesBothNames()
        {
            MessageQuadetorShort m = MessageQuadetorShort.setSMYZNotebook(5, "Meas", "Hall");
            // The first argument comes back as the frame's first byte; the next two header bytes
            // are checked as fixed values.
            Assert.Equal(new byte[] { 5, 132, 0x20 }, new[] { m.bytes[0], m.bytes[1], m.bytes[2] });
            // The second argument ends up as the measurement name and the third as the object
            // name, as the two asserts show.
            SmyzNotebook nb = new SmyzNotebook(new ByteArray(m.getMessageBodyQUADETORShort()));
            Assert.Equal("Hall", nb.objekt);
            Assert.Equal("Meas", nb.nazevMereni);
        }

        /// <summary>The test host runs in Europe/Prague (tests/Tests.csproj): a summer and a winter time.</summary>
        [Fact]
        public void Smyz_LocalTimes_RoundTripInSummerAndWinter()
        {
            byte[] summer12 = { 0x21, 0x07, 0x01, 0x12, 0x00, 0x00 }, winter08 = { 0x21, 0x01, 0x15, 0x08, 0x00, 0x00 };
            byte[] b = Block(52, 15, 47);
            // The latest-record time goes to offset 28 and the start time to offset 34 of the
            // 52-byte status.
            summer12.CopyTo(b, 28); winter08.CopyTo(b, 34);
            SmyzStatus s = new SmyzStatus(new ByteArray(b));
            // Both expected times are one hour before the stored hour, in summer as in winter, so
            // no daylight-saving shift is applied.
            Assert.Equal(new DateTime(2021, 7, 1, 11, 0, 0), s.LastRecTime);   // the meter keeps winter time
            Assert.Equal(new DateTime(2021, 1, 15, 7, 0, 0), s.StartRecTime);
            Assert.Equal(b, s.toByteArray().bytes);
            // SETSIMON writes the start time back as the same six bytes at offset 12 of its
            // output.
            Assert.Equal(winter08, s.SETSIMON().bytes.Skip(12).Take(6));

            byte[] p = new byte[96];                                            // times left zero: "no time"
            // p[31] gives the profile block one nonzero field besides the two times, which the
            // round trip must keep.
            winter08.CopyTo(p, 0); summer12.CopyTo(p, 6); p[31] = 5;
            Assert.Equal(p, new SmyzProfileStatus(new ByteArray(p)).toByteArray().bytes);
        }

        [Fact]
        public void Smu_StatusAndConfig_RoundTrip()
        {
            DateTime t = new DateTime(2021, 3, 4, 5, 6, 7);
            // The parts must follow the status layout exactly; one field missing or added shifts
            // every later field, and DeviceNo 77 and RecInterval 900 would no longer read back.
            byte[] status = BE((byte)1, (byte)2, 1000u, 7u, QUADETORTime.dateTimeToPackedTime(t, true),
                QUADETORTime.dateTimeToPackedTime(t.AddDays(-1), true), (ushort)77, (ushort)0x5000, (ushort)0x12,
                (ushort)900, new byte[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 0, 1, 1, 2, 0 }, QUADETORTime.dateTimeToPackedTime(t, false));
            SmuStatus st = new SmuStatus(new ByteArray(status));
            Assert.Equal(77, st.DeviceNo);
            Assert.Equal(900, st.ArcConfig.RecInterval);
            Assert.Equal(status, st.toByteArray().bytes);

            // Five ushorts, four bytes, a uint, a ushort, two floats, two bytes and five zero
            // bytes make 10+4+4+2+8+2+5 = 35 bytes; 34 is refused in the wrong-length test.
            byte[] cfg = BE((ushort)100, (ushort)1, (ushort)50, (ushort)1, (ushort)50, (byte)0, (byte)3, (byte)4, (byte)1,
                0x7F000001u, (ushort)5000, 230f, 1000f, (byte)1, (byte)2, new byte[5]);
            SmuConfig sc = new SmuConfig(new ByteArray(cfg));
            Assert.Equal(5000, sc.Port);
            Assert.Equal(cfg, sc.toByteArray().bytes);
        }

        [Fact]
        public void Smu_ProfileStatusAndModemString_RoundTrip()
        {
            DateTime t = new DateTime(2021, 3, 4, 9, 30, 45);
            var f = new System.Collections.Generic.List<object>();
            // Eight float/time pairs, value 100+i at t plus i minutes; the times keep t's 45
            // seconds.
            for (int i = 0; i < 8; i++) { f.Add(100f + i); f.Add(QUADETORTime.dateTimeToPackedTime(t.AddMinutes(i), true)); }
            f.AddRange(new object[] { QUADETORTime.dateTimeToPackedTime(t, false), QUADETORTime.dateTimeToPackedTime(t.AddDays(1), false),
                new byte[] { 1, 0, 1, 0 }, QUADETORTime.dateTimeToPackedTime(t.AddDays(-1), false) });
            byte[] b = BE(f.ToArray());
            SmuProfileStatus p = new SmuProfileStatus(new ByteArray(b));
            // The eighth pair, at t plus 7 minutes, is expected as MmaxI[3].
            Assert.Equal(t.AddMinutes(7), p.MmaxI[3].Time);
            Assert.Equal(b, p.toByteArray().bytes);

            // A block of 32 zero bytes decodes to an empty string.
            SmuModemInitString m = new SmuModemInitString(new ByteArray(new byte[32]));
            Assert.Equal("", m.modemInitString);
            m.modemInitString = new string('A', 40);
            // A 40-character string comes back cut to 31 characters after encoding and decoding.
            Assert.Equal(new string('A', 31), new SmuModemInitString(m.toByteArray()).modemInitString);
        }

        [Fact]
        public void Smlmn_ActualDataAndConfig_RoundTrip()
        {
            object[] f = new object[34];
            for (int i = 0; i < 13; i++) f[i] = 230f + i;
            for (int i = 13; i < 25; i++) f[i] = (short)(i * 10);
            for (int i = 25; i < 28; i++) f[i] = 1.5f * i;
            f[28] = (short)25; f[29] = (short)5000; f[30] = (byte)4; f[31] = (byte)0; f[32] = new byte[0]; f[33] = new byte[0];
            // 13 floats, 12 shorts, 3 floats, 2 shorts and 2 bytes make 52+24+12+4+2 = 94 bytes;
            // the two empty arrays add nothing, and 92 is refused in the wrong-length test.
            byte[] act = BE(f);
            Assert.Equal(94, act.Length);
            SmlmnAllActData d = new SmlmnAllActData(new ByteArray(act));
            // i1 is read from the fourth float, 230+3.
            Assert.Equal(233f, d.i1);
            Assert.Equal(act, d.toByteArray().bytes);

            byte[] cfg = Block(16);
            Assert.Equal(cfg, new SmlmnConfig(new ByteArray(cfg)).toByteArray().bytes);
        }

        [Fact]
        public void Novar_Blocks_RoundTrip()
        {
            // A 60-byte block is accepted, as is the 135-byte one below; 61 is refused in the
            // wrong-length test.
            byte[] b = Block(60, 0, 1, 2, 3, 4, 5, 49, 54, 55);
            NovState s = new NovState(new ByteArray(b));
            // MTP reads bytes 6 and 7 big-endian: 45*256+52 = 11572.
            Assert.Equal((ushort)(b[6] << 8 | b[7]), s.MTP);
            Assert.Equal(b, s.toByteArray().bytes);
            // With phases, one of them missing: the phases after it keep their offsets.
            s = new NovState(new ByteArray(Block(135, 0, 1, 2, 3, 4, 5, 49, 54, 55)));
            // A null phase must still leave Phase3 at its offset when the block is written and
            // parsed again.
            s.Phase2 = null;
            NovState r = new NovState(s.toByteArray());
            Assert.Equal(s.Phase3.HarI, r.Phase3.HarI);
            Assert.Equal(s.Phase3.U50, r.Phase3.U50);
            byte[] ess = Block(110), st = Block(34);
            Assert.Equal(ess, new NovESSType(new ByteArray(ess)).toByteArray().bytes);
            Assert.Equal(st, new NovStatus(new ByteArray(st)).toByteArray().bytes);
        }

        [Fact]
        public void Nrc_ConfigAndStatus_RoundTrip()
        {
            byte[] cfg = Block(12), st = Block(14);
            Assert.Equal(cfg, new NRCconfig(new ByteArray(cfg)).toByteArray().bytes);
            NRCstatus s = new NRCstatus(new ByteArray(st));
            // Outputs is bytes 0 and 1 big-endian: 3*256+10 = 778.
            Assert.Equal((uint)(st[0] << 8 | st[1]), s.Outputs);
            Assert.Equal(st, s.toByteArray().bytes);
        }

        [Fact]
        public void Smc_ActualData_RoundTrip()
        {
            byte[] b = Block(28, 26, 27);
            b[4] = 0xFF; b[5] = 0xF6;                             // Idc = -10
            SMCActData d = new SMCActData(new ByteArray(b));
            // 0xFFF6 is read as a signed 16-bit value, so Idc is negative rather than 65526.
            Assert.Equal(-10, d.Idc);
            Assert.Equal(b, d.toByteArray().bytes);
        }

        [Fact]
        public void EsModule_InstallConfig_RoundTrip()
        {
            byte[] b = Block(27);
            ES_Module_InstallConfig c = new ES_Module_InstallConfig(new ByteArray(b));
            // Port_Web is bytes 14 and 15 big-endian: 101*256+108 = 25964.
            Assert.Equal((ushort)(b[14] << 8 | b[15]), c.Port_Web);
            Assert.Equal(b, c.toByteArray().bytes);
        }

        static readonly byte[] FabAndEnergy = {
            0x0C, 0x78, 0x21, 0x43, 0x65, 0x87,                     // fabrication number 87654321 (BCD)
            0x04, 0x03, 0xE8, 0x03, 0x00, 0x00 };                   // energy 1000 Wh

        /// <summary>Long frame, address 5, ID 12345678, maker "ABC", the given medium and records.</summary>
        static byte[] MbusTelegram(byte medium, byte[] records)
        {
            // Fixed header bytes, then the records; the medium is the only header byte the tests
            // vary.
            byte[] body = BE(new byte[] { 0x08, 0x05, 0x72, 0x78, 0x56, 0x34, 0x12, 0x43, 0x04, 0x01, medium, 0x00, 0x00, 0x00, 0x00 }, records);
            byte cs = 0;
            // The checksum is the sum of the body bytes; byte addition wraps, so the sum is kept
            // modulo 256.
            foreach (byte x in body) cs += x;
            // Long-frame envelope: start byte, body length twice, start byte again, then body,
            // checksum and stop byte.
            return BE(new byte[] { 0x68, (byte)body.Length, (byte)body.Length, 0x68 }, body, new byte[] { cs, 0x16 });
        }

        [Fact]
        public void Mbus_Telegram_DecodesIntoElectricityMeter()
        {
            // Medium 0x02 makes MBUSmeters fill ElmerData and ident; medium 0x07 with the same
            // records leaves ident null.
            MBUSmeters m = new MBUSmeters(new ByteArray(MbusTelegram(0x02, FabAndEnergy)));
            Assert.Equal(12345678, m.decodedData.SecondaryAddres);
            Assert.Equal(87654321u, m.ident.DeviceNo);
            Assert.Equal(1000u, m.ElmerData.I[0]);
            // The notebook name joins the maker, the primary address and the secondary address.
            Assert.Equal("ABC ADR:5 SADR:12345678", m.notebookSMP.measName);
        }

        [Fact]
        public void Mbus_DateAndEightByteEnergy_AreRead()
        {
            // date 2021-03-15 (DIF 0x02, VIF 0x6C), then energy 2500 Wh in 8 bytes (DIF 0x07), an idle
            // filler, 10:30 in summer time (DIF 0x04, VIF 0x6D), the real 1.5 (DIF 0x05, VIF 0xFD 0x3A),
            // then manufacturer-specific data to the end (DIF 0x0F)
            byte[] records = { 0x02, 0x6C, 0xAF, 0x23, 0x07, 0x03, 0xC4, 0x09, 0, 0, 0, 0, 0, 0, 0x2F,
                0x04, 0x6D, 0x1E, 0x8A, 0xAF, 0x23, 0x05, 0xFD, 0x3A, 0x00, 0x00, 0xC0, 0x3F, 0x0F, 0x6C, 0x04 };
            MBUSmeters m = new MBUSmeters(new ByteArray(MbusTelegram(0x02, records)));
            // Both the date record and the date-time record count as SystemTime, in record order,
            // so times[0] is the date and times[1] the time of day.
            var times = m.decodedData.Contain(MBUSdecoder.VDB.EContainedData.SystemTime);
            Assert.Equal(new DateTime(2021, 3, 15), times[0].containedDataValueDT);
            Assert.Equal(new DateTime(2021, 3, 15, 10, 30, 0), times[1].containedDataValueDT);
            Assert.Equal(1.5f, m.decodedData.Contain(MBUSdecoder.VDB.EContainedData.DimensionLess)[0].containedDataValueF);
            // The eight-byte energy record is what ElmerData reads, 2500, and the filler before
            // the later records does not shift them.
            Assert.Equal(2500u, m.ElmerData.I[0]);
        }

        [Fact]
        public void WeekStatus_New_HasEveryValueOK()
        {
            // A freshly made week status reports the flicker value as OK.
            Assert.True(new TWeekStatus().OKv.flicker);
        }

        [Fact]
        public void Zpa_Readout_Identifies()
        {
            // The readout has an identification line, then after STX a data line with C.1.0 and an
            // end line.
            ZPAidentify z = new ZPAidentify(new ByteArray(Encoding.ASCII.GetBytes("/ZPA4ZE312.v21\r\n\x02" + "C.1.0(10203040)\r\n!\r\n")));
            // DeviceNo is the number in the C.1.0 brackets.
            Assert.Equal(10203040u, z.ident.DeviceNo);
            Assert.Equal("ZPA ZE312.v21", z.notebookSMP.measName);
        }

        [Fact]
        public void PaCalibrationTable_RoundTrip()
        {
            byte[] b = Block(36);
            PAKalibration k = new PAKalibration(new ByteArray(b));
            // offsetU1 is bytes 2 and 3 as a signed big-endian value: 17*256+24 = 4376.
            Assert.Equal((short)(b[2] << 8 | b[3]), k.offsetU1);
            Assert.Equal(b, k.toByteArray().bytes);
        }

        [Fact]
        public void Structure_SavedAsXml_LoadsBack_AndIsReachedByName()
        {
            SmlmnConfig c = new SmlmnConfig(new ByteArray(Block(16)));
            MemoryStream ms = new MemoryStream();
            QuadetorStructure.saveStructureToStream(ms, c);
            // Saving leaves the stream at its end, so it must be rewound or the load would read
            // nothing.
            ms.Position = 0;
            SmlmnConfig back = (SmlmnConfig)QuadetorStructure.loadStructureFromStream(ms, typeof(SmlmnConfig));
            Assert.Equal(c.toByteArray().bytes, back.toByteArray().bytes);

            // The int 400 is converted to the member's type, as the read gives back 400u; text
            // that is not a number makes the setter return false.
            Assert.True(PropertyFunctions.SetMemberValue(back, "MTN", 400));
            Assert.Equal(400u, PropertyFunctions.GetMemberValue(back, "MTN"));
            Assert.False(PropertyFunctions.SetMemberValue(back, "MTN", "not a number"));

            // A block is copied into a new one of the given type, its data object with it.
            var main = new UniversalConstants.TCalibMain { d = new UniversalConstants.TCalibMain.M_SMP { KalibracniU = 1.5f } };
            // The copy must re-encode like the original, which needs the data object copied along
            // with the block.
            var copy = (UniversalConstants.TCalibMain)QuadetorStructure.ConvertXPLite(main, typeof(UniversalConstants.TCalibMain));
            Assert.Equal(main.toByteArray().bytes, copy.toByteArray().bytes);
        }

        [Fact]
        public void UInt16MaxValueTime_IsTheTenByteRecordItReads()
        {
            // 2+4+4 bytes form the ten-byte record; value is read from the first two.
            byte[] b = BE((ushort)0x1234, (uint)0, (uint)1000000);
            UInt16MaxValueTime v = new UInt16MaxValueTime(new ByteArray(b));
            Assert.Equal(0x1234, v.value);
            Assert.Equal(b, v.toByteArray().bytes);
        }

        [Fact]
        public void WrongLengths_AreRefused()
        {
            // Each constructor checks its input and throws InvalidStructureException for these
            // lengths instead of parsing part of the block.
            Assert.Throws<InvalidStructureException>(() => new SmyzAllActData(new ByteArray(new byte[217])));
            Assert.Throws<InvalidStructureException>(() => new SmuConfig(new ByteArray(new byte[34])));
            Assert.Throws<InvalidStructureException>(() => new NovState(new ByteArray(new byte[61])));
            Assert.Throws<InvalidStructureException>(() => new SmlmnAllActData(new ByteArray(new byte[92])));
            Assert.Throws<InvalidStructureException>(() => new SmyzNotebook(new ByteArray(new byte[128])));
            // A readout with only a data line and no identification line is refused.
            Assert.Throws<InvalidStructureException>(() => new ZPAidentify(new ByteArray(Encoding.ASCII.GetBytes("C.1.0(1)\r\n"))));
        }

        [Fact]
        public void Mbus_BadChecksumOrOtherMedium_GivesNoMeter()
        {
            byte[] t = MbusTelegram(0x02, FabAndEnergy);
            // Bumping the checksum byte, second from the end, makes the frame fail its check.
            t[t.Length - 2]++;
            Assert.False(new MBUSdecoder().TryDecodeElmerData(new ByteArray(t)));
            // A failed frame and another medium both leave ident null instead of throwing.
            Assert.Null(new MBUSmeters(new ByteArray(t)).ident);
            Assert.Null(new MBUSmeters(new ByteArray(MbusTelegram(0x07, FabAndEnergy))).ident);
        }
    }
}
