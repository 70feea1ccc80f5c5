/*
 * Routes calibrator commands to one of two driver classes, FlukeKalibrator or
 * MeatestNewKalibrator, according to a detected type kept in static state. OpenPort stores the
 * port settings and runs Identify. Identify tries the Fluke driver first when FindFluke is set,
 * and falls back to the Meatest driver when FindFluke is off or the Fluke attempt fails; the type
 * it returns is stored in TypKalibratoru. Comunicate, SetValues and Vypni then switch on that
 * stored type, and all except Comunicate do nothing unless connected is true. Meatest_Old uses the
 * Meatest driver's older-style methods.
 */
namespace QUADETOR.Structures.Calibrators
{
	public class CalibratorsBasic
	{
		public enum ETyp_Kalibratoru
		{
			Meatest_Old = 0,
			Meatest_New = 1,
			Fluke = 2,
			Undefined = 3,
		}
		/// <summary>
		/// Process-wide static state: the chosen port settings and the detected calibrator type,
		/// which starts as Undefined.
		/// </summary>
		public class Globls
		{
			public static int Addr;
			public static string ComPort;
			public static int PortSpeed;
			public static CalibratorsBasic.ETyp_Kalibratoru TypKalibratoru = CalibratorsBasic.ETyp_Kalibratoru.Undefined;
			public static bool FindFluke = false;
			/// <summary>
			/// Asks the driver of the stored type whether it is connected. Undefined always gives
			/// false, and Meatest_Old reads the Meatest driver's flag, which is the same flag
			/// Meatest_New reads.
			/// </summary>
			public static bool connected
			{
				get
				{
					if (CalibratorsBasic.Globls.TypKalibratoru == CalibratorsBasic.ETyp_Kalibratoru.Undefined)
					{
						return false;
					}
					if (CalibratorsBasic.Globls.TypKalibratoru == CalibratorsBasic.ETyp_Kalibratoru.Fluke)
					{
						return QUADETOR.Structures.Calibrators.FlukeKalibrator.Globls.connected;
					}
					if (CalibratorsBasic.Globls.TypKalibratoru == CalibratorsBasic.ETyp_Kalibratoru.Meatest_New)
					{
						return QUADETOR.Structures.Calibrators.MeatestNewKalibrator.Globls.connected;
					}
					return CalibratorsBasic.Globls.TypKalibratoru == CalibratorsBasic.ETyp_Kalibratoru.Meatest_Old && QUADETOR.Structures.Calibrators.MeatestNewKalibrator.Globls.connected;
				}
			}
			public static bool SlowValues
			{
				get
				{
					return false;
				}
				// Forwarded to the Fluke driver only when a Fluke calibrator is connected; for any
				// other type the value is dropped.
				set
				{
					if (!CalibratorsBasic.Globls.connected)
					{
						return;
					}
					if (CalibratorsBasic.Globls.TypKalibratoru != CalibratorsBasic.ETyp_Kalibratoru.Fluke)
					{
						return;
					}
					QUADETOR.Structures.Calibrators.FlukeKalibrator.Gvalues.SlowValues = value;
				}
			}
		}
		/// <summary>
		/// If a calibrator is already connected, returns true without touching the stored settings,
		/// so a new port or speed only takes effect while connected is false. Otherwise it saves
		/// the arguments and returns whether Identify found a type other than Undefined.
		/// </summary>
		public static bool OpenPort(int Addr, string ComPort, int PortSpeed)
		{
			if (QUADETOR.Structures.Calibrators.CalibratorsBasic.Globls.connected)
			{
				return true;
			}
			QUADETOR.Structures.Calibrators.CalibratorsBasic.Globls.Addr = Addr;
			QUADETOR.Structures.Calibrators.CalibratorsBasic.Globls.ComPort = ComPort;
			QUADETOR.Structures.Calibrators.CalibratorsBasic.Globls.PortSpeed = PortSpeed;
			QUADETOR.Structures.Calibrators.CalibratorsBasic.Globls.SlowValues = false;
			QUADETOR.Structures.Calibrators.CalibratorsBasic.Globls.TypKalibratoru = QUADETOR.Structures.Calibrators.CalibratorsBasic.Identify();
			return QUADETOR.Structures.Calibrators.CalibratorsBasic.Globls.TypKalibratoru != QUADETOR.Structures.Calibrators.CalibratorsBasic.ETyp_Kalibratoru.Undefined;
		}
		/// <summary>
		/// Returns Fluke as soon as the Fluke driver is already connected or opens. That attempt
		/// passes 18 to FlukeKalibrator.OpenPort instead of the stored port settings.
		/// </summary>
		public static QUADETOR.Structures.Calibrators.CalibratorsBasic.ETyp_Kalibratoru Identify()
		{
			QUADETOR.Structures.Calibrators.CalibratorsBasic.ETyp_Kalibratoru result = QUADETOR.Structures.Calibrators.CalibratorsBasic.ETyp_Kalibratoru.Undefined;
			if (QUADETOR.Structures.Calibrators.CalibratorsBasic.Globls.FindFluke)
			{
				if (!QUADETOR.Structures.Calibrators.FlukeKalibrator.Globls.connected)
				{
					if (QUADETOR.Structures.Calibrators.FlukeKalibrator.OpenPort(18))
					{
						result = QUADETOR.Structures.Calibrators.CalibratorsBasic.ETyp_Kalibratoru.Fluke;
						return result;
					}
				}
				else
				{
					result = QUADETOR.Structures.Calibrators.CalibratorsBasic.ETyp_Kalibratoru.Fluke;
					return result;
				}
			}
			// An already connected Meatest driver yields Meatest_New; otherwise the driver's own
			// OpenPort, given the stored ComPort and PortSpeed, decides the returned type.
			if (!QUADETOR.Structures.Calibrators.MeatestNewKalibrator.Globls.connected)
			{
				result = QUADETOR.Structures.Calibrators.MeatestNewKalibrator.OpenPort(QUADETOR.Structures.Calibrators.CalibratorsBasic.Globls.ComPort, QUADETOR.Structures.Calibrators.CalibratorsBasic.Globls.PortSpeed);
				return result;
			}
			result = QUADETOR.Structures.Calibrators.CalibratorsBasic.ETyp_Kalibratoru.Meatest_New;
			return result;
		}
		/// <summary>
		/// Sends s to the driver of the stored type and returns its reply. Without a usable type it
		/// returns the fixed text NO INICIALIZED instead of throwing. Unlike the other dispatchers,
		/// it does not check connected first.
		/// </summary>
		public static string Comunicate(string s)
		{
			string result;
			switch (QUADETOR.Structures.Calibrators.CalibratorsBasic.Globls.TypKalibratoru)
			{
			case QUADETOR.Structures.Calibrators.CalibratorsBasic.ETyp_Kalibratoru.Meatest_Old:
				result = "NO INICIALIZED";
				break;
			case QUADETOR.Structures.Calibrators.CalibratorsBasic.ETyp_Kalibratoru.Meatest_New:
				result = QUADETOR.Structures.Calibrators.MeatestNewKalibrator.Comunicate(s);
				break;
			case QUADETOR.Structures.Calibrators.CalibratorsBasic.ETyp_Kalibratoru.Fluke:
				result = QUADETOR.Structures.Calibrators.FlukeKalibrator.SendMessage(s);
				break;
			case QUADETOR.Structures.Calibrators.CalibratorsBasic.ETyp_Kalibratoru.Undefined:
				result = "NO INICIALIZED";
				break;
			default:
				result = "NO INICIALIZED";
				break;
			}
			return result;
		}
		/// <summary>
		/// For Meatest_Old this passes 0 as the fourth argument to SetValuesOld, while the other
		/// types get their three-argument SetValues. It does nothing when not connected or when the
		/// type is Undefined.
		/// </summary>
		public static void SetValues(float f, float U, float I)
		{
			if (!QUADETOR.Structures.Calibrators.CalibratorsBasic.Globls.connected)
			{
				return;
			}
			switch (QUADETOR.Structures.Calibrators.CalibratorsBasic.Globls.TypKalibratoru)
			{
			case QUADETOR.Structures.Calibrators.CalibratorsBasic.ETyp_Kalibratoru.Meatest_Old:
				QUADETOR.Structures.Calibrators.MeatestNewKalibrator.SetValuesOld(f, U, I, 0f);
				break;
			case QUADETOR.Structures.Calibrators.CalibratorsBasic.ETyp_Kalibratoru.Meatest_New:
				QUADETOR.Structures.Calibrators.MeatestNewKalibrator.SetValues(f, U, I);
				break;
			case QUADETOR.Structures.Calibrators.CalibratorsBasic.ETyp_Kalibratoru.Fluke:
				QUADETOR.Structures.Calibrators.FlukeKalibrator.SetValues(f, U, I);
				break;
			}
		}
		/// <summary>
		/// Same dispatch as the three-value overload, passing fi on to each driver.
		/// </summary>
		public static void SetValues(float f, float U, float I, float fi)
		{
			if (!QUADETOR.Structures.Calibrators.CalibratorsBasic.Globls.connected)
			{
				return;
			}
			switch (QUADETOR.Structures.Calibrators.CalibratorsBasic.Globls.TypKalibratoru)
			{
			case QUADETOR.Structures.Calibrators.CalibratorsBasic.ETyp_Kalibratoru.Meatest_Old:
				QUADETOR.Structures.Calibrators.MeatestNewKalibrator.SetValuesOld(f, U, I, fi);
				break;
			case QUADETOR.Structures.Calibrators.CalibratorsBasic.ETyp_Kalibratoru.Meatest_New:
				QUADETOR.Structures.Calibrators.MeatestNewKalibrator.SetValues(f, U, I, fi);
				break;
			case QUADETOR.Structures.Calibrators.CalibratorsBasic.ETyp_Kalibratoru.Fluke:
				QUADETOR.Structures.Calibrators.FlukeKalibrator.SetValues(f, U, I, fi);
				break;
			}
		}
		/// <summary>
		/// Calls the driver's Vypni, or VypniOld for Meatest_Old; nothing happens when not
		/// connected.
		/// </summary>
		public static void Vypni()
		{
			if (!QUADETOR.Structures.Calibrators.CalibratorsBasic.Globls.connected)
			{
				return;
			}
			switch (QUADETOR.Structures.Calibrators.CalibratorsBasic.Globls.TypKalibratoru)
			{
			case QUADETOR.Structures.Calibrators.CalibratorsBasic.ETyp_Kalibratoru.Meatest_Old:
				QUADETOR.Structures.Calibrators.MeatestNewKalibrator.VypniOld();
				break;
			case QUADETOR.Structures.Calibrators.CalibratorsBasic.ETyp_Kalibratoru.Meatest_New:
				QUADETOR.Structures.Calibrators.MeatestNewKalibrator.Vypni();
				break;
			case QUADETOR.Structures.Calibrators.CalibratorsBasic.ETyp_Kalibratoru.Fluke:
				QUADETOR.Structures.Calibrators.FlukeKalibrator.Vypni();
				break;
			}
		}
	}
}
