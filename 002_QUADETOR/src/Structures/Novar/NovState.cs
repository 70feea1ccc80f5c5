/*
 * Parses, holds and re-serializes a device state record in one of three big-endian layouts of 35,
 * 60 or 135 bytes, and turns its raw integer fields into scaled physical readings. fromByteArray
 * fills the raw properties in wire order, and the MTP and MTN setters derive the current and
 * voltage scale factors kI and kU as a side effect. Those factors are copied into the three nested
 * NovarPhase objects that only the 135-byte layout adds. The computed float properties decode
 * all-ones sentinel values into NaN or negative infinity, and the three-phase power totals use the
 * per-phase objects when all three exist. toByteArray writes the 60-byte layout back, plus the
 * 75-byte phase block when any phase is set.
 */
using System;
using QUADETOR.Structures;
using QUADETOR.Types;
using DevExpress.Xpo;

namespace QUADETOR.Structures.Novar
{
	/// <summary>
	/// The class is marked non-persistent; kI and kU are never stored and exist only as derived
	/// from MTP and MTN through their setters.
	/// </summary>
	[NonPersistent]
	public class NovState : CMstructure
	{
		#region Constructors

		public NovState() : base() { }
		/// <summary>
		/// Constructors taking a ByteArray parse it at once; those taking a Session pass it on, and
		/// FromByteArayPhases uses that Session to create the phase objects.
		/// </summary>
		public NovState(ByteArray structure, Session session) : base(session) { fromByteArray(structure); }
		public NovState(Session session) : base(session) { }
		public NovState(ByteArray structure) : base() { fromByteArray(structure); }

		#endregion

		#region Variables

		/// <summary>
		/// Counter for configutarion changes detection
		/// </summary>
		private byte _confChange;
		/// <summary>
		/// Raw current-scale word; assigning it through the MTP property also recomputes kI.
		/// </summary>
		private UInt16 _MTP;
		private byte _Fr;
		private UInt16 _I;
		private UInt16 _I50;
		private Int16 _Ir;
		private Int16 _Ii;
		private Int16 _Fi;
		private byte _Kos;
		private byte[] _THD;
		private byte[] _Har;
		private UInt16 _U;
		private UInt16 _U50;
		private byte _CHL;
		private Int16 _DeltaIi;
		private byte _T;
		private byte _Input;


		/// <summary>
		/// Raw voltage-scale byte; assigning it through the MTN property also recomputes kU.
		/// </summary>
		private byte _MTN;
		private byte _Unom;
		private UInt16 _ActRelayState;

		byte _RegState;
		byte _StateLEDs;
		byte _RegTime;

		/// <summary>
		/// Scale factors derived from MTP and MTN, read by every scaled current, voltage and power
		/// property and copied into each NovarPhase.
		/// </summary>
		[NonPersistent]
		private float kI;
		[NonPersistent]
		private float kU;

		#endregion

		#region Parsers

		public override void fromByteArray(ByteArray structure)
		{
			// The allowed lengths passed to the check are 35 for the short layout, 60 for the full
			// record, and 135 for the full record followed by the 75-byte phase block.
			QUADETOR.Structures.ByteArray.checkNullAndLength(structure, "NovState", new int[] { 35, 60, 135 });
			structure.counter = 0;
			bool shortMeasForSitech = structure.bytes.Length == 35;

			// Bytes 0 to 5 are skipped; toByteArray writes them as three zero words. MTP is read
			// first, so kI is set before anything that depends on it.
			structure.counter = 6;
			MTP = structure.read_u16_BE();
			// The short layout still has a frequency byte at offset 8, so it is read to advance
			// the counter and then replaced by the 255 sentinel, which frC turns into NaN.
			Fr = structure.read_u8();
			if (shortMeasForSitech)
				Fr = 255;
			I = structure.read_u16_BE();
			I50 = structure.read_u16_BE();
			Ir = structure.read_s16_BE();
			Ii = structure.read_s16_BE();
			Fi = structure.read_s16_BE();
			Kos = structure.read_u8();

			if (shortMeasForSitech)
			{
				// The short layout has a single THD byte at offset 20; it goes into slot 1, which
				// ThdIC reads, while slot 0, which ThdUC reads, gets the 255 sentinel.
				THD = new byte[2]{255, structure.read_u8()};

				// Har is rebuilt in the full 18-slot shape, with 255 (NaN after decoding) in every
				// slot not supplied, so the harmonic properties and toByteArray behave the same
				// for both layouts.
				Har = new byte[18];
				for (int i = 0; i < 18; i++)
				{
					Har[i] = 255;
				}
				// The six short-layout harmonic bytes land in slots 9, 10, 11, 13, 14 and 16,
				// which HarmI3, HarmI5, HarmI7, HarmI11, HarmI13 and HarmI17 read; slots 12, 15
				// and 17 and all voltage slots 0 to 8 stay 255.
				byte[] harm = structure.read_ByteArray(6).bytes;
				Har[9] = harm[0];
				Har[10] = harm[1];
				Har[11] = harm[2];

				Har[13] = harm[3];
				Har[14] = harm[4];

				Har[16] = harm[5];
				
				// Fields absent from the short layout get their sentinels, so uC, u50C, chlC and
				// TC report NaN or negative infinity rather than zero; DeltaIi and Input are set
				// to 0 instead.
				U = UInt16.MaxValue;
				U50 = UInt16.MaxValue;
				CHL = byte.MaxValue;
				DeltaIi = 0;
				T = byte.MaxValue;
				Input = 0;
			}
			else
			{
				// Full layout offsets: 20-21 THD, 22-39 Har, 40-43 U and U50, 44 CHL, 45-46
				// DeltaIi, 47 T, 48 Input.
				THD = structure.read_ByteArray(2).bytes;
				Har = structure.read_ByteArray(18).bytes;
				U = structure.read_u16_BE();
				U50 = structure.read_u16_BE();
				CHL = structure.read_u8();
				DeltaIi = structure.read_s16_BE();
				T = structure.read_u8();
				Input = structure.read_u8();
			}

			// Skips one byte: offset 49 in the full layout, 27 in the short one.
			structure.counter += 1;

			if (shortMeasForSitech)
			{
				// 255 falls into the first branch of the MTN setter, so the short layout always
				// ends up with kU = 0.1.
				MTN = byte.MaxValue;
				Unom = byte.MaxValue;
			}
			else
			{
				MTN = structure.read_u8();
				Unom = structure.read_u8();
			}
			// ActRelayState sits at offset 52 in the full layout and 28 in the short one. The two
			// bytes after it are skipped before RegState, StateLEDs and RegTime, and confChange at
			// offset 59 is read only in the full layout.
			ActRelayState = structure.read_u16_BE();

			structure.counter += 2;
			

			RegState = structure.read_u8();
			StateLEDs = structure.read_u8();

			RegTime = structure.read_u8();
			confChange = shortMeasForSitech ? (byte)0 : structure.read_u8();

			// Only the 135-byte buffer carries the phase block, starting at offset 60. It is
			// parsed after MTP and MTN, so kI and kU are already set when the phases are created.
			if (structure.bytes.Length == 135)
				FromByteArayPhases(structure);
		}
		/// <summary>
		/// Copies this object's kI and kU into whichever phases exist, because each NovarPhase
		/// keeps its own non-persistent copies and scales its computed values by them.
		/// </summary>
		protected override void OnLoaded()
		{
			base.OnLoaded();
			if (Phase1 != null)
			{
				Phase1.kU = kU;
				Phase1.kI = kI;
			}
			if (Phase2 != null)
			{
				Phase2.kU = kU;
				Phase2.kI = kI;
			}
			if (Phase3 != null)
			{
				Phase3.kU = kU;
				Phase3.kI = kI;
			}
		}
		/// <summary>
		/// Reads the 75-byte phase block grouped by field rather than by phase: each field is read
		/// for phase 1, 2 and 3 in turn, and the order must mirror toByteArayPhases. Each phase
		/// receives kI and kU as float values, so later changes to MTP or MTN do not reach it
		/// unless OnLoaded copies them again.
		/// </summary>
		private void FromByteArayPhases(ByteArray ba){

			Phase1 = new NovarPhase(Session, kI, kU);
			Phase2 = new NovarPhase(Session, kI, kU);
			Phase3 = new NovarPhase(Session, kI, kU);

			Phase1.I = ba.read_u16_BE();
			Phase2.I = ba.read_u16_BE();
			Phase3.I = ba.read_u16_BE();

			Phase1.I50 = ba.read_u16_BE();
			Phase2.I50 = ba.read_u16_BE();
			Phase3.I50 = ba.read_u16_BE();

			Phase1.Ir = ba.read_s16_BE();
			Phase2.Ir = ba.read_s16_BE();
			Phase3.Ir = ba.read_s16_BE();

			Phase1.Ii = ba.read_s16_BE();
			Phase2.Ii = ba.read_s16_BE();
			Phase3.Ii = ba.read_s16_BE();

			Phase1.Fi = ba.read_s16_BE();
			Phase2.Fi = ba.read_s16_BE();
			Phase3.Fi = ba.read_s16_BE();

			Phase1.Kos = ba.read_s8();
			Phase2.Kos = ba.read_s8();
			Phase3.Kos = ba.read_s8();

			Phase1.THDI = ba.read_u8();
			Phase2.THDI = ba.read_u8();
			Phase3.THDI = ba.read_u8();

			// Each phase gets nine current harmonic bytes, matching the nine odd orders 3 to 19 of
			// its HarmI properties.
			Phase1.HarI = ba.read_Bytes(9);
			Phase2.HarI = ba.read_Bytes(9);
			Phase3.HarI = ba.read_Bytes(9);

			Phase1.U = ba.read_u16_BE();
			Phase2.U = ba.read_u16_BE();
			Phase3.U = ba.read_u16_BE();

			Phase1.U50 = ba.read_u16_BE();
			Phase2.U50 = ba.read_u16_BE();
			Phase3.U50 = ba.read_u16_BE();

			

		}
		#endregion

		#region Properties
		[NonPersistent]
		public byte confChange
		{
			get { return _confChange; }
			set { _confChange = value; }
		}
		public UInt16 MTP
		{
			get { return _MTP; }
			set
			{
				// When bit 15 of MTP is set, the low 15 bits times 0.00025 give kI; otherwise the
				// whole value is first multiplied by 5. Example: 0x8190 (400 with bit 15 set)
				// gives 0.1, and plain 400 gives 0.5.
				SetPropertyValue<UInt16>("MTP", ref _MTP, value);
				if ((_MTP&32768)>0)
					kI = (_MTP&32767) * 0.00025f;
				else
					kI = (_MTP*5) * 0.00025f;
			}
		}
		public byte Fr
		{
			get { return _Fr; }
			set
			{
				SetPropertyValue<byte>("Fr", ref _Fr, value);
			}
		}
		public UInt16 I
		{
			get { return _I; }
			set
			{
				SetPropertyValue<UInt16>("I", ref _I, value);
			}
		}
		public UInt16 I50
		{
			get { return _I50; }
			set
			{
				SetPropertyValue<UInt16>("I50", ref _I50, value);
			}
		}
		public Int16 Ir
		{
			get { return _Ir; }
			set
			{
				SetPropertyValue<Int16>("Ir", ref _Ir, value);
			}
		}
		public Int16 Ii
		{
			get { return _Ii; }
			set
			{
				SetPropertyValue<Int16>("Ii", ref _Ii, value);
			}
		}
		public Int16 Fi
		{
			get { return _Fi; }
			set
			{
				SetPropertyValue<Int16>("Fi", ref _Fi, value);
			}
		}
		public byte Kos
		{
			get { return _Kos; }
			set
			{
				SetPropertyValue<byte>("Kos", ref _Kos, value);
			}
		}
		public byte[] THD
		{
			get { return _THD; }
			set
			{
				SetPropertyValue<byte[]>("THD", ref _THD, value);
			}
		}
		public byte[] Har
		{
			get { return _Har; }
			set
			{
				SetPropertyValue<byte[]>("Har", ref _Har, value);
			}
		}
		/// <summary>
		/// U, U50, CHL, DeltaIi, T, Input, MTN and Unom assign their fields directly, without
		/// SetPropertyValue, so they raise no XPO change notification.
		/// </summary>
		public UInt16 U
		{
			get { return _U; }
			set { _U = value; 
			}
		}
		public UInt16 U50
		{
			get { return _U50; }
			set { _U50 = value; }
		}
		public byte CHL
		{
			get { return _CHL; }
			set { _CHL = value; }
		}
		public Int16 DeltaIi
		{
			get { return _DeltaIi; }
			set { _DeltaIi = value; }
		}
		public byte T
		{
			get { return _T; }
			set { _T = value; }
		}
		public byte Input
		{
			get { return _Input; }
			set { _Input = value; }
		}
		public byte MTN
		{
			get { return _MTN; }
			set
			{
				_MTN = value;
				// kU from MTN: 0 or anything above 140 gives 0.1; 1 to 100 gives MTN itself (23
				// gives 23); 101 to 140 gives (MTN*100 - 9000)*0.1, so 101 gives 110 and 120 gives
				// 300.
				if ((_MTN == 0) || (_MTN > 140))
					kU = 0.1f;
				else if (_MTN <= 100)
					kU = (_MTN * 10) * 0.1f;
				else
					kU = (_MTN * 100 - 9000) * 0.1f;
			}
		}
		public byte Unom
		{
			get { return _Unom; }
			set { _Unom = value; 

			}
		}
		/// <summary>
		/// ActRelayState packs one bit per relay; relayState1 to relayState14 read bits 0 to 13.
		/// </summary>
		public UInt16 ActRelayState
		{
			get { return _ActRelayState; }
			set { SetPropertyValue<UInt16>("ActrelayState", ref _ActRelayState, value); }
		}
		public byte RegState
		{
			get { return _RegState; }
			set { SetPropertyValue<byte>("RegState", ref _RegState, value); }
		}
		public byte StateLEDs
		{
			get { return _StateLEDs; }
			set { SetPropertyValue<byte>("StateLEDs", ref _StateLEDs, value); }
		}
		public byte RegTime
		{
			get { return _RegTime; }
			set { SetPropertyValue<byte>("RegTime", ref _RegTime, value); }
		}

		#endregion

		/// <summary>
		/// The phases exist only after a 135-byte buffer is parsed or after they are set from
		/// outside. When all three are non-null, the three-phase totals sum them instead of using
		/// the aggregate fields.
		/// </summary>
		[QuantityDescript("1", "", null, null, true)]
		public NovarPhase Phase1 { get; set; }

		[QuantityDescript("2", "", null, null, true)]
		public NovarPhase Phase2 { get; set; }

		[QuantityDescript("3", "", null, null, true)]
		public NovarPhase Phase3 { get; set; }
		[QuantityDescript("U", "V", "U")]
		public float uC
		{
			// Voltage readings report NaN for the all-ones sentinel and current readings report
			// negative infinity; otherwise the raw value is multiplied by kU or kI. Example: U
			// 2300 with kU 0.1 gives 230.
			get { return U == UInt16.MaxValue ? float.NaN : U * kU; }
		}
		[QuantityDescript("Ufh", "V", "U")]
		public float u50C
		{
			get { return U50 == UInt16.MaxValue ? float.NaN : U50 * kU; }
		}
		[QuantityDescript("I", "A", "I")]
		public float iC
		{
			get { return I == UInt16.MaxValue ? float.NegativeInfinity : I * kI; }
		}
		[QuantityDescript("Ifh", "A", "I")]
		public float i50C
		{
			get { return I50 == UInt16.MaxValue ? float.NegativeInfinity : I50 * kI; }
		}
		public float iRC
		{
			get { return Ir == Int16.MaxValue ? float.NegativeInfinity : Ir * kI; }
		}
		public float iIC
		{
			get { return Ii == Int16.MaxValue ? float.NegativeInfinity : Ii * kI; }
		}
		[QuantityDescript("φI", "°", "I")]
		public float fiC
		{
			// fiC returns the raw signed value unscaled; only the Int16.MaxValue sentinel is
			// mapped.
			get { return Fi == Int16.MaxValue ? float.NegativeInfinity : Fi; }
		}
		[QuantityDescript("ThdI", "%(THD)", "THDI")]
		public float ThdIC
		{
			// THD slot 1 feeds ThdIC and slot 0 feeds ThdUC, both decoded by
			// QUADETORConvert.calculateTHD; a null or too-short array yields NaN.
			get { return (THD == null || THD.Length < 2) ? float.NaN : QUADETORConvert.calculateTHD(THD[1]); }
		}

		[QuantityDescript("ThdU", "%(THD)", "THDU")]
		public float ThdUC
		{
			get { return (THD == null || THD.Length < 1) ? float.NaN : QUADETORConvert.calculateTHD(THD[0]); }
		}
		[QuantityDescript("f", "Hz", "Other")]
		public float frC
		{
			get { return CalculateFr(Fr); }
		}
		[QuantityDescript("CHL", "%", "Other")]
		public float chlC
		{
			get { return CalculateCHL(CHL); }
		}
		public float deltaIC
		{
			get { return DeltaIi == Int16.MaxValue ? float.NegativeInfinity : DeltaIi * kI; }
		}
		[QuantityDescript("Temp", "°C", "Other")]
		public float TC
		{
			get { return CalculateT(T); }
		}

		[QuantityDescript("3Pfh", "W", "Pfh")]
		public float Pfh3PC
		{
			get {
				// With all three phases present, the sum of their PfhC is returned. Otherwise the
				// result is U50*Ir*kU*kI*3 from the aggregate fields, or negative infinity if
				// either raw value is its sentinel. Example: U50 2300, Ir 100, kU 0.1 and kI 0.01
				// give 690.
				if ((Phase1 != null) && (Phase2 != null) && (Phase3 != null))
					return Phase1.PfhC + Phase2.PfhC + Phase3.PfhC;
				return (Ir == Int16.MaxValue || U50 == UInt16.MaxValue) ? float.NegativeInfinity : U50 * Ir * kU * kI*3; }
		}
		[QuantityDescript("3Qfh", "var", "Qfh")]
		public float Qfh3PC
		{
			get
			{
				if ((Phase1 != null) && (Phase2 != null) && (Phase3 != null))
					return Phase1.QfhC + Phase2.QfhC + Phase3.QfhC;
				return (Ii == Int16.MaxValue || U50 == UInt16.MaxValue)? float.NegativeInfinity :U50 * Ii * kU * kI*3; }
		}
		[QuantityDescript("3Sfh", "VA", "Sfh")]
		public float Sfh3PC
		{
			get
			{
				if ((Phase1 != null) && (Phase2 != null) && (Phase3 != null))
					return Phase1.SfhC + Phase2.SfhC + Phase3.SfhC;
				return (I50 == UInt16.MaxValue || U50 == UInt16.MaxValue)?float.NegativeInfinity: U50 * I50 * kU * kI*3; 
			}
		}
		[QuantityDescript("3S", "VA", "S")]
		public float S3PC
		{
			get { 
				if ((Phase1 != null) && (Phase2 != null) && (Phase3 != null))
					return Phase1.SC + Phase2.SC + Phase3.SC;
				return (I == UInt16.MaxValue || U == UInt16.MaxValue) ? float.NegativeInfinity : U * I * kU * kI*3; }
		}
		[QuantityDescript("3Cos φ", "COS", "Cos φ")]
		public CosVal CosFi
		{
			// Built from the three-phase active and reactive fundamental totals, so it follows the
			// same phase-or-aggregate choice as they do.
			get { return new CosVal(Pfh3PC, Qfh3PC); }
		}

		[QuantityDescript("r1", "IO", "RelayState")]
		public bool relayState1
		{
			get { return (ActRelayState & 0x0001) > 0; }
		}
		[QuantityDescript("r2", "IO", "RelayState")]
		public bool relayState2
		{
			get { return (ActRelayState & 0x0002) > 0; }
		}
		[QuantityDescript("r3", "IO", "RelayState")]
		public bool relayState3
		{
			get { return (ActRelayState & 0x0004) > 0; }
		}
		[QuantityDescript("r4", "IO", "RelayState")]
		public bool relayState4
		{
			get { return (ActRelayState & 0x0008) > 0; }
		}
		[QuantityDescript("r5", "IO", "RelayState")]
		public bool relayState5
		{
			get { return (ActRelayState & 0x0010) > 0; }
		}
		[QuantityDescript("r6", "IO", "RelayState")]
		public bool relayState6
		{
			get { return (ActRelayState & 0x0020) > 0; }
		}
		[QuantityDescript("r7", "IO", "RelayState")]
		public bool relayState7
		{
			get { return (ActRelayState & 0x0040) > 0; }
		}
		[QuantityDescript("r8", "IO", "RelayState")]
		public bool relayState8
		{
			get { return (ActRelayState & 0x0080) > 0; }
		}
		[QuantityDescript("r9", "IO", "RelayState")]
		public bool relayState9
		{
			get { return (ActRelayState & 0x0100) > 0; }
		}
		[QuantityDescript("r10", "IO", "RelayState")]
		public bool relayState10
		{
			get { return (ActRelayState & 0x0200) > 0; }
		}
		[QuantityDescript("r11", "IO", "RelayState")]
		public bool relayState11
		{
			get { return (ActRelayState & 0x0400) > 0; }
		}
		[QuantityDescript("r12", "IO", "RelayState")]
		public bool relayState12
		{
			get { return (ActRelayState & 0x0800) > 0; }
		}
		[QuantityDescript("r13", "IO", "RelayState")]
		public bool relayState13
		{
			get { return (ActRelayState & 0x1000) > 0; }
		}
		[QuantityDescript("r14", "IO", "RelayState")]
		public bool relayState14
		{
			get { return (ActRelayState & 0x2000) > 0; }
		}
		/// <summary>
		/// Current harmonics of orders 3 to 19 read Har slots 9 to 17; the voltage harmonics below
		/// read slots 0 to 8.
		/// </summary>
		[QuantityDescript("Ih,3", "%", "Harmonics", "Ih")]
		public float HarmI3
		{
			get{return CalculateHarm(9);}
		}
		[QuantityDescript("Ih,5", "%", "Harmonics", "Ih")]
		public float HarmI5
		{
			get{return CalculateHarm(10);}
		}
		[QuantityDescript("Ih,7", "%", "Harmonics", "Ih")]
		public float HarmI7
		{
			get{return CalculateHarm(11);}
		}
		[QuantityDescript("Ih,9", "%", "Harmonics", "Ih")]
		public float HarmI9
		{
			get { return CalculateHarm(12); }
		}
		[QuantityDescript("Ih,11", "%", "Harmonics", "Ih")]
		public float HarmI11
		{
			get { return CalculateHarm(13); }
		}
		[QuantityDescript("Ih,13", "%", "Harmonics", "Ih")]
		public float HarmI13
		{
			get { return CalculateHarm(14); }
		}
		[QuantityDescript("Ih,15", "%", "Harmonics", "Ih")]
		public float HarmI15
		{
			get { return CalculateHarm(15); }
		}
		[QuantityDescript("Ih,17", "%", "Harmonics", "Ih")]
		public float HarmI17
		{
			get { return CalculateHarm(16); }
		}
		[QuantityDescript("Ih,19", "%", "Harmonics", "Ih")]
		public float HarmI19
		{
			get { return CalculateHarm(17); }
		}


		[QuantityDescript("Uh,3", "%", "Harmonics", "Uh")]
		public float HarmU3
		{
			get { return CalculateHarm(0); }
		}
		[QuantityDescript("Uh,5", "%", "Harmonics", "Uh")]
		public float HarmU5
		{
			get { return CalculateHarm(1); }
		}
		[QuantityDescript("Uh,7", "%", "Harmonics", "Uh")]
		public float HarmU7
		{
			get { return CalculateHarm(2); }
		}
		[QuantityDescript("Uh,9", "%", "Harmonics", "Uh")]
		public float HarmU9
		{
			get { return CalculateHarm(3); }
		}
		[QuantityDescript("Uh,11", "%", "Harmonics", "Uh")]
		public float HarmU11
		{
			get { return CalculateHarm(4); }
		}
		[QuantityDescript("Uh,13", "%", "Harmonics", "Uh")]
		public float HarmU13
		{
			get { return CalculateHarm(5); }
		}
		[QuantityDescript("Uh,15", "%", "Harmonics", "Uh")]
		public float HarmU15
		{
			get { return CalculateHarm(6); }
		}
		[QuantityDescript("Uh,17", "%", "Harmonics", "Uh")]
		public float HarmU17
		{
			get { return CalculateHarm(7); }
		}
		[QuantityDescript("Uh,19", "%", "Harmonics", "Uh")]
		public float HarmU19
		{
			get { return CalculateHarm(8); }
		}

		/// <summary>
		/// Maps a harmonic order to a Har slot as order/2 - 1, so order 3 gives slot 0 and order 19
		/// gives slot 8; a slot beyond the array gives negative infinity.
		/// </summary>
		public float GetHarmU(int index)
		{ 
			index=((index / 2) - 1);
			return Har==null || Har.Length <= index ? float.NegativeInfinity : calculateHarmNovar(Har[index]);
		}

	
		/// <summary>
		/// A missing array or an index beyond it gives negative infinity, while a stored 255 gives
		/// NaN, so an absent slot can be told apart from an unmeasured value.
		/// </summary>
		float CalculateHarm(byte index){
			return Har==null ||Har.Length <= index ? float.NegativeInfinity : calculateHarmNovar(Har[index]);
		}


		private float CalculateFr(byte b)
		{
			// Frequency in 0.1 Hz steps from 42.2 Hz: 78 gives 50.0 Hz.
			return b == 255 ? float.NaN : b*0.1f+42.2f;
		}
		private float CalculateCHL(byte b)
		{
			// Piecewise scale: 0 to 150 map to themselves, 151 to 200 map to 5b-600 (200 gives
			// 400), and 201 to 254 map to 10b-1600 (254 gives 940); 255 is the sentinel.
			if (b == 255)
				return float.NegativeInfinity;
			if(b<=150)
				return b;
			if(b<=200)
				return 5*b-600;
			return 10*b-1600;
		}
		private float CalculateT(byte b)
		{
			if (b == 255)
				return float.NaN;
			// Temperature is a signed byte, so 200 gives -56; 255, which would be -1, is kept as
			// the NaN sentinel.
			return b > 127 ? b - 256 : b;
		}

		public float[][] GetHarmU()
		{
			if (Har == null)
				return null;
			// Array slot k holds harmonic order k+1. Slot 0 is the fundamental at 100, odd slots
			// (even orders) are NaN, and slots 2 to 18 receive orders 3 to 19 from Har slots 0 to
			// 8, so Har needs at least nine bytes. The single row is wrapped in a jagged array to
			// match the per-phase shape of GetHarmI.
			float[] result = new float[19];
			result[0] = 100;
			for (int i = 1; i < 19; i += 2)
			{
				result[i] = float.NaN;
			}
			for (int i = 0; i < 9; i++)
			{
				result[(i + 1) * 2] = calculateHarmNovar(Har[i]);
			}
			return new float[][] { result };
		}






		public float[][] GetHarmI()
		{
			// With no phase set, aggregate Har slots 9 to 17 fill a single row in the same layout
			// as GetHarmU. With at least one phase set, there is one row per phase, and the row is
			// null for a missing phase or one without HarI.
			if (Phase1 == null && Phase2 == null && Phase3 == null)
			{
				if (Har == null)
					return null;
				float[] result = new float[19];
				result[0] = 100;
				for (int i = 1; i < 19; i += 2)
				{
					result[i] = float.NaN;
				}
				// i runs from 1 to 9, so result[2] takes Har[9] (order 3) and result[18] takes
				// Har[17] (order 19).
				for (int i = 1; i < 10; i++)
				{
					result[i * 2] = calculateHarmNovar(Har[i+8]);
				}
				return new float[][] { result };
			}
			else
			{
				NovarPhase[] phases=new NovarPhase[]{Phase1,Phase2,Phase3};

				float[][] result = new float[3][];
				for (int f = 0; f < 3; f++)
				{
					NovarPhase phase = phases[f];
					if (phase == null || phase.HarI ==null)
					{
						result[f] = null;
						continue;
					}

					float[] ph = new float[19];
					ph[0] = 100;
					for (int i = 1; i < 19; i += 2)
					{
						ph[i] = float.NaN;
					}
					for (int i = 0; i < 9; i++)
					{
						ph[(i + 1) * 2] = calculateHarmNovar(phase.HarI[i]);
					}
					result[f] = ph;
				}
				return result;





				
			}
		}
		/// <summary>
		/// Piecewise decoding: 0 to 100 in 0.1 steps (100 gives 10), 101 to 200 as 0.5b-40 (101
		/// gives 10.5, 200 gives 60), and 201 to 254 as 2.5b-440 (201 gives 62.5, 254 gives 195);
		/// 255 gives NaN.
		/// </summary>
		private static float calculateHarmNovar(byte b)
		{
			if (b == 255)
				return float.NaN;
			if (b <= 100)
				return b * 0.1f;
			if (b <= 200)
				return 0.5f * b - 40;
			return 2.5f * b - 440;
		}
		public override ByteArray toByteArray()
		{
			// Always writes the 60-byte full layout, even when the object was parsed from the
			// short one; the sentinels set during parsing fill the fields that layout lacks. THD
			// and Har must hold 2 and 18 bytes for the offsets to match fromByteArray.
			ByteArray baRes = new ByteArray(60);
			baRes.counter = 0;
			// Three zero words fill bytes 0 to 5, which fromByteArray skips.
			baRes.append_u16_BE(0);
			baRes.append_u16_BE(0);
			baRes.append_u16_BE(0);
			baRes.append_u16_BE(MTP);
			baRes.append_u8(Fr);
			baRes.append_u16_BE(I);
			baRes.append_u16_BE(I50);
			baRes.append_s16_BE(Ir);
			baRes.append_s16_BE(Ii);
			baRes.append_s16_BE(Fi);
			baRes.append_u8(Kos);
			baRes.append_ByteArray(THD);
			baRes.append_ByteArray(Har);
			baRes.append_u16_BE(U);
			baRes.append_u16_BE(U50);
			baRes.append_u8(CHL);
			baRes.append_s16_BE(DeltaIi);
			baRes.append_u8(T);
			baRes.append_u8(Input);
			// Zero bytes fill the offsets fromByteArray skips: 49 here, and 54 and 55 after
			// ActRelayState.
			baRes.append_u8(0);
			baRes.append_u8(MTN);
			baRes.append_u8(Unom);
			baRes.append_u16_BE(ActRelayState);
			baRes.append_u8(0);
			baRes.append_u8(0);
			baRes.append_u8(RegState);
			baRes.append_u8(StateLEDs);
			baRes.append_u8(RegTime);
			baRes.append_u8(confChange);
			// The phase block is appended only when some phase exists, which gives the 135-byte
			// layout.
			ByteArray baphases=toByteArayPhases();
			if (baphases != null)
				baRes += baphases;
			return baRes;
		}

		/// <summary>
		/// Returns null when no phase is set. Otherwise it fills each missing phase with an
		/// all-sentinel NovarPhase, which stays assigned to the property after the call. It then
		/// writes 75 bytes in the same field-grouped order that FromByteArayPhases reads.
		/// </summary>
		private ByteArray toByteArayPhases()
		{
			if( Phase1==null &&  Phase2==null && Phase3==null)
				return null;
				
			ByteArray result = new ByteArray(75);
			if (Phase1 == null)
				Phase1 = new NovarPhase(Session, kI, kU, true);
			if (Phase2 == null)
				Phase2 = new NovarPhase(Session, kI, kU,true);
			if (Phase3 == null)
				Phase3 = new NovarPhase(Session, kI, kU, true);


			result.append_u16_BE(Phase1.I);
			result.append_u16_BE(Phase2.I);
			result.append_u16_BE(Phase3.I);

			result.append_u16_BE(Phase1.I50);
			result.append_u16_BE(Phase2.I50);
			result.append_u16_BE(Phase3.I50);

			result.append_s16_BE(Phase1.Ir);
			result.append_s16_BE(Phase2.Ir);
			result.append_s16_BE(Phase3.Ir);

			result.append_s16_BE(Phase1.Ii);
			result.append_s16_BE(Phase2.Ii);
			result.append_s16_BE(Phase3.Ii);

			result.append_s16_BE(Phase1.Fi);
			result.append_s16_BE(Phase2.Fi);
			result.append_s16_BE(Phase3.Fi);

			result.append_s8(Phase1.Kos);
			result.append_s8(Phase2.Kos);
			result.append_s8(Phase3.Kos);

			result.append_u8(Phase1.THDI);
			result.append_u8(Phase2.THDI);
			result.append_u8(Phase3.THDI);

			// A phase without HarI writes nine 255 bytes, so the block keeps its 75-byte length.
			result.append_ByteArray(Phase1.HarI ?? EmptyHarI());
			result.append_ByteArray(Phase2.HarI ?? EmptyHarI());
			result.append_ByteArray(Phase3.HarI ?? EmptyHarI());

			

			result.append_u16_BE(Phase1.U);
			result.append_u16_BE(Phase2.U);
			result.append_u16_BE(Phase3.U);

			result.append_u16_BE(Phase1.U50);
			result.append_u16_BE(Phase2.U50);
			result.append_u16_BE(Phase3.U50);
			return result;
		}
		private static byte[] EmptyHarI()
		{
			byte[] harI = new byte[9];
			for (int i = 0; i < harI.Length; i++)
				harI[i] = 255;
			return harI;
		}
		public override byte GetCMD()
		{
			return (byte)0x30;
		}

		public override byte SetCMD()
		{
			return 0;
		}

		public override bool HasPin()
		{
			return true;
		}












		public class NovarPhase : XPLiteObject
		{
			int _Id;
			[NonPersistent]
			public float kI;
			[NonPersistent]
			public float kU;
			[NullValue(((UInt16)65535))]
			public UInt16 I;
			[NullValue(((UInt16)65535))]
			public UInt16 I50;
			[NullValue(((Int16)32767))]
			public Int16 Ir;
			[NullValue(((Int16)32767))]
			public Int16 Ii;
			[NullValue(((Int16)32767))]
			public Int16 Fi;
			[NullValue(((SByte)127))]
			public SByte Kos;
			public byte[] HarI;
			[NullValue(((byte)(255)))]
			public Byte THDI;
			[NullValue(((ushort)(65535)))]
			public UInt16 U;
			[NullValue(((UInt16)65535))]
			public UInt16 U50;

			public float uC
			{
				// Voltage here is U*0.1*kU, so U 2300 with kU 1 gives 230; the power properties
				// below use U and U50 without the extra 0.1.
				get { return U != ushort.MaxValue ? U * 0.1f*kU : float.NaN; }
			}
			public float u50C
			{
				get { return U50 != ushort.MaxValue ? U50 * 0.1f*kU : float.NaN; }
			}
			[QuantityDescript("I{}", "A", "I")]
			public float iC
			{
				get { return I == ushort.MaxValue ? float.NegativeInfinity : I * kI; }
			}
			[QuantityDescript("Ifh{}", "A", "Ifh")]
			public float i50C
			{
				get { return I50 == ushort.MaxValue ? float.NegativeInfinity : I50 * kI; }
			}
			public float iRC
			{
				get { return Ir == short.MaxValue ? float.NegativeInfinity : Ir * kI; }
			}
			public float iIC
			{
				get { return Ii == short.MaxValue ? float.NegativeInfinity : Ii * kI; }
			}
			[QuantityDescript("ΔφIfh{}", "°", "φIfh")]
			public float fiC
			{
				get { return Fi == short.MaxValue ? float.NegativeInfinity : Fi; }
			}
			[QuantityDescript("ThdI{}", "%(THD)", "THDI")]
			public float ThdIC
			{
				get { return QUADETOR.Types.QUADETORConvert.calculateTHD(THDI); }
			}
			[QuantityDescript("Pfh{}", "W", "Pfh")]
			public float PfhC
			{
				// Per-phase fundamental power: raw voltage word times raw current times kU times
				// kI, or negative infinity when either input is its sentinel; the parent's
				// three-phase totals sum these.
				get { return (Ir == short.MaxValue || U50 == ushort.MaxValue) ? float.NegativeInfinity : U50 * Ir * kU * kI; }
			}
			[QuantityDescript("Qfh{}", "var", "Qfh")]
			public float QfhC
			{
				get{return (Ii == short.MaxValue || U50 == ushort.MaxValue)? float.NegativeInfinity : U50 * Ii *kU*kI;}
			}
			[QuantityDescript("Sfh{}", "VA", "Sfh")]
			public float SfhC
			{
				get { return (I50 == ushort.MaxValue || U50 == ushort.MaxValue) ? float.NegativeInfinity : U50 * I50 * kU * kI; }
			}
			[QuantityDescript("S{}", "VA", "S")]
			public float SC
			{
				get { return (I == ushort.MaxValue || U == ushort.MaxValue) ? float.NegativeInfinity : U * I * kU * kI; }
			}
			[QuantityDescript("Cos φ{}", "COS", "Cos φ")]
			public CosVal CosFi
			{
				get { return new CosVal(PfhC, QfhC); }
			}

			[QuantityDescript("I{}h,3", "%", "Harmonics", "I{}h")]
			public float HarmI3
			{
				get { return CalculateHarm(0); }
			}
			[QuantityDescript("I{}h,5", "%", "Harmonics", "I{}h")]
			public float HarmI5
			{
				get { return CalculateHarm(1); }
			}
			[QuantityDescript("I{}h,7", "%", "Harmonics", "I{}h")]
			public float HarmI7
			{
				get { return CalculateHarm(2); }
			}
			[QuantityDescript("I{}h,9", "%", "Harmonics", "I{}h")]
			public float HarmI9
			{
				get { return CalculateHarm(3); }
			}
			[QuantityDescript("I{}h,11", "%", "Harmonics", "I{}h")]
			public float HarmI11
			{
				get { return CalculateHarm(4); }
			}
			[QuantityDescript("I{}h,13", "%", "Harmonics", "I{}h")]
			public float HarmI13
			{
				get { return CalculateHarm(5); }
			}
			[QuantityDescript("I{}h,15", "%", "Harmonics", "I{}h")]
			public float HarmI15
			{
				get { return CalculateHarm(6); }
			}
			[QuantityDescript("I{}h,17", "%", "Harmonics", "I{}h")]
			public float HarmI17
			{
				get { return CalculateHarm(7); }
			}
			[QuantityDescript("I{}h,19", "%", "Harmonics", "I{}h")]
			public float HarmI19
			{
				get { return CalculateHarm(8); }
			}
			/// <summary>
			/// Slots 0 to 8 hold orders 3 to 19. A missing array or out-of-range slot gives
			/// negative infinity, and a stored 255 gives NaN.
			/// </summary>
			public float CalculateHarm(byte index)
			{
				return HarI == null || HarI.Length <= index ? float.NegativeInfinity : calculateHarmNovar(HarI[index]);
			}
		public NovarPhase()
			{ }
		public NovarPhase(Session session) : base(session) { }
		/// <summary>
		/// With empty set, every raw field gets its sentinel and HarI stays null, so the
		/// sentinel-checked computed properties return NaN or negative infinity; toByteArayPhases
		/// uses this constructor for missing phases.
		/// </summary>
		public NovarPhase(Session session, float kI, float kU,bool empty) : this(session, kI, kU) {
			if (empty)
			{
				I = ushort.MaxValue;
				I50 = ushort.MaxValue;
				Ir = short.MaxValue;
				Ii = short.MaxValue;
				Fi = short.MaxValue;
				Kos = 127;
				HarI = null;
				THDI = 255;
				U = ushort.MaxValue;
				U50 = ushort.MaxValue;
			}
		}
		public NovarPhase(Session session, float kI, float kU)
			: base(session)
		{
			this.kI = kI;
			this.kU = kU;
		}

		[Key(true)]
		public int Id
		{
			get { return _Id; }
			set { _Id = value; }
		}


		/// <summary>
		/// Overridden with an empty body, so the base AfterConstruction is not called.
		/// </summary>
		public override void AfterConstruction()
		{
		}
	}
}
}
