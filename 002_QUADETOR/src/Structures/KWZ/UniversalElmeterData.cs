using System;
using System.Collections.Generic;

namespace QUADETOR.Structures.KWZ
{
    /// <summary>
    /// Description of a KWZ / generic Modbus electricity meter: which registers to read and how to
    /// convert them (DeviceManager identifies the device by it; SaveDevice stores it as XML).
    /// </summary>
    public class UniversalElmeterData
    {
        public class DataSource
        {
            public enum EDataType { Modbus }
            public enum EConversionType { u16_be, u32_be, float_be, u16_nbe, u32_nbe, float_nbe }
            public enum EDestination { SerialNumber, ObjectName, MeasureName, DeviceAddress }

            /// <summary>
            /// One value inside a block: its register offset from the block start, its conversion and
            /// where the value goes.
            /// </summary>
            public class Element
            {
                public int RelativeAddr;
                public EConversionType convert;
                public EDestination destGroup;
            }

            /// <summary>
            /// One read request: Modbus function, first register and register count.
            /// </summary>
            public class Block
            {
                public EDataType DataType;
                public int fnc;
                public int StartAddr;
                public int Count;
                public List<Element> items = new List<Element>();
            }

            public List<Block> list = new List<Block>();
            public string MeasureName = "";
            public string ObjectName = "";
            /// <summary>When true, a device from which no register is read counts as not found.</summary>
            public bool Identification;
            public ushort PropsType;
            public ushort DeviceType;
            public uint SerialNumber;
        }
    }
}
