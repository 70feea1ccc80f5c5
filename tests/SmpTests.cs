/*
 * Builds SMP-family device byte images with ByteArray, feeds them to the structure classes, and
 * checks the decoded fields, byte-exact re-encoding and rejection of wrong lengths. Archive tests
 * wrap record images in reply frames made by Reply and pass them through ArchiveListFactory with a
 * DownloadRequest from Request, which also counts empty and bad records. MemoryDevice answers the
 * device-operations calls from memory, so DeviceManager identification and a paged archive
 * download run without a link. Record times are minute offsets from T0, and helpers set counter to
 * 0 before appending from the start of a buffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUADETOR.Communication;
using QUADETOR.Lib;
using QUADETOR.Structures;
using QUADETOR.Structures.KWZ;
using QUADETOR.Structures.SMP;
using QUADETOR.Types;
using Xunit;

namespace ENVIS.Tests
{
    /// <summary>SMP/SIMON/PA data blocks and device session and archive download.</summary>
    public class SmpTests
    {
        /// <summary>
        /// Reference time. Each generated record adds minutes to it, so a decoded time shows which
        /// record it came from.
        /// </summary>
        static readonly DateTime T0 = new DateTime(2021, 3, 4, 5, 6, 7);

        /// <summary>
        /// 16-byte identify block, all big-endian: device number, device type, then props type (in
        /// a different order from the parameters), the word that reads back as SoftwareVersion, and
        /// further fixed fields.
        /// </summary>
        static byte[] Identify(ushort devNo, ushort propsType, ushort devType)
        {
            var ba = new ByteArray((ushort)16);
            ba.counter = 0;
            ba.append_u16_BE(devNo); ba.append_u16_BE(devType); ba.append_u16_BE(propsType);
            ba.append_u16_BE(0x0102); ba.append_u16_BE(0x0003); ba.append_u16_BE(0); ba.append_u8(7); ba.append_u8(5);
            ba.append_u16_BE(0);
            return ba.bytes;
        }

        /// <summary>
        /// 64-byte notebook with the object name at 0 and the measurement name at 32, both ASCII
        /// and zero-padded by the fresh array.
        /// </summary>
        static byte[] Notebook(string objekt, string measName)
        {
            var b = new byte[64];
            System.Text.Encoding.ASCII.GetBytes(objekt).CopyTo(b, 0);
            System.Text.Encoding.ASCII.GetBytes(measName).CopyTo(b, 32);
            return b;
        }

        // One Elmer record: zero byte, time, 24 accumulators (the first is "seed"), CRC.
        static byte[] ElmerRecord(uint seed)
        {
            // 1 + 8 + 24 × 4 = 105 bytes of content, leaving the final 2 bytes for the CRC that
            // genCrc writes.
            var ba = new ByteArray((ushort)107);
            ba.counter = 0;
            ba.append_u8(0);
            ba.append_u64_BE(QUADETORTime.timeToMiliseconds(T0.AddMinutes(seed)));
            for (uint i = 0; i < 24; i++) ba.append_u32_BE(seed + i);
            ba.genCrc();
            return ba.bytes;
        }

        // Archive reply frame: [addr][len][0x16][15-byte status: type, maxRec at 7, curRec at 11][records][crc].
        static MessageQuadetorLong Reply(eGetRangeFlag type, params byte[][] records)
        {
            // len counts the status plus the records; for two Elmer records it is 15 + 214 = 229.
            // The buffer adds 6 bytes for the address, length, 0x16 and the 2 CRC bytes, giving
            // 235.
            int len = 15 + records.Sum(r => r.Length);
            var ba = new ByteArray((ushort)(len + 6));
            ba.counter = 0;
            ba.append_u8(1); ba.append_u16_BE((ushort)len); ba.append_u8(0x16);
            ba.append_u8((byte)type);
            // Offsets are frame positions and the status starts at byte 4. So 11 and 15 are status
            // bytes 7 and 11 (maxRec 1000 and curRec 20), and counter 19 is the first byte after
            // the status.
            ba.append_u32_BE(11, 1000); ba.append_u32_BE(15, 20);
            ba.counter = 19;
            foreach (var r in records) ba.append_ByteArray(r);
            ba.genCrc();
            return new MessageQuadetorLong(ba.bytes);
        }

        /// <summary>
        /// Minimal request over a fresh DeviceManager, used for parsing tests. Only main-archive
        /// records need ac, because their length comes from the archive configuration.
        /// </summary>
        static DownloadRequest Request(SmpArcConfig ac)
        {
            var devM = new DeviceManager();
            var dowM = new DownloadManager(devM, null, EZpusobStahovani.AllData, EDestinationStahovani.File, 6);
            return new DownloadRequest(dowM, 6, 0, 10, 1, null, ac);
        }

        [Theory]
        [InlineData((ushort)0x0030, (ushort)0x4000, EDeviceType.DT1_SMP_SMP)]
        [InlineData((ushort)0x0018, (ushort)0x8000, EDeviceType.DT1_SMP_SIMON_PQ)]
        [InlineData((ushort)0x0030, (ushort)0xA000, EDeviceType.DT1_PA33)]
        public void Identify_DecodesFamilyAndReencodes(ushort propsType, ushort devType, EDeviceType expected)
        {
            byte[] bytes = Identify(1234, propsType, devType);
            var ident = new SmpIdentify(new ByteArray(bytes));
            // Each props-type and device-type pair has to map to the expected family, and
            // re-encoding has to rebuild all 16 bytes.
            Assert.True(ident.Identifycation.isDeviceType(expected));
            Assert.Equal(1234u, ident.DeviceNo);
            Assert.Equal(0x0102, ident.SoftwareVersion);
            Assert.Equal(bytes, ident.toByteArray().bytes);
        }

        [Fact]
        public void Identification_CloneHasListsOfItsOwn()
        {
            var source = new CIdentification(0x0030, 0x4000);
            CIdentification clone = source.Clone();
            // The clone's list is cleared and refilled for another type. The source keeps its own
            // list and type, showing that Clone copies the lists rather than sharing them.
            clone.aList.list.Clear();
            clone.CreatePropsTypes(0x0030, 0x0900, 0);
            Assert.True(clone.isDeviceType(EDeviceType.DT1_SMY));
            Assert.True(source.isDeviceType(EDeviceType.DT1_SMP_SMP) && !source.isDeviceType(EDeviceType.DT1_SMY));
            Assert.NotEmpty(source.aList.list);

            var ident = new SmpIdentify(new ByteArray(Identify(1234, 0x0030, 0x4000)));
            // Changing SoftwareModules on a cloned identify and re-deriving its identification
            // changes only the copy's type.
            SmpIdentify copy = ident.Clone();
            copy.SoftwareModules = 1;
            copy.Identifycation.SetByIdent(copy);
            Assert.True(copy.Identifycation.isDeviceType(EDeviceType.DT2_SMP_SMP_PLUS));
            Assert.False(ident.Identifycation.isDeviceType(EDeviceType.DT2_SMP_SMP_PLUS));
        }

        [Fact]
        public void Status_DecodesArchiveCountersAndArcConfig()
        {
            var ac = new SmpArcConfig { RecInterval = 600, uLN = 0x0F, iL = 0x0207, flicker = 0x11, MainStartRecTime = T0 };
            // 275 bytes: an error word (2 bytes), ten 24-byte archive blocks (240 bytes), each
            // holding a max record, a current record and two times, then the archive configuration
            // in the remaining 33 bytes.
            var ba = new ByteArray((ushort)275);
            ba.counter = 0;
            ba.append_u16_BE(0x0080);
            for (uint blk = 0; blk < 10; blk++)
            {
                // Block blk has max record 1000 + blk and current record blk. The asserts
                // therefore show ElmerMaxRec taken from block 6 (1006) and PMaxCurRec from block
                // 7.
                ba.append_u32_BE(1000 + blk); ba.append_u32_BE(blk);
                ba.append_u64_BE(QUADETORTime.timeToMiliseconds(T0.AddMinutes(blk))); ba.append_u64_BE(QUADETORTime.timeToMiliseconds(T0));
            }
            ba.append_ByteArray(ac.toByteArray());
            var st = new SmpStatus(ba);
            Assert.Equal(0x0080, st.ErrCode);
            Assert.Equal(1006u, st.ElmerMaxRec);
            Assert.Equal(7, st.PMaxCurRec);
            Assert.Equal(2, st.ArcConfig.NumberOfActiveFeeders);
            Assert.Equal(ac.getArchiveLength(), st.ArcConfig.getArchiveLength());
            Assert.Equal(ac.toByteArray().bytes, st.ArcConfig.toByteArray().bytes);
            Assert.Equal(ba.bytes, st.toByteArray().bytes);
        }

        [Fact]
        public void Configurations_RoundTrip()
        {
            // The bytes are numbered 1 to 44, so a field read from the wrong offset, or dropped
            // when writing, shows up in the comparison. DeviceAddr is the first byte.
            byte[] cfg = Enumerable.Range(1, 44).Select(i => (byte)i).ToArray();
            var c = new SmpConfig(new ByteArray(cfg));
            Assert.Equal(1, c.DeviceAddr);
            Assert.Equal(cfg, c.toByteArray().bytes);
            byte[] nb = Notebook("Plant A", "Feeder 3");
            var n = new SmpNotebook(new ByteArray(nb));
            Assert.Equal("Plant A", n.objekt);
            Assert.Equal("Feeder 3", n.measName);
            // Erased memory (0xFF) is unfilled: an empty name reads "DEFAULT", padding is trimmed.
            nb = Enumerable.Repeat((byte)0xFF, 64).ToArray();
            System.Text.Encoding.ASCII.GetBytes("Feeder 3").CopyTo(nb, 32);
            n = new SmpNotebook(new ByteArray(nb));
            Assert.Equal("DEFAULT", n.objekt);
            Assert.Equal("Feeder 3", n.measName);

            // Multiplier entries are written as 1, 8 or 16, the counts that read back.
            foreach (int count in new[] { 3, 9 })
            {
                // Only entry 0 is filled. Three entries are padded to 8 and nine to 16, so the 8
                // extra entries account for 163 − 91 = 72 bytes, 9 each.
                var ic = new SmpInstallConfig { MTN = 5, NomU = 230f, Multiplier = new Multiplier[count] };
                ic.Multiplier[0] = new Multiplier(2f, 3f, 1, null);
                byte[] b = ic.toByteArray().bytes;
                Assert.Equal(count == 3 ? 91 : 163, b.Length);
                Assert.Equal(b, new SmpInstallConfig(new ByteArray(b)).toByteArray().bytes);
            }

            // A new energy-meter record keeps its tariff calendar at the end of its 152 bytes.
            var em = new SmpElectricityMeterConfig();
            // Index 91 of a new calendar lands in byte 151, the last byte of the image.
            em.TarifCalendar[91] = 7;
            Assert.Equal(7, em.toByteArray().bytes[151]);

            // An SMP calibration table reads its values back from its image.
            var uc = new UniversalConstants(EDeviceType.DT1_SMP);
            ((UniversalConstants.TCalibMain.M_SMP)uc.main.d).KalibracniU = 1.5f;
            // Rebuilding from the bytes alone has to choose the SMP form of the main table, as the
            // type check shows.
            var back = new UniversalConstants(new ByteArray(uc.toByteArray().bytes));
            Assert.Equal(1.5f, Assert.IsType<UniversalConstants.TCalibMain.M_SMP>(back.main.d).KalibracniU);
        }

        // Actual data frame: config word, 20-byte header, phase data, 64 harmonic orders of 5
        // tables, phasors, calibration, then 8 wave channels; the last word is a marker.
        static byte[] ActFrame(int samples)
        {
            // For 64 samples: 4 + 20 + 126 + 2560 + 32 + 8 = 2750, plus 8 × 64 × 2 = 1024, gives
            // 3774. For 128 samples the last term is 2048, giving 4798.
            int len = 4 + 20 + 126 + 5 * 4 * 64 * 2 + 32 + 8 + 8 * samples * 2;
            var ba = new ByteArray((ushort)len);
            // The config word is written first; the asserts read it back as 64 harmonic orders,
            // odd, with phasors and wave channel 7.
            ba.append_u32_BE(0, 0xFF407F3F);
            ba.append_u16_BE(13, 5000);                 // freq
            ba.append_u16_BE(24, 2300);                 // uLN[0]
            ba.append_u16_BE((ushort)(len - 2), 0x1234); // waveSamples[7][last]
            return ba.bytes;
        }

        [Fact]
        public void ActualData_DecodesTheLengthsTheCodeKnows()
        {
            foreach (int samples in new[] { 64, 128 })
            {
                byte[] f = ActFrame(samples);
                // Bytes 7 to 12 get distinct values so that the re-encoding check covers them.
                for (int i = 7; i <= 12; i++) f[i] = (byte)i;    // flags, overfl, underfl, inputOutput
                f[110] = 0; f[111] = 53; f[112] = f[113] = 0xFF;  // pst 0.53, then invalid
                Assert.Equal(samples == 64 ? 3774 : 4798, f.Length);
                var a = new SmpActData(new ByteArray(f));
                Assert.Equal(64, a.msgCfgInt.HarmonicCount);
                Assert.True(a.msgCfgInt.isOdd && a.msgCfgInt.isPhasors && a.msgCfgInt.isWavesamples(7));
                Assert.Equal(5000, a.freq);
                Assert.Equal(2300, a.uLN[0]);
                Assert.Equal(0x1234, a.waveSamples[7][samples - 1]);
                // An all-ones pst word decodes to 10000 rather than to a measured value.
                Assert.Equal(10000f, a.pst[1]);
                // Byte-exact re-encoding is checked only for the 64-sample frame.
                if (samples == 64) Assert.Equal(f, a.toByteArray().bytes);
            }
            // Current phasors of 100 in positive sequence, 150 degrees behind U1 (4096 counts a radian).
            byte[] p = ActFrame(64);
            // Angles in counts: −10723/4096 ≈ −2.618 rad = −150°, 6434 ≈ +90° and −2145 ≈ −30°,
            // three phases 120° apart in positive order. The magnitude bytes start at 2719 and the
            // big-endian angles at 2734.
            short[] fi = { -10723, 6434, -2145 };
            for (int i = 0; i < 3; i++) { p[2719 + 2 * i] = 100; p[2734 + 2 * i] = (byte)(fi[i] >> 8); p[2735 + 2 * i] = (byte)fi[i]; }
            Assert.InRange(new SmpActData(new ByteArray(p)).fiUnbI, -150.5f, -149.5f);
            // A 67-byte frame uses a shorter layout, with the frequency at byte 5 and uLN[0] at
            // byte 7.
            var s = new ByteArray((ushort)67);
            s.append_u16_BE(5, 4999);
            s.append_u16_BE(7, 2301);
            var sh = new SmpActData(s);
            Assert.Equal(4999, sh.freq);
            Assert.Equal(2301, sh.uLN[0]);
        }

        [Fact]
        public void ElmerActData_EncodesItsWordsAccumulatorsAndThreeTimes()
        {
            // 369 bytes: address, 4 words and 48 accumulators, two times, 12 maxima with times, a time.
            var ba = new ByteArray((ushort)369);
            // Bytes 1 to 200 hold their own index, so every word and accumulator is distinct. Byte
            // 0, the address, stays 0.
            for (int i = 1; i < 201; i++) ba.bytes[i] = (byte)i;
            ba.counter = 201;
            // From byte 201: k = 0 and 1 each add a time (up to 217), k = 2 to 13 each add a float
            // and a time, 12 bytes apiece (up to 361), and k = 14 adds the last time (369).
            for (int k = 0; k < 15; k++)
            {
                if (k > 1 && k < 14) ba.append_float_be(k);
                ba.append_u64_BE(QUADETORTime.timeToMiliseconds(T0.AddMinutes(k)));
            }
            byte[] enc = new SmpElmerActData(ba).toByteArray().bytes;
            // The encoding drops the address and the twelve maxima with their times. It is bytes 1
            // to 216 (200 bytes plus two times) followed by bytes 361 to 368, 224 bytes in all.
            Assert.Equal(ba.bytes.Skip(1).Take(216).Concat(ba.bytes.Skip(361)), enc);
        }

        static SmpArcConfig MainConfig()
        {
            // A small channel selection whose record is 59 bytes long, laid out as MainRecord
            // writes it.
            return new SmpArcConfig { uLN = 0x11, uLL = 0x01, iL = 0x01, pwr = 0x01, VA = 0x11, FreqAnal = 0x01,
                harm = 0x01, harm_degree = 0x04, flicker = 0x11 };
        }

        static byte[] MainRecord(SmpArcConfig ac)
        {
            // Layout of the 59 bytes: a zero byte, the time (bytes 1 to 8), bytes 9 to 14 left
            // zero, then from byte 15: uLN 6, uLL 2, I 2, P 4, S 12, f 2 + 4, harmonics 6 and
            // flicker 4, reaching byte 57. The 2-byte CRC ends at 59.
            var ba = new ByteArray(ac.getArchiveLength());
            ba.counter = 0;
            ba.append_u8(0);
            ba.append_u64_BE(QUADETORTime.timeToMiliseconds(T0));
            ba.counter = 15;
            ba.append_u16_BE(2300); ba.append_u16_BE(2400); ba.append_u16_BE(2200); // uLN1 avg, max, min
            ba.append_u16_BE(4000);                                             // uLL12
            ba.append_u16_BE(500);                                              // I1
            ba.append_float_be(1.5f);                                           // P1
            ba.append_float_be(2f); ba.append_float_be(3f); ba.append_float_be(1f); // S1 avg, max, min
            ba.append_u16_BE(5000); ba.append_u32_BE(0x01020304);               // f, f analysis
            ba.append_u16_BE(100); ba.append_u16_BE(30); ba.append_u16_BE(10);  // harmonics U1, orders 0, 2, 4
            ba.append_u16_BE(55); ba.append_u16_BE(66);                         // Pst1, Plt1
            ba.genCrc();
            return ba.bytes;
        }

        [Fact]
        public void ArchiveReplies_BecomeElmerAndMainRecords()
        {
            // Two Elmer records in one reply become two SmpArchiveElmer items, in order.
            var elmer = SmpArchiveBase.ArchiveListFactory(new List<MessageQuadetorLong> { Reply(eGetRangeFlag.ELMER, ElmerRecord(10), ElmerRecord(11)) }, Request(null));
            Assert.Equal(2, elmer.Count);
            var e = Assert.IsType<SmpArchiveElmer>(elmer[1]);
            Assert.Equal(T0.AddMinutes(11), e.TimeN);
            // CT[2] matches the record's last accumulator: seed + 23 = 34 for seed 11.
            Assert.Equal(11u + 23, e.CT[2]);
            // maxRec comes from the status block that Reply writes, not from the record itself.
            Assert.Equal(1000u, e.maxRec);
            Assert.Equal(ElmerRecord(11), e.toByteArray().bytes);

            var ac = MainConfig();
            Assert.Equal(59, ac.getArchiveLength());
            byte[] rec = MainRecord(ac);
            var main = SmpArchiveBase.ArchiveListFactory(new List<MessageQuadetorLong> { Reply(eGetRangeFlag.MAIN, rec) }, Request(ac));
            var m = Assert.IsType<SmpArchiveMain>(Assert.Single(main));
            Assert.Equal(T0, m.Time);
            // The word written after the uLN triple reads back as avg_uLL1.
            Assert.Equal(4000, m.U.avg_uLL1);
            Assert.Equal(3f, m.S[0].max[0]);
            // Harmonic values are kept as raw big-endian bytes in HarmBA.
            Assert.Equal(new byte[] { 0, 100, 0, 30, 0, 10 }, m.Harm.HarmBA);
            Assert.Equal(66, m.Flicker.Plt[0]);
            Assert.Equal(rec, m.toByteArray().bytes);

            // Event trend replies: each reply's records are split at its own length, 1220 or 2420.
            Func<List<MessageQuadetorLong>> trendReplies = () => new List<MessageQuadetorLong> {
                Reply(eGetRangeFlag.PQEVENTARCHIVE, TrendRecord(null)), Reply(eGetRangeFlag.PQEVENTARCHIVE, TrendRecord(new byte[1200])) };
            // getRangeBase and the general ArchiveListFactory both yield one record per reply.
            // Only the second record, the 2420-byte one, carries DataI.
            var trend = SmpArchivePqEventTrendArchive.getRangeBase(trendReplies(), Request(null));
            Assert.Equal(2, trend.Count);
            Assert.NotNull(((SmpArchivePqEventTrendArchive)trend[1]).DataI);
            Assert.Equal(2, SmpArchiveBase.ArchiveListFactory(trendReplies(), Request(null)).Count);
        }

        static byte[] TrendRecord(byte[] dataI)
        {
            // Serialises a trend record with 1200 data bytes. A non-null DataI adds its own block,
            // which gives the longer record length.
            return new SmpArchivePqEventTrendArchive { TimeOfEventN = T0, StartTime = T0, PhaseN = 1, Data = new byte[1200], DataI = dataI }.toByteArray().bytes;
        }

        [Fact]
        public void RawArchive_RecoversElmerRecordsByLengthAndCrc()
        {
            // The records are surrounded by junk: 9 bytes of 0x5A, 3 stray bytes and 4 bytes of
            // 0xFF, and the last record ends exactly at the end of the array. GetElmer has to find
            // all three by length and CRC.
            var data = new List<byte>(Enumerable.Repeat((byte)0x5A, 9));
            data.AddRange(ElmerRecord(1));
            data.AddRange(new byte[] { 1, 2, 3 });
            data.AddRange(ElmerRecord(2));
            data.AddRange(Enumerable.Repeat((byte)0xFF, 4));
            data.AddRange(ElmerRecord(3));                 // ends at the last byte
            var raw = new SmpInfoRAWarchiveA { Data = data.ToArray() };
            var found = raw.GetElmer();
            Assert.Equal(3, found.Count);
            Assert.Equal(T0.AddMinutes(2), found[1].TimeN);
            // I[0] equals the record's first accumulator, the seed 2.
            Assert.Equal(2u, found[1].I[0]);
        }

        [Fact]
        public void ArchiveReplies_CountEmptyAndDamagedRecords()
        {
            // An all-0xFF record counts as empty. Flipping one bit at byte 20 of record 3 breaks
            // its CRC.
            byte[] empty = Enumerable.Repeat((byte)0xFF, 107).ToArray();
            byte[] damaged = ElmerRecord(3);
            damaged[20] ^= 1;
            var reply = new List<MessageQuadetorLong> { Reply(eGetRangeFlag.ELMER, ElmerRecord(1), empty, damaged, ElmerRecord(4)) };

            var DR = Request(null);
            DR.AcceptBadRecords = true;
            // With AcceptBadRecords, the empty and damaged records are counted and dropped, and
            // parsing goes on, leaving records 1 and 4.
            Assert.Equal(2, SmpArchiveBase.ArchiveListFactory(reply, DR).Count);
            Assert.Equal(1, DR.EmptyRecords);
            Assert.Equal(1, DR.BadRecords);

            // Without AcceptBadRecords a damaged record ends the list there.
            DR = Request(null);
            // A fresh reply list and request are used, so the counters start at zero.
            reply = new List<MessageQuadetorLong> { Reply(eGetRangeFlag.ELMER, ElmerRecord(1), empty, damaged, ElmerRecord(4)) };
            Assert.Single(SmpArchiveBase.ArchiveListFactory(reply, DR));
            Assert.Equal(0, DR.BadRecords);
        }

        [Fact]
        public void WrongLengthsAreRefused()
        {
            // Each image is one byte off a size the code accepts: identify 17 against 16, config
            // 43 against 44, notebook 63 against 64, and main record 58 against 59.
            Assert.Throws<InvalidStructureException>(() => new SmpIdentify(new ByteArray(new byte[17])));
            Assert.Throws<InvalidStructureException>(() => new SmpStatus(new ByteArray(new byte[204])));
            Assert.Throws<InvalidStructureException>(() => new SmpConfig(new ByteArray(new byte[43])));
            Assert.Throws<InvalidStructureException>(() => new SmpNotebook(new ByteArray(new byte[63])));
            Assert.Throws<InvalidStructureException>(() => new SmpArchiveMain(null, new ByteArray(new byte[58]), MainConfig()));
            // An unknown device type is refused too.
            Assert.Throws<InvalidStructureException>(() => new SmpIdentify(new ByteArray(Identify(1, 0x7777, 0x7777))));
        }

        [Fact]
        public void ProgressSummary_GroupsFailedAddresses()
        {
            var s = new DownloadProgressSummary(10, null);
            // Bad-CRC addresses 5, 6, 7 and 9 form two runs, 5 to 7 and 9, hence BadCrcCounter 2.
            // The time-out intervals 20 to 22 and 23 to 24 touch and merge into one.
            foreach (uint a in new uint[] { 5, 6, 7, 9 }) s.AddBadCrc(a);
            s.AddTimeOut(new ArchiveInterval(20, 22));
            s.AddTimeOut(new ArchiveInterval(23, 24));
            s.OperationsCompleted = 4;
            Assert.Equal(2, s.BadCrcCounter);
            Assert.Equal(1, s.TimeOutCounter);
            // TotalBadRec 9 is 4 bad-CRC addresses plus 5 time-out addresses (20 to 24).
            // MissingOperations is 10 planned minus 4 completed.
            Assert.Equal(9, s.TotalBadRec);
            Assert.Equal(6u, s.MissingOperations);
        }

        /// <summary>The caller's device-operations layer: answers from a device held in memory.</summary>
        class MemoryDevice : IQuadetorDeviceOperations
        {
            /// <summary>
            /// Raw images returned for identify, notebook and Modbus reads; Install is returned as
            /// it is.
            /// </summary>
            public byte[] IdentifyBytes, NotebookBytes, ModbusBytes;
            public SmpInstallConfig Install;
            public Action During; // runs while the notebook is read
            public List<byte[]> Elmer = new List<byte[]>();
            /// <summary>
            /// Counts getSmpArchive calls, so the download test can check how many requests the
            /// paging took.
            /// </summary>
            public int ArchiveRequests;
            public CommunicationControl ComControl { get; set; }

            public QuadetorStructure GetSmpData(DeviceUrl deviceUrl, Type typ)
            {
                // Only the identify structure is answered; other SMP queries get null.
                return typ == typeof(SmpIdentify) ? new SmpIdentify(new ByteArray(IdentifyBytes)) : null;
            }
            public T GetData<T>(DeviceManager devM)
            {
                // During runs before any answer is given, for install-config reads as well as
                // notebook reads.
                if (During != null) During();
                if (typeof(T) == typeof(SmpInstallConfig)) return (T)(object)Install;
                return (T)(object)(typeof(T) == typeof(SmpNotebook) ? new SmpNotebook(new ByteArray(NotebookBytes)) : null);
            }
            public List<SmpArchiveBase> getSmpArchive(DownloadRequest DR)
            {
                // One reply per request, at most archiveCount records from the start address.
                ArchiveRequests++;
                // archiveStartAddress and archiveCount page through Elmer; a page past the end
                // comes back short or empty.
                var recs = Elmer.Skip((int)DR.archiveStartAddress).Take(DR.archiveCount).ToArray();
                return SmpArchiveBase.ArchiveListFactory(new List<MessageQuadetorLong> { Reply(eGetRangeFlag.ELMER, recs) }, DR);
            }

            /// <summary>
            /// Members the tests do not reach throw NotSupportedException, so an unexpected path
            /// fails at once.
            /// </summary>
            public void Connect(DeviceUrl deviceUrl) { throw new NotSupportedException(); }
            public void Disconnect(DeviceUrl deviceUrl) { throw new NotSupportedException(); }
            public T GetData<T>(DeviceManager devM, object InputData) { throw new NotSupportedException(); }
            public QuadetorStructure GetData(DeviceManager devM, Type t, object InputData) { throw new NotSupportedException(); }
            public bool SetData(DeviceManager devM, object InputData, ulong pin) { throw new NotSupportedException(); }
            public bool ResetCmd(DeviceManager devM, SmpDevice.SmpResetCodes resetCMD) { throw new NotSupportedException(); }
            public QuadetorStructure GetZPAData(DeviceUrl deviceUrl, Type typ, object InputData) { throw new NotSupportedException(); }
            public QuadetorStructure GetSmpData(AbstractChannel commChanel, byte deviceAddress, Type typ) { throw new NotSupportedException(); }
            public QuadetorStructure GetSmpData(DeviceUrl deviceUrl, Type typ, object InputData) { throw new NotSupportedException(); }
            public QuadetorStructure GetSmpData(AbstractChannel commChanel, byte deviceAddress, Type typ, object InputData) { throw new NotSupportedException(); }
            public bool SetSmpData(DeviceUrl deviceUrl, object InputData, ulong pin) { throw new NotSupportedException(); }
            public bool resetSmp(DeviceUrl deviceUrl, SmpDevice.SmpResetCodes resetCMD) { throw new NotSupportedException(); }
            /// <summary>
            /// SMY queries get null, the same as a device that does not reply.
            /// </summary>
            public QuadetorStructure GetSmyData(DeviceUrl deviceUrl, Type typ) { return null; }
            public QuadetorStructure GetSmyData(DeviceUrl deviceUrl, Type typ, object InputData) { throw new NotSupportedException(); }
            public bool SetSmyData(DeviceUrl deviceUrl, object InputData) { throw new NotSupportedException(); }
            /// <summary>
            /// Every Modbus read gets the same bytes, whatever the function, start or count.
            /// </summary>
            public ByteArray GetModbusData(DeviceUrl deviceUrl, int fnc, int start, int cnt) { return new ByteArray(ModbusBytes); }
            public bool SetModbusData(DeviceUrl deviceUrl, int start, object data) { throw new NotSupportedException(); }
        }

        [Fact]
        public void DeviceManager_IdentifiesAndDownloadManager_DownloadsElmerArchive()
        {
            // Identify bytes for a SIMON PQ, plus seven Elmer records with index 2 left empty as
            // all 0xFF.
            var dev = new MemoryDevice { IdentifyBytes = Identify(4321, 0x0018, 0x8000), NotebookBytes = Notebook("Plant A", "Feeder 3") };
            for (uint i = 0; i < 7; i++)
                dev.Elmer.Add(i == 2 ? Enumerable.Repeat((byte)0xFF, 107).ToArray() : ElmerRecord(i));

            var devM = new DeviceManager(dev, null, null, null, "ENVIS.Tests", "1.0");
            devM.deviceUrl = new DeviceUrl("com://com1:115200/1");
            // While ConnectedState is not Connect, identification does not yield an SMP type.
            Assert.False(devM.IdentifyDevice(false, false).isDeviceType(EDeviceType.DT1_SMP));   // not connected yet
            devM.ConnectedState = DeviceManager.EConnectionState.Connect;
            dev.During = () => devM.IdentifyDevice(false, false);   // a second call while this one runs changes nothing
            CIdentification id = devM.IdentifyDevice(false, false);
            Assert.True(id.isDeviceType(EDeviceType.DT1_SMP_SIMON_PQ));
            // A successful identification also stores the identify block, the notebook, and an
            // archive list that includes the Elmer archive.
            Assert.Equal(4321u, devM.ident.DeviceNo);
            Assert.Equal("Feeder 3", devM.notebookSMP.measName);
            Assert.Contains((int)EArchiveType.ElmerArchive, devM.aList.GetAll());

            // Live-data ratios: each feeder's neutral current takes its own multiplier, MulN.
            dev.During = null;
            dev.Install = new SmpInstallConfig { Multiplier = new[] { new Multiplier(2f, 3f, 0, null) } };
            var act = new SmpActDataC(devM);
            act.UpdateConfig();
            // With multipliers 2 and 3, the phase and neutral current ratios read 20 and 30.
            Assert.Equal(new[] { 20f, 30f }, new[] { act.S_TI[0], act.S_TIN[0] });

            var dowM = new DownloadManager(devM, null, EZpusobStahovani.AllData, EDestinationStahovani.File, (int)EArchiveType.ElmerArchive);
            // LogStart fills the report header that is checked at the end.
            dowM.LogStart();
            var summary = new DownloadProgressSummary(1, dowM);
            // Starting at 0 with 3 records per request over RecInDR 7 asks for 0–2, 3–5 and 6,
            // three requests in all. The empty record at index 2 is counted, which leaves 6
            // records, and the start address ends at 7.
            var DR = new DownloadRequest(dowM, (byte)eGetRangeFlag.ELMER, 0, 3, 3, summary, null) { archive = EArchiveType.ElmerArchive, RecInDR = 7 };
            DownloadRequest.DownloadData(DR, null);
            Assert.Null(DR.ErrEx);
            Assert.Equal(3, dev.ArchiveRequests);
            Assert.Equal(6, DR.Dlist.Count);
            Assert.Equal(1, DR.EmptyRecords);
            Assert.Equal(7, DR.DownloadedArchives);
            Assert.Equal(7u, DR.archiveStartAddress);
            // The sixth kept record is the last one, seed 6.
            Assert.Equal(T0.AddMinutes(6), ((SmpArchiveElmer)DR.Dlist[5]).TimeN);

            // The caller records what was stored; the report lists the ranges and empty records.
            var ai = new DownloadRepport.ArchiveInfo { Archive = (int)EArchiveType.ElmerArchive, EmptyArchives = DR.EmptyRecords };
            // Items are (start, count), and the report prints them sorted as start to start +
            // count − 1: (0, 2) gives <0 - 1> and (3, 4) gives <3 - 6>.
            ai.Add(new DownloadRepport.ArchiveItem(3, 4));
            ai.Add(new DownloadRepport.ArchiveItem(0, 2));
            dowM.downloadReport.list.Add(ai);
            dowM.downloadReport.RecordsStored = DR.Dlist.Count;
            string report = dowM.downloadReport.CreateReport();
            Assert.Contains("<0 - 1><3 - 6>", report);
            Assert.Contains(": 6", report);
            Assert.Contains("Download Started", dowM.downloadReport.Hlavicka);
            Assert.Contains(devM.deviceUrl.UrlString, dowM.downloadReport.Hlavicka);
        }

        [Fact]
        public void DeviceManager_MbusAttemptAndMeterRegisters()
        {
            // Read as one big-endian u32, 0x05397FB1 = 87654321.
            var dev = new MemoryDevice { ModbusBytes = new byte[] { 0x05, 0x39, 0x7F, 0xB1 } };   // 87654321
            var devM = new DeviceManager(dev, null, null, null, "ENVIS.Tests", "1.0") { ConnectedState = DeviceManager.EConnectionState.Connect };
            devM.deviceUrl = new DeviceUrl("-ID:MBUS$com://com1:115200/1");
            devM.IdentifyDevice(false, false);   // the meter does not answer
            // A newly made DeviceManager does not report the MBUS meter type either.
            Assert.False(new DeviceManager().DeviceConnected.isDeviceType(EDeviceType.DT4_CM_EL_MBUS));

            // One block read with function 3 and count 2, converted as a big-endian u32, gives the
            // device number for both URL forms below.
            var block = new UniversalElmeterData.DataSource.Block { fnc = 3, Count = 2 };
            block.items.Add(new UniversalElmeterData.DataSource.Element { convert = UniversalElmeterData.DataSource.EConversionType.u32_be });
            devM.e_uds = new UniversalElmeterData.DataSource { PropsType = 0x0030, DeviceType = 0x1000 };
            devM.e_uds.list.Add(block);
            foreach (string url in new[] { "-ID:KWZ$com://com1:115200/1", "-ID:MODBUS$com://com1:115200/1" })
            {
                devM.deviceUrl = new DeviceUrl(url);
                devM.IdentifyDevice(false, false);
                // The KWZ and MODBUS URLs both take the device number from the e_uds block applied
                // to the Modbus reply.
                Assert.Equal(87654321u, devM.ident.DeviceNo);
            }
        }
    }
}
