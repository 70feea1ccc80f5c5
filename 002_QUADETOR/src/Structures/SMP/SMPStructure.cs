using System;
using DevExpress.Xpo;
using System.Data.SqlClient;



namespace QUADETOR.Structures.SMP
{
    /// <summary>
    /// Calibration block: one unsigned device number followed by eighteen 16-bit big-endian words,
    /// 19 words in all.
    /// </summary>
    [NonPersistent()]
    public class PAKalibration : QuadetorStructure
    {

        /*!< USART and SMP instrumentation identification number */
        public UInt16 deviceNumber;
        /*!< Offset channel 1 voltage signal */
        public Int16 offsetU1;
        /*!< Offset channel 2 voltage signal */
        public Int16 offsetU2;
        /*!< Offset channel 3 voltage signal */
        public Int16 offsetU3;
        /*!< Offset channel 4 current signal */
        public Int16 offsetI1;
        /*!< Offset channel 5 current signal */
        public Int16 offsetI2;
        /*!< Offset channel 6 current signal */
        public Int16 offsetI3;
        /*!< Sensitivity channel 1 voltage signal */
        public Int16 kU1;
        /*!< Sensitivity channel 2 voltage signal */
        public Int16 kU2;
        /*!< Sensitivity channel 3 voltage signal */
        public Int16 kU3;
        /*!< Sensitivity channel 4 current signal */
        public Int16 KI1;
        /*!< Sensitivity channel 5 current signal */
        public Int16 KI2;
        /*!< Sensitivity channel 6 current signal */
        public Int16 KI3;
        /*!< SMP phase L1 global correction angle */
        public UInt16 ka1; //! Correction of angle PAL from Load SMP
        /*!< SMP phase L2 global correction angle */
        public UInt16 ka2;
        /*!< SMP phase L1 global correction time shift */
        public Int16 qa1;
        /*!< SMP phase L2 global correction time shift */
        public Int16 qa2;
        /*!< SMP phase L1 residual time shift or angle */
        public Int16 fi;

        public PAKalibration(Session session)
            : base(session)
        {
        }

        public PAKalibration()
            : base()
        {
        }

        /// <summary>
        /// Parses the block at once; the ByteArray's read position advances by 38 bytes.
        /// </summary>
        public PAKalibration(ByteArray structure)
            : base()
        {
            fromByteArray(structure);
        }
        public PAKalibration(ByteArray structure, Session session)
            : base(session)
        {
            fromByteArray(structure);
        }

        /// <summary>
        /// Reads from the current position without resetting it, so the caller must place the
        /// counter at the start of the block. Signed fields are read as unsigned and cast, so
        /// 0xFFFF becomes -1.
        /// </summary>
        public override void fromByteArray(ByteArray structure)
        {
            /*!< USART and SMP instrumentation identification number */
            this.deviceNumber = structure.read_u16_BE();
            /*!< Offset channel 1 voltage signal */
            this.offsetU1 = (Int16)structure.read_u16_BE();
            /*!< Offset channel 2 voltage signal */
            this.offsetU2 = (Int16)structure.read_u16_BE();
            /*!< Offset channel 3 voltage signal */
            this.offsetU3 = (Int16)structure.read_u16_BE();
            /*!< Offset channel 4 current signal */
            this.offsetI1 = (Int16)structure.read_u16_BE();
            /*!< Offset channel 5 current signal */
            this.offsetI2 = (Int16)structure.read_u16_BE();
            /*!< Offset channel 6 current signal */
            this.offsetI3 = (Int16)structure.read_u16_BE();
            /*!< Sensitivity channel 1 voltage signal */
            this.kU1 = (Int16)structure.read_u16_BE();
            /*!< Sensitivity channel 2 voltage signal */
            this.kU2 = (Int16)structure.read_u16_BE();
            /*!< Sensitivity channel 3 voltage signal */
            this.kU3 = (Int16)structure.read_u16_BE();
            /*!< Sensitivity channel 4 current signal */
            this.KI1 = (Int16)structure.read_u16_BE();
            /*!< Sensitivity channel 5 current signal */
            this.KI2 = (Int16)structure.read_u16_BE();
            /*!< Sensitivity channel 6 current signal */
            this.KI3 = (Int16)structure.read_u16_BE();
            /*!< SMP phase L1 global correction angle */
            this.ka1 = structure.read_u16_BE(); //! Correction of angle PAL from Load SMP
            /*!< SMP phase L2 global correction angle */
            this.ka2 = structure.read_u16_BE();
            /*!< SMP phase L1 global correction time shift */
            this.qa1 = (Int16)structure.read_u16_BE();
            /*!< SMP phase L2 global correction time shift */
            this.qa2 = (Int16)structure.read_u16_BE();
            /*!< SMP phase L1 residual time shift or angle */
            this.fi = (Int16)structure.read_u16_BE();
        }


        /// <summary>
        /// Field order must match fromByteArray exactly. The capacity of 36 is smaller than the 38
        /// bytes written, so the result depends on ByteArray growing on append.
        /// </summary>
        public override ByteArray toByteArray()
        {
            ByteArray arr = new ByteArray((UInt16)36);
            arr.append_u16_BE(this.deviceNumber);                                                                        
            arr.append_u16_BE((UInt16)this.offsetU1);
            arr.append_u16_BE((UInt16)this.offsetU2);
            arr.append_u16_BE((UInt16)this.offsetU3);
            arr.append_u16_BE((UInt16)this.offsetI1);
            arr.append_u16_BE((UInt16)this.offsetI2);
            arr.append_u16_BE((UInt16)this.offsetI3);
            // The sensitivity fields are passed without the cast used for the offsets, so this
            // relies on an append_u16_BE overload that takes an Int16 value.
            arr.append_u16_BE(this.kU1);
            arr.append_u16_BE(this.kU2);
            arr.append_u16_BE(this.kU3);
            arr.append_u16_BE(this.KI1);
            arr.append_u16_BE(this.KI2);
            arr.append_u16_BE(this.KI3);
            arr.append_u16_BE(this.ka1);
            arr.append_u16_BE(this.ka2);
            arr.append_u16_BE((UInt16)this.qa1);
            arr.append_u16_BE((UInt16)this.qa2);
            arr.append_u16_BE((UInt16)this.fi);

            return arr;
        }
    }

    /// <summary>
    /// Write-only record: a one-byte channel and a 16-bit big-endian value, 3 bytes in total.
    /// </summary>
    [NonPersistent()]
    public class PAKalibrationAnalog : QuadetorStructure
    {
        public Byte Chanel;
        public UInt16 Value; // kalibrovaný offset

        public PAKalibrationAnalog(Session session)
            : base(session)
        {
        }

        public PAKalibrationAnalog()
            : base()
        {
        }

        public PAKalibrationAnalog(ByteArray structure)
            : base()
        {
            fromByteArray(structure);
        }
        public PAKalibrationAnalog(ByteArray structure, Session session)
            : base(session)
        {
            fromByteArray(structure);
        }

        /// <summary>
        /// Parsing is left empty, so an instance built from bytes keeps its default Chanel and
        /// Value.
        /// </summary>
        public override void fromByteArray(ByteArray structure)
        {
            // Není implementováno
        }

        public override ByteArray toByteArray()
        {
            ByteArray arr = new ByteArray((UInt16)3);
            arr.append_u8(this.Chanel);
            arr.append_u16_BE(this.Value);
            return arr;
        }

    }
}
