using System;
using System.Runtime.InteropServices;
using QUADETOR.Structures.SMP;

namespace QUADETOR.Structures.SMP
{
	/// <summary>
	/// Ushort codes with implicit values 0 to 9. These indices must stay aligned with EArchiveType.
	/// </summary>
	public enum SmpArchiveTypes : ushort
	{
		/// <summary>
		/// Main archive
		/// </summary>
		ARCH_MAIN = 0,		
		/// <summary>
		///  Short profile archive
		/// </summary>
		ARCH_SPROFILE,
		ARCH_MPROFILE,
		ARCH_LOG,
		
		/// <summary>
		/// PQ main archive
		/// </summary>
		ARCH_PQMAIN,
		ARCH_PQEVENTS,
		/// <summary>
		/// ELMER main archive
		/// </summary>
		ARCH_ELMER,
		ARCH_PMAX,
		ARCH_PQEVENTWAVE,
		ARCH_PQEVENTTREND,
	}

	/// <summary>
	/// Archive type byte of the download status header (the codes of SmpArchiveTypes); DEBUG is
	/// EArchiveType.DebugArchive.
	/// </summary>
	public enum eGetRangeFlag : byte
	{
		MAIN = 0, SMPROFILE, MPROFILE, LOG, PQMAIN, PQEVENT, ELMER, PMAX, PQOSCILLOGRAM, PQEVENTARCHIVE,
		DEBUG = 50
	}

	/// <summary>
	/// Byte-backed harmonic quantity selector. The implicit order 0 to 8 is the index.
	/// </summary>
	public enum HarmType : byte
	{
		Uh,
		Ih,
		Uih,
		Iih,
		fiUh,
		fiIh,
		Ph,
		Qh,
		Sh,
	}

    public enum SmpMeasurePathObjectTypes : ushort
    {
        Measure = 0,
        Identity = 1,
        Object = 2
    }
	
    #region Realy
	/// <summary>
	/// Sequential layout keeps the field order valid for binary marshalling. Changing the field
	/// order or types changes the layout.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct TIOpoint
	{
		public short valueC;
		public short valueO;
	}

	/// <summary>
	/// TIOcontrol
	/// bit position	input function
	/// 15			input returned to default value
	/// 14..11		generators
	/// 10			debug
	/// 3..9		measures
	/// 2			neutral conductor switched off
	/// 1			both phases disabled
	/// 0			one phase disabled (SML)
	/// 
	/// bit position	output function
	///  15			output returned to default value
	///  11..14			custom
	///  9..10			other
	///  3.. 8			limits
	///  2			neutral conductor switched off
	///  1			both phases disabled
	///  0			one phase disabled (SML)
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct TIOcontrol
	{
		/// <summary>
		/// A bit field with the meaning given in the summary above. Input and output use the same
		/// bits differently.
		/// </summary>
		public ushort control;
		public byte phase;
	}
	#endregion

	#region Harmonics
	/// <summary>
	/// access to multi-dimensional array
	/// </summary>
	public interface IHarmA
	{
		/// <summary>
		/// Two-index read-only accessor.
		/// </summary>
		float this[int i1, int i2] { get; }
	}

	#endregion Harmonics
}
