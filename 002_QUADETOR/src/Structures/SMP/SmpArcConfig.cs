/*
 * Holds an archive-recording configuration as a set of byte and 32-bit bit masks. It converts that
 * configuration to and from a fixed 33-byte big-endian structure, and works out from the masks how
 * many bytes one archive record takes. Static helpers check whether a reflected property's archive
 * attribute mask is fully enabled, and the | and & operators merge two configurations field by
 * field. The iL field is shared: its low byte carries channel and min/max bits, while bits 8–15
 * carry the feeder count returned by NumberOfActiveFeeders. Every per-feeder length calculation
 * multiplies by that count. Preset configurations are built with object initializers and are meant
 * to be combined with the operators.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.ComponentModel;
using DevExpress.Xpo;
using QUADETOR.Types;

namespace QUADETOR.Structures.SMP {

	[NonPersistent]
	[Description("Expand to see the property types.")]
	[TypeConverter(typeof(SmpArcConfigConverter))]


public class SmpArcConfig : QuadetorStructure {
	#region constants
	#region fundamental voltages and currents
	/// <summary>
	/// Flags in the top two bits of harm_degree. Its low six bits (0x3f) hold a degree count, which
	/// the merge methods combine with max/min and which getHarmLength turns into an entry count.
	/// </summary>
	public const byte  Mharm_degreeEven  = 0x80;
	public const byte Mharm_degreeAngle = 0x40;
	/// <summary>
	/// Channel bits for harm and interharm: voltages are in bits 0–3 and currents in bits 4–7.
	/// getHarmLength counts the current bits once per feeder and the voltage bits once.
	/// </summary>
	public const byte MharmU1 = 0x01;
	public const byte MharmU2 = 0x02;
	public const byte MharmU3 = 0x04;
	public const byte MharmUN = 0x08;
	public const byte MharmI1 = 0x10;
	public const byte MharmI2 = 0x20;
	public const byte MharmI3 = 0x40;
	public const byte MharmIN = 0x80;
	#endregion
	/// <summary>
	/// Flicker bits: Pst uses bits 0–2 and Plt uses bits 4–6. Each set bit adds 2 bytes in
	/// getFlicker_and_UnbalanceLength.
	/// </summary>
	public const byte MFlickerPst1 = 0x01;
	public const byte MFlickerPst2 = 0x02;
	public const byte MFlickerPst3 = 0x04;
	public const byte MFlickerPlt1 = 0x10;
	public const byte MFlickerPlt2 = 0x20;
	public const byte MFlickerPlt3 = 0x40;
	/// <summary>
	/// Channel bits 0–3 of the per-quantity masks. MMinMax makes each selected channel count three
	/// times (value plus two extra sets). MImportExport doubles every power, pwrfh, var and varfh
	/// entry from 4 to 8 bytes.
	/// </summary>
	public const byte MPhase1 = 0x01;
	public const byte MPhase2 = 0x02;
	public const byte MPhase3 = 0x04;
	public const byte MPhaseN = 0x08;
	public const byte MMinMax = 0x10;
	public const byte MImportExport = 0x20;
	/// <summary>
	/// Bits of FreqAnal. Each MinMax bit only adds length when its matching Avg bit is also set.
	/// </summary>
	public const byte MFreqAvg = 0x01;
	public const byte MFreqMinMax = 0x02;
	public const byte MAnalogAvg = 0x04;
	public const byte MAnalogMinMax = 0x08;
	/// <summary>
	/// All bits set. The unbalance getter reports 0xFF for any nonzero stored value, so only zero
	/// versus nonzero matters.
	/// </summary>
	public const byte MUnbalance = 0xff;
	#endregion

	#region SmpArcConfig variables
	private bool _isSMC;
	private bool _isSMC2;
	private Int32 _RecInterval;
	private Byte _uLN;
	private Byte _uLL;
	/// <summary>
	/// Declared 32-bit because bits 8–15 hold the active feeder count alongside the low-byte
	/// channel mask.
	/// </summary>
	private UInt32 _iL;
	private Byte _uTHD;
	private Byte _iTHD;
	private Byte _pwr;
	private Byte _pwrfh;
	private Byte _var;
	private Byte _varfh;
	private Byte _VA;
	private Byte _D;
	private Byte _FreqAnal;
	private Byte _harm;
	private Byte _interharm;
	private Byte _harm_degree;
	private Byte _flicker;
	private Byte _unbalance;
	private Byte _RecordMode;
	private DateTime _MainStartRecTime;
	#endregion

	public SmpArcConfig(Session session) : base(session) {}
	/// <summary>
	/// Parses the structure straight away, so it must be at least GetLength() bytes long.
	/// </summary>
	public SmpArcConfig(ByteArray structure, Session session) :
	base( session) { fromByteArray( structure); }
	/// <summary>
	/// The session-less constructors are the ones the static presets use.
	/// </summary>
	public SmpArcConfig(ByteArray structure) { fromByteArray(structure); }
	public SmpArcConfig() {}

	#region static methods helping to process Arch configs
	/// <summary>
	/// Funkcia vypocita ci vlastnost ProductProperty ma na zaklade svojej archArc configuracie zaznam aj v archive
	/// </summary>
	public static bool IsPropertyMeasuredByArc( PropertyInfo prop, SmpArcConfig arccfg, ref ArcConfigAtrAttribute parentArcAtr) {
		// A missing config or a missing attribute counts as measured. An attribute with cnfg names
		// the config member and is stored into parentArcAtr through the ref parameter. A later
		// attribute without cnfg reuses that parent's member, so callers walking nested properties
		// must pass the same variable in order. The result is false only when some mask bit is
		// clear in the member. Example: member 0x11 with mask 0x10 gives true; with mask 0x12 it
		// gives false.
		if( (object) arccfg == null)
			return true;
		var arcatr = PropertyFunctions.GetArcAtr( prop);
		if( arcatr == null)
			return true;
		if( arcatr.cnfg != null)
			parentArcAtr = arcatr;
		else if( parentArcAtr == null)
			return true;

		var curverCfg = arccfg.GetMemberValue( parentArcAtr.cnfg);
		// Only byte and UInt32 members are tested; a member of any other type falls through and
		// counts as measured.
		if( curverCfg is Byte) {
			if ((((byte) curverCfg) & arcatr.mask) != arcatr.mask)
				return false;
		}
		else if( curverCfg is UInt32)
			if((((uint) curverCfg) & arcatr.mask) != arcatr.mask)
				return false;
		return true;
	}

	/// <summary>
	/// Funkcia vypocita ci vlastnost ProductProperty ma na zaklade svojej archArc configuracie zaznam aj v archive
	/// </summary>
	public static bool IsPropertyMeasuredByArc( ArcConfigAtrAttribute arcatr, SmpArcConfig arccfg, ref ArcConfigAtrAttribute parentArcAtr) {
		// Same rule as the PropertyInfo overload, but it takes the attribute directly instead of
		// looking it up.
		if( (object) arccfg == null)
			return true;
		if( arcatr == null)
			return true;
		if( arcatr.cnfg != null)
			parentArcAtr = arcatr;
		else if( parentArcAtr == null)
			return true;

		var curverCfg = arccfg.GetMemberValue( parentArcAtr.cnfg);
		if( curverCfg is Byte) {
			if ((((byte) curverCfg) & arcatr.mask) != arcatr.mask)
				return false;
		}
		else if( curverCfg is UInt32)
			if((((uint) curverCfg) & arcatr.mask) != arcatr.mask)
				return false;
		return true;
	}

	/// <summary>
	/// Turns recording on for the property chain by OR-ing the attribute mask into the named
	/// member, e.g. pwr 0x01 with mask 0x10 becomes 0x11. It does nothing when no attribute is
	/// found or the member is neither byte nor uint.
	/// </summary>
	public void AddByProperty( List<PropertyInfo> pr) {
		var arcatr = ArcConfigAtrAttribute.GetByProperty( pr);
		if( arcatr == null)
			return;
		var ArcCfg = GetMemberValue( arcatr.cnfg);
		if( ArcCfg is byte)
		   SetMemberValue( arcatr.cnfg, (byte)((byte)ArcCfg | arcatr.mask));
		else if( ArcCfg is uint)
		   SetMemberValue( arcatr.cnfg, ((uint)ArcCfg | arcatr.mask));
	}
	
	/// <summary>
	/// Builds the union of two configurations into novy. If a and b are the same reference, novy is
	/// replaced by a itself and the caller's object is not filled in. RecInterval, RecordMode and
	/// MainStartRecTime come from a alone, and isSMC/isSMC2 are not carried over.
	/// </summary>
	public static void OrArcConfig( ref SmpArcConfig novy, SmpArcConfig a, SmpArcConfig b) {
		if( (object) a == (object) b) {
			novy = a;
			return;
		}
		novy.RecInterval = a.RecInterval;
		novy.uLN = (byte)(a.uLN | b.uLN);
		novy.uLL = (byte)(a.uLL | b.uLL);
		novy.uTHD = (byte)(a.uTHD | b.uTHD);
		novy.iTHD = (byte)(a.iTHD | b.iTHD);
		novy.pwr = (byte)(a.pwr | b.pwr);
		novy.pwrfh = (byte)(a.pwrfh | b.pwrfh);
		novy.var = (byte)(a.var | b.var);
		novy.varfh = (byte)(a.varfh | b.varfh);
		novy.VA = (byte)(a.VA | b.VA);
		novy.D = (byte)(a.D | b.D);
		novy.FreqAnal = (byte)(a.FreqAnal | b.FreqAnal);
		novy.harm = (byte)(a.harm | b.harm);
		novy.interharm = (byte)(a.interharm | b.interharm);
		novy.flicker = (byte)(a.flicker | b.flicker);
		novy.unbalance = (byte)(a.unbalance | b.unbalance);
		novy.RecordMode = a.RecordMode; // ake pravidlo by malo platit pre mod? zatial taky, ze oba by mali byt totozne
		novy.MainStartRecTime = a.MainStartRecTime; // v obdobii oboch klame
    // Flag bits are OR-ed while the degree count takes the larger value. Example: a=0x85 and
    // b=0x43 give 0xC7, which masks to 0xC0, then max(5,3) gives 0xC5.
    novy.harm_degree = (byte)(a.harm_degree | b.harm_degree );
    novy.harm_degree &= 0xc0;
    novy.harm_degree |= (byte) Math.Max( ( a.harm_degree&0x3f), ( b.harm_degree&0x3f));

    // Keeps the OR of the low channel byte and drops bits 16–31. The feeder byte is then rewritten
    // by the NumberOfActiveFeeders assignment below, which uses the getter values, so a stored 0
    // becomes 1.
    novy.iL = (a.iL | b.iL);
    novy.iL &= 0xff;
    novy.iL |= Math.Max( ( a.iL&0x0f00), ( b.iL&0x0f00));

    novy.NumberOfActiveFeeders = ( byte) Math.Max( ( a.NumberOfActiveFeeders), ( b.NumberOfActiveFeeders));
  }
	/// <summary>
	/// Returns a new object bound to a's session, except when a and b are the same reference: then
	/// it returns a itself. a must not be null because its Session is read first.
	/// </summary>
	public static SmpArcConfig operator |( SmpArcConfig a, SmpArcConfig b) {
		var novy = new SmpArcConfig( a.Session);
    OrArcConfig( ref novy, a, b);
		return novy;
	}
	/// <summary>
	/// Builds the intersection of two configurations in the same field order as OrArcConfig. The
	/// degree count and feeder count take the smaller value, and the same-reference and a-only
	/// rules apply.
	/// </summary>
	public static void AndArcConfig( ref SmpArcConfig novy, SmpArcConfig a, SmpArcConfig b) {
		if( (object) a == (object) b) {
			novy = a;
			return;
		}
		novy.RecInterval = a.RecInterval;
		novy.uLN = (byte)(a.uLN & b.uLN);
		novy.uLL = (byte)(a.uLL & b.uLL);
		novy.uTHD = (byte)(a.uTHD & b.uTHD);
		novy.iTHD = (byte)(a.iTHD & b.iTHD);
		novy.pwr = (byte)(a.pwr & b.pwr);
		novy.pwrfh = (byte)(a.pwrfh & b.pwrfh);
		novy.var = (byte)(a.var & b.var);
		novy.varfh = (byte)(a.varfh & b.varfh);
		novy.VA = (byte)(a.VA & b.VA);
		novy.D = (byte)(a.D & b.D);
		novy.FreqAnal = (byte)(a.FreqAnal & b.FreqAnal);
		novy.harm = (byte)(a.harm & b.harm);
		novy.interharm = (byte)(a.interharm & b.interharm);
		novy.flicker = (byte)(a.flicker & b.flicker);
		novy.unbalance = (byte)(a.unbalance & b.unbalance);
		novy.RecordMode = a.RecordMode; // ake pravidlo by malo platit pre mod? zatial taky, ze oba by mali byt totozne
		novy.MainStartRecTime = a.MainStartRecTime; // v obdobii oboch klame
    novy.harm_degree = (byte)(a.harm_degree & b.harm_degree );
    novy.harm_degree &= 0xc0;
    novy.harm_degree |= (byte) Math.Min( ( a.harm_degree&0x3f), ( b.harm_degree&0x3f));

    novy.iL = (a.iL & b.iL);
    novy.iL &= 0xff;
    novy.iL |= Math.Min( ( a.iL&0x0f00), ( b.iL&0x0f00));

    novy.NumberOfActiveFeeders = ( byte) Math.Min( ( a.NumberOfActiveFeeders), ( b.NumberOfActiveFeeders));
	}
	/// <summary>
	/// Like operator |, it returns a itself for identical operands and otherwise a new object in
	/// a's session.
	/// </summary>
	public static SmpArcConfig operator &( SmpArcConfig a, SmpArcConfig b) {
		var novy = new SmpArcConfig( a.Session);
		AndArcConfig( ref novy, a, b);
		return novy;
	}

  #endregion

  #region methods helping to make SMP configuration from ProductProperty list.

	/// <summary>
	/// Bytes per harmonic channel: the degree from the low six bits is halved unless
	/// Mharm_degreeEven is set, then 1 is added and the result is doubled. Example: harm_degree
	/// 0x0A gives 10/2+1 = 6 entries, so 12 bytes. With harm 0x11 (U1, I1) and 2 feeders, the
	/// current part is 12×2 = 24, plus 12 for U1, for 36 bytes in total.
	/// </summary>
	public ushort getHarmLength () {
    int len = 0;
    int cnt;
    int i;

    cnt = ( harm_degree & Mharm_degreeEven) == 0 ? ( ( harm_degree & 63) / 2) : ( harm_degree & 63);
    cnt += 1;

    cnt *= 2;

    for( i = 4; i<8; i++) { // harm U & I
      if( ( harm & ( (byte) 1 << i)) != 0)
        len += cnt;
      if( ( interharm & ( (byte) 1 << i)) != 0)
        len += cnt;
    }
    // Mharm_degreeAngle adds another block for each harm current channel only, not for interharm
    // or voltages, before the per-feeder multiply.
    if( ( harm_degree & Mharm_degreeAngle) != 0) { // vypuste uhly
      for( i = 4; i<8; i++) { // harm U & I
        if( ( harm & ( (byte) 1 << i)) != 0)
          len += cnt;
      }
    }
      
    len *= NumberOfActiveFeeders;

    for( i = 0; i<4; i++) { // harm U & I
      if( ( harm & ( (byte) 1 << i)) != 0)
        len += cnt;
      if( ( interharm & ( (byte) 1 << i)) != 0)
        len += cnt;
    }
    return (ushort) len;
  }
   
	/// <summary>
	/// Voltages are not multiplied by feeders. Each selected uLN channel (bits 0–3) and uLL channel
	/// (bits 0–2) adds 2 bytes, tripled by MMinMax. Example: uLN 0x13 gives (2+2)×3 = 12.
	/// </summary>
	public ushort getULength () {
		int i;
    ushort len = 0;
    for( i = 0; i<4; i++) {
      if( ( uLN & ( (byte) 1 << i)) != 0)
        len += 2;
    }
    if( ( uLN & MMinMax) != 0) {
      for( i = 0; i<4; i++) {
        if( ( uLN & ( (byte) 1 << i)) != 0)
          len += 2;
      }
      for( i = 0; i<4; i++) {
        if( ( uLN & ( (byte) 1 << i)) != 0)
          len += 2;
      }
    }
    for( i = 0; i<3; i++) {
      if( ( uLL & ( (byte) 1 << i)) != 0)
        len += 2;
    }
    if( ( uLL & MMinMax) != 0) {
      for( i = 0; i<3; i++) {
        if( ( uLL & ( (byte) 1 << i)) != 0)
          len += 2;
      }
      for( i = 0; i<3; i++) {
        if( ( uLL & ( (byte) 1 << i)) != 0)
          len += 2;
      }
    }
    return len;
  }

	/// <summary>
	/// Uses the same 2-byte, MMinMax-triples rule on iL bits 0–3, then multiplies by the feeder
	/// count. Example: iL 0x0211 means 2 feeders with phase 1 and min/max, so 6×2 = 12. The cast
	/// truncates to 16 bits.
	/// </summary>
	public ushort getILength () {
    int i;
    ushort len = 0;
    for( i = 0; i<4; i++) {
      if( ( iL & ( (UInt32) 1 << i)) != 0)
        len += 2;
    }
    if( ( iL & MMinMax) != 0) {
      for( i = 0; i<4; i++) {
        if( ( iL & ( (UInt32) 1 << i)) != 0)
          len += 2;
      }
      for( i = 0; i<4; i++) {
        if( ( iL & ( (UInt32) 1 << i)) != 0)
          len += 2;
      }
    }
    return (ushort) ( len * NumberOfActiveFeeders);
  }

	/// <summary>
	/// Current THD is multiplied by the feeder count before voltage THD is added, so only iTHD
	/// scales with feeders.
	/// </summary>
	public ushort getTHDLength () {
    int i;
    ushort len = 0;
    for( i = 0; i<4; i++) {
      if( ( iTHD & ( (byte) 1 << i)) != 0)
        len += 2;
    }
    if( ( iTHD & MMinMax) != 0) {
      for( i = 0; i<4; i++) {
        if( ( iTHD & ( (byte) 1 << i)) != 0)
          len += 2;
      }
      for( i = 0; i<4; i++) {
        if( ( iTHD & ( (byte) 1 << i)) != 0)
          len += 2;
      }
    }
    len *= NumberOfActiveFeeders;
    for( i = 0; i<4; i++) {
      if( ( uTHD & ( (byte) 1 << i)) != 0)
        len += 2;
    }
    if( ( uTHD & MMinMax) != 0) {
      for( i = 0; i<4; i++) {
        if( ( uTHD & ( (byte) 1 << i)) != 0)
          len += 2;
      }
      for( i = 0; i<4; i++) {
        if( ( uTHD & ( (byte) 1 << i)) != 0)
          len += 2;
      }
    }
    return len;
  }

	/// <summary>
	/// Each selected channel of pwr, pwrfh, var and varfh adds 4 bytes, or 8 with MImportExport,
	/// and MMinMax triples that. VA and D add 4 bytes with no import/export doubling. The whole sum
	/// is multiplied by the feeder count. Example: pwr 0x31 gives 8×3 = 24 bytes per feeder.
	/// </summary>
	public ushort getPowersLength () {
    int i;
    ushort len = 0;
    for( i = 0; i<4; i++) {
      if( ( pwr & ( (byte) 1 << i)) != 0) {
        len += 4;
        if( ( pwr & MImportExport) != 0) {
          len += 4;
        }
      }
    }
    if( ( pwr & MMinMax) != 0) {
      for( i = 0; i<4; i++) {
        if( ( pwr & ( (byte) 1 << i)) != 0) {
          len += 4;
          if( ( pwr & MImportExport) != 0) {
            len += 4;
          }
        }
      }
      for( i = 0; i<4; i++) {
        if( ( pwr & ( (byte) 1 << i)) != 0) {
          len += 4;
          if( ( pwr & MImportExport) != 0) {
            len += 4;
          }
        }
      }
    }
    for( i = 0; i<4; i++) {
      if( ( pwrfh & ( (byte) 1 << i)) != 0) {
        len += 4;
        if( ( pwrfh & MImportExport) != 0) {
          len += 4;
        }
      }
    }
    if( ( pwrfh & MMinMax) != 0) {
      for( i = 0; i<4; i++) {
        if( ( pwrfh & ( (byte) 1 << i)) != 0) {
          len += 4;
          if( ( pwrfh & MImportExport) != 0) {
            len += 4;
          }
        }
      }
      for( i = 0; i<4; i++) {
        if( ( pwrfh & ( (byte) 1 << i)) != 0) {
          len += 4;
          if( ( pwrfh & MImportExport) != 0) {
            len += 4;
          }
        }
      }
    }
    for( i = 0; i<4; i++) {
      if( ( var & ( (byte) 1 << i)) != 0) {
        len += 4;
        if( ( var & MImportExport) != 0) {
          len += 4;
        }
      }
    }
    if( ( var & MMinMax) != 0) {
      for( i = 0; i<4; i++) {
        if( ( var & ( (byte) 1 << i)) != 0) {
          len += 4;
          if( ( var & MImportExport) != 0) {
            len += 4;
          }
        }
      }
      for( i = 0; i<4; i++) {
        if( ( var & ( (byte) 1 << i)) != 0) {
          len += 4;
          if( ( var & MImportExport) != 0) {
            len += 4;
          }
        }
      }
    }
    for( i = 0; i<4; i++) {
      if( ( varfh & ( (byte) 1 << i)) != 0) {
        len += 4;
        if( ( varfh & MImportExport) != 0) {
          len += 4;
        }
      }
    }
    if( ( varfh & MMinMax) != 0) {
      for( i = 0; i<4; i++) {
        if( ( varfh & ( (byte) 1 << i)) != 0) {
          len += 4;
          if( ( varfh & MImportExport) != 0) {
            len += 4;
          }
        }
      }
      for( i = 0; i<4; i++) {
        if( ( varfh & ( (byte) 1 << i)) != 0) {
          len += 4;
          if( ( varfh & MImportExport) != 0) {
            len += 4;
          }
        }
      }
    }
    for( i = 0; i<4; i++) {
      if( ( VA & ( (byte) 1 << i)) != 0) {
        len += 4;
      }
    }
    if( ( VA & MMinMax) != 0) {
      for( i = 0; i<4; i++) {
        if( ( VA & ( (byte) 1 << i)) != 0) {
          len += 4;
        }
      }
      for( i = 0; i<4; i++) {
        if( ( VA & ( (byte) 1 << i)) != 0) {
          len += 4;
        }
      }
    }
    for( i = 0; i<4; i++) {
      if( ( D & ( (byte) 1 << i)) != 0) {
        len += 4;
      }
    }
    if( ( D & MMinMax) != 0) {
      for( i = 0; i<4; i++) {
        if( ( D & ( (byte) 1 << i)) != 0) {
          len += 4;
        }
      }
      for( i = 0; i<4; i++) {
        if( ( D & ( (byte) 1 << i)) != 0) {
          len += 4;
        }
      }
    }
    return (ushort) ( len * NumberOfActiveFeeders);
  }

	/// <summary>
	/// Example: FreqAnal 0x0F gives 6+4 for frequency and 2+4 for the analog value, 16 bytes in
	/// all.
	/// </summary>
	public ushort getfLength () {
    ushort len = 0;
    if( ( FreqAnal & MFreqAvg) != 0) {
      len += 6;
      if( ( FreqAnal & MFreqMinMax) != 0)
        len += 4;
    }
    if( ( FreqAnal & MAnalogAvg) != 0) {
      len += 2;
      if( ( FreqAnal & MAnalogMinMax) != 0)
        len += 4;
    }
    return len;
  }

	/// <summary>
	/// Unbalance adds a fixed 16 bytes plus 16 per feeder, e.g. 48 with 2 feeders. Because the
	/// getter normalizes, any nonzero stored value sets bit 0.
	/// </summary>
	public ushort getFlicker_and_UnbalanceLength () {
    int i;
    ushort len = 0;
    if( ( unbalance & 0x01) != 0) {
      len += (ushort) ( 16 + ( 16 * NumberOfActiveFeeders));
    }
    for( i = 0; i<3; i++) {  // Pst
      if( ( flicker & ( (byte) 1 << i)) != 0)
        len += 2;
    }
    for( i = 0; i<3; i++) {  // Plt
      // Shifting MFlickerPlt1 tests 0x10, 0x20 and 0x40, the Plt bits.
      if( ( flicker & ( MFlickerPlt1 << i)) != 0)
        len += 2;
    }

		return len;
	}
  #endregion

  #region public variables
	[NonPersistent]
	public ushort NumberOfActiveFeeders {
		// Reads bits 8–15 of iL and reports 0 as 1, so per-feeder multipliers are never zero.
		// Example: iL 0x0311 gives 3. The setter clears those bits and then shifts the new count
		// in.
		get { var i = (ushort)((iL & 0xFF00)>>8); if( i == 0) i = 1; return i; }
		set { iL &= 0xFFFF00FF; iL |= ( UInt32) ( value << 8);}
	}
	
	public UInt32 pocetCastiMask {
		// Low NumberOfActiveFeeders bits set, within 16 bits. Example: 3 feeders gives ~0<<3 as
		// 0xFFF8, so -1 - 0xFFF8 truncates to 0x0007.
		get { return (UInt16)( ~0 - (UInt16) ( ~0 << NumberOfActiveFeeders)); }
	}
	#region fundamental voltages and currents
	[NonPersistent]
	public bool isSMC {
		get { return _isSMC;}
		// Setting true replaces every mask with a fixed reduced set; the iL assignment also zeroes
		// the feeder byte, so the count reads 1. Setting false only clears the flag and leaves the
		// masks as they are. The flag is not part of the byte structure.
		set { _isSMC = value;
    if( value) {
      FreqAnal = QUADETOR.Structures.SMP.SmpArcConfig.MAnalogAvg
                 | QUADETOR.Structures.SMP.SmpArcConfig.MAnalogMinMax;
      iL = QUADETOR.Structures.SMP.SmpArcConfig.MPhase1 | QUADETOR.Structures.SMP.SmpArcConfig.MMinMax;
      uLL =  QUADETOR.Structures.SMP.SmpArcConfig.MPhase1 | QUADETOR.Structures.SMP.SmpArcConfig.MMinMax;
      uLN = 0;
      D = 0;
      flicker = 0;
      harm = 0;
      harm_degree = 0;
      interharm = 0;
      iTHD = 0;
      pwr = 0;
      pwrfh = 0;
      unbalance = 0;
      uTHD = 0;
      VA = 0;
      var = 0;
      varfh = 0;
    } }
	}
	#endregion
  #region fundamental voltages and currents
	[NonPersistent]
	public bool isSMC2 {
		get { return _isSMC2;}
		// Setting true clears only the flicker and harmonic masks; every other mask is kept.
		set { _isSMC2 = value;
    if( value) {
      flicker = 0;
      harm = 0;
      harm_degree = 0;
      interharm = 0;
    } }
	}
	#endregion

  /// <summary>
  /// Each call recomputes from the current masks. isSMC wins with a fixed 19 bytes; otherwise
  /// isSMC2 uses an 11-byte header and skips harmonics. The default path uses a 17-byte header and
  /// includes every section.
  /// </summary>
  public ushort getArchiveLength() {
    ushort len;
    if( isSMC) {
      len = 19;
      return len;
    }

    if( isSMC2) {
      len = 11; // DateTime
      len += getULength();
      len += getILength();
      len += getTHDLength();
      len += getPowersLength();
      len += getfLength();
      len += getFlicker_and_UnbalanceLength();
      return len;
    }

    len = 17; // DateTime
    len += getULength();
    len += getILength();
    len += getTHDLength();
    len += getPowersLength();
    len += getfLength();
    len += getHarmLength();
    len += getFlicker_and_UnbalanceLength();

    return len;
  }

	public Int32 RecInterval {
		get { return _RecInterval;}
		set { SetPropertyValue("RecInterval", ref _RecInterval, value); }
	}
	public Byte uLN {
		get { return _uLN;}
		set { SetPropertyValue("uLN", ref _uLN, value); }
	}
	public Byte uLL {
		get { return _uLL;}
		set { SetPropertyValue("uLL", ref _uLL, value); }
	}
	public UInt32 iL {
		get { return _iL;}
		set { SetPropertyValue("iL", ref _iL, value); }
	}
  public Byte uTHD {
		get { return _uTHD;}
		set { SetPropertyValue("uTHD", ref _uTHD, value); }
	}
	public Byte iTHD {
		get { return _iTHD;}
		set { SetPropertyValue("iTHD", ref _iTHD, value); }
	}
	public Byte pwr {
		get { return _pwr;}
		set { SetPropertyValue("pwr", ref _pwr, value); }
	}
	public Byte pwrfh {
		get { return _pwrfh;}
		set { SetPropertyValue("pwrfh", ref _pwrfh, value); }
	}
	public Byte var {
		get { return _var;}
		set { SetPropertyValue("var", ref _var, value); }
	}
	public Byte varfh {
		get { return _varfh;}
		set { SetPropertyValue("varfh", ref _varfh, value); }
	}
	public Byte VA {
		get { return _VA;}
		set { SetPropertyValue("VA", ref _VA, value); }
	}
	public Byte D {
		get { return _D;}
		set { SetPropertyValue("D", ref _D, value); }
	}
	public Byte FreqAnal {
		get { return _FreqAnal;}
		set { SetPropertyValue("FreqAnal", ref _FreqAnal, value); }
	}
	public Byte harm {
		get { return _harm;}
		set { SetPropertyValue("harm", ref _harm, value); }
	}
	public Byte interharm {
		get { return _interharm;}
		set { SetPropertyValue("interharm", ref _interharm, value); }
	}
	public Byte harm_degree {
		get { return _harm_degree;}
		set { SetPropertyValue("harm_degree", ref _harm_degree, value); }
	}
	public Byte flicker {
		get { return _flicker;}
		set { SetPropertyValue("flicker", ref _flicker, value); }
	}
	public Byte unbalance {
		// Normalizes any nonzero stored value to 0xFF, so the length code and merges see all bits
		// set.
		get { return ( byte)( _unbalance > 0 ? 0xFF : 0x00);}
		set { SetPropertyValue("unbalance", ref _unbalance, value); }
	}
	public Byte RecordMode {
		get { return _RecordMode;}
		set { SetPropertyValue("RecordMode", ref _RecordMode, value); }
	}
	public DateTime MainStartRecTime {
		get { return _MainStartRecTime;}
		// Stores the value after QuadetorDateTimeToSqlTime conversion, so reading it back may not
		// return exactly what was assigned.
		set { SetPropertyValue("MainStartRecTime", ref _MainStartRecTime, QUADETORTime.QuadetorDateTimeToSqlTime( value)); }
	}
  #endregion


  #region structure convertors
  /// <summary>
  /// 4 bytes RecInterval + 2 voltage masks + 4 bytes iL + 15 one-byte masks + 8 bytes start time
  /// gives 33. It hides the base GetLength.
  /// </summary>
  new public static ushort GetLength() { return 33;}

  /// <summary>
	/// Fills the object from the given byte structure. The structure should be some header record read from device or SQL.
	/// </summary>
	/// <param name="structure">Valid structure containing at least the header!.</param>
  public override void fromByteArray( ByteArray structure) {
    // Throws or rejects before parsing when the structure is null or shorter than 33 bytes. The
    // counter is then reset so reading starts at byte 0. The field order must match toByteArray
    // exactly.
    ByteArray.checkNullAndLength( structure, "SmpArcConfig", GetLength());

    structure.counter = 0;
    RecInterval = structure.read_s32_BE ();
    uLN = structure.read_u8 ();
    uLL = structure.read_u8 ();
    iL = structure.read_u32_BE ();
    uTHD = structure.read_u8 ();
    iTHD = structure.read_u8 ();
    pwr = structure.read_u8 ();
    pwrfh = structure.read_u8 ();
    var = structure.read_u8 ();
    varfh = structure.read_u8 ();
    VA = structure.read_u8 ();
    D = structure.read_u8 ();
    FreqAnal = structure.read_u8 ();
    harm = structure.read_u8 ();
    interharm = structure.read_u8 ();
    harm_degree = structure.read_u8 ();
    flicker = structure.read_u8 ();
    unbalance = structure.read_u8 ();
    RecordMode = structure.read_u8 ();
    // An all-ones 64-bit value marks an invalid start time; anything else is read as milliseconds.
    var time = structure.read_u64_BE();
    MainStartRecTime = time == UInt64.MaxValue ? 
      QUADETORTime.QuadetorInvalidTime : 
      QUADETORTime.milisecondsToTime( time);
  }

  /// <summary>
	/// Convert the object into device byte structure.
	/// </summary>
	/// <returns>The byte structure.</returns>
  public override ByteArray toByteArray() {
    // Writes the fields in the same order fromByteArray reads them, multi-byte values big-endian.
    var structure = new ByteArray ( GetLength());

    structure.counter = 0;
    structure.append_s32_BE ( RecInterval);
    structure.append_u8 ( uLN);
    structure.append_u8 ( uLL);
    structure.append_u32_BE ( iL);
    structure.append_u8 ( uTHD);
    structure.append_u8 ( iTHD);
    structure.append_u8 ( pwr);
    structure.append_u8 ( pwrfh);
    structure.append_u8 ( var);
    structure.append_u8 ( varfh);
    structure.append_u8 ( VA);
    structure.append_u8 ( D);
    structure.append_u8 ( FreqAnal);
    structure.append_u8 ( harm);
    structure.append_u8 ( interharm);
    structure.append_u8 ( harm_degree);
    structure.append_u8 ( flicker);
    structure.append_u8 ( unbalance);
    structure.append_u8 ( RecordMode);
    // Times at or before the invalid marker are written as all ones. That pattern is identical in
    // either byte order, so the non-BE append still round-trips.
    if( MainStartRecTime <= QUADETORTime.QuadetorInvalidTime)
      structure.append_u64 ( UInt64.MaxValue);
    else
      structure.append_u64_BE ( QUADETORTime.timeToMiliseconds( MainStartRecTime));

    return structure;
  }

  /// <summary>
  /// Each read builds a new session-less object. It supplies the record mode, a 60 interval, one
  /// feeder, unbalance and all frequency/analog bits, while leaving the channel masks at zero.
  /// </summary>
  public static SmpArcConfig ValuesDefault {
    get { return new SmpArcConfig (){
      RecordMode = (byte) 0x1,
      RecInterval = 60,
      NumberOfActiveFeeders = 1,
      unbalance = MUnbalance,
      FreqAnal = MFreqAvg
                 | MAnalogAvg
                 | MAnalogMinMax
                 | MFreqMinMax,
      };
    }
  }
  
  /// <summary>
  /// Phase-1-only masks that leave RecInterval and RecordMode at zero. Because | takes those from
  /// its left operand, ValuesDefault | ValuesL1 keeps 60, whereas ValuesL1 | ValuesDefault yields
  /// 0.
  /// </summary>
  public static SmpArcConfig ValuesL1 {
    get { return new SmpArcConfig () {
      harm_degree = 0xf1,
      iL = MPhase1,
      uLL = MharmU1,
      uLN = MharmU1,
      harm = MharmU1,
      interharm = MharmU1,
      flicker = MFlickerPst1,
      uTHD = MPhase1,
      iTHD = MPhase1,
      D = MPhase1,
      VA = MPhase1,
      pwr = MPhase1,
      pwrfh = MPhase1,
      var = MPhase1,
      varfh = MPhase1,
    };}
  }
  /// <summary>
  /// Same layout as ValuesL1 with the phase-2 bits.
  /// </summary>
  public static SmpArcConfig ValuesL2 {
    get { return new SmpArcConfig () {
      harm_degree = 0xf1,
      iL = MPhase2,
      uLL = MharmU2,
      uLN = MharmU2,
      harm = MharmU2,
      interharm = MharmU2,
      flicker = MFlickerPst2,
      uTHD = MPhase2,
      iTHD = MPhase2,
      D = MPhase2,
      VA = MPhase2,
      pwr = MPhase2,
      pwrfh = MPhase2,
      var = MPhase2,
      varfh = MPhase2,
    };}
  }
  /// <summary>
  /// Same layout as ValuesL1 with the phase-3 bits.
  /// </summary>
  public static SmpArcConfig ValuesL3 {
    get { return new SmpArcConfig () {
      harm_degree = 0xf1,
      iL = MPhase3,
      uLL = MharmU3,
      uLN = MharmU3,
      harm = MharmU3,
      interharm = MharmU3,
      flicker = MFlickerPst3,
      uTHD = MPhase3,
      iTHD = MPhase3,
      D = MPhase3,
      VA = MPhase3,
      pwr = MPhase3,
      pwrfh = MPhase3,
      var = MPhase3,
      varfh = MPhase3,
    };}
  }
  /// <summary>
  /// Same layout as ValuesL1 with the fourth-channel bit 0x08.
  /// </summary>
  public static SmpArcConfig ValuesLN {
    get { return new SmpArcConfig () {
      harm_degree = 0xf1,
      iL = MPhaseN,
      uLL = MharmUN,
      uLN = MharmUN,
      harm = MharmUN,
      interharm = MharmUN,
      flicker = MPhaseN,
      uTHD = MPhaseN,
      iTHD = MPhaseN,
      D = MPhaseN,
      VA = MPhaseN,
      pwr = MPhaseN,
      pwrfh = MPhaseN,
      var = MPhaseN,
      varfh = MPhaseN,
    };}
  }

  /// <summary>
  /// Sets only MMinMax in each mask, so OR-ing it with a preset triples the channels already
  /// selected there.
  /// </summary>
  public static SmpArcConfig ValuesMaxMin {
    get { return new SmpArcConfig () {
      harm_degree = 0xf1,
      iL = MMinMax,
      uLL = MMinMax,
      uLN = MMinMax,
      harm = MMinMax,
      interharm = MMinMax,
      flicker = MMinMax,
      uTHD = MMinMax,
      iTHD = MMinMax,
      D = MMinMax,
      VA = MMinMax,
      pwr = MMinMax,
      pwrfh = MMinMax,
      var = MMinMax,
      varfh = MMinMax,
    };}
  }
  /// <summary>
  /// Sets only MImportExport in each mask; it changes lengths only for power, pwrfh, var and varfh
  /// channels already selected.
  /// </summary>
  public static SmpArcConfig ValuesExportImport {
    get { return new SmpArcConfig () {
      harm_degree = 0xf1,
      iL = MImportExport,
      uLL = MImportExport,
      uLN = MImportExport,
      harm = MImportExport,
      interharm = MImportExport,
      flicker = MImportExport,
      uTHD = MImportExport,
      iTHD = MImportExport,
      D = MImportExport,
      VA = MImportExport,
      pwr = MImportExport,
      pwrfh = MImportExport,
      var = MImportExport,
      varfh = MImportExport,
    };}
  }
  
  #endregion
}
}
