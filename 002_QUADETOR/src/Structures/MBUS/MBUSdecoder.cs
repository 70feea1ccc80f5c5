/*
 * Decodes an M-Bus long frame with variable data from a ByteArray whose read position moves
 * forward with each read. TryDecodeElmerData drives the work. ContainElmerData checks the frame
 * head and stores len and PrimaryAddres. Then decodeSecondaryAddress, decodeManufacturer and
 * decodeRestOfHeader must run in that order to consume the fixed header. After that, each data
 * record is parsed by the VDB constructor and added to vdbs until the checksum position is
 * reached. Each VDB keeps one decoded value in the containedDataValue field that
 * containedDataStorage selects, and Contain filters vdbs by kind of quantity.
 */
using System;
using System.Collections.Generic;

namespace QUADETOR.Structures.MBUS
{
    /// <summary>
    /// cyjlova verze 1.2 http://www.m-bus.com/mbusdoc/mbus.shtml
    /// vypada zcela kompatibilni
    /// 
    /// </summary>
    public class MBUSdecoder
    {

        #region public types

        /// <summary>
        /// Medium codes of the fixed header (the decoder accepts electricity only).
        /// </summary>
        public class MBUSmedium
        {
            /// <summary>
            /// TryDecodeElmerData compares medium with the literal 0x02, which has the same value
            /// as this constant, and rejects every other medium.
            /// </summary>
            public const byte electricity = 0x02;
        }

        /// <summary>
        /// One data record: the constructor reads the DIF, any DIFEs, the VIF, any VIFEs and then
        /// the data bytes, leaving ba at the start of the next record.
        /// </summary>
        public class VDB
        {
            /// <summary>
            /// Kind of quantity found in the VIF or VIFE; a record whose VIF matches none of the
            /// constructor's tests keeps None.
            /// </summary>
            public enum EContainedData {None,Identification,FabricationNo,SystemTime,OperatingHours,Energy,Power,
                Voltage,Current,NumberofResets,ErrorFlags,ErrorMask,CumulationCounter,DimensionLess}
            /// <summary>
            /// Tells which containedDataValue field holds the result; ToString reads only that
            /// field.
            /// </summary>
            public enum EContainedDataStorage { inNone, inFloat, inInt, inString, inDatetime, inTimeSpan, inTarifUnitStorage }
            /// <summary>
            /// Values 0x0 to 0xF equal the DIF's low nibble, which is cast straight to this enum;
            /// ManufacturerSpecificDataBlock (0x10) cannot come from a nibble and is only set for
            /// the DIF bytes 0x0F and 0x1F.
            /// </summary>
            public enum EdataCoding : byte
            {
                noData0 = 0x0, byte1, byte2, byte3, byte4, real4, byte6, byte8, selectionForReadout, BCD2, BCD4, BCD6, BCD8, variableLenght,
                BCD12, specialFunctions, ManufacturerSpecificDataBlock
            }
            /// <summary>
            /// Cast from DIF bits 4 and 5, so all four values can occur.
            /// </summary>
            public enum EtypeOfData : byte { Instantaneousvalue=0x0, Maximumvalue=0x1, Minimumvalue=0x2, Valueduringerrorstate=0x3 }

            /// <summary>
            /// Only one of these value fields carries the record's value, chosen by
            /// containedDataStorage; the others keep their initial values.
            /// </summary>
            public EContainedData containedData;
            public float containedDataValueF;
            public int containedDataValueI;
            public string containedDataValueS = "";
            public DateTime containedDataValueDT = DateTime.MinValue;
            public TimeSpan containedDataValueTS;
            

            /// <summary>
            /// A scaled value together with the tariff, phase, device unit, storage number and
            /// function type taken from the record's DIF, DIFEs and VIFEs; used for energy, power,
            /// voltage and current.
            /// </summary>
            public class CTarifUnitStorage
            {
                public int tariff, phase, deviceUnit;
                public float value;
                public int storageNumber;
                public EtypeOfData TypeOfData;

                /// <summary>
                /// Zero tariff, phase, device unit and storage number are left out, so tariff 1 and
                /// value 5 with the rest 0 give "Instantaneousvalue Tariff: 1 Value: 5".
                /// </summary>
                public override string ToString()
                {
                    string s = TypeOfData.ToString();
                    if (tariff != 0)
                        s += " Tariff: " + tariff.ToString();
                    if (phase != 0)
                        s += " Phase: " + phase.ToString();
                    if (deviceUnit != 0)
                        s += " DeviceUnit: " + deviceUnit.ToString();
                    if (storageNumber != 0)
                        s += " History: " + storageNumber.ToString();
                    s += " Value: " + value.ToString();
                    return s;
                }
            }
            /// <summary>
            /// Replaced with a freshly filled instance when the record's storage becomes
            /// inTarifUnitStorage.
            /// </summary>
            public CTarifUnitStorage containedDataValueTUS = new CTarifUnitStorage();

            /// <summary>
            /// Stays at its default inNone for any data coding that has no case in the
            /// constructor's switch.
            /// </summary>
            public EContainedDataStorage containedDataStorage;

            //decode
            public VDB(ByteArray ba)
            {
                // Reads the record strictly in wire order, so ba must point at a DIF; a read past
                // the buffer end or an invalid date throws out of the constructor, and
                // TryDecodeElmerData catches it.
                bool more = false;
                int StorageNumber = 0;
                int TariffInfo = 0;
                int DeviceUnit = 0;
                EtypeOfData functionField = EtypeOfData.Instantaneousvalue;
                EdataCoding dataFiledCoding = EdataCoding.noData0;

                //Decoding of the VIF, VIFE and DIF
                byte b = ba.read_u8();
                // DIF layout: bit 7 announces a DIFE, bit 6 is the lowest storage-number bit, bits
                // 4-5 the function type and bits 0-3 the data coding.
                more = (b & 0x80) == 0x80;
                StorageNumber = (b & 0x40) == 0x40 ? 1 : 0;
                functionField = (EtypeOfData)((b & 0x30) >> 4);
                dataFiledCoding = (EdataCoding)((b & 0x0F));
                // Both bytes would otherwise decode as specialFunctions; the data switch has no
                // case for this coding, so no data bytes are consumed and the storage stays
                // inNone.
                if (b == 0x1F || b == 0x0F)
                {
                    dataFiledCoding = EdataCoding.ManufacturerSpecificDataBlock;
                }


                // Place values for successive DIFEs: the storage number grows by 4 bits per DIFE,
                // the tariff by 2 bits and the device unit by 1 bit. Example: DIF 0xC4 gives
                // storage 1, then DIFE 0x13 adds tariff 1 and storage 3*2, so StorageNumber ends
                // as 7 and DeviceUnit as 0.
                int m2 = 1;
                int m3 = 1;
                int m4 = 1;
                while (more)
                {
                    b = ba.read_u8();
                    more = (b & 0x80) == 0x80;
                    DeviceUnit += ((b & 0x40) >> 6) * m3;
                    TariffInfo += ((b & 0x30) >> 4) * m4;
                    // The factor 2 puts each nibble one bit above the single storage bit of the
                    // DIF; a second DIFE's nibble lands at bit 5.
                    StorageNumber += ((b & 0x0F)) * 2 * m2;
                    m2 *= 16;
                    m3 *= 2;
                    m4 *= 4;
                }

                byte firstVIF = 0;
                bool first=false;
                int exponent=0;
                bool firstPhase=false;
                int phase = 0;

                // The VIF follows the last DIFE; its bit 7 announces VIFEs.
                b=ba.read_u8();
                firstVIF = b;
                more = (b & 0x80) == 0x80;

                //m-bus table 4-2
                if ((b&0x7F) <= 0x7B)
                {
                    // Primary VIF range: 0x6C and 0x6D are dates, with exponent reused as a flag
                    // for the short or long date form; other codes are matched by masks whose low
                    // bits give the decimal exponent.
                    byte vif=(byte)(b & 0x7F);
                    switch (vif)
                    {
                        case 0x6C:
                            containedData = EContainedData.SystemTime;
                            exponent = 0;
                            break;
                        case 0x6D:
                            containedData = EContainedData.SystemTime;
                            exponent = 1;
                            break;
                        default:
                            // Matches 0x20 to 0x23, the two low bits choosing seconds, minutes,
                            // hours or days; energy is 0x00 to 0x07 and power 0x28 to 0x2F, each
                            // with a three-bit exponent.
                            if ((vif & 0x7C) == 0x20)
                            {
                                containedData = EContainedData.OperatingHours;
                                exponent = vif & 0x03;
                            }
                            if ((vif & 0x78) == 0x00)
                            {
                                containedData =EContainedData.Energy;
                                exponent = vif & 0x07;
                            }
                            if ((vif & 0x78) == 0x28)
                            {
                                containedData = EContainedData.Power;
                                exponent = vif & 0x07;
                            }
                            if (vif == 0x78)
                            {
                                containedData = EContainedData.FabricationNo;
                            }
                            break;
                    }
                }
                else if (b == 0xFD || b == 0xFC || b == 0xFB)
                {
                    // For 0xFD the first VIFE is looked up in the loop below; for 0xFB and 0xFC
                    // the VIFE bytes are read past without changing the result.
                    first = true;
                }
                else if ((b & 0x7F) == 0x7F)
                {
                }

                // Consumes every VIFE, since each byte's bit 7 says whether another follows; this
                // also moves ba past bytes that are not interpreted.
                while (more)
                {
                    b=ba.read_u8();
                    more = (b & 0x80) == 0x80;
                    // Only the first VIFE after 0xFD is looked up, because firstVIF is cleared at
                    // the end of this branch.
                    if (firstVIF == 0xFD)
                    {
                        first = false;
                        byte vif=(byte)(b & 0x7F);

                        if ((b & 0x7F) == 0x0B)
                        {
                            containedData = EContainedData.Identification;
                        }

                        // Voltage covers 0x40 to 0x4F and current 0x50 to 0x5F, the low nibble
                        // being the exponent used for scaling further down.
                        if ((vif & 0x70) == 0x40)
                        {
                            containedData = EContainedData.Voltage;
                            exponent = vif & 0x0F;
                        }
                        if ((vif & 0x70) == 0x50)
                        {
                            containedData = EContainedData.Current;
                            exponent = vif & 0x0F;
                        }
                        if (vif == 0x60)
                        {
                            containedData = EContainedData.NumberofResets;
                        }
                        if (vif == 0x17)
                        {
                            containedData = EContainedData.ErrorFlags;
                        }
                        if (vif == 0x18)
                        {
                            containedData = EContainedData.ErrorMask;

                        }
                        if (vif == 0x61)
                        {
                            containedData = EContainedData.CumulationCounter;

                        }
                        if (vif == 0x3A)
                        {
                            containedData = EContainedData.DimensionLess;
                        }
                        firstVIF = 0;
                    }
                    else if (b == 0xFF)
                    {
                        // 0xFF marks the next VIFE as a phase number, which the firstPhase branch
                        // reads.
                        firstPhase = true;
                    }
                    else if (first)
                    {
                    }
                    else if (firstPhase)
                    {
                        firstPhase = false;
                        // The phase is the low seven bits of the byte after 0xFF.
                        phase= b & 0x7F;
                    }
                    else if ((b & 0x70) == 0x00)
                    {

                    }
                    else
                    {
                        firstPhase = false;
                    }
                }

                
                // Integer codings collect into num and real4 into fnum; the checks after the
                // switch decide which field gets the value.
                long num = 0;
                float fnum = 0;

                // Variable-length data ends the record here and skips the typed conversions below.
                if (dataFiledCoding == EdataCoding.variableLenght)
                {
                    //ASCII string with LVAR characters: most significant byte of a multi byte data structure is transmitted first
                    byte Lvar = ba.read_u8();
                    
                    byte by=0;
                    string s = "";

                    // The LVAR byte is used as a plain character count, one byte per character.
                    for (int f = 0; f < Lvar; f++)
                    {
                        by = ba.read_u8();
                        // Each character is prepended, so received 'C', 'B', 'A' yields "ABC".
                        s = (char)by + s;
                    }
                    containedDataValueS = s;
                    containedDataStorage = EContainedDataStorage.inString;
                    return;
                }

                // nasleduje data

                switch (dataFiledCoding)
                {
                    // Codings without a case here, such as specialFunctions and
                    // ManufacturerSpecificDataBlock, read no data bytes and leave the storage
                    // inNone.
                    case EdataCoding.noData0:
                        containedDataStorage = EContainedDataStorage.inNone;
                        break;
                    case EdataCoding.byte1:
                        num = ba.read_u8();
                        containedDataStorage = EContainedDataStorage.inInt;
                        break;
                    case EdataCoding.byte2:
                        num = ba.read_u16();
                        containedDataStorage = EContainedDataStorage.inInt;
                        break;
                    // Assembled little-endian by hand: bytes 0x01, 0x02, 0x03 give 0x030201 =
                    // 197121.
                    case EdataCoding.byte3:
                        num = ba.read_u8();
                        num += ba.read_u8()*256;
                        num += ba.read_u8() * 256 * 256;
                        containedDataStorage = EContainedDataStorage.inInt;
                        break;
                    case EdataCoding.byte4:
                        num = (int)ba.read_u32();
                        containedDataStorage = EContainedDataStorage.inInt;
                        break;
                    case EdataCoding.real4:
                        fnum = (float)ba.read_float();
                        containedDataStorage = EContainedDataStorage.inFloat;
                        break;
                    // The 256L literals keep the products in long arithmetic; 256^4 and 256^5
                    // would overflow int.
                    case EdataCoding.byte6:
                        num = ba.read_u8();
                        num += ba.read_u8() * 256L;
                        num += ba.read_u8() * 256L * 256L;
                        num += ba.read_u8() * 256L * 256L * 256L;
                        num += ba.read_u8() * 256L * 256L * 256L * 256L;
                        num += ba.read_u8() * 256L * 256L * 256L * 256L * 256L;
                        containedDataStorage = EContainedDataStorage.inInt;
                        break;
                    case EdataCoding.byte8:
                        num = (long)ba.read_u64();
                        containedDataStorage = EContainedDataStorage.inInt;
                        break;
                    case EdataCoding.selectionForReadout:
                        containedDataStorage = EContainedDataStorage.inNone;
                        break;
                    // The weights 1, 100, 10000 and so on treat each BCDtoByte result as two
                    // decimal digits with the first byte lowest; results 78, 56, 34, 12 give
                    // 12345678 for BCD8.
                    case EdataCoding.BCD2:
                        num = Lib.Zapamatuj.BCDtoByte(ba.read_u8());
                        containedDataStorage = EContainedDataStorage.inInt;
                        break;
                    case EdataCoding.BCD4:
                        num = Lib.Zapamatuj.BCDtoByte(ba.read_u8());
                        num += Lib.Zapamatuj.BCDtoByte(ba.read_u8())*100;
                        containedDataStorage = EContainedDataStorage.inInt;
                        break;
                    case EdataCoding.BCD6:
                        num = Lib.Zapamatuj.BCDtoByte(ba.read_u8());
                        num += Lib.Zapamatuj.BCDtoByte(ba.read_u8()) * 100;
                        num += Lib.Zapamatuj.BCDtoByte(ba.read_u8()) * 10000;
                        containedDataStorage = EContainedDataStorage.inInt;
                        break;
                    case EdataCoding.BCD8:
                        num = Lib.Zapamatuj.BCDtoByte(ba.read_u8());
                        num += Lib.Zapamatuj.BCDtoByte(ba.read_u8()) * 100;
                        num += Lib.Zapamatuj.BCDtoByte(ba.read_u8()) * 10000;
                        num += Lib.Zapamatuj.BCDtoByte(ba.read_u8()) * 1000000;
                        containedDataStorage = EContainedDataStorage.inInt;
                        break;
                    case EdataCoding.BCD12:
                        num = Lib.Zapamatuj.BCDtoByte(ba.read_u8());
                        num += Lib.Zapamatuj.BCDtoByte(ba.read_u8()) * 100;
                        num += Lib.Zapamatuj.BCDtoByte(ba.read_u8()) * 10000;
                        num += Lib.Zapamatuj.BCDtoByte(ba.read_u8()) * 1000000;
                        // The L suffix keeps these two groups in long arithmetic, since 10^8 or
                        // more times a two-digit group exceeds int.
                        num += Lib.Zapamatuj.BCDtoByte(ba.read_u8()) * 100000000L;
                        num += Lib.Zapamatuj.BCDtoByte(ba.read_u8()) * 10000000000L;
                        containedDataStorage = EContainedDataStorage.inInt;
                        break;
                }

                // From here on, at most one interpretation applies per record and each branch
                // returns; a record that matches none falls to the final switch.
                if (containedData == EContainedData.Identification && containedDataStorage == EContainedDataStorage.inInt)
                {
                    containedDataValueI = (int)num;
                    return;
                }
                if (containedData == EContainedData.SystemTime && containedDataStorage == EContainedDataStorage.inInt)
                {
                    if (exponent==0)
                    {
                        // Two-byte date: after the byte swap, the high byte holds the day in bits
                        // 0-4 and the year's low three bits in bits 5-7, and the low byte holds
                        // the month in bits 0-3 and the year's upper four bits in bits 4-7.
                        // Example: num 0x26EF becomes 0xEF26, giving day 15, month 6 and year
                        // field 7 + 2*8 = 23, which is added to 2000. A day or month of 0 makes
                        // the DateTime constructor throw.
                        int dd2 = (int)num;
                        int dd = ((dd2 & 0xff) << 8) + (dd2 >> 8);
                        int day0 = (dd >> 8) & 0x1F;
                        int month0 = (dd & 0x0F);
                        int year0 = ((dd >> 13) & 0x07) + ((dd >> 4) & 0xF) * 8;
                        containedDataValueDT = new DateTime(year0+2000, month0, day0,0,0,0);
                        containedDataStorage = EContainedDataStorage.inDatetime;
                        return;
                    }

                    // Four-byte form: the byte order of num is reversed, so its lowest byte lands
                    // in the top byte of dd4. The date then sits in dd4's low 16 bits with the
                    // same layout as the two-byte form.
                    int dd3 = (int)num;
                    int dd4 = (dd3 >> 24) + ((dd3 & 0xff0000) >> 8) + ((dd3 & 0xff00) << 8) + (dd3 << 24);

                    int sekunda = (dd4 >> 24) & 0x3F;
                    int minuta = (dd4 >> 16) & 0x1F;
                    int day = (dd4 >> 8) & 0x1F;
                    int month = (dd4 & 0x0F);
                    int year = ((dd4 >> 13) & 0x07) + ((dd4 >> 4) & 0xF) * 8;
                    // The first byte holds the minute and the second the hour; the masks leave out
                    // the invalid-time, summer-time and century bits.
                    containedDataValueDT = new DateTime(year + 2000, month, day, minuta,sekunda,0);
                    containedDataStorage = EContainedDataStorage.inDatetime;
                    return;
                }
                if (containedData == EContainedData.OperatingHours && containedDataStorage == EContainedDataStorage.inInt)
                {
                    switch (exponent)//0 intut seconds,1 minutes,2 hours,3 days
                    {
                        // The exponent comes from vif & 0x03, so it is always 0 to 3 and one case
                        // applies; num 90 with exponent 1 gives 90 minutes, 01:30:00.
                        case 0:
                            containedDataValueTS = new TimeSpan(0, 0, 0, (int)num);
                            break;
                        case 1:
                            containedDataValueTS = new TimeSpan(0, 0, (int)num,0);
                            break;
                        case 2:
                            containedDataValueTS = new TimeSpan(0, (int)num,0, 0);
                            break;
                        case 3:
                            containedDataValueTS = new TimeSpan((int)num, 0,0, 0);
                            break;
                        
                    }
                    containedDataStorage = EContainedDataStorage.inTimeSpan;
                    return;
                }
                // Only integer data is scaled, as value = num × 10^(exponent − 3): VIF 0x06 with
                // num 1234 gives 1234000, and VIF 0x03 leaves num unchanged. A real4 energy or
                // power value falls through to the final switch unscaled.
                if ((containedData == EContainedData.Energy || containedData == EContainedData.Power))
                {
                    if (containedDataStorage == EContainedDataStorage.inInt)
                    {
                        containedDataValueTUS = new CTarifUnitStorage();
                        containedDataValueTUS.tariff = TariffInfo;
                        containedDataValueTUS.phase = phase;
                        containedDataValueTUS.deviceUnit = DeviceUnit;
                        containedDataValueTUS.storageNumber = StorageNumber;
                        containedDataValueTUS.TypeOfData = functionField;
                        containedDataValueTUS.value = (float)((float)num * System.Math.Pow(10.0, exponent - 3.0));
                        containedDataStorage = EContainedDataStorage.inTarifUnitStorage;
                        return;
                    }
                }
                // Voltage uses 10^(exponent − 9) and current 10^(exponent − 12): VIFE 0x48 with
                // num 2305 gives 230.5, and VIFE 0x59 with num 1500 gives 1.5.
                if ((containedData == EContainedData.Voltage || containedData == EContainedData.Current))
                {
                    if (containedDataStorage == EContainedDataStorage.inInt)
                    {
                        containedDataValueTUS = new CTarifUnitStorage();
                        containedDataValueTUS.tariff = TariffInfo;
                        containedDataValueTUS.phase = phase;
                        containedDataValueTUS.deviceUnit = DeviceUnit;
                        containedDataValueTUS.storageNumber = StorageNumber;
                        containedDataValueTUS.TypeOfData = functionField;
                        if (containedData==EContainedData.Voltage)
                            containedDataValueTUS.value = (float)((float)num * System.Math.Pow(10.0, exponent - 9.0));
                        else//current EContainedData.Current
                            containedDataValueTUS.value = (float)((float)num * System.Math.Pow(10.0, exponent - 12.0));
                        containedDataStorage = EContainedDataStorage.inTarifUnitStorage;
                        return;
                    }
                }
                if (containedData == EContainedData.NumberofResets && containedDataStorage == EContainedDataStorage.inInt)
                {
                    containedDataValueI = (int)num;
                    return;
                }
                if (containedData == EContainedData.ErrorFlags && containedDataStorage == EContainedDataStorage.inInt)
                {
                    containedDataValueI = (int)num;
                    return;
                }
                // Any other integer is truncated to int and a real4 value is kept as read; inNone
                // leaves every value field untouched.
                switch (containedDataStorage)
                {
                    case EContainedDataStorage.inFloat:
                        containedDataValueF = fnum;
                        break;
                    case EContainedDataStorage.inInt:
                        containedDataValueI = (int)num;
                        break;
                }
            }

            /// <summary>
            /// Leaves containedData as None and the storage as inNone.
            /// </summary>
            public VDB()
            {
            }
            /// <summary>
            /// Prefixes the quantity name and appends only the field selected by
            /// containedDataStorage; inNone yields just the name and the colon.
            /// </summary>
            public override string ToString()
            {
                string s = containedData.ToString()+": ";
                switch (containedDataStorage)
                {
                    case EContainedDataStorage.inFloat:
                        s += containedDataValueF.ToString();
                        break;
                    case EContainedDataStorage.inInt:
                        s += containedDataValueI.ToString();
                        break;
                    case EContainedDataStorage.inString:
                        s += containedDataValueS;
                        break;
                    case EContainedDataStorage.inDatetime:
                        s += containedDataValueDT.ToString();
                        break;
                    case EContainedDataStorage.inTimeSpan:
                        s += containedDataValueTS.ToString();
                        break;
                    case EContainedDataStorage.inTarifUnitStorage:
                        s += containedDataValueTUS.ToString();
                        break;
                    case EContainedDataStorage.inNone:
                        break;
                }
                return s;
            }
        }
        #endregion

        #region public properties
        /// <summary>
        /// Filled by TryDecodeElmerData and cleared at the start of each call.
        /// </summary>
        public List<VDB> vdbs = new List<VDB>();
        #endregion

        #region public fields
        /// <summary>
        /// The frame's length byte; records end at offset len + 4, where the checksum follows.
        /// </summary>
        public int len;

        public byte PrimaryAddres;
        /// <summary>
        /// Decimal number built by decodeSecondaryAddress from four bytes.
        /// </summary>
        public int SecondaryAddres;
        //enumeration::Full Address Id       [4 Bytes BCD coded] enumeration::Manufacturer/Identification  [2 Bytes]
        //Byte Function          Comment Byte 0        Low Order BCD Byte Byte 1 Byte 2 Byte 3 High Order BCD 
        public string Manufacturer = "";//3 letter
        /// <summary>
        /// Set by decodeRestOfHeader; medium decides whether TryDecodeElmerData goes on to the
        /// records.
        /// </summary>
        public byte version;
        public byte medium;
        public byte metercaledUpon;
        public byte status;
        public UInt16 signature;
        #endregion

        #region public methods
        /// <summary>
        /// Checks the seven-byte frame head from offset 0: start byte 0x68, two equal length bytes,
        /// a second 0x68, a control byte with low nibble 8, the primary address and 0x72. On true,
        /// ba is positioned where decodeSecondaryAddress reads. len and PrimaryAddres are set as
        /// soon as they are read, so a false result can still leave them changed.
        /// </summary>
        public bool ContainElmerData(ByteArray ba)
        {
            ba.counter = 0;
            if(ba.bytes.Length<7)
                return false;
            byte b=0, b2=0;
            b=ba.read_u8();
            if (b != 0x68)
                return false;
            b=ba.read_u8();
            b2=ba.read_u8();
            if(b!=b2)
                return false;
            len=b;
            b=ba.read_u8();
            if (b != 0x68)
                return false;
            b = ba.read_u8();
            if ((b & 0x0f) != 8)
                return false;
            PrimaryAddres = ba.read_u8();
            b=ba.read_u8();
            if (b != 0x72)
                return false;
            return true;
        }

        public void decodeSecondaryAddress(ByteArray ba)
        {
            // Each byte of the u32, highest first, is weighted as two decimal digits; if BCDtoByte
            // maps 0x12 to 12, then 0x12345678 gives 12*1000000 + 34*10000 + 56*100 + 78 =
            // 12345678.
            UInt32 dd=ba.read_u32();
            int h = 0;
            h += Lib.Zapamatuj.BCDtoByte((byte)(dd >> 24)) * 1000000;
            h += Lib.Zapamatuj.BCDtoByte((byte)(dd >> 16)) * 10000;
            h += Lib.Zapamatuj.BCDtoByte((byte)(dd >> 8)) * 100;
            h += Lib.Zapamatuj.BCDtoByte((byte)(dd)) * 1;
            SecondaryAddres = h;
        }
        public void decodeManufacturer(ByteArray ba)
        {
            // Three letters packed five bits each, highest bits first; adding 64 maps 1 to 'A', so
            // 0x0443 splits into 1, 2 and 3 and yields "ABC".
            UInt16 dd = ba.read_u16();
            byte BL = (byte)((dd&0x1F)+64);
            byte BM = (byte)(((dd >> 5) & 0x1F)+64);
            byte BH = (byte)(((dd >> 10) & 0x1F) + 64);
            Manufacturer = new string((char)BH, 1) + new string((char)BM, 1) + new string((char)BL, 1);
        }

        /// <summary>
        /// Reads these fields in fixed order right after the manufacturer; only signature is read
        /// big-endian.
        /// </summary>
        public void decodeRestOfHeader(ByteArray ba)
        {
            version = ba.read_u8();
            medium = ba.read_u8();
            metercaledUpon=ba.read_u8();
            status=ba.read_u8();
            signature = ba.read_u16_BE();
        }

        /// <summary>
        /// Returns true only when the head, the medium, every record, the checksum and the stop
        /// byte all pass. Any exception, such as a read past the end or an invalid date in a
        /// record, ends in false. vdbs keeps the records decoded before a failure, so a false
        /// result can come with a non-empty list.
        /// </summary>
        public bool TryDecodeElmerData(ByteArray ba)
        {
            try
            {
                ba.counter = 0;
                vdbs.Clear();
                // Failed head checks rewind ba to offset 0 before returning false.
                if (!ContainElmerData(ba))
                {
                    ba.counter = 0;
                    return false;
                }
                // The order matters: each call reads from where the previous one left ba.
                decodeSecondaryAddress(ba);
                decodeManufacturer(ba);
                decodeRestOfHeader(ba);

                if (medium != 0x02)
                {
                    ba.counter = 0;
                    return false;
                }
                while (true)//dekodovavani dat 
                {
                    // len counts from the control byte at offset 4, so offset len + 4 is the
                    // checksum; len 31 puts the checksum at 35 and the stop byte at 36. The sum
                    // covers offset 4 up to the current position and wraps modulo 256 in byte
                    // arithmetic.
                    if (ba.counter >= (len + 4))//konec rámce s daty 
                    {
                        byte crcB=0;
                        for (int f = 4; f < ba.counter; f++)
                        {
                            crcB += ba.bytes[f];
                        }
                        byte crc = ba.read_u8();
                        if (crcB != crc)
                            return false;
                        byte d = ba.read_u8();
                        if (d != 0x16)
                            return false;
                        return true;
                    }
                    // An idle filler (DIF 0x2F) has no VIF and no data; manufacturer-specific data
                    // (DIF 0x0F or 0x1F) runs to the end of the records.
                    if (ba.bytes[ba.counter] == 0x2F) { ba.counter++; continue; }
                    // Masking out bit 4 makes this test match 0x0F and 0x1F only; jumping to len +
                    // 4 ends record parsing, so the checksum step runs next.
                    if ((ba.bytes[ba.counter] & 0xEF) == 0x0F) { ba.counter = (ushort)(len + 4); continue; }
                    // The constructor moves ba past the whole record.
                    VDB vdb=new VDB(ba);
                    vdbs.Add(vdb);
                }
            }
            catch (Exception)
            {

            }
            return false;
        }
        #endregion

        #region constructors
        public MBUSdecoder() { }
        #endregion

        /// <summary>
        /// Returns a new list of the records holding quantity CD with a stored value; records whose
        /// storage is inNone are skipped, and no match gives an empty list.
        /// </summary>
        public List<VDB> Contain(VDB.EContainedData CD)
        {
            List<VDB> vys= new List<VDB>();
            foreach (VDB v in vdbs)
            {
                if (v.containedDataStorage != VDB.EContainedDataStorage.inNone)
                {
                    if (v.containedData == CD)
                    {
                        vys.Add(v);
                    }
                }
            }
            return vys;
        }
    }
}
