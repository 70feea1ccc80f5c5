/*
 * Static helpers for the formats the program shows and stores. They build display text for time
 * spans, numbers and SI-prefixed units, and sort out NaN and infinity by checking IEEE 754 bit
 * patterns. They map between floats and a sentinel used for storage, expand byte-coded THD and
 * harmonic values, convert IPv4 addresses, clamp values to 16-bit integers and build file names
 * that are valid on the file system.
 */
using System;
using System.Threading;

namespace QUADETOR.Types
{
	public static class QUADETORConvert
	{
		/// <summary>
		/// A negative span is shown as its magnitude with a leading "-". Spans of a day or more get
		/// a "d." prefix, spans of a minute or more use hh:mm:ss, and anything shorter becomes
		/// seconds with up to two decimals. Examples: 1 day 2:03:04 gives "1.02:03:04", and 12.5 s
		/// gives "12.5s".
		/// </summary>
		public static string TimeSpanToString(TimeSpan timeSpan)
		{
			string ret = "";
			if (timeSpan.TotalMilliseconds < 0) { timeSpan = -timeSpan; ret = "-"; }

			if (timeSpan.TotalDays >= 1) ret += timeSpan.Days.ToString() + ".";
			if (timeSpan.TotalMinutes >= 1) ret += timeSpan.Hours.ToString("00") + ":" + timeSpan.Minutes.ToString("00") + ":" + timeSpan.Seconds.ToString("00");
			else ret += timeSpan.TotalSeconds.ToString("0.##s");

			return ret;
		}
		/// <summary>
		/// Aims for about cislis significant digits. The loop counts the integer digits (at least
		/// 1), and the remaining digits become decimal places. Example: 123.4 with cislis 5 gives
		/// en = 3 and the format "0.00", so "123.40". NaN gives "", infinity gives "- -" and zero
		/// gives "0".
		/// </summary>
		public static string DoubleToString(float f, int cislis)
		{
			if (IsNaN(f)) return "";
			if (IsNaNorInfinity(f)) return "- -";
			if (f == 0) return "0";

			float absf = f < 0 ? -f : f;
			int en = 0;
			do { en++; absf /= 10; }
			while (absf >= 1);

			int pocetNul = cislis > en ? cislis - en : 0;
			String format = "0.";
			for (int i = 0; i < pocetNul; i++) format += "0";

			return f.ToString(format);
		}
		public static string DoubleToString(double f, int cislis)
		{
			if (IsNaN(f)) return "";
			if (IsNaNorInfinity(f)) return "- -";
			if (f == 0) return "0";

			double absf = f < 0 ? -f : f;
			int en = 0;
			do { en++; absf /= 10; }
			while (absf >= 1);

			int pocetNul = cislis > en ? cislis - en : 0;
			String format = "0.";
			for (int i = 0; i < pocetNul; i++) format += "0";

			return f.ToString(format);
		}
		/// <summary>
		/// Picks an SI prefix from the magnitude of max and sets mul to the factor that scales
		/// values into that prefix. Example: max 2500 with "W" gives "kW" and mul 1E-3, and max
		/// 0.02 gives "mW" and mul 1e3. The limits are strict, so 1000 keeps no prefix. Magnitudes
		/// below 1E-6 and the listed unitless or percentage units are returned unchanged with mul
		/// 1.
		/// </summary>
		public static string GetPrefixUnit(string velicina, float max, ref float mul)
		{
			max = Math.Abs(max);
			mul = 1;
			if (velicina == null || velicina.Contains("%") || velicina.Contains("°") || velicina == "-" || velicina == "COS" || velicina == "" || velicina == " " || velicina == "  " || velicina == "FLICKER") return velicina;
			string predpona;
			if (max == 0) { predpona = ""; }
			else if (max < 0.000001) { predpona = ""; }
			else if (max < 0.001) { predpona = "µ"; mul = 1E6f; }
			else if (max < 1) { predpona = "m"; mul = 1e3f; }
			else if (max > 1E12) { predpona = "T"; mul = 1E-12f; }
			else if (max > 1E9) { predpona = "G"; mul = 1E-9f; }
			else if (max > 1E6) { predpona = "M"; mul = 1E-6f; }
			else if (max > 1000) { predpona = "k"; mul = 1E-3f; }
			else predpona = "";

			return predpona + velicina;
		}

		public static string GetPrefixUnit(string velicina, float max, ref double mul)
		{
			max = Math.Abs(max);
			mul = 1;
			if (velicina == null || velicina.Contains("%") || velicina.Contains("°") || velicina == "-" || velicina == "COS" || velicina == "" || velicina == " " || velicina == "  " || velicina == "FLICKER") return velicina;
			string predpona;
			if (max == 0) { predpona = ""; }
			else if (max < 0.000001) { predpona = ""; }
			else if (max < 0.001) { predpona = "µ"; mul = 1E6; }
			else if (max < 1) { predpona = "m"; mul = 1e3; }
			else if (max > 1E12) { predpona = "T"; mul = 1E-12; }
			else if (max > 1E9) { predpona = "G"; mul = 1E-9; }
			else if (max > 1E6) { predpona = "M"; mul = 1E-6; }
			else if (max > 1000) { predpona = "k"; mul = 1E-3; }
			else predpona = "";

			return predpona + velicina;
		}

		/// <summary>
		/// Reads the bytes from the most significant one down, skips leading zero bytes and appends
		/// each later byte as a char. Example: 0x414243 gives "ABC", and 0 gives "".
		/// </summary>
		public static string ULongToStr(ulong ul)
		{
			ulong l = ul;
			string s = "";
			bool stopNull = false;
			for (int i = 0; i < 8; i++)
			{
				if ((l >> 56) != 0) { stopNull = true; }
				if (stopNull) s += (char)(l >> 56);
				l = l << 8;
			}
			return s;
		}
		/// <summary>
		/// Replaces NaN and infinity with the sentinel -1E38 and sets magnitudes below 2E-38 to
		/// zero. DbToFloat turns any value below -1E37 back into NaN.
		/// </summary>
		public static float OsetriFloat(float num)
		{
			if (float.IsInfinity(num)) return -1E38f;
			if (float.IsNaN(num)) return -1E38f;
			if (num < 2E-38f && num > -2E-38f) num = 0;
			return num;
		}
		public static float DbToFloat(float num)
		{
			if (num < -1E37) return float.NaN;
			return num;
		}
		/// <summary>
		/// Wraps an angle into (-180, 180]. C# % keeps the dividend's sign, so there are two
		/// branches. Examples: 270 gives -90, -200 gives 160 and 180 stays 180.
		/// </summary>
		public static float AngelToInterval(float fi)
		{
			return fi > 180 ? (fi + 180) % 360 - 180 : (fi - 180) % 360 + 180;
		}
		/// <summary>
		/// An exponent field of all ones means NaN or infinity.
		/// </summary>
		public static unsafe bool IsNaNorInfinity(float f)
		{
			return ((*(uint*)&f) & 0x7f800000) == 0x7f800000;
		}
		/// <summary>
		/// After the sign bit is cleared, any value from float.MaxValue up, including infinity and
		/// NaN, satisfies the test.
		/// </summary>
		public static unsafe bool IsNaNInfinityOrMaxMin(float f)
		{
			return ((*(uint*)&f) & 0x7fffffff) >= 0x7f7fffff;
		}
		/// <summary>
		/// All exponent bits set and a non-zero mantissa, which is above the infinity pattern once
		/// the sign is cleared, means NaN.
		/// </summary>
		public static unsafe bool IsNaN(float f)
		{
			return ((*(uint*)&f) & 0x7fffffff) > 0x7f800000;
		}
		public static unsafe bool IsNaNorInfinity(double d)
		{
			return ((*(ulong*)&d) & 0x7FF0000000000000) == 0x7FF0000000000000;
		}
		public static unsafe bool IsNaNInfinityOrMaxMin(double d)
		{
			return ((*(ulong*)&d) & 0x7FFFFFFFFFFFFFFF) >= 0x7FEFFFFFFFFFFFFF;
		}
		public static unsafe bool IsNaN(double d)
		{
			return ((*(ulong*)&d) & 0x7FFFFFFFFFFFFFFF) > 0x7FF0000000000000;
		}
		public const string CeaPassword = null;
		/// <summary>
		/// Expands a byte into a piecewise-linear scale. 0 to 100 give 0 to 50 in steps of 0.5, 101
		/// to 200 give 52.5 to 300 in steps of 2.5, and 201 to 254 give 310 to 840 in steps of 10.
		/// 255 marks a value that was not calculated.
		/// </summary>
		public static float calculateTHD(byte b)
		{
			if (b == 255) return float.NegativeInfinity;//not calculated
			if (b <= 100) return b * 0.5f;
			if (b <= 200) return (b * 2.5f) - 200;
			return (b * 10) - 1700;
		}
		/// <summary>
		/// Piecewise scale: 0 to 50 give 0 to 5 in steps of 0.1, 51 to 70 give 5.5 to 15 in steps
		/// of 0.5, 71 to 90 give 17.5 to 65 in steps of 2.5, and 91 to 126 give 70 to 245 in steps
		/// of 5. 127 and above give negative infinity.
		/// </summary>
		public static float calculateHarm(byte b)
		{
			if (b >= 127) return float.NegativeInfinity;
			if (b <= 50) return b * 0.1f;
			if (b <= 70) return b * 0.5f - 20;
			if (b <= 90) return b * 2.5f - 160;
			return b * 5 - 385;
		}
		public static string IPAdressToString(uint IP)
		{
			return string.Format("{0:D}.{1:D}.{2:D}.{3:D}", (byte)((IP & 0xFF000000) >> 24), (byte)((IP & 0xFF0000) >> 16), (byte)((IP & 0xFF00) >> 8), (byte)(IP & 0xFF));
		}
		public static uint StringToIPAdress(string s)
		{
			uint IP = 0;

			Array.ForEach(s.Split('.'), (string num) => { IP = (IP << 8) | uint.Parse(num); });
			return IP;
		}

		/// <summary>
		/// Out-of-range, NaN and infinite inputs all give 65535, which is also what UInt16.MaxValue
		/// itself gives. Convert rounds to the nearest integer, with ties going to the even one.
		/// </summary>
		public static UInt16 ToUInt16(float f)
		{
			if (f > UInt16.MaxValue || f < UInt16.MinValue || float.IsNaN(f) || float.IsInfinity(f)) return 65535;
			return Convert.ToUInt16(f);
		}
		public static Int16 ToInt16(float f)
		{
			if (f > Int16.MaxValue || f < Int16.MinValue || float.IsNaN(f) || float.IsInfinity(f)) return 32767;
			return Convert.ToInt16(f);
		}
		public static UInt16 ToUInt16(double d)
		{
			if (d > UInt16.MaxValue || d < UInt16.MinValue || double.IsNaN(d) || double.IsInfinity(d)) return 65535;
			return Convert.ToUInt16(d);
		}
		public static Int16 ToInt16(double d)
		{
			if (d > Int16.MaxValue || d < Int16.MinValue || double.IsNaN(d) || double.IsInfinity(d)) return 32767;
			return Convert.ToInt16(d);
		}
		/// <summary>
		/// The culture's full date pattern is used with "MMM" replaced twice. The first pass turns
		/// "MMMM" into "MMM" and the second into "MM", so month names become numbers. Dots become
		/// "_", colons become "-", spaces next to "_" are removed, and any remaining invalid
		/// file-name characters become "_".
		/// </summary>
		public static string TimeToFileTime(DateTime time)
		{
			string format = Thread.CurrentThread.CurrentCulture.DateTimeFormat.FullDateTimePattern;
			format = format.Replace("MMM", "MM");
			format = format.Replace("MMM", "MM");
			string s = time.ToString(format).Replace(".", "_").Replace(":", "-").Replace("_ ", "_").Replace(" _", "_");
			char[] chr = System.IO.Path.GetInvalidFileNameChars();
			if (chr != null)
			{
				foreach (char c in chr)
				{
					s = s.Replace(c, '_');
				}
			}
			return s;
		}
		public static string CorrectFileName(string fileName, char replace)
		{
			char[] chr = System.IO.Path.GetInvalidFileNameChars();
			if (chr != null)
			{
				foreach (char c in chr)
				{
					fileName = fileName.Replace(c, replace);
				}
			}
			return fileName;
		}
		/// <summary>
		/// Enum.Parse is case-sensitive and also accepts numeric strings. Any exception, such as
		/// unknown text, null or a T that is not an enum, makes the method return false with obj
		/// set to default(T).
		/// </summary>
		public static bool TryParseEnum<T>(string text,out T obj)
		{
			obj=default(T);
			try
			{
				object parsedObj = Enum.Parse(typeof(T), text);
				if (parsedObj is T) obj = (T)parsedObj;
				return true;
			}
			catch { }
			return false;
		}
	}
}
