/*
 * Data structures for SMP device records that convert between properties and byte arrays, with
 * multi-byte fields in big-endian order. SmpInstallConfig has a 19-byte header followed by an
 * optional table of up to 16 Multiplier entries of 9 bytes each, and it picks its record length
 * from the entry count. SmpElectricityMeterConfig is a fixed 152-byte record of nested arrays, a
 * currency code and a 92-byte tariff calendar. SmpAdjustTime only decodes a one-byte status into
 * EResult. The two config types reset the counter to 0 and parse fields in the same order their
 * toByteArray writes them.
 */
using System;
using System.Runtime.CompilerServices;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using QUADETOR.Communication;
using System.Data;

namespace QUADETOR.Structures.SMP
{
	[NonPersistent]
	public class SmpInstallConfig : QuadetorStructure
	{
		/// <summary>
		/// Header fields are written in this order as five u16 values, one u8 and two floats:
		/// 2+2+2+2+2+1+4+4 = 19 bytes, the 19 used in the length formulas below.
		/// </summary>
		private ushort _MTN;
		private ushort _MTNN;
		private ushort _MTP;
		private ushort _MTPN;
		private ushort _defFreq;
		private byte _MeasureMethod;
		private float _NomU;
		private float _NomPwr;
		public ushort MTN
		{
			get
			{
				return this._MTN;
			}
			set
			{
				base.SetPropertyValue<ushort>("MTN", ref this._MTN, value);
			}
		}
		public ushort MTNN
		{
			get
			{
				return this._MTNN;
			}
			set
			{
				base.SetPropertyValue<ushort>("MTNN", ref this._MTNN, value);
			}
		}
		public ushort MTP
		{
			get
			{
				return this._MTP;
			}
			set
			{
				base.SetPropertyValue<ushort>("MTP", ref this._MTP, value);
			}
		}
		public ushort MTPN
		{
			get
			{
				return this._MTPN;
			}
			set
			{
				base.SetPropertyValue<ushort>("MTPN", ref this._MTPN, value);
			}
		}
		public ushort defFreq
		{
			get
			{
				return this._defFreq;
			}
			set
			{
				base.SetPropertyValue<ushort>("defFreq", ref this._defFreq, value);
			}
		}
		public byte MeasureMethod
		{
			get
			{
				return this._MeasureMethod;
			}
			set
			{
				base.SetPropertyValue<byte>("MeasureMethod", ref this._MeasureMethod, value);
			}
		}
		public float NomU
		{
			get
			{
				return this._NomU;
			}
			set
			{
				base.SetPropertyValue<float>("NomU", ref this._NomU, value);
			}
		}
		public float NomPwr
		{
			get
			{
				return this._NomPwr;
			}
			set
			{
				base.SetPropertyValue<float>("NomPwr", ref this._NomPwr, value);
			}
		}
		/// <summary>
		/// Optional probe table; when it is null or empty, toByteArray produces the short 24-byte
		/// record.
		/// </summary>
		public Multiplier[] Multiplier;
		/// <summary>
		/// True exactly when MTN is 65535, the same case that MTNc reports as 1.
		/// </summary>
		[NonPersistent]
		public bool isVoltageDirect
		{
			get
			{
				return this.MTN == 65535;
			}
		}
		/// <summary>
		/// Returns 1 in place of 65535; any other value passes through unchanged.
		/// </summary>
		[NonPersistent, QuantityDescript("MTN", "", "Config")]
		public ushort MTNc
		{
			get
			{
				if (this.MTN == 65535)
				{
					return 1;
				}
				return this.MTN;
			}
		}
		/// <summary>
		/// When bit 15 of MTP is set, the low 15 bits are divided by 5; e.g. MTP 32818 (32768 + 50)
		/// gives 10.0, while MTP 50 gives 50.0.
		/// </summary>
		[NonPersistent, QuantityDescript("MTP", "", "Config")]
		public float MTPc
		{
			get
			{
				if ((this.MTP & 32768) > 0)
				{
					return (float)(this.MTP & 32767) / 5f;
				}
				return (float)this.MTP;
			}
		}
		[NonPersistent, QuantityDescript("MTNN", "", "Config")]
		public ushort MTNNc
		{
			get
			{
				if (this.MTNN == 65535)
				{
					return 1;
				}
				return this.MTNN;
			}
		}
		/// <summary>
		/// Same encoding as MTPc, applied to MTPN.
		/// </summary>
		[NonPersistent, QuantityDescript("MTPN", "", "Config")]
		public float MTPNc
		{
			get
			{
				if ((this.MTPN & 32768) > 0)
				{
					return (float)(this.MTPN & 32767) / 5f;
				}
				return (float)this.MTPN;
			}
		}
		/// <summary>
		/// Length of the record without a table: the 19 header bytes plus 5 more bytes that
		/// toByteArray does not write explicitly.
		/// </summary>
		public static ushort GetLength()
		{
			return 24;
		}
		public SmpInstallConfig(Session session) : base(session)
		{
		}
		public SmpInstallConfig()
		{
		}
		public SmpInstallConfig(ByteArray structure, Session session) : base(session)
		{
			this.fromByteArray(structure);
		}
		public SmpInstallConfig(ByteArray structure)
		{
			this.fromByteArray(structure);
		}
		public override void fromByteArray(ByteArray structure)
		{
			// Accepts only lengths 24, 28, 91 and 163: the bare record, or the 19-byte header plus
			// 1, 8 or 16 entries of 9 bytes (two floats and a byte).
			int entryLength = 9;
			ByteArray.checkNullAndLength(structure, base.ClassInfo.FullName, new int[]
			{
				(int)SmpInstallConfig.GetLength(),
				19 + entryLength,
				19 + 8 * entryLength,
				19 + 16 * entryLength
			});
			structure.counter = 0;
			this.MTN = structure.read_u16_BE();
			this.MTNN = structure.read_u16_BE();
			this.MTP = structure.read_u16_BE();
			this.MTPN = structure.read_u16_BE();
			this.defFreq = structure.read_u16_BE();
			this.MeasureMethod = structure.read_u8();
			this.NomU = structure.read_float_be();
			this.NomPwr = structure.read_float_be();
			// A 24-byte record carries no table, so Multiplier keeps its previous value.
			if (structure.bytes.Length < 19 + entryLength)
			{
				structure.counter = 4;
				structure.counter = 1;
			}
			else
			{
				// Derives the entry count from the length, e.g. (91 - 19) / 9 = 8 and (163 - 19) /
				// 9 = 16.
				int entryCount = (structure.bytes.Length - 19) / entryLength;
				if (entryCount > 16)
				{
					entryCount = 16;
				}
				this.Multiplier = new QUADETOR.Structures.SMP.Multiplier[entryCount];
				for (int i = 0; i < entryCount; i++)
				{
					// C# evaluates arguments left to right, so Mul, MulN and ProbeType are read in
					// record order.
					this.Multiplier[i] = new QUADETOR.Structures.SMP.Multiplier(structure.read_float_be(), structure.read_float_be(), structure.read_u8(), base.Session);
				}
			}
		}
		public override ByteArray toByteArray()
		{
			int count;
			int writtenCount;
			int length;
			if (this.Multiplier == null)
			{
				count = 0;
				writtenCount = 0;
				length = (int)SmpInstallConfig.GetLength();
			}
			else
			{
				count = this.Multiplier.Length;
				// Rounds the entry count up to a size the parser accepts: 1 stays 1, 2 to 8 become
				// 8, and larger counts become 16; e.g. 3 multipliers give 8 entries and a length
				// of 19 + 72 = 91.
				writtenCount = ((count == 1) ? 1 : ((count <= 8) ? 8 : 16));
				length = (count > 0) ? 19 + 9 * writtenCount : (int)SmpInstallConfig.GetLength();
			}
			ByteArray byteArray = new ByteArray((ushort)length);
			byteArray.counter = 0;
			byteArray.append_u16_BE(this.MTN);
			byteArray.append_u16_BE(this.MTNN);
			byteArray.append_u16_BE(this.MTP);
			byteArray.append_u16_BE(this.MTPN);
			byteArray.append_u16_BE(this.defFreq);
			byteArray.append_u8(this.MeasureMethod);
			byteArray.append_float_be(this.NomU);
			byteArray.append_float_be(this.NomPwr);
			if (count > 0)
			{
				if (count > 16)
				{
					count = 16;
				}
				for (int i = 0; i < count; i++)
				{
					QUADETOR.Structures.SMP.Multiplier multiplier = this.Multiplier[i];
					if (multiplier != null)
					{
						byteArray.append_float_be(multiplier.Mul);
						byteArray.append_float_be(multiplier.MulN);
						byteArray.append_u8(multiplier.ProbeType);
					}
					else
					{
						// A null slot is written as 1, 1, 0 so later entries keep their 9-byte
						// offsets.
						byteArray.append_float_be(1f);
						byteArray.append_float_be(1f);
						byteArray.append_u8(0);
					}
				}
				// Pads from the real count up to writtenCount with the same 1, 1, 0 entry; with
				// more than 16 multipliers, only the first 16 are written.
				for (int j = count; j < writtenCount; j++)
				{
					byteArray.append_float_be(1f);
					byteArray.append_float_be(1f);
					byteArray.append_u8(0);
				}
			}
			else
			{
				byteArray.counter = 4;
				byteArray.counter = 1;
			}
			return byteArray;
		}
	}
	public class Multiplier : XPLiteObject
	{
		[Key(true)]
		public int key;
		public static int[][] mtps = new int[][]
		{
			new int[]
			{
				10,
				30,
				100,
				300
			},
			new int[]
			{
				3,
				10,
				30,
				100
			}
		};
		/// <summary>
		/// NullValue maps NaN to a database null and back.
		/// </summary>
		[NullValue(float.NaN)]
		public float Mul
		{
			get;
			set;
		}
		[NullValue(float.NaN)]
		public float MulN
		{
			get;
			set;
		}
		public byte ProbeType
		{
			get;
			set;
		}
		public Multiplier()
		{
		}
		public Multiplier(Session session) : base(session)
		{
		}
		public Multiplier(float Mul, float MulN, byte ProbeType, Session session) : this(session)
		{
			this.Mul = Mul;
			this.MulN = MulN;
			this.ProbeType = ProbeType;
		}
	}
	[NonPersistent]
	public class SmpElectricityMeterConfig : QuadetorStructure
	{
		private byte[][] _et;
		private ushort _interval;
		private byte _ExternalInput;
		private float[][] _ConversionRate;
		private byte[] _CurrencyCode = new byte[3];
		private byte[] _TarifCalendar;
		/// <summary>
		/// Created on first use as 3 rows of 6 bytes. The setter checks only that there are 3 rows,
		/// so each assigned row still needs at least 6 bytes for parsing and writing.
		/// </summary>
		[NonPersistent]
		public byte[][] et
		{
			get
			{
				if (this._et == null)
				{
					this._et = new byte[3][];
					for (int i = 0; i < 3; i++)
					{
						this._et[i] = new byte[6];
					}
				}
				return this._et;
			}
			set
			{
				if (value == null || value.Length != 3)
				{
					throw new InvalidStructureException("et");
				}
				base.SetPropertyValue<byte[][]>("et", ref this._et, value);
			}
		}
		public ushort interval
		{
			get
			{
				return this._interval;
			}
			set
			{
				base.SetPropertyValue<ushort>("interval", ref this._interval, value);
			}
		}
		/// <summary>
		/// Assigned directly, without SetPropertyValue, unlike interval.
		/// </summary>
		public byte ExternalInput
		{
			get
			{
				return this._ExternalInput;
			}
			set
			{
				this._ExternalInput = value;
			}
		}
		/// <summary>
		/// Created on first use as 3 by 3; the setter checks only the outer length of 3.
		/// </summary>
		[NonPersistent]
		public float[][] ConversionRate
		{
			get
			{
				if (this._ConversionRate == null)
				{
					this._ConversionRate = new float[3][];
					for (int i = 0; i < 3; i++)
					{
						this._ConversionRate[i] = new float[3];
					}
				}
				return this._ConversionRate;
			}
			set
			{
				if (value == null || value.Length != 3)
				{
					throw new InvalidStructureException("Invalid ConversionRate:" + value);
				}
				base.SetPropertyValue<float[][]>("ConversionRate", ref this._ConversionRate, value);
			}
		}
		/// <summary>
		/// The getter reads the three stored bytes as chars, zero bytes included. The setter keeps
		/// at most three chars and pads with zero bytes, e.g. "EU" stores E, U, 0. Each char is
		/// cast to a byte, so only its low 8 bits survive, and a null value throws on value.Length.
		/// </summary>
		[DbType("nvarchar(3)")]
		public string CurrencyCode
		{
			get
			{
				if (this._CurrencyCode == null)
				{
					this._CurrencyCode = new byte[3];
				}
				string text = "";
				byte[] currencyCode = this._CurrencyCode;
				for (int i = 0; i < currencyCode.Length; i++)
				{
					byte b = currencyCode[i];
					text += (char)b;
				}
				return text;
			}
			set
			{
				this._CurrencyCode = new byte[3];
				int count = System.Math.Min(3, value.Length);
				for (int i = 0; i < count; i++)
				{
					this._CurrencyCode[i] = (byte)value[i];
				}
			}
		}
		/// <summary>
		/// Must be exactly 92 bytes: the setter rejects any other length, and the getter creates a
		/// zeroed array on first use.
		/// </summary>
		[DbType("varbinary(92)")]
		public byte[] TarifCalendar
		{
			get
			{
				if (this._TarifCalendar == null)
				{
					this._TarifCalendar = new byte[92];
				}
				return this._TarifCalendar;
			}
			set
			{
				if (value == null || value.Length != 92)
				{
					throw new InvalidStructureException("Invalid tarifCalendar");
				}
				this._TarifCalendar = value;
			}
		}
		/// <summary>
		/// Fixed record size: 18 bytes of et, 2 of interval, 1 of ExternalInput, 36 of
		/// ConversionRate (9 floats), 3 of currency and 92 of calendar, 152 in all.
		/// </summary>
		public static ushort GetLength()
		{
			return 152;
		}
		public SmpElectricityMeterConfig(Session session) : base(session)
		{
		}
		public SmpElectricityMeterConfig()
		{
		}
		public SmpElectricityMeterConfig(ByteArray structure)
		{
			this.fromByteArray(structure);
		}
		public SmpElectricityMeterConfig(ByteArray structure, Session session) : base(session)
		{
			this.fromByteArray(structure);
		}
		public override void fromByteArray(ByteArray structure)
		{
			ByteArray.checkNullAndLength(structure, base.ClassInfo.FullName, (int)SmpElectricityMeterConfig.GetLength());
			structure.counter = 0;
			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < 6; j++)
				{
					this.et[i][j] = structure.read_u8();
				}
			}
			this.interval = structure.read_u16_BE();
			this.ExternalInput = structure.read_u8();
			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					this.ConversionRate[i][j] = structure.read_float_be();
				}
			}
			// Takes the raw bytes directly, bypassing the CurrencyCode setter.
			this._CurrencyCode = structure.read_ByteArray(3).bytes;
			for (int i = 0; i < 92; i++)
			{
				this.TarifCalendar[i] = structure.read_u8();
			}
		}
		public override ByteArray toByteArray()
		{
			ByteArray byteArray = new ByteArray(SmpElectricityMeterConfig.GetLength());
			byteArray.counter = 0;
			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < 6; j++)
				{
					byteArray.append_u8(this.et[i][j]);
				}
			}
			byteArray.append_u16_BE(this.interval);
			byteArray.append_u8(this.ExternalInput);
			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					byteArray.append_float_be(this.ConversionRate[i][j]);
				}
			}
			byteArray.append_ByteArray(this._CurrencyCode);
			for (int i = 0; i < 92; i++)
			{
				byteArray.append_u8(this.TarifCalendar[i]);
			}
			return byteArray;
		}
	}
	[NonPersistent]
	public class SmpAdjustTime : QuadetorStructure
	{
		public enum EResult
		{
			Error,
			Partial,
			Full,
			ShortRecordLength,
			BadTimeSinchronizationConfig
		}
		private SmpAdjustTime.EResult _result;
		public SmpAdjustTime.EResult Result
		{
			get
			{
				return this._result;
			}
			set
			{
				this._result = value;
			}
		}
		public SmpAdjustTime(ByteArray structure)
		{
			this.fromByteArray(structure);
		}
		public override void fromByteArray(ByteArray structure)
		{
			ByteArray.checkNullAndLength(structure, base.ClassInfo.FullName, 1);
			// Reads one byte at the current counter position. 0 gives Full, 128 gives Error, 144
			// gives ShortRecordLength, 160 gives BadTimeSinchronizationConfig and 192 gives
			// Partial; every other value falls through to Error.
			byte b = structure.read_u8();
			if (b <= 128)
			{
				if (b != 0)
				{
					if (b == 128)
					{
						this.Result = SmpAdjustTime.EResult.Error;
						return;
					}
				}
				else
				{
					this.Result = SmpAdjustTime.EResult.Full;
					return;
				}
			}
			else
			{
				if (b == 144)
				{
					this.Result = SmpAdjustTime.EResult.ShortRecordLength;
					return;
				}
				if (b == 160)
				{
					this.Result = SmpAdjustTime.EResult.BadTimeSinchronizationConfig;
					return;
				}
				if (b == 192)
				{
					this.Result = SmpAdjustTime.EResult.Partial;
					return;
				}
			}
			this.Result = SmpAdjustTime.EResult.Error;
		}
		public override ByteArray toByteArray() { throw new NotImplementedException(""); }
	}
}
