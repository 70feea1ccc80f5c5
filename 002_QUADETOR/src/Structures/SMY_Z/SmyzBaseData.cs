/*
 * Holds one decoded measurement record for three phases and converts its raw values into physical
 * ones. The record carries voltage, current and power words, power-factor, frequency and
 * temperature bytes, THD bytes and per-phase harmonic arrays. The calculate methods and MTPc read
 * their scaling from confN, which has to be assigned first. calculateU and both calculatePower
 * overloads return NaN while confN is null, but calculateTc and MTPc read it without a check.
 * Reserved raw codes come back as negative infinity, so an invalid reading can be told apart from
 * a real one.
 */
using System;
using DevExpress.Xpo;
using QUADETOR.Types;

namespace QUADETOR.Structures.SMY_Z
{
	/// <summary>
	/// Co-ordinates data base record.
	/// </summary>
	[NonPersistent]
	public abstract class SmyzBaseData : QuadetorStructure
     {
		public SmyzBaseData()
          {
          }

		public SmyzBaseData(DevExpress.Xpo.Session session)
			: base(session)
		{
		}

		#region Properties

		private ushort _U1;
		public ushort U1
		{
			get { return this._U1; }
			set { this._U1 = value;}
		}

		private ushort _U2;
		public ushort U2
		{
			get { return this._U2; }
			set { this._U2 = value;}
		}

		private ushort _U3;
		public ushort U3
		{
			get { return this._U3; }
			set { this._U3 = value;}
		}

		private short _I1;
		public short I1
		{
			get { return this._I1; }
			set { this._I1 = value;}
		}

		private short _I2;
		public short I2
		{
			get { return this._I2; }
			set { this._I2 = value;}
		}

		private short _I3;
		public short I3
		{
			get { return this._I3; }
			set { this._I3 = value;}
		}

		private int _P1;
		public int P1
		{
			get { return this._P1; }
			set { this._P1 = value;}
		}

		private int _P2;
		public int P2
		{
			get { return this._P2; }
			set { this._P2 = value;}
		}

		private int _P3;
		public int P3
		{
			get { return this._P3; }
			set { this._P3 = value;}
		}

		private byte[] _PF;
		public byte[] PF
		{
			get { return this._PF; }
			set { SetPropertyValue("PF", ref this._PF, value); }
		}

		private byte _Fr;
		public byte Fr
		{
			get { return this._Fr; }
			set { SetPropertyValue("Fr", ref this._Fr, value); }
		}

		private byte _T;
		public byte T
		{
			get { return this._T; }
			set { SetPropertyValue("T", ref this._T, value); }
		}

		private byte[] _ThdU;
		public byte[] ThdU
		{
			get { return this._ThdU; }
			set { SetPropertyValue("ThdU", ref this._ThdU, value); }
		}

		private byte[] _ThdI;
		public byte[] ThdI
		{
			get { return this._ThdI; }
			set { SetPropertyValue("ThdI", ref this._ThdI, value); }
		}

		private byte[] _HarU1;
		public byte[] HarU1
		{
			get { return this._HarU1; }
			set { this._HarU1 = value; harmchanged = true; }
		}

		private byte[] _HarU2;
		public byte[] HarU2
		{
			get { return this._HarU2; }
			set { this._HarU2 = value; harmchanged = true; }
		}

		private byte[] _HarU3;
		public byte[] HarU3
		{
			get { return this._HarU3; }
			set { this._HarU3 = value; harmchanged = true; }
		}

		private byte[] _HarI1;
		public byte[] HarI1
		{
			get { return this._HarI1; }
			set { this._HarI1 = value; harmchanged = true; }
		}

		private byte[] _HarI2;
		public byte[] HarI2
		{
			get { return this._HarI2; }
			set { this._HarI2 = value; harmchanged = true; }
		}

		private byte[] _HarI3;
		public byte[] HarI3
		{
			get { return this._HarI3; }
			set { this._HarI3 = value; harmchanged = true; }
		}

		[NonPersistent]
		public SmyzConfig confN;

		[NonPersistent]
		public Boolean harmchanged = true;

		public float getHarmI(byte phase, byte index)
		{
			// Current and voltage harmonic arrays are indexed up to 23; phase is 0..2, anything
			// else gives NaN.
			if (index >= 24) return Single.NaN;
			switch (phase)
			{
				case 0: return QUADETORConvert.calculateHarm(this.HarI1[index]);
				case 1: return QUADETORConvert.calculateHarm(this.HarI2[index]);
				case 2: return QUADETORConvert.calculateHarm(this.HarI3[index]);
				default: return Single.NaN;
			}
		}

		/// <summary>
		/// Voltage counterpart of getHarmI with the same index and phase limits; the chosen array
		/// must be non-null and hold at least index+1 bytes, or indexing throws.
		/// </summary>
		public float getHarmU(byte phase, byte index)
		{
			if (index >= 24) return Single.NaN;
			switch (phase)
			{
				case 0: return QUADETORConvert.calculateHarm(this.HarU1[index]);
				case 1: return QUADETORConvert.calculateHarm(this.HarU2[index]);
				case 2: return QUADETORConvert.calculateHarm(this.HarU3[index]);
				default: return Single.NaN;
			}
		}

		/// <summary>
		/// Each THD property decodes one byte of ThdU or ThdI, bytes 0..2 for phases 1..3, and
		/// yields NaN when the array is missing or too short.
		/// </summary>
		[QuantityDescript("THDU1", "%(THD)", "THDU")]
		public float ThdU1c { get { return calculateTHD(this.ThdU, 0); } }

		[QuantityDescript("THDU2", "%(THD)", "THDU")]
		public float ThdU2c { get { return calculateTHD(this.ThdU, 1); } }

		[QuantityDescript("THDU3", "%(THD)", "THDU")]
		public float ThdU3c { get { return calculateTHD(this.ThdU, 2); } }

		[QuantityDescript("THDI1", "%(THD)", "THDI")]
		public float ThdI1c { get { return calculateTHD(this.ThdI, 0); } }

		[QuantityDescript("THDI2", "%(THD)", "THDI")]
		public float ThdI2c { get { return calculateTHD(this.ThdI, 1); } }

		[QuantityDescript("THDI3", "%(THD)", "THDI")]
		public float ThdI3c { get { return calculateTHD(this.ThdI, 2); } }

		/// <summary>
		/// Расчёт действующего напряжения
		/// </summary>
		/// <param name="U"></param>
		/// <returns></returns>
		public float calculateU(ushort U)
		{
			// 0xFFFF marks an invalid reading. The raw word is in tenths: with InputType bit 0x40
			// set it is used directly (2200 gives 220.0), otherwise it is scaled by Mtn/NomU (2200
			// with Mtn 10000 and NomU 100 gives 22000.0).
			if (confN == null) return Single.NaN;
			if (U == 0xFFFF) return Single.NegativeInfinity;
			if ((this.confN.InputType & 0x40) == 0x40) return (float)U/10.0F;
			return ((float)U/10.0F)*(float)confN.Mtn/(float)confN.NomU;
		}

		public float calculatePower(int power)
		{
			if (confN == null) return Single.NaN;
			// Plus or minus 0x7FFFFFFF marks an invalid value. The raw value is divided by 320000,
			// multiplied by MTPc, and also by Mtn/NomU when bit 0x40 is clear; e.g. 640000 with
			// MTPc 5 and the bit set gives 10.0.
			if (power == 0x7FFFFFFF || power == -0x7FFFFFFF) return Single.NegativeInfinity;
			if ((this.confN.InputType & 0x40) == 0x00)
			{
				float ttn = (float)confN.Mtn/(float)confN.NomU;
				return (float)power/320000.0F*(float)MTPc*ttn;
			}
			else
				return ((float)power/320000.0F)*(float)MTPc;
		}
 
		public float calculatePower(int power, int PowerMinus)
		{
			if (confN == null) return Single.NaN;
			if (power == 0x7FFFFFFF || PowerMinus == 0x7FFFFFFF
				|| power == -0x7FFFFFFF || PowerMinus == -0x7FFFFFFF)
				return Single.NegativeInfinity;
			// Both parts are checked for the invalid marker first, then combined and scaled
			// exactly as in the one-argument overload.
			power += PowerMinus;
			if ((this.confN.InputType & 0x40) == 0x00)
			{
				float ttn = ((float)confN.Mtn/(float)confN.NomU);
				return (float)((float)power/320000.0F*(float)MTPc*ttn);
			}
			else
				return ((float)power/320000.0F)*(float)MTPc;
		}
  
		public float calculatePF(byte b)
		{
			// The byte is read as signed hundredths. 0x7F is invalid, -100 becomes 0, and other
			// negative values are divided by -100, so 0xCE (-50) and 0x32 (50) both give 0.5.
			sbyte value = unchecked((sbyte)b); 
			if (value == (sbyte)0x7F) return float.NegativeInfinity;
			if (value == (sbyte)-100) return 0.0F;
			if (value < 0) return (float)value/(float)-100;
			return (float)value/(float)100;
		}

		public float calculateFr(byte b)
		{
			// Two linear ranges: codes up to 178 step 0.1 from 37.2 (178 gives 55.0), higher codes
			// step 0.5 from 55 (180 gives 56.0); 0xFF is invalid.
			if (b == 0xFF) return float.NegativeInfinity;
			if (b <= 178) return (float)37.2+(b*(float)0.1);
			return (float)(55)+((float)0.5*(b-178));
		}

		public float calculateTc(byte b)
		{
			if (b == 0xFF) return float.NegativeInfinity;
			// Code 40 maps to Temp4mA and code 200 to Temp20mA over 160 linear steps, then the
			// result is divided by 10; with Temp4mA 0 and Temp20mA 1000, code 120 gives 50.0.
			float deltaC = (confN.Temp20mA - confN.Temp4mA) / 160.0F;
			return (deltaC*(b-40)+confN.Temp4mA)/10;
		}

		public float calculateTHD(byte[] b, int index)
		{
			if (b == null) return Single.NaN;
			if (index < 0 || index >= b.Length) return Single.NaN;
			return QUADETORConvert.calculateTHD(b[index]);
		}

		public float MTPc
		{
			get
			{
				// The low 24 bits hold the multiplier, and a top byte of 0x80 means it is in
				// fifths, e.g. 0x80000064 gives 100/5 = 20; any other top byte leaves it
				// undivided.
				uint value = confN.Mtp & 0x00FFFFFF;
				float mtpval, d = (float)1;
				if (confN.Mtp >> 24 == 0x80) d=(float)5;
				mtpval = value/d;
				return mtpval;
			}
		}
		#endregion
	}
}
