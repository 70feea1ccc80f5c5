/*
 * Reads and writes a device calibration image built from five sections in a fixed order. The image
 * starts with a five-byte header and a 26-byte basic block. Then come the main, correction and
 * special tables, whose byte lengths are taken from the basic block. The header's table-type byte
 * picks which nested record class fills each of the three tables, so the header and basic block
 * have to be parsed before any table. An image can also be built in memory for a device type, with
 * zeroed values and default table lengths of 200, 200 and 70 bytes. Every record pairs a writer
 * with a reader, and the two must keep the same field order.
 */
using System;
using QUADETOR.Lib;
using QUADETOR.Structures.SMP;
using QUADETOR.Types;
using System.Xml.Serialization;
using DevExpress.Xpo;

namespace QUADETOR.Structures
{
    /// <summary>
    /// Serializable marks the class for the runtime serializers, and NonPersistent tells DevExpress
    /// XPO not to map it to storage. One instance holds one image: header, basic block, the three
    /// tables and the CRC read back from the bytes.
    /// </summary>
    [Serializable]
    [NonPersistent]
    public class UniversalConstants : QuadetorStructure
    {
        /// <summary>
        /// Carries the "CAL" identifier, the table-type byte that picks the record classes, and the
        /// version that is copied into each table wrapper.
        /// </summary>
        public TCalibHeader header;
        /// <summary>
        /// Wrapper whose d member is the device-specific main record; on reload it is cut from
        /// exactly basic.TABLE_1_LEN bytes.
        /// </summary>
        public TCalibMain main;
        /// <summary>
        /// Wrapper whose d member is the device-specific correction record; on reload it is cut
        /// from exactly basic.TABLE_2_LEN bytes.
        /// </summary>
        public TCalibCorection corection;
        /// <summary>
        /// Wrapper whose d member is the device-specific special record; on reload it is cut from
        /// exactly basic.TABLE_3_LEN bytes.
        /// </summary>
        public TCalibSpecial special;
        /// <summary>
        /// Set only by fromByteArray, from the two bytes at offset 510. An image built in memory
        /// sets it to 0, and toByteArray does not append it.
        /// </summary>
        public UInt16 CRC;

        /// <summary>
        /// Supplies the three table lengths that fromByteArray uses to cut the tables out of the
        /// input, so it is always parsed before them.
        /// </summary>
        public TCalibBasic basic { get; set; }

        public SmpIdentify ident;


        /// <summary>
        /// Leaves every section null. fromByteArray, or a field-by-field fill, must run before
        /// toByteArray, which calls into each section without null checks.
        /// </summary>
        public UniversalConstants()
        {

        }

        /// <summary>
        /// Only a SIMON_PLUS identification gets its own layout. Every other device is built as
        /// DT1_None, which the builder turns into the SMP layout with table type 1.
        /// </summary>
        public UniversalConstants(SmpIdentify ident)
        {
            if (ident.Identifycation.isDeviceType(new EDeviceType[] { EDeviceType.DT1_SMP_SIMON_PLUS }))
                UniversalConstantsInt(EDeviceType.DT1_SMP_SIMON_PLUS);
            else
                UniversalConstantsInt(EDeviceType.DT1_None);
        }

        /// <summary>
        /// Builds an empty image for the given device type. Only DT1_M_NOVAR and DT1_SMP_SIMON_PLUS
        /// have their own branches, and any other value gets the SMP layout.
        /// </summary>
        public UniversalConstants(EDeviceType DT)
        {
            UniversalConstantsInt(DT);
        }

        /// <summary>
        /// The three branches differ only in the record classes and in the type byte written to the
        /// header: 5 for M_NOVAR, 3 for SIMON_PLUS and 1 for everything else. Each table copies
        /// type and version from the header and its length from basic. The object therefore carries
        /// the same values that fromByteArray later reads to rebuild the tables. Types 2 and 4 are
        /// never produced by this builder.
        /// </summary>
        private void UniversalConstantsInt(EDeviceType DT)
        {
            // The five bytes parse as the identifier 'C','A','L', table type 0 and version 0. The
            // type is overwritten in each branch below, while the version stays 0 and is copied
            // into every table.
            header = new TCalibHeader(new ByteArray(new byte[] { (byte)'C', (byte)'A', (byte)'L', 0, 0 }));

            // Every field starts at zero, including the raw calibration time behind Cal_Date_Time.
            // Only the three table lengths below get nonzero defaults.
            basic = new TCalibBasic();
            basic.Kalibrovano = 0;
            basic.Props_Type = 0;
            basic.Device_Type = 0;
            basic.Device_Number = 0;
            basic.Software_Version = 0;
            basic.Hardware_Version = 0;
            // With these defaults the image runs 5 + 26 + 200 + 200 + 70 = 501 bytes, which still
            // lies before the CRC that fromByteArray reads at offset 510.
            basic.TABLE_1_LEN = 200;
            basic.TABLE_2_LEN = 200;
            basic.TABLE_3_LEN = 70;

            // INICIALIZACE
            if (DT == EDeviceType.DT1_M_NOVAR)
            {
                // MAIN
                main = new TCalibMain();
                // The record class must match the type byte set next, because a reload rebuilds
                // each record from that byte alone: type 5 yields M_NOVAR, C_NOVAR and S_NOVAR.
                main.d = new TCalibMain.M_NOVAR();
                // Set on the header first, so that the three tables below all copy the same value,
                // 5.
                header.TypOfCalibrTab = 5;
                main.TypOfCalibrTab = header.TypOfCalibrTab;
                main.Version = header.Version;
                main.Len = basic.TABLE_1_LEN;
                // KOREKCNI
                corection = new TCalibCorection();
                corection.d = new TCalibCorection.C_NOVAR();
                corection.TypOfCalibrTab = header.TypOfCalibrTab;
                corection.Version = header.Version;
                corection.Len = basic.TABLE_2_LEN;
                // SPECIAL
                special = new TCalibSpecial();
                special.d = new TCalibSpecial.S_NOVAR();
                special.TypOfCalibrTab = header.TypOfCalibrTab;
                special.Version = header.Version;
                special.Len = basic.TABLE_3_LEN;
            }
            else if (DT == EDeviceType.DT1_SMP_SIMON_PLUS)
            {
                // MAIN
                main = new TCalibMain();
                // On reload, type 3 maps to M_SIMON_PLUS, C_SIMON_PLUS and S_SIMON_PLUS, the same
                // classes this branch creates.
                main.d = new TCalibMain.M_SIMON_PLUS();
                // Written to the header before the tables copy it, so all three carry 3.
                header.TypOfCalibrTab = 3;
                main.TypOfCalibrTab = header.TypOfCalibrTab;
                main.Version = header.Version;
                main.Len = basic.TABLE_1_LEN;
                // KOREKCNI
                corection = new TCalibCorection();
                corection.d = new TCalibCorection.C_SIMON_PLUS();
                corection.TypOfCalibrTab = header.TypOfCalibrTab;
                corection.Version = header.Version;
                corection.Len = basic.TABLE_2_LEN;
                // SPECIAL
                special = new TCalibSpecial();
                special.d = new TCalibSpecial.S_SIMON_PLUS();
                special.TypOfCalibrTab = header.TypOfCalibrTab;
                special.Version = header.Version;
                special.Len = basic.TABLE_3_LEN;
            }
            else
            {

                // MAIN
                main = new TCalibMain();
                // Fallback for every other device type, including DT1_None from the identify
                // constructor. Type 1 maps back to the SMP record classes on reload.
                main.d = new TCalibMain.M_SMP();
                // Every table copies this 1 from the header below.
                header.TypOfCalibrTab = 1;
                main.TypOfCalibrTab = header.TypOfCalibrTab;
                main.Version = header.Version;
                main.Len = basic.TABLE_1_LEN;
                // KOREKCNI
                corection = new TCalibCorection();
                corection.d = new TCalibCorection.C_SMP();
                corection.TypOfCalibrTab = header.TypOfCalibrTab;
                corection.Version = header.Version;
                corection.Len = basic.TABLE_2_LEN;
                // SPECIAL
                special = new TCalibSpecial();
                special.d = new TCalibSpecial.S_SMP();
                special.TypOfCalibrTab = header.TypOfCalibrTab;
                special.Version = header.Version;
                special.Len = basic.TABLE_3_LEN;
            }
            // An image built in memory has no checksum yet; a value only arrives through
            // fromByteArray.
            CRC = 0;
        }



        /// <summary>
        /// Parses the image at once, so the header identifier check at the end of fromByteArray can
        /// throw out of this constructor.
        /// </summary>
        public UniversalConstants(ByteArray ba)
        {
            fromByteArray(ba);
        }

        /// <summary>
        /// Appends the five sections in the same order fromByteArray reads them. If a section's
        /// writer changes its length or field order, a reload cuts every later section at the wrong
        /// place. Every section must be non-null, so an instance from the parameterless constructor
        /// has to be filled first.
        /// </summary>
        public override ByteArray toByteArray()
        {
            // Created with 512, the size whose last two bytes, 510 and 511, are where
            // fromByteArray reads the CRC.
            ByteArray ret = new ByteArray(512);
            ret.append_ByteArray(header.toByteArray());
            ret.append_ByteArray(basic.toByteArray());
            ret.append_ByteArray(main.toByteArray());
            ret.append_ByteArray(corection.toByteArray());
            ret.append_ByteArray(special.toByteArray());
            // Called only after all five sections are in place. The CRC field of this object is
            // not used here.
            ret.genCrc();

            return ret;
        }

        /// <summary>
        /// Reads the sections in sequence from ba. The header comes first because its type byte
        /// drives the three tables, and basic comes second because its lengths set how many bytes
        /// each table takes. A type byte outside 1 to 5 raises no error here and leaves each
        /// table's d null.
        /// </summary>
        public override void fromByteArray(ByteArray ba)
        {
            // Exactly 5 and then 26 bytes, the same sizes that TCalibHeader and TCalibBasic write.
            header = new TCalibHeader(ba.read_ByteArray(5));
            basic = new TCalibBasic(ba.read_ByteArray(26));
            // For example, with type 3 and TABLE_1_LEN 200, the next 200 bytes become an
            // M_SIMON_PLUS record. Correction and special follow the same pattern with their own
            // lengths.
            main = new TCalibMain(header.TypOfCalibrTab, header.Version, basic.TABLE_1_LEN, ba.read_ByteArray(basic.TABLE_1_LEN));
            corection = new TCalibCorection(header.TypOfCalibrTab, header.Version, basic.TABLE_2_LEN, ba.read_ByteArray(basic.TABLE_2_LEN));
            special = new TCalibSpecial(header.TypOfCalibrTab, header.Version, basic.TABLE_3_LEN, ba.read_ByteArray(basic.TABLE_3_LEN));

            // Read at a fixed offset rather than from the running position, so it does not depend
            // on the table lengths. With the default lengths the sections end at byte 501, and
            // bytes 501 to 509 belong to no section.
            CRC = ba.read_u16(510); // posledni dva byty

            // The check runs only after every section has been parsed and assigned. When it
            // throws, this object already holds the rejected content.
            if (header.ident0 != (byte)'C' || header.ident1 != (byte)'A' || header.ident2 != (byte)'L')
                throw new Exception("Old calibration table");
        }


        /// <summary>
        /// Five bytes in both directions: three identifier bytes, then the table type and the
        /// version.
        /// </summary>
        public class TCalibHeader : QuadetorStructure
        {
            public byte ident0;
            public byte ident1;
            public byte ident2;

            /// <summary>
            /// Values 1 to 5 select the SMP, SIMON_PQ, SIMON_PLUS, SMC or NOVAR records in all
            /// three tables. Any other value leaves them without a record.
            /// </summary>
            public byte TypOfCalibrTab;
            public byte Version;
            public TCalibHeader()
            {
            }
            public TCalibHeader(ByteArray ba)
            {
                fromByteArray(ba);
            }
            /// <summary>
            /// One byte per field, in the same order toByteArray writes them. Nothing is validated
            /// here; the identifier is checked by the outer fromByteArray.
            /// </summary>
            public override void fromByteArray(ByteArray ba)
            {
                ident0 = ba.read_u8();
                ident1 = ba.read_u8();
                ident2 = ba.read_u8();
                TypOfCalibrTab = ba.read_u8();
                Version = ba.read_u8();
            }
            public override ByteArray toByteArray()
            {
                ByteArray ret = new ByteArray(5);
                ret.append_u8(ident0);
                ret.append_u8(ident1);
                ret.append_u8(ident2);
                ret.append_u8(TypOfCalibrTab);
                ret.append_u8(Version);
                return ret;
            }
        }

        /// <summary>
        /// Fixed at 26 bytes: one 64-bit time (8 bytes) followed by nine 16-bit fields (18 bytes).
        /// </summary>
        public class TCalibBasic : QuadetorStructure
        {
            /// <summary>
            /// Kept in its raw form so that reading and writing reproduce the stored bytes
            /// unchanged; only the public property converts.
            /// </summary>
            private UInt64 _Cal_Date_Time; // Time - 8 B

            /// <summary>
            /// Every get and set converts through QUADETORTime. A newly built table holds a raw
            /// value of 0 here.
            /// </summary>
            public DateTime Cal_Date_Time
            {
                get { return QUADETORTime.milisecondsToTime(_Cal_Date_Time); }
                set { _Cal_Date_Time = QUADETORTime.timeToMiliseconds(value); }   
            }
            public UInt16 Kalibrovano;
            public UInt16 Props_Type;
            public UInt16 Device_Type;
            public UInt16 Device_Number;
            public UInt16 Software_Version;
            public UInt16 Hardware_Version;
            /// <summary>
            /// Byte lengths of the main, correction and special tables. The outer fromByteArray
            /// cuts exactly this many bytes for each table, so they must cover what each record
            /// writes.
            /// </summary>
            public UInt16 TABLE_1_LEN;
            public UInt16 TABLE_2_LEN;
            public UInt16 TABLE_3_LEN;

            public TCalibBasic()
            {
            }
            public TCalibBasic(ByteArray ba)
            {
                fromByteArray(ba);
            }
            /// <summary>
            /// Uses the _BE readers throughout, while the nested table records use the plain
            /// readers. Each field has to use the same variant in reader and writer, or the values
            /// come back byte-swapped.
            /// </summary>
            public override void fromByteArray(ByteArray ba)
            {

                _Cal_Date_Time = ba.read_u64_BE();
                Kalibrovano = ba.read_u16_BE();
                Props_Type = ba.read_u16_BE();
                Device_Type = ba.read_u16_BE();
                Device_Number = ba.read_u16_BE();
                Software_Version = ba.read_u16_BE();
                Hardware_Version = ba.read_u16_BE();
                TABLE_1_LEN = ba.read_u16_BE();
                TABLE_2_LEN = ba.read_u16_BE();
                TABLE_3_LEN = ba.read_u16_BE();
            }
            /// <summary>
            /// Field order and the _BE variants mirror fromByteArray exactly, giving the 26 bytes
            /// the outer reader expects.
            /// </summary>
            public override ByteArray toByteArray()
            {
                ByteArray ret = new ByteArray(26);
                ret.append_u64_BE(_Cal_Date_Time);
                ret.append_u16_BE(Kalibrovano);
                ret.append_u16_BE(Props_Type);
                ret.append_u16_BE(Device_Type);
                ret.append_u16_BE(Device_Number);
                ret.append_u16_BE(Software_Version);
                ret.append_u16_BE(Hardware_Version);
                ret.append_u16_BE(TABLE_1_LEN);
                ret.append_u16_BE(TABLE_2_LEN);
                ret.append_u16_BE(TABLE_3_LEN);
                return ret;
            }
        }
        /// <summary>
        /// d is declared as QuadetorStructure, and XmlSerializer can only handle the concrete
        /// classes stored there if they are listed with XmlInclude. A new record class needs an
        /// entry here as well.
        /// </summary>
        [XmlInclude(typeof(TCalibMain.M_SMP))]
        [XmlInclude(typeof(TCalibMain.M_SIMON_PQ))]
        [XmlInclude(typeof(TCalibMain.M_SIMON_PLUS))]
        [XmlInclude(typeof(TCalibMain.M_SMC))]
        [XmlInclude(typeof(TCalibMain.M_NOVAR))]
        public class TCalibMain : QuadetorStructure
        {

            /// <summary>
            /// The device-specific record. It is null after the parameterless constructor, or when
            /// the type byte is not 1 to 5.
            /// </summary>
            public QuadetorStructure d;
            /// <summary>
            /// Copied from the header, both by the builder and by the parsing constructor.
            /// </summary>
            public byte TypOfCalibrTab;
            public byte Version;
            /// <summary>
            /// The default of 200 matches the builder's TABLE_1_LEN; the parsing constructor
            /// overwrites it with the length from basic.
            /// </summary>
            public UInt16 Len = 200;

            public TCalibMain()
            {
            }
            /// <summary>
            /// Type, version and length are stored, but only the type is used here, to choose the
            /// record class. The version does not change how the bytes are parsed.
            /// </summary>
            public TCalibMain(byte TypOfCalibrTab, byte Version, UInt16 Len, ByteArray ba)
            {
                this.TypOfCalibrTab = TypOfCalibrTab;
                this.Version = Version;
                this.Len = Len;
                // The checks are independent ifs, not a switch, so a value outside 1 to 5 matches
                // none and leaves d null.
                if (TypOfCalibrTab == 1) d = new M_SMP(ba);
                if (TypOfCalibrTab == 2) d = new M_SIMON_PQ(ba);
                if (TypOfCalibrTab == 3) d = new M_SIMON_PLUS(ba);
                if (TypOfCalibrTab == 4) d = new M_SMC(ba);
                if (TypOfCalibrTab == 5) d = new M_NOVAR(ba);
            }

            /// <summary>
            /// Refills the existing record in place. With no record it does nothing, since it has
            /// no way of knowing which layout the bytes follow.
            /// </summary>
            public override void fromByteArray(ByteArray ba)
            {
                if (d == null)
                    return;

                d.fromByteArray(ba);
            }

            /// <summary>
            /// Appends only the record's own bytes, or nothing when d is null. The outer reader
            /// still takes Len bytes for this table, so the record must never write more than Len.
            /// </summary>
            public override ByteArray toByteArray()
            {
                ByteArray ret = new ByteArray(Len);

                if (d != null)
                    ret.append_ByteArray(d.toByteArray());

                return ret;
            }

            /// <summary>
            /// Six floats, then ten 16-bit values. The signed coefficients travel as their unsigned
            /// bit pattern.
            /// </summary>
            public class M_SMP : QuadetorStructure
            {
                public float KalibracniU;
                public float KalibracniI;
                public float KalibracniUin;
                public float KalibracniIin;
                public float KalibracniUout;
                public float KalibracniIout;
                public Int16 kUL1;
                public Int16 kUL2;
                public Int16 kUL3;
                public Int16 kUn;
                public Int16 kIL1;
                public Int16 kIL2;
                public Int16 kIL3;
                public Int16 kIn;
                public UInt16 kAnal;
                public Int16 qAnal;

                public M_SMP()
                {
                }
                public M_SMP(ByteArray ba)
                {
                    fromByteArray(ba);
                }
                public override ByteArray toByteArray()
                {
                    ByteArray ret = new ByteArray(150);
                    ret.append_float(KalibracniU);
                    ret.append_float(KalibracniI);
                    ret.append_float(KalibracniUin);
                    ret.append_float(KalibracniIin);
                    ret.append_float(KalibracniUout);
                    ret.append_float(KalibracniIout);
                    // The cast keeps the bit pattern: a kUL1 of -1 is written as 0xFFFF and
                    // becomes -1 again through the (Int16) cast in fromByteArray.
                    ret.append_u16((ushort)kUL1);
                    ret.append_u16((ushort)kUL2);
                    ret.append_u16((ushort)kUL3);
                    ret.append_u16((ushort)kUn);
                    ret.append_u16((ushort)kIL1);
                    ret.append_u16((ushort)kIL2);
                    ret.append_u16((ushort)kIL3);
                    ret.append_u16((ushort)kIn);
                    ret.append_u16(kAnal);
                    ret.append_u16((ushort)qAnal);
                    return ret;
                }
                /// <summary>
                /// Reads in exactly the order toByteArray writes, so a field added to one side has
                /// to be added at the same position on the other.
                /// </summary>
                public override void fromByteArray(ByteArray ba)
                {
                    // An empty slice leaves every field as it was, which is zero on a freshly
                    // built object.
                    if (ba.bytes.Length == 0) return;

                    KalibracniU = ba.read_float();
                    KalibracniI = ba.read_float();
                    KalibracniUin = ba.read_float();
                    KalibracniIin = ba.read_float();
                    KalibracniUout = ba.read_float();
                    KalibracniIout = ba.read_float();
                    // Reads the raw 16 bits and reinterprets them as signed, undoing the cast in
                    // toByteArray.
                    kUL1 = (Int16)ba.read_u16();
                    kUL2 = (Int16)ba.read_u16();
                    kUL3 = (Int16)ba.read_u16();
                    kUn = (Int16)ba.read_u16();
                    kIL1 = (Int16)ba.read_u16();
                    kIL2 = (Int16)ba.read_u16();
                    kIL3 = (Int16)ba.read_u16();
                    kIn = (Int16)ba.read_u16();
                    kAnal = ba.read_u16();
                    qAnal = (Int16)ba.read_u16();
                }
            }

            /// <summary>
            /// Starts like M_SMP but adds two more sets of four voltage coefficients (_1 and _2).
            /// It then appends eighteen unsigned 16-bit values: four ranges for each of four
            /// current inputs, followed by sn and model.
            /// </summary>
            public class M_SIMON_PQ : QuadetorStructure
            {
                public float KalibracniU;
                public float KalibracniI;
                public float KalibracniUin;
                public float KalibracniIin;
                public float KalibracniUout;
                public float KalibracniIout;
                public Int16 kUL1;
                public Int16 kUL2;
                public Int16 kUL3;
                public Int16 kUn;
                public Int16 kUL1_1;
                public Int16 kUL2_1;
                public Int16 kUL3_1;
                public Int16 kULn_1;
                public Int16 kUL1_2;
                public Int16 kUL2_2;
                public Int16 kUL3_2;
                public Int16 kULn_2;
                public Int16 kIL1;
                public Int16 kIL2;
                public Int16 kIL3;
                public Int16 kIn;
                public UInt16 kAnal;
                public Int16 qAnal;

                /// <summary>
                /// Four inputs times four ranges gives sixteen values, stored input by input and,
                /// within each input, from range 100 up to range 3000.
                /// </summary>
                public UInt16 Flex_Constants_I1_Range_100;
                public UInt16 Flex_Constants_I1_Range_300;
                public UInt16 Flex_Constants_I1_Range_1000;
                public UInt16 Flex_Constants_I1_Range_3000;
                public UInt16 Flex_Constants_I2_Range_100;
                public UInt16 Flex_Constants_I2_Range_300;
                public UInt16 Flex_Constants_I2_Range_1000;
                public UInt16 Flex_Constants_I2_Range_3000;
                public UInt16 Flex_Constants_I3_Range_100;
                public UInt16 Flex_Constants_I3_Range_300;
                public UInt16 Flex_Constants_I3_Range_1000;
                public UInt16 Flex_Constants_I3_Range_3000;
                public UInt16 Flex_Constants_I4_Range_100;
                public UInt16 Flex_Constants_I4_Range_300;
                public UInt16 Flex_Constants_I4_Range_1000;
                public UInt16 Flex_Constants_I4_Range_3000;
                public UInt16 Flex_Constants_sn;
                public UInt16 Flex_Constants_model;

                public M_SIMON_PQ()
                {
                }
                public M_SIMON_PQ(ByteArray ba)
                {
                    fromByteArray(ba);
                }
                /// <summary>
                /// The signed coefficients are written with the same unsigned casts as the other
                /// records, followed by the sixteen range values and then sn and model, matching
                /// fromByteArray.
                /// </summary>
                public override ByteArray toByteArray()
                {
                    ByteArray ret = new ByteArray(150);
                    ret.append_float(KalibracniU);
                    ret.append_float(KalibracniI);
                    ret.append_float(KalibracniUin);
                    ret.append_float(KalibracniIin);
                    ret.append_float(KalibracniUout);
                    ret.append_float(KalibracniIout);
                    ret.append_u16((UInt16)kUL1);
                    ret.append_u16((UInt16)kUL2);
                    ret.append_u16((UInt16)kUL3);
                    ret.append_u16((UInt16)kUn);
                    ret.append_u16((UInt16)kUL1_1);
                    ret.append_u16((UInt16)kUL2_1);
                    ret.append_u16((UInt16)kUL3_1);
                    ret.append_u16((UInt16)kULn_1);
                    ret.append_u16((UInt16)kUL1_2);
                    ret.append_u16((UInt16)kUL2_2);
                    ret.append_u16((UInt16)kUL3_2);
                    ret.append_u16((UInt16)kULn_2);
                    ret.append_u16((UInt16)kIL1);
                    ret.append_u16((UInt16)kIL2);
                    ret.append_u16((UInt16)kIL3);
                    ret.append_u16((UInt16)kIn);
                    ret.append_u16(kAnal);
                    ret.append_u16((UInt16)qAnal);

                    ret.append_u16(Flex_Constants_I1_Range_100);
                    ret.append_u16(Flex_Constants_I1_Range_300);
                    ret.append_u16(Flex_Constants_I1_Range_1000);
                    ret.append_u16(Flex_Constants_I1_Range_3000);

                    ret.append_u16(Flex_Constants_I2_Range_100);
                    ret.append_u16(Flex_Constants_I2_Range_300);
                    ret.append_u16(Flex_Constants_I2_Range_1000);
                    ret.append_u16(Flex_Constants_I2_Range_3000);

                    ret.append_u16(Flex_Constants_I3_Range_100);
                    ret.append_u16(Flex_Constants_I3_Range_300);
                    ret.append_u16(Flex_Constants_I3_Range_1000);
                    ret.append_u16(Flex_Constants_I3_Range_3000);

                    ret.append_u16(Flex_Constants_I4_Range_100);
                    ret.append_u16(Flex_Constants_I4_Range_300);
                    ret.append_u16(Flex_Constants_I4_Range_1000);
                    ret.append_u16(Flex_Constants_I4_Range_3000);

                    ret.append_u16(Flex_Constants_sn);
                    ret.append_u16(Flex_Constants_model);
                    return ret;
                }
                /// <summary>
                /// Mirrors toByteArray field by field. There is no empty-input check here, so the
                /// reads go straight to the slice it is given.
                /// </summary>
                public override void fromByteArray(ByteArray ba)
                {

                    KalibracniU = ba.read_float();
                    KalibracniI = ba.read_float();
                    KalibracniUin = ba.read_float();
                    KalibracniIin = ba.read_float();
                    KalibracniUout = ba.read_float();
                    KalibracniIout = ba.read_float();
                    kUL1 = (Int16)ba.read_u16();
                    kUL2 = (Int16)ba.read_u16();
                    kUL3 = (Int16)ba.read_u16();
                    kUn = (Int16)ba.read_u16();
                    kUL1_1 = (Int16)ba.read_u16();
                    kUL2_1 = (Int16)ba.read_u16();
                    kUL3_1 = (Int16)ba.read_u16();
                    kULn_1 = (Int16)ba.read_u16();
                    kUL1_2 = (Int16)ba.read_u16();
                    kUL2_2 = (Int16)ba.read_u16();
                    kUL3_2 = (Int16)ba.read_u16();
                    kULn_2 = (Int16)ba.read_u16();
                    kIL1 = (Int16)ba.read_u16();
                    kIL2 = (Int16)ba.read_u16();
                    kIL3 = (Int16)ba.read_u16();
                    kIn = (Int16)ba.read_u16();
                    kAnal = ba.read_u16();
                    qAnal = (Int16)ba.read_u16();

                    Flex_Constants_I1_Range_100 = ba.read_u16();
                    Flex_Constants_I1_Range_300 = ba.read_u16();
                    Flex_Constants_I1_Range_1000 = ba.read_u16();
                    Flex_Constants_I1_Range_3000 = ba.read_u16();

                    Flex_Constants_I2_Range_100 = ba.read_u16();
                    Flex_Constants_I2_Range_300 = ba.read_u16();
                    Flex_Constants_I2_Range_1000 = ba.read_u16();
                    Flex_Constants_I2_Range_3000 = ba.read_u16();

                    Flex_Constants_I3_Range_100 = ba.read_u16();
                    Flex_Constants_I3_Range_300 = ba.read_u16();
                    Flex_Constants_I3_Range_1000 = ba.read_u16();
                    Flex_Constants_I3_Range_3000 = ba.read_u16();

                    Flex_Constants_I4_Range_100 = ba.read_u16();
                    Flex_Constants_I4_Range_300 = ba.read_u16();
                    Flex_Constants_I4_Range_1000 = ba.read_u16();
                    Flex_Constants_I4_Range_3000 = ba.read_u16();

                    Flex_Constants_sn = ba.read_u16();
                    Flex_Constants_model = ba.read_u16();
                }
            }

            /// <summary>
            /// Replaces the single-set coefficients of M_SMP with two sets of three voltage
            /// coefficients and two sets of four current coefficients.
            /// </summary>
            public class M_SIMON_PLUS : QuadetorStructure
            {
                public float KalibracniU;
                public float KalibracniI;
                public float KalibracniUin;
                public float KalibracniIin;
                public float KalibracniUout;
                public float KalibracniIout;

                /// <summary>
                /// The _1 and _2 suffixes group the sets: all of set 1 is stored before set 2,
                /// first for voltage and then for current.
                /// </summary>
                public Int16 kUL1_1;
                public Int16 kUL2_1;
                public Int16 kUL3_1;
                public Int16 kUL1_2;
                public Int16 kUL2_2;
                public Int16 kUL3_2;
                public Int16 kIL1_1;
                public Int16 kIL2_1;
                public Int16 kIL3_1;
                public Int16 kIL4_1;
                public Int16 kIL1_2;
                public Int16 kIL2_2;
                public Int16 kIL3_2;
                public Int16 kIL4_2;
                public UInt16 kAnal;

                public Int16 qAnal;

                public M_SIMON_PLUS()
                {
                }
                public M_SIMON_PLUS(ByteArray ba)
                {
                    fromByteArray(ba);
                }
                /// <summary>
                /// Writes six floats and then sixteen 16-bit values, matching fromByteArray's
                /// order.
                /// </summary>
                public override ByteArray toByteArray()
                {
                    ByteArray ret = new ByteArray(150);
                    ret.append_float(KalibracniU);
                    ret.append_float(KalibracniI);
                    ret.append_float(KalibracniUin);
                    ret.append_float(KalibracniIin);
                    ret.append_float(KalibracniUout);
                    ret.append_float(KalibracniIout);
                    ret.append_u16((UInt16)kUL1_1);
                    ret.append_u16((UInt16)kUL2_1);
                    ret.append_u16((UInt16)kUL3_1);
                    ret.append_u16((UInt16)kUL1_2);
                    ret.append_u16((UInt16)kUL2_2);
                    ret.append_u16((UInt16)kUL3_2);
                    ret.append_u16((UInt16)kIL1_1);
                    ret.append_u16((UInt16)kIL2_1);
                    ret.append_u16((UInt16)kIL3_1);
                    ret.append_u16((UInt16)kIL4_1);
                    ret.append_u16((UInt16)kIL1_2);
                    ret.append_u16((UInt16)kIL2_2);
                    ret.append_u16((UInt16)kIL3_2);
                    ret.append_u16((UInt16)kIL4_2);
                    ret.append_u16(kAnal);
                    ret.append_u16((UInt16)qAnal);
                    return ret;
                }
                /// <summary>
                /// Returns early on an empty slice; otherwise it reads in toByteArray's order.
                /// </summary>
                public override void fromByteArray(ByteArray ba)
                {
                    if (ba.bytes.Length == 0) return;

                    KalibracniU = ba.read_float();
                    KalibracniI = ba.read_float();
                    KalibracniUin = ba.read_float();
                    KalibracniIin = ba.read_float();
                    KalibracniUout = ba.read_float();
                    KalibracniIout = ba.read_float();
                    kUL1_1 = (Int16)ba.read_u16();
                    kUL2_1 = (Int16)ba.read_u16();
                    kUL3_1 = (Int16)ba.read_u16();
                    kUL1_2 = (Int16)ba.read_u16();
                    kUL2_2 = (Int16)ba.read_u16();
                    kUL3_2 = (Int16)ba.read_u16();
                    kIL1_1 = (Int16)ba.read_u16();
                    kIL2_1 = (Int16)ba.read_u16();
                    kIL3_1 = (Int16)ba.read_u16();
                    kIL4_1 = (Int16)ba.read_u16();
                    kIL1_2 = (Int16)ba.read_u16();
                    kIL2_2 = (Int16)ba.read_u16();
                    kIL3_2 = (Int16)ba.read_u16();
                    kIL4_2 = (Int16)ba.read_u16();
                    kAnal = ba.read_u16();
                    qAnal = (Int16)ba.read_u16();
                }
            }

            /// <summary>
            /// Keeps M_SMP's voltage and current coefficients but replaces its single kAnal/qAnal
            /// pair with two counts and eight k/q pairs, four for inputs and four for outputs.
            /// </summary>
            public class M_SMC : QuadetorStructure
            {
                public float KalibracniU;
                public float KalibracniI;
                public float KalibracniUin;
                public float KalibracniIin;
                public float KalibracniUout;
                public float KalibracniIout;
                public Int16 kUL1;
                public Int16 kUL2;
                public Int16 kUL3;
                public Int16 kUn;
                public Int16 kIL1;
                public Int16 kIL2;
                public Int16 kIL3;
                public Int16 kIn;
                /// <summary>
                /// The counts are stored like any other field and limit nothing: all four input and
                /// all four output pairs are always written and read.
                /// </summary>
                public UInt16 kAnalICnt;
                public UInt16 kAnalOCnt;
                public UInt16 kAnalI1;
                public Int16 qAnalI1;
                public UInt16 kAnalI2;
                public Int16 qAnalI2;
                public UInt16 kAnalI3;
                public Int16 qAnalI3;
                public UInt16 kAnalI4;
                public Int16 qAnalI4;
                public UInt16 kAnalO1;
                public Int16 qAnalO1;
                public UInt16 kAnalO2;
                public Int16 qAnalO2;
                public UInt16 kAnalO3;
                public Int16 qAnalO3;
                public UInt16 kAnalO4;
                public Int16 qAnalO4;

                public M_SMC()
                {
                }
                public M_SMC(ByteArray ba)
                {
                    fromByteArray(ba);
                }
                /// <summary>
                /// Writes the eight analog pairs in alternating k, q order, the same order
                /// fromByteArray expects.
                /// </summary>
                public override ByteArray toByteArray()
                {
                    ByteArray ret = new ByteArray(150);
                    ret.append_float(KalibracniU);
                    ret.append_float(KalibracniI);
                    ret.append_float(KalibracniUin);
                    ret.append_float(KalibracniIin);
                    ret.append_float(KalibracniUout);
                    ret.append_float(KalibracniIout);
                    ret.append_u16((UInt16)kUL1);
                    ret.append_u16((UInt16)kUL2);
                    ret.append_u16((UInt16)kUL3);
                    ret.append_u16((UInt16)kUn);
                    ret.append_u16((UInt16)kIL1);
                    ret.append_u16((UInt16)kIL2);
                    ret.append_u16((UInt16)kIL3);
                    ret.append_u16((UInt16)kIn);
                    ret.append_u16(kAnalICnt);
                    ret.append_u16(kAnalOCnt);
                    ret.append_u16(kAnalI1);
                    ret.append_u16((UInt16)qAnalI1);
                    ret.append_u16(kAnalI2);
                    ret.append_u16((UInt16)qAnalI2);
                    ret.append_u16(kAnalI3);
                    ret.append_u16((UInt16)qAnalI3);
                    ret.append_u16(kAnalI4);
                    ret.append_u16((UInt16)qAnalI4);
                    ret.append_u16(kAnalO1);
                    ret.append_u16((UInt16)qAnalO1);
                    ret.append_u16(kAnalO2);
                    ret.append_u16((UInt16)qAnalO2);
                    ret.append_u16(kAnalO3);
                    ret.append_u16((UInt16)qAnalO3);
                    ret.append_u16(kAnalO4);
                    ret.append_u16((UInt16)qAnalO4);
                    return ret;
                }
                /// <summary>
                /// Mirrors toByteArray; unsigned k values are read directly, and the signed q
                /// values pass through the (Int16) cast.
                /// </summary>
                public override void fromByteArray(ByteArray ba)
                {
                    if (ba.bytes.Length == 0) return;

                    KalibracniU = ba.read_float();
                    KalibracniI = ba.read_float();
                    KalibracniUin = ba.read_float();
                    KalibracniIin = ba.read_float();
                    KalibracniUout = ba.read_float();
                    KalibracniIout = ba.read_float();
                    kUL1 = (Int16)ba.read_u16();
                    kUL2 = (Int16)ba.read_u16();
                    kUL3 = (Int16)ba.read_u16();
                    kUn = (Int16)ba.read_u16();
                    kIL1 = (Int16)ba.read_u16();
                    kIL2 = (Int16)ba.read_u16();
                    kIL3 = (Int16)ba.read_u16();
                    kIn = (Int16)ba.read_u16();
                    kAnalICnt = ba.read_u16();
                    kAnalOCnt = ba.read_u16();
                    kAnalI1 = ba.read_u16();
                    qAnalI1 = (Int16)ba.read_u16();
                    kAnalI2 = ba.read_u16();
                    qAnalI2 = (Int16)ba.read_u16();
                    kAnalI3 = ba.read_u16();
                    qAnalI3 = (Int16)ba.read_u16();
                    kAnalI4 = ba.read_u16();
                    qAnalI4 = (Int16)ba.read_u16();
                    kAnalO1 = ba.read_u16();
                    qAnalO1 = (Int16)ba.read_u16();
                    kAnalO2 = ba.read_u16();
                    qAnalO2 = (Int16)ba.read_u16();
                    kAnalO3 = ba.read_u16();
                    qAnalO3 = (Int16)ba.read_u16();
                    kAnalO4 = ba.read_u16();
                    qAnalO4 = (Int16)ba.read_u16();
                }
            }

            /// <summary>
            /// A single set of voltage coefficients, followed by three sets of three current
            /// coefficients (_1, _2, _3).
            /// </summary>
            public class M_NOVAR : QuadetorStructure
            {
                public float KalibracniU;
                public float KalibracniI;
                public float KalibracniUin;
                public float KalibracniIin;
                public float KalibracniUout;
                public float KalibracniIout;
                public Int16 kUL1;
                public Int16 kUL2;
                public Int16 kUL3;
                public Int16 kUn;
                /// <summary>
                /// The current sets are stored set by set, with phases 1 to 3 inside each set, in
                /// both the writer and the reader.
                /// </summary>
                public Int16 kIL1_1;
                public Int16 kIL2_1;
                public Int16 kIL3_1;
                public Int16 kIL1_2;
                public Int16 kIL2_2;
                public Int16 kIL3_2;
                public Int16 kIL1_3;
                public Int16 kIL2_3;
                public Int16 kIL3_3;
                public UInt16 kAnal;
                public Int16 qAnal;

                public M_NOVAR()
                {
                }
                public M_NOVAR(ByteArray ba)
                {
                    fromByteArray(ba);
                }
                /// <summary>
                /// Writes six floats and then seventeen 16-bit values.
                /// </summary>
                public override ByteArray toByteArray()
                {
                    ByteArray ret = new ByteArray(150);
                    ret.append_float(KalibracniU);
                    ret.append_float(KalibracniI);
                    ret.append_float(KalibracniUin);
                    ret.append_float(KalibracniIin);
                    ret.append_float(KalibracniUout);
                    ret.append_float(KalibracniIout);
                    ret.append_u16((UInt16)kUL1);
                    ret.append_u16((UInt16)kUL2);
                    ret.append_u16((UInt16)kUL3);
                    ret.append_u16((UInt16)kUn);
                    ret.append_u16((UInt16)kIL1_1);
                    ret.append_u16((UInt16)kIL2_1);
                    ret.append_u16((UInt16)kIL3_1);
                    ret.append_u16((UInt16)kIL1_2);
                    ret.append_u16((UInt16)kIL2_2);
                    ret.append_u16((UInt16)kIL3_2);
                    ret.append_u16((UInt16)kIL1_3);
                    ret.append_u16((UInt16)kIL2_3);
                    ret.append_u16((UInt16)kIL3_3);
                    ret.append_u16(kAnal);
                    ret.append_u16((UInt16)qAnal);

                    return ret;
                }
                /// <summary>
                /// Returns early on an empty slice; otherwise it reads in toByteArray's order.
                /// </summary>
                public override void fromByteArray(ByteArray ba)
                {
                    if (ba.bytes.Length == 0) return;

                    KalibracniU = ba.read_float();
                    KalibracniI = ba.read_float();
                    KalibracniUin = ba.read_float();
                    KalibracniIin = ba.read_float();
                    KalibracniUout = ba.read_float();
                    KalibracniIout = ba.read_float();
                    kUL1 = (Int16)ba.read_u16();
                    kUL2 = (Int16)ba.read_u16();
                    kUL3 = (Int16)ba.read_u16();
                    kUn = (Int16)ba.read_u16();
                    kIL1_1 = (Int16)ba.read_u16();
                    kIL2_1 = (Int16)ba.read_u16();
                    kIL3_1 = (Int16)ba.read_u16();
                    kIL1_2 = (Int16)ba.read_u16();
                    kIL2_2 = (Int16)ba.read_u16();
                    kIL3_2 = (Int16)ba.read_u16();
                    kIL1_3 = (Int16)ba.read_u16();
                    kIL2_3 = (Int16)ba.read_u16();
                    kIL3_3 = (Int16)ba.read_u16();
                    kAnal = ba.read_u16();
                    qAnal = (Int16)ba.read_u16();
                }
            }

        }

        /// <summary>
        /// The same XmlInclude requirement as TCalibMain, here for the correction records held in
        /// d.
        /// </summary>
        [XmlInclude(typeof(TCalibCorection.C_SMP))]
        [XmlInclude(typeof(TCalibCorection.C_SIMON_PQ))]
        [XmlInclude(typeof(TCalibCorection.C_SIMON_PLUS))]
        [XmlInclude(typeof(TCalibCorection.C_SMC))]
        [XmlInclude(typeof(TCalibCorection.C_NOVAR))]
        public class TCalibCorection : QuadetorStructure
        {
            /// <summary>
            /// Null after the parameterless constructor or for an unknown type byte. The
            /// fromByteArray and toByteArray below then do nothing or write nothing.
            /// </summary>
            public QuadetorStructure d;
            public byte TypOfCalibrTab;
            public byte Version;
            public UInt16 Len = 200;

            public TCalibCorection()
            {
            }
            /// <summary>
            /// Chooses the record class from the type byte in the same way as TCalibMain, so type 3
            /// gives C_SIMON_PLUS. The version is stored but not consulted.
            /// </summary>
            public TCalibCorection(byte TypOfCalibrTab, byte Version, UInt16 Len, ByteArray ba)
            {
                this.TypOfCalibrTab = TypOfCalibrTab;
                this.Version = Version;
                this.Len = Len;
                if (TypOfCalibrTab == 1) d = new C_SMP(ba);
                if (TypOfCalibrTab == 2) d = new C_SIMON_PQ(ba);
                if (TypOfCalibrTab == 3) d = new C_SIMON_PLUS(ba);
                if (TypOfCalibrTab == 4) d = new C_SMC(ba);
                if (TypOfCalibrTab == 5) d = new C_NOVAR(ba);
            }

            /// <summary>
            /// Refills the existing record in place, and is a no-op when there is none.
            /// </summary>
            public override void fromByteArray(ByteArray ba)
            {
                if (d == null)
                    return;

                d.fromByteArray(ba);
            }

            /// <summary>
            /// Appends only the record's bytes, or nothing for a null record. The outer reader
            /// still takes Len bytes for this table.
            /// </summary>
            public override ByteArray toByteArray()
            {
                ByteArray ret = new ByteArray(Len);

                if (d != null)
                    ret.append_ByteArray(d.toByteArray());

                return ret;
            }

            /// <summary>
            /// Holds 29 floats: eight scalar k/q pairs with 50 and 60 suffixes, then four
            /// five-element arrays, then KHsgFi.
            /// </summary>
            public class C_SMP : QuadetorStructure
            {
                public float korekceF_k_U_50;
                public float korekceF_q_U_50;
                public float korekceF_k_I_50;
                public float korekceF_q_I_50;
                public float korekceF_k_U_60;
                public float korekceF_q_U_60;
                public float korekceF_k_I_60;
                public float korekceF_q_I_60;

                /// <summary>
                /// The arrays are created with five elements and the loops use the literal 5. An
                /// array shorter than five, for example one replaced through XML deserialization,
                /// makes the loops throw IndexOutOfRangeException.
                /// </summary>
                public float[] korekceHarmU_50 = new float[5];
                public float[] korekceHarmI_50 = new float[5];
                public float[] korekceHarmU_60 = new float[5];
                public float[] korekceHarmI_60 = new float[5];
                public float KHsgFi;

                public C_SMP()
                {
                }
                public C_SMP(ByteArray ba)
                {
                    fromByteArray(ba);
                }
                /// <summary>
                /// Writes the scalars, then each array element by element, then KHsgFi, in the
                /// order fromByteArray reads them.
                /// </summary>
                public override ByteArray toByteArray()
                {
                    ByteArray ret = new ByteArray(150);
                    ret.append_float(korekceF_k_U_50);
                    ret.append_float(korekceF_q_U_50);
                    ret.append_float(korekceF_k_I_50);
                    ret.append_float(korekceF_q_I_50);
                    ret.append_float(korekceF_k_U_60);
                    ret.append_float(korekceF_q_U_60);
                    ret.append_float(korekceF_k_I_60);
                    ret.append_float(korekceF_q_I_60);

                    // The arrays go out one after another, U_50, I_50, U_60, I_60, each as five
                    // consecutive floats.
                    for (int i = 0; i < 5; i++)
                        ret.append_float(korekceHarmU_50[i]);

                    for (int i = 0; i < 5; i++)
                        ret.append_float(korekceHarmI_50[i]);

                    for (int i = 0; i < 5; i++)
                        ret.append_float(korekceHarmU_60[i]);

                    for (int i = 0; i < 5; i++)
                        ret.append_float(korekceHarmI_60[i]);

                    ret.append_float(KHsgFi);
                    return ret;
                }
                /// <summary>
                /// Returns early on an empty slice. Otherwise it reads the scalars, fills the
                /// existing arrays in place rather than replacing them, and reads KHsgFi last.
                /// </summary>
                public override void fromByteArray(ByteArray ba)
                {
                    if (ba.bytes.Length == 0) return;

                    korekceF_k_U_50 = ba.read_float();
                    korekceF_q_U_50 = ba.read_float();
                    korekceF_k_I_50 = ba.read_float();
                    korekceF_q_I_50 = ba.read_float();
                    korekceF_k_U_60 = ba.read_float();
                    korekceF_q_U_60 = ba.read_float();
                    korekceF_k_I_60 = ba.read_float();
                    korekceF_q_I_60 = ba.read_float();

                    for (int i = 0; i < 5; i++)
                        korekceHarmU_50[i] = ba.read_float();

                    for (int i = 0; i < 5; i++)
                        korekceHarmI_50[i] = ba.read_float();

                    for (int i = 0; i < 5; i++)
                        korekceHarmU_60[i] = ba.read_float();

                    for (int i = 0; i < 5; i++)
                        korekceHarmI_60[i] = ba.read_float();

                    KHsgFi = ba.read_float();
                }
            }

            /// <summary>
            /// Same layout and field order as C_SMP: 29 floats in total.
            /// </summary>
            public class C_SIMON_PQ : QuadetorStructure
            {
                public float korekceF_k_U_50;
                public float korekceF_q_U_50;
                public float korekceF_k_I_50;
                public float korekceF_q_I_50;
                public float korekceF_k_U_60;
                public float korekceF_q_U_60;
                public float korekceF_k_I_60;
                public float korekceF_q_I_60;

                public float[] korekceHarmU_50 = new float[5];
                public float[] korekceHarmI_50 = new float[5];
                public float[] korekceHarmU_60 = new float[5];
                public float[] korekceHarmI_60 = new float[5];
                public float KHsgFi;

                public C_SIMON_PQ()
                {
                }
                public C_SIMON_PQ(ByteArray ba)
                {
                    fromByteArray(ba);
                }
                /// <summary>
                /// Identical sequence to C_SMP's writer.
                /// </summary>
                public override ByteArray toByteArray()
                {
                    ByteArray ret = new ByteArray(150);
                    ret.append_float(korekceF_k_U_50);
                    ret.append_float(korekceF_q_U_50);
                    ret.append_float(korekceF_k_I_50);
                    ret.append_float(korekceF_q_I_50);
                    ret.append_float(korekceF_k_U_60);
                    ret.append_float(korekceF_q_U_60);
                    ret.append_float(korekceF_k_I_60);
                    ret.append_float(korekceF_q_I_60);

                    for (int i = 0; i < 5; i++)
                        ret.append_float(korekceHarmU_50[i]);

                    for (int i = 0; i < 5; i++)
                        ret.append_float(korekceHarmI_50[i]);

                    for (int i = 0; i < 5; i++)
                        ret.append_float(korekceHarmU_60[i]);

                    for (int i = 0; i < 5; i++)
                        ret.append_float(korekceHarmI_60[i]);

                    ret.append_float(KHsgFi);
                    return ret;
                }
                /// <summary>
                /// Mirrors toByteArray without an empty-input check, filling the existing
                /// five-element arrays in place.
                /// </summary>
                public override void fromByteArray(ByteArray ba)
                {
                    korekceF_k_U_50 = ba.read_float();
                    korekceF_q_U_50 = ba.read_float();
                    korekceF_k_I_50 = ba.read_float();
                    korekceF_q_I_50 = ba.read_float();
                    korekceF_k_U_60 = ba.read_float();
                    korekceF_q_U_60 = ba.read_float();
                    korekceF_k_I_60 = ba.read_float();
                    korekceF_q_I_60 = ba.read_float();

                    for (int i = 0; i < 5; i++)
                        korekceHarmU_50[i] = ba.read_float();

                    for (int i = 0; i < 5; i++)
                        korekceHarmI_50[i] = ba.read_float();

                    for (int i = 0; i < 5; i++)
                        korekceHarmU_60[i] = ba.read_float();

                    for (int i = 0; i < 5; i++)
                        korekceHarmI_60[i] = ba.read_float();

                    KHsgFi = ba.read_float();
                }
            }

            /// <summary>
            /// Same layout as C_SMP, so a type-3 correction table has the same byte format as a
            /// type-1 one.
            /// </summary>
            public class C_SIMON_PLUS : QuadetorStructure
            {
                public float korekceF_k_U_50;
                public float korekceF_q_U_50;
                public float korekceF_k_I_50;
                public float korekceF_q_I_50;
                public float korekceF_k_U_60;
                public float korekceF_q_U_60;
                public float korekceF_k_I_60;
                public float korekceF_q_I_60;

                public float[] korekceHarmU_50 = new float[5];
                public float[] korekceHarmI_50 = new float[5];
                public float[] korekceHarmU_60 = new float[5];
                public float[] korekceHarmI_60 = new float[5];
                public float KHsgFi;

                public C_SIMON_PLUS()
                {
                }
                public C_SIMON_PLUS(ByteArray ba)
                {
                    fromByteArray(ba);
                }
                /// <summary>
                /// Identical sequence to C_SMP's writer.
                /// </summary>
                public override ByteArray toByteArray()
                {
                    ByteArray ret = new ByteArray(150);
                    ret.append_float(korekceF_k_U_50);
                    ret.append_float(korekceF_q_U_50);
                    ret.append_float(korekceF_k_I_50);
                    ret.append_float(korekceF_q_I_50);
                    ret.append_float(korekceF_k_U_60);
                    ret.append_float(korekceF_q_U_60);
                    ret.append_float(korekceF_k_I_60);
                    ret.append_float(korekceF_q_I_60);

                    for (int i = 0; i < 5; i++)
                        ret.append_float(korekceHarmU_50[i]);

                    for (int i = 0; i < 5; i++)
                        ret.append_float(korekceHarmI_50[i]);

                    for (int i = 0; i < 5; i++)
                        ret.append_float(korekceHarmU_60[i]);

                    for (int i = 0; i < 5; i++)
                        ret.append_float(korekceHarmI_60[i]);

                    ret.append_float(KHsgFi);
                    return ret;
                }
                /// <summary>
                /// Returns early on an empty slice; otherwise it fills the scalars and the existing
                /// arrays in toByteArray's order.
                /// </summary>
                public override void fromByteArray(ByteArray ba)
                {
                    if (ba.bytes.Length == 0) return;

                    korekceF_k_U_50 = ba.read_float();
                    korekceF_q_U_50 = ba.read_float();
                    korekceF_k_I_50 = ba.read_float();
                    korekceF_q_I_50 = ba.read_float();
                    korekceF_k_U_60 = ba.read_float();
                    korekceF_q_U_60 = ba.read_float();
                    korekceF_k_I_60 = ba.read_float();
                    korekceF_q_I_60 = ba.read_float();

                    for (int i = 0; i < 5; i++)
                        korekceHarmU_50[i] = ba.read_float();

                    for (int i = 0; i < 5; i++)
                        korekceHarmI_50[i] = ba.read_float();

                    for (int i = 0; i < 5; i++)
                        korekceHarmU_60[i] = ba.read_float();

                    for (int i = 0; i < 5; i++)
                        korekceHarmI_60[i] = ba.read_float();

                    KHsgFi = ba.read_float();
                }
            }

            /// <summary>
            /// Only the eight scalar k/q pairs. It has no harmonic arrays and no KHsgFi.
            /// </summary>
            public class C_SMC : QuadetorStructure
            {
                public float korekceF_k_U_50;
                public float korekceF_q_U_50;
                public float korekceF_k_I_50;
                public float korekceF_q_I_50;
                public float korekceF_k_U_60;
                public float korekceF_q_U_60;
                public float korekceF_k_I_60;
                public float korekceF_q_I_60;

                public C_SMC()
                {
                }
                public C_SMC(ByteArray ba)
                {
                    fromByteArray(ba);
                }
                /// <summary>
                /// Writes the eight floats in the order fromByteArray reads them.
                /// </summary>
                public override ByteArray toByteArray()
                {
                    ByteArray ret = new ByteArray(150);
                    ret.append_float(korekceF_k_U_50);
                    ret.append_float(korekceF_q_U_50);
                    ret.append_float(korekceF_k_I_50);
                    ret.append_float(korekceF_q_I_50);
                    ret.append_float(korekceF_k_U_60);
                    ret.append_float(korekceF_q_U_60);
                    ret.append_float(korekceF_k_I_60);
                    ret.append_float(korekceF_q_I_60);

                    return ret;
                }
                /// <summary>
                /// An empty slice leaves all eight values unchanged.
                /// </summary>
                public override void fromByteArray(ByteArray ba)
                {
                    if (ba.bytes.Length == 0) return;

                    korekceF_k_U_50 = ba.read_float();
                    korekceF_q_U_50 = ba.read_float();
                    korekceF_k_I_50 = ba.read_float();
                    korekceF_q_I_50 = ba.read_float();
                    korekceF_k_U_60 = ba.read_float();
                    korekceF_q_U_60 = ba.read_float();
                    korekceF_k_I_60 = ba.read_float();
                    korekceF_q_I_60 = ba.read_float();
                }
            }

            /// <summary>
            /// Same eight-float layout as C_SMC.
            /// </summary>
            public class C_NOVAR : QuadetorStructure
            {
                public float korekceF_k_U_50;
                public float korekceF_q_U_50;
                public float korekceF_k_I_50;
                public float korekceF_q_I_50;
                public float korekceF_k_U_60;
                public float korekceF_q_U_60;
                public float korekceF_k_I_60;
                public float korekceF_q_I_60;

                public C_NOVAR()
                {
                }
                public C_NOVAR(ByteArray ba)
                {
                    fromByteArray(ba);
                }
                /// <summary>
                /// Writes the eight floats in the order fromByteArray reads them.
                /// </summary>
                public override ByteArray toByteArray()
                {
                    ByteArray ret = new ByteArray(150);
                    ret.append_float(korekceF_k_U_50);
                    ret.append_float(korekceF_q_U_50);
                    ret.append_float(korekceF_k_I_50);
                    ret.append_float(korekceF_q_I_50);
                    ret.append_float(korekceF_k_U_60);
                    ret.append_float(korekceF_q_U_60);
                    ret.append_float(korekceF_k_I_60);
                    ret.append_float(korekceF_q_I_60);
                    return ret;
                }
                /// <summary>
                /// An empty slice leaves all eight values unchanged.
                /// </summary>
                public override void fromByteArray(ByteArray ba)
                {
                    if (ba.bytes.Length == 0) return;

                    korekceF_k_U_50 = ba.read_float();
                    korekceF_q_U_50 = ba.read_float();
                    korekceF_k_I_50 = ba.read_float();
                    korekceF_q_I_50 = ba.read_float();
                    korekceF_k_U_60 = ba.read_float();
                    korekceF_q_U_60 = ba.read_float();
                    korekceF_k_I_60 = ba.read_float();
                    korekceF_q_I_60 = ba.read_float();
                }
            }
        }

        /// <summary>
        /// The same XmlInclude requirement as the other tables, here for the special records held
        /// in d.
        /// </summary>
        [XmlInclude(typeof(TCalibSpecial.S_SMP))]
        [XmlInclude(typeof(TCalibSpecial.S_SIMON_PQ))]
        [XmlInclude(typeof(TCalibSpecial.S_SIMON_PLUS))]
        [XmlInclude(typeof(TCalibSpecial.S_SMC))]
        [XmlInclude(typeof(TCalibSpecial.S_NOVAR))]
        public class TCalibSpecial : QuadetorStructure
        {
            /// <summary>
            /// Null after the parameterless constructor or for an unknown type byte.
            /// </summary>
            public QuadetorStructure d;
            public byte TypOfCalibrTab;
            public byte Version;
            /// <summary>
            /// The default of 70 matches the builder's TABLE_3_LEN; the parsing constructor
            /// replaces it with the length from basic.
            /// </summary>
            public UInt16 Len = 70;

            public TCalibSpecial()
            {
            }
            /// <summary>
            /// Uses the same type-to-class mapping as the other two wrappers, so all three tables
            /// of one image always share a layout family.
            /// </summary>
            public TCalibSpecial(byte TypOfCalibrTab, byte Version, UInt16 Len, ByteArray ba)
            {
                this.TypOfCalibrTab = TypOfCalibrTab;
                this.Version = Version;
                this.Len = Len;
                if (TypOfCalibrTab == 1) d = new S_SMP(ba);
                if (TypOfCalibrTab == 2) d = new S_SIMON_PQ(ba);
                if (TypOfCalibrTab == 3) d = new S_SIMON_PLUS(ba);
                if (TypOfCalibrTab == 4) d = new S_SMC(ba);
                if (TypOfCalibrTab == 5) d = new S_NOVAR(ba);
            }

            /// <summary>
            /// Refills the existing record in place, and does nothing when no record was chosen.
            /// </summary>
            public override void fromByteArray(ByteArray ba)
            {
                if (d == null)
                    return;

                d.fromByteArray(ba);
            }

            /// <summary>
            /// Appends only the record's bytes, or nothing for a null record, while the outer
            /// reader takes Len bytes for this table.
            /// </summary>
            public override ByteArray toByteArray()
            {
                ByteArray ret = new ByteArray(Len);

                if (d != null)
                    ret.append_ByteArray(d.toByteArray());

                return ret;
            }

            /// <summary>
            /// Twenty bytes: two 16-bit values, one 32-bit value, two more 16-bit values and a
            /// 64-bit MAC, in that order both ways.
            /// </summary>
            public class S_SMP : QuadetorStructure
            {
                public UInt16 SaveToFlash;
                public UInt16 HW_Modules;

                // S+
                public UInt32 SMP_PLUS;

                // uprava pro subTypes
                public UInt16 SubDeviceType;
                public UInt16 Res0;

                /// <summary>
                /// A 64-bit value written and read with the plain (non-_BE) methods, like the rest
                /// of this record.
                /// </summary>
                public UInt64 MAC;

                public S_SMP()
                {
                }
                public S_SMP(ByteArray ba)
                {
                    fromByteArray(ba);
                }
                /// <summary>
                /// Writes the six fields in declaration order, which is the order fromByteArray
                /// reads them.
                /// </summary>
                public override ByteArray toByteArray()
                {
                    ByteArray ret = new ByteArray(50);
                    ret.append_u16(SaveToFlash);
                    ret.append_u16(HW_Modules);
                    ret.append_u32(SMP_PLUS);
                    ret.append_u16(SubDeviceType);
                    ret.append_u16(Res0);
                    ret.append_u64(MAC);
                    return ret;
                }
                /// <summary>
                /// An empty slice leaves all six fields unchanged.
                /// </summary>
                public override void fromByteArray(ByteArray ba)
                {
                    if (ba.bytes.Length == 0) return;

                    SaveToFlash = ba.read_u16();
                    HW_Modules = ba.read_u16();
                    SMP_PLUS = ba.read_u32();
                    SubDeviceType = ba.read_u16();
                    Res0 = ba.read_u16();
                    MAC = ba.read_u64();
                }
            }


            /// <summary>
            /// Same twenty-byte layout as S_SMP.
            /// </summary>
            public class S_SIMON_PQ : QuadetorStructure
            {
                public UInt16 SaveToFlash;
                public UInt16 HW_Modules;
                public UInt32 SMP_PLUS;
                public UInt16 SubDeviceType;
                public UInt16 Res0;
                public UInt64 MAC;

                public S_SIMON_PQ()
                {
                }
                public S_SIMON_PQ(ByteArray ba)
                {
                    fromByteArray(ba);
                }
                /// <summary>
                /// Identical sequence to S_SMP's writer.
                /// </summary>
                public override ByteArray toByteArray()
                {
                    ByteArray ret = new ByteArray(50);
                    ret.append_u16(SaveToFlash);
                    ret.append_u16(HW_Modules);
                    ret.append_u32(SMP_PLUS);
                    ret.append_u16(SubDeviceType);
                    ret.append_u16(Res0);
                    ret.append_u64(MAC);

                    return ret;
                }
                /// <summary>
                /// Returns early on an empty slice; otherwise it reads the six fields in
                /// toByteArray's order.
                /// </summary>
                public override void fromByteArray(ByteArray ba)
                {
                    if (ba.bytes.Length == 0) return;

                    SaveToFlash = ba.read_u16();
                    HW_Modules = ba.read_u16();
                    SMP_PLUS = ba.read_u32();
                    SubDeviceType = ba.read_u16();
                    Res0 = ba.read_u16();
                    MAC = ba.read_u64();
                }
            }

            /// <summary>
            /// Only four 16-bit values, eight bytes in all. It lacks the SMP_PLUS, Res0 and MAC
            /// fields of S_SMP.
            /// </summary>
            public class S_SIMON_PLUS : QuadetorStructure
            {
                public UInt16 SaveToFlash;
                public UInt16 HW_Modules;
                public UInt16 SubDeviceType;
                /// <summary>
                /// Signed, but stored through its unsigned bit pattern: -5 is written as 0xFFFB and
                /// read back as -5.
                /// </summary>
                public Int16 RTC_SINCH; // v ms

                public S_SIMON_PLUS()
                {
                }
                public S_SIMON_PLUS(ByteArray ba)
                {
                    fromByteArray(ba);
                }
                /// <summary>
                /// Writes the four values in declaration order.
                /// </summary>
                public override ByteArray toByteArray()
                {
                    ByteArray ret = new ByteArray(50);
                    ret.append_u16(SaveToFlash);
                    ret.append_u16(HW_Modules);
                    ret.append_u16(SubDeviceType);
                    // The cast preserves negative values through the round trip, as the (Int16)
                    // cast in fromByteArray undoes it.
                    ret.append_u16((UInt16)RTC_SINCH);
                    return ret;
                }
                /// <summary>
                /// An empty slice leaves all four fields unchanged.
                /// </summary>
                public override void fromByteArray(ByteArray ba)
                {
                    if (ba.bytes.Length == 0) return;

                    SaveToFlash = ba.read_u16();
                    HW_Modules = ba.read_u16();
                    SubDeviceType = ba.read_u16();
                    RTC_SINCH = (Int16)ba.read_u16();
                }
            }

            /// <summary>
            /// Four unsigned 16-bit values, eight bytes, the same in both directions.
            /// </summary>
            public class S_SMC : QuadetorStructure
            {
                public UInt16 SaveToFlash;
                public UInt16 HW_Modules;
                public UInt16 minU;
                public UInt16 minI;

                public S_SMC()
                {
                }
                public S_SMC(ByteArray ba)
                {
                    fromByteArray(ba);
                }
                /// <summary>
                /// Writes the four values in declaration order, matching fromByteArray.
                /// </summary>
                public override ByteArray toByteArray()
                {
                    ByteArray ret = new ByteArray(50);
                    ret.append_u16(SaveToFlash);
                    ret.append_u16(HW_Modules);
                    ret.append_u16(minU);
                    ret.append_u16(minI);
                    return ret;
                }

                /// <summary>
                /// An empty slice leaves all four fields unchanged.
                /// </summary>
                public override void fromByteArray(ByteArray ba)
                {
                    if (ba.bytes.Length == 0) return;

                    SaveToFlash = ba.read_u16();
                    HW_Modules = ba.read_u16();
                    minU = ba.read_u16();
                    minI = ba.read_u16();
                }
            }

            /// <summary>
            /// Same eight-byte layout as S_SMC.
            /// </summary>
            public class S_NOVAR : QuadetorStructure
            {
                public UInt16 SaveToFlash;
                public UInt16 HW_Modules;
                public UInt16 minU;
                public UInt16 minI;

                public S_NOVAR()
                {
                }
                public S_NOVAR(ByteArray ba)
                {
                    fromByteArray(ba);
                }
                /// <summary>
                /// Writes the four values in declaration order, matching fromByteArray.
                /// </summary>
                public override ByteArray toByteArray()
                {
                    ByteArray ret = new ByteArray(50);
                    ret.append_u16(SaveToFlash);
                    ret.append_u16(HW_Modules);
                    ret.append_u16(minU);
                    ret.append_u16(minI);
                    return ret;
                }

                /// <summary>
                /// An empty slice leaves all four fields unchanged; otherwise it reads in
                /// toByteArray's order.
                /// </summary>
                public override void fromByteArray(ByteArray ba)
                {
                    if (ba.bytes.Length == 0) return;

                    SaveToFlash = ba.read_u16();
                    HW_Modules = ba.read_u16();
                    minU = ba.read_u16();
                    minI = ba.read_u16();
                }
            }
        }
    }
}
