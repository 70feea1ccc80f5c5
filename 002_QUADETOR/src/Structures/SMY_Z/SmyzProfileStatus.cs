/*
 * Decodes and re-encodes a load-profile status block. The block holds a profile time stamp, then
 * two groups of four time stamps, each group followed by three per-phase maximum currents and one
 * combined value, then a clear time and an Mtp word. fromByteArray and toByteArray walk these
 * fields in the same order, using six-byte device time stamps and big-endian integers, so a layout
 * change has to be made in both. The constructor decodes straight away, which also allocates the
 * arrays that toByteArray needs.
 */
using System;
using DevExpress.Xpo;

using QUADETOR.Types;

namespace QUADETOR.Structures.SMY_Z
{
	public class SmyzProfileStatus : QuadetorStructure
	{
		public SmyzProfileStatus (ByteArray structure)
		{
			this.fromByteArray(structure);
		}

		public override void fromByteArray(ByteArray structure)
		{
			// Parsing restarts at offset 0 of the given buffer, and its length is checked against
			// 96 before any read.
			structure.counter = 0;
			ByteArray.checkNullAndLength(structure, "SmyzProfileStatus", 96);
			this.SProfilTime = QUADETORTime.SMYZtimeToDateTime(structure.read_ByteArray(6).bytes);
			// Arrays are allocated fresh on every decode: four time stamps per group and three
			// per-phase values.
			this.TimeMaxCurrDef 			= new DateTime[4];
			this.TimeMaxCurrFull 			= new DateTime[4];
			this.MaxCurrDef		 			= new int[3];
			this.MaxCurrFull	 			= new int[3];
			
			for (int i=0; i<4; i++)
				this.TimeMaxCurrDef[i] = QUADETORTime.SMYZtimeToDateTime(structure.read_ByteArray(6).bytes);
			for (int i=0; i<3; i++)
				this.MaxCurrDef[i] = structure.read_u16_BE();
			this.MaxCurrDef3I = structure.read_u16_BE();

			for (int i=0; i<4; i++)
				this.TimeMaxCurrFull[i] = QUADETORTime.SMYZtimeToDateTime(structure.read_ByteArray(6).bytes);
			for (int i=0; i<3; i++)
				this.MaxCurrFull[i] = structure.read_u16_BE();
			this.MaxCurrFull3I = structure.read_u16_BE();

			this.ClrProfilTime = QUADETORTime.SMYZtimeToDateTime(structure.read_ByteArray(6).bytes);

			this.Mtp = structure.read_u32_BE();
		}

		#region Properties
		
		private DateTime _SProfilTime;
		public DateTime SProfilTime
		{
			get { return this._SProfilTime; }
			set { SetPropertyValue("SProfilTime", ref this._SProfilTime, value); }
		}

		private DateTime _ClrProfilTime;
		public DateTime ClrProfilTime
		{
			get { return this._ClrProfilTime; }
			set { SetPropertyValue("ClrProfilTime", ref this._ClrProfilTime, value); }
		}
		
		private DateTime[] _TimeMaxCurrFull;
		public DateTime[] TimeMaxCurrFull
		{
			get { return this._TimeMaxCurrFull; }
			set { SetPropertyValue("TimeMaxCurrFull", ref this._TimeMaxCurrFull, value); }
		}

		private DateTime[] _TimeMaxCurrDef;
		public DateTime[] TimeMaxCurrDef
		{
			get { return this._TimeMaxCurrDef; }
			set { SetPropertyValue("TimeMaxCurrDef", ref this._TimeMaxCurrDef, value); }
		}
		
		private int[] _MaxCurrDef;
		public int[] MaxCurrDef
		{
			get { return this._MaxCurrDef; }
			set { SetPropertyValue("MaxCurrDef", ref this._MaxCurrDef, value); }
		}

		private ushort _MaxCurrDef3I;
		public ushort MaxCurrDef3I
		{
			get { return this._MaxCurrDef3I; }
			set { SetPropertyValue("MaxCurrDef3I", ref this._MaxCurrDef3I, value); }
		}

		private int[] _MaxCurrFull;
		public int[] MaxCurrFull
		{
			get { return this._MaxCurrFull; }
			set { SetPropertyValue("MaxCurrFull", ref this._MaxCurrFull, value); }
		}

		private ushort _MaxCurrFull3I;
		public ushort MaxCurrFull3I
		{
			get { return this._MaxCurrFull3I; }
			set { SetPropertyValue("MaxCurrFull3I", ref this._MaxCurrFull3I, value); }
		}

		private uint _Mtp;
		public uint Mtp
		{
			get { return this._Mtp; }
			set { SetPropertyValue("Mtp", ref this._Mtp, value); }
		}

		#endregion

		public override ByteArray toByteArray()
		{
			// Fields are written in the order fromByteArray reads them; the arrays must already
			// hold four and three elements, as they do after decoding, or indexing fails.
			ByteArray need = new ByteArray(96);

			need.append_ByteArray(QUADETORTime.dateTimeToSMYZtime(this.SProfilTime));
			for (int i=0; i<4; i++)
				need.append_ByteArray(QUADETORTime.dateTimeToSMYZtime(this.TimeMaxCurrDef[i]));
			for (int i=0; i<3; i++)
				need.append_u16_BE((ushort)this.MaxCurrDef[i]);
			need.append_u16_BE(this.MaxCurrDef3I);
			for (int i=0; i<4; i++)
				need.append_ByteArray(QUADETORTime.dateTimeToSMYZtime(this.TimeMaxCurrFull[i]));
			for (int i=0; i<3; i++)
				need.append_u16_BE((ushort)this.MaxCurrFull[i]);
			need.append_u16_BE(this.MaxCurrFull3I);
			need.append_ByteArray(QUADETORTime.dateTimeToSMYZtime(this.ClrProfilTime));
			need.append_u32_BE(this.Mtp);

			return need;
		}
	}
}
