using System;
using DevExpress.Xpo;
using QUADETOR.Communication;

namespace QUADETOR.Structures.SMY_Z
{
    /// <summary>
    /// SMY/Z configuration, read with type 0x26 and written with type 0x27 like SmlmnConfig. Only
    /// the fields the measurement scaling uses are named, big-endian in the SML/M/N order: Mtn 0-3,
    /// Mtp 4-7, NomU 8-9, InputType 10, Temp4mA 11-12, Temp20mA 13-14. Any further bytes the device
    /// sends are kept in Res, so toByteArray writes back exactly what was read.
    /// </summary>
    [NonPersistent]
    public class SmyzConfig : QuadetorStructure
    {
        public SmyzConfig() { }
        public SmyzConfig(ByteArray structure)
        {
            fromByteArray(structure);
        }

        public UInt32 Mtn { get; set; }
        /// <summary>Low 24 bits hold the current ratio; a top byte of 0x80 means fifths.</summary>
        public UInt32 Mtp { get; set; }
        public UInt16 NomU { get; set; }
        /// <summary>Bit 0x40 set: voltages are direct, not scaled by Mtn/NomU.</summary>
        public Byte InputType { get; set; }
        /// <summary>Temperatures at 4 mA and 20 mA, in tenths of a degree.</summary>
        public Int16 Temp4mA { get; set; }
        public Int16 Temp20mA { get; set; }
        public Byte[] Res { get; set; }

        public override void fromByteArray(ByteArray structure)
        {
            ByteArray.checkNullAndLength(structure, "SmyzConfig");
            if (structure.bytes.Length < 15) throw new InvalidStructureException("SmyzConfig", structure);
            structure.counter = 0;
            Mtn = structure.read_u32_BE();
            Mtp = structure.read_u32_BE();
            NomU = structure.read_u16_BE();
            InputType = structure.read_u8();
            Temp4mA = structure.read_s16_BE();
            Temp20mA = structure.read_s16_BE();
            Res = structure.read_Bytes((ushort)(structure.bytes.Length - 15));
        }

        public override ByteArray toByteArray()
        {
            ByteArray tmp = new ByteArray((ushort)(15 + (Res == null ? 0 : Res.Length)));
            tmp.counter = 0;
            tmp.append_u32_BE(Mtn);
            tmp.append_u32_BE(Mtp);
            tmp.append_u16_BE(NomU);
            tmp.append_u8(InputType);
            tmp.append_s16_BE(Temp4mA);
            tmp.append_s16_BE(Temp20mA);
            tmp.append_ByteArray(Res);
            return tmp;
        }
    }
}
