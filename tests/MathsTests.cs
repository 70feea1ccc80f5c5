/*
 * Checks the numeric and conversion helpers of QUADETOR.Lib and QUADETOR.Types by giving them
 * known inputs and comparing the results with hand-worked values. The areas covered are the
 * streaming Percentile with its tails, limits and time windows, SequenceStatistics of 1 to 40,
 * polynomial LinearRegression with weights, degenerate input and a runs test, and the packed,
 * millisecond and BCD time forms of QUADETORTime with their invalid markers. It also checks
 * QUADETORConvert's formatting, unit prefixes and clamps. Inputs are shuffled with a fixed seed,
 * and culture-sensitive calls run under a thread culture that is swapped for the call and then
 * restored.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using QUADETOR.Lib;
using QUADETOR.Types;
using Xunit;

namespace ENVIS.Tests
{
    public class MathsTests
    {
        static T[] Shuffled<T>(T[] data)
        {
            // Seed 7 gives the same order on every run, so a failure can be repeated.
            Random r = new Random(7);
            // The random key is drawn once per element while OrderBy sorts, which gives a
            // permutation of the input.
            return data.OrderBy(x => r.Next()).ToArray();
        }

        static T InCulture<T>(string name, Func<T> f)
        {
            // The previous culture is put back in finally, so an assertion that throws inside f
            // cannot leave later tests running in the wrong culture.
            CultureInfo old = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(name);
            try { return f(); }
            finally { Thread.CurrentThread.CurrentCulture = old; }
        }

        [Fact]
        public void Percentile_KeepsTheTailsAndCountsLimitViolations()
        {
            // With capacity 1000, the expected MinP 25 and MaxP 976 are the 25th smallest and 25th
            // largest of 1..1000, which is 2.5 % taken from each end.
            Percentile p = new Percentile(1000);
            p.Limit100min = 100;
            p.Limit100max = 900;
            foreach (int x in Shuffled(Enumerable.Range(1, 1000).ToArray()))
                p.Add((float)x);

            Assert.Equal(1000, p.Acnt);
            Assert.Equal(1f, p.Min);
            Assert.Equal(1000f, p.Max);
            Assert.Equal(25f, p.MinP);
            Assert.Equal(976f, p.MaxP);
            // Err100 is the percentage of readings outside 100..900: 99 readings below plus 100
            // above make 199 of 1000, which is 19.9 %.
            Assert.Equal(19.9f, p.Err100, 3);
            // Both 95 % limits are left at 0, so every positive reading is a violation.
            Assert.Equal(100f, p.Err95, 3);

            // A tail kept with count 0 reports that side's extreme; the other tail keeps its own list.
            Percentile low = new Percentile(100, 5, 0);
            Percentile high = new Percentile(100, 0, 5);
            foreach (int x in Shuffled(Enumerable.Range(1, 100).ToArray()))
            {
                low.Add((float)x);
                high.Add((float)x);
            }
            // low keeps the 5 smallest, so MinP is 5, while MaxP falls back to the maximum 100;
            // Acnt and Count are converted to float to fit the array.
            Assert.Equal(new[] { 100f, 5f, 5f, 100f }, new[] { low.Acnt, low.minT.Count, low.MinP, low.MaxP });
            // high mirrors this: the 5 largest give MaxP 96, and MinP falls back to the minimum 1.
            Assert.Equal(new[] { 100f, 5f, 1f, 96f }, new[] { high.Acnt, high.maxT.Count, high.MinP, high.MaxP });
        }

        [Fact]
        public void Percentile_TimedReadingsFeedWindowAverages()
        {
            Percentile p = new Percentile(10);
            DateTime t = new DateTime(2024, 3, 1, 14, 37, 20);
            p.Add(1f, t);
            p.Add(3f, t.AddMinutes(1));
            p.Add(float.NaN, t.AddMinutes(2));
            p.Add(50f, DateTime.MinValue);
            // Timestamped readings are not expected to count in Acnt. The NaN reading and the one
            // at DateTime.MinValue must not enter the window mean, which therefore stays (1 + 3) /
            // 2.
            Assert.Equal(0, p.Acnt);
            // 14:41 is past the 14:30 window, which closes with its mean 2.
            p.Add(10f, new DateTime(2024, 3, 1, 14, 41, 0));
            p.Add(double.PositiveInfinity);

            // The closed window's mean is the only counted value, so both tails report 2, while
            // Avg1 is expected to hold the 10 that opened the next window.
            Assert.Equal(1, p.Acnt);
            Assert.Equal(2f, p.MinP);
            Assert.Equal(2f, p.MaxP);
            Assert.Equal(10f, p.Avg1);
        }

        [Fact]
        public void SequenceStatistics_OfOneToForty()
        {
            // Shuffled input shows that the results do not depend on arrival order.
            SequenceStatistics s = new SequenceStatistics(Shuffled(Enumerable.Range(1, 40).Select(x => (double)x).ToArray()));

            Assert.Equal(20.5, s.Mean, 9);
            // For an even count the median is expected to be the upper middle element, 21, and not
            // the average 20.5.
            Assert.Equal(21, s.Median);
            Assert.Equal(1, s.Minimum);
            Assert.Equal(40, s.Maximum);
            // Population variance of 1..n is (n² − 1) / 12, here 1599 / 12 = 133.25.
            Assert.Equal(133.25, s.Variance, 9);
            Assert.Equal(Math.Sqrt(133.25), s.Standard_deviation, 9);
            // Each band trims equally from both ends of the 40 sorted values: 95 % drops 1 per
            // side (2 and 39), 90 % drops 2 (3 and 38), and 50 % drops 10 (11 and 30).
            Assert.Equal(2, s.Percentil_95_Min);
            Assert.Equal(39, s.Percentil_95_Max);
            Assert.Equal(3, s.Percentil_90_Min);
            Assert.Equal(38, s.Percentil_90_Max);
            Assert.Equal(11, s.Percentil_50_Min);
            Assert.Equal(30, s.Percentil_50_Max);
        }

        [Fact]
        public void LinearRegression_FitsAQuadratic()
        {
            double[] x = { 0, 1, 2, 3, 4, 5 };
            double[] y = x.Select(v => 1 + 2 * v + 3 * v * v).ToArray();

            // Order 2 fits c0 + c1·x + c2·x², returned lowest power first, and six exact points
            // reproduce 1, 2 and 3.
            double[] c = LinearRegression.Regress(x, y, 2);

            Assert.Equal(3, c.Length);
            Assert.Equal(1, c[0], 6);
            Assert.Equal(2, c[1], 6);
            Assert.Equal(3, c[2], 6);
            // GetPoint and linReg are static and use the fit from the last Regress call: 1 + 2·10
            // + 3·100 = 321.
            Assert.Equal(321, LinearRegression.GetPoint(10), 5);
            // For an exact fit, FisherF is expected to hold 9999999 rather than a ratio with a
            // zero denominator.
            Assert.Equal(9999999, LinearRegression.linReg.FisherF);
        }

        [Fact]
        public void LinearRegression_WeightsAndDegenerateInput()
        {
            // A zero weight leaves the outlier out of the fit; its residual is still computed.
            double[] x = { 0, 1, 2, 3, 4, 5 };
            double[] y = { 1, 6, 17, 34, 57, 1000 };
            // The weights, one per point, come before the order argument.
            double[] c = LinearRegression.Regress(x, y, new double[] { 1, 1, 1, 1, 1, 0 }, 2);
            Assert.Equal(new[] { 1.0, 2.0, 3.0 }, c.Select(v => Math.Round(v, 6)));
            // A residual is the fitted value minus the observed one: at x = 5 the fit gives 1 + 10
            // + 75 = 86, against the observed 1000.
            Assert.Equal(86 - 1000, LinearRegression.linReg.Residuals[5], 6);

            // Too few points for the order, and a single x value (no pivot), give no coefficients.
            Assert.Empty(LinearRegression.Regress(new double[] { 0, 1, 2 }, new double[] { 1, 2, 3 }, 2));
            // Three points for three coefficients count as too few, and equal x values leave no
            // pivot even for order 1; both cases return an empty array.
            Assert.Empty(LinearRegression.Regress(new double[] { 1, 1, 1, 1 }, new double[] { 1, 2, 3, 4 }, 1));
        }

        [Fact]
        public void LinearRegression_RunTestOfTheResidualSigns()
        {
            // RunTest is an instance method, unlike Regress, and returns (runs − E) / √V over the
            // signs: 6 − 4 = 2 and 3 − 2.6 = 0.4 in the two cases below.
            LinearRegression r = new LinearRegression();
            // 3 + 3 signs in 6 runs: E = 4, V = 1.2. 4 + 1 signs in 3 runs: E = 2.6, V = 0.24.
            Assert.Equal(2 / Math.Sqrt(1.2), r.RunTest(new double[] { 1, -2, 3, -1, 2, -3 }), 9);
            Assert.Equal(0.4 / Math.Sqrt(0.24), r.RunTest(new double[] { 1, 2, -1, 3, 4 }), 9);
        }

        [Fact]
        public void QuadetorTime_PackedMillisecondAndBcdFormsRoundTrip()
        {
            DateTime t = new DateTime(2023, 6, 15, 14, 34, 56);
            // With true, the seconds come back as a fifth byte, which packedTimeToDateTime takes
            // as a separate argument next to the first four bytes.
            byte[] packed = QUADETORTime.dateTimeToPackedTime(t, true);
            Assert.Equal(new byte[] { 0x4F, 0x26, 23, 14, 56 }, packed);
            Assert.Equal(t, QUADETORTime.packedTimeToDateTime(packed.Take(4).ToArray(), packed[4]));
            DateTime late = new DateTime(2031, 12, 31, 23, 59, 0);
            // With false, only four bytes are made, so this round trip passes 0 seconds.
            Assert.Equal(late, QUADETORTime.packedTimeToDateTime(QUADETORTime.dateTimeToPackedTime(late, false), 0));

            DateTime ms = new DateTime(2000, 1, 1, 0, 0, 1, 500);
            // Milliseconds count from the start of 2000, so one and a half seconds into that year
            // give 1500.
            Assert.Equal(1500UL, QUADETORTime.timeToMiliseconds(ms));
            Assert.Equal(ms, QUADETORTime.milisecondsToTime(1500));

            // Each byte holds two decimal digits: year within the century, month, day, hour,
            // minute and second. The input is converted to UTC first, and decoding gives that UTC
            // value back.
            Assert.Equal(new byte[] { 0x23, 0x06, 0x15, 0x14, 0x34, 0x56 }, QUADETORTime.dateTimeToSMYZtime(t.ToUniversalTime()));
            Assert.Equal(t.ToUniversalTime(), QUADETORTime.SMYZtimeToDateTime(new byte[] { 0x23, 0x06, 0x15, 0x14, 0x34, 0x56 }));

            // cs-CZ starts the week on Monday, so a Sunday afternoon maps to the preceding Monday
            // at midnight.
            Assert.Equal(new DateTime(2024, 5, 13), InCulture("cs-CZ", () => QUADETORTime.GetStartOfWeek(new DateTime(2024, 5, 19, 15, 0, 0))));
        }

        [Fact]
        public void QuadetorTime_InvalidValuesGiveTheMarkers()
        {
            DateTime invalid = QUADETORTime.QuadetorInvalidTime;
            // The marker is one second before the start of 2000, which is the epoch of the
            // millisecond form.
            Assert.Equal(new DateTime(1999, 12, 31, 23, 59, 59), invalid);
            // All-0xFF bytes and the marker convert to each other in both directions.
            Assert.Equal(invalid, QUADETORTime.packedTimeToDateTime(new byte[] { 255, 255, 255, 255 }, 0));
            Assert.Equal(new byte[] { 255, 255, 255, 255 }, QUADETORTime.dateTimeToPackedTime(invalid, false));
            // Packed bytes that do not decode to a valid time are also expected to give the
            // marker.
            Assert.Equal(invalid, QUADETORTime.packedTimeToDateTime(new byte[] { 0x00, 0x01, 23, 10 }, 0));
            Assert.Equal(invalid, QUADETORTime.packedTimeToDateTime(new byte[] { 0x01, 0x01, 23, 25 }, 0));

            // A time before 2000 cannot be counted in unsigned milliseconds, so it gives
            // ulong.MaxValue, which reads back as the marker.
            Assert.Equal(ulong.MaxValue, QUADETORTime.timeToMiliseconds(new DateTime(1999, 1, 1)));
            Assert.Equal(invalid, QUADETORTime.milisecondsToTime(ulong.MaxValue));
            Assert.Equal(invalid, QUADETORTime.milisecondsToTime(ulong.MaxValue - 1));
            // 400000000000000 ms is roughly 12,700 years after 2000, beyond DateTime's year 9999,
            // so this value also gives the marker.
            Assert.Equal(invalid, QUADETORTime.milisecondsToTime(400000000000000UL));

            // For SQL, DateTime.MinValue becomes the marker, and a late 9999 date is pulled back
            // to 1 January 9999.
            Assert.Equal(invalid, QUADETORTime.QuadetorDateTimeToSqlTime(DateTime.MinValue));
            Assert.Equal(new DateTime(9999, 1, 1), QUADETORTime.QuadetorDateTimeToSqlTime(new DateTime(9999, 12, 31)));

            // SMYZ decoding reports bad input as DateTime.MinValue rather than the marker, both
            // for all zeros and for month 13.
            Assert.Equal(DateTime.MinValue, QUADETORTime.SMYZtimeToDateTime(new byte[6]));
            Assert.Equal(DateTime.MinValue, QUADETORTime.SMYZtimeToDateTime(new byte[] { 0x23, 0x13, 0x15, 0, 0, 0 }));
        }

        [Fact]
        public void QuadetorConvert_FormatsSpansNumbersAndUnits()
        {
            // The empty name selects the invariant culture, so the expected strings use a decimal
            // point on any machine.
            InCulture("", () =>
            {
                // A span of a day or more prints as d.hh:mm:ss, a span under a minute as seconds
                // with an s suffix, and a negative span with a leading minus.
                Assert.Equal("1.02:03:04", QUADETORConvert.TimeSpanToString(new TimeSpan(1, 2, 3, 4)));
                Assert.Equal("12.5s", QUADETORConvert.TimeSpanToString(TimeSpan.FromSeconds(12.5)));
                Assert.Equal("-00:01:30", QUADETORConvert.TimeSpanToString(TimeSpan.FromSeconds(-90)));

                // 123.4 with 5 digits is padded with a trailing zero. NaN gives an empty string
                // and negative infinity gives two dashes.
                Assert.Equal("123.40", QUADETORConvert.DoubleToString(123.4f, 5));
                Assert.Equal("0.05", QUADETORConvert.DoubleToString(0.05, 3));
                Assert.Equal("", QUADETORConvert.DoubleToString(float.NaN, 3));
                Assert.Equal("- -", QUADETORConvert.DoubleToString(double.NegativeInfinity, 3));
                // File times use hyphens in place of colons, so the text can be part of a file
                // name.
                Assert.Equal("Saturday, 15 06 2024 14-34-56", QUADETORConvert.TimeToFileTime(new DateTime(2024, 6, 15, 14, 34, 56)));
                return 0;
            });

            float mul = 0;
            // The prefix follows the magnitude, so −2500 W becomes kW; mul is overwritten through
            // ref with the factor 1e-3 that readings are multiplied by.
            Assert.Equal("kW", QUADETORConvert.GetPrefixUnit("W", -2500f, ref mul));
            Assert.Equal(1e-3f, mul);
            double dmul = 0;
            // The double overload of mul works the same way: 0.0005 V times 1e6 gives 500 µV.
            Assert.Equal("µV", QUADETORConvert.GetPrefixUnit("V", 0.0005f, ref dmul));
            Assert.Equal(1e6, dmul);
            // Percent takes no prefix, so the factor stays 1 even for 5000.
            Assert.Equal("%", QUADETORConvert.GetPrefixUnit("%", 5000f, ref dmul));
            Assert.Equal(1, dmul);

            // calculateTHD and calculateHarm map a byte code to a value, and codes 255 and 127
            // give negative infinity (checked in the next test).
            Assert.Equal(new[] { 50f, 300f, 840f }, new byte[] { 100, 200, 254 }.Select(QUADETORConvert.calculateTHD));
            Assert.Equal(new[] { 5f, 15f, 65f, 245f }, new byte[] { 50, 70, 90, 126 }.Select(b => (float)Math.Round(QUADETORConvert.calculateHarm(b), 4)));
            // Angles fold into ±180 by adding or subtracting 360: 270 gives −90 and −200 gives
            // 160.
            Assert.Equal(-90f, QUADETORConvert.AngelToInterval(270));
            Assert.Equal(160f, QUADETORConvert.AngelToInterval(-200));
            Assert.Equal("192.168.1.20", QUADETORConvert.IPAdressToString(QUADETORConvert.StringToIPAdress("192.168.1.20")));
            // Each byte of the number becomes one ASCII character, high byte first.
            Assert.Equal("ABC", QUADETORConvert.ULongToStr(0x414243));
        }

        [Fact]
        public void QuadetorConvert_MarkersAndBadInput()
        {
            Assert.True(float.IsNegativeInfinity(QUADETORConvert.calculateTHD(255)));
            Assert.True(float.IsNegativeInfinity(QUADETORConvert.calculateHarm(127)));
            // NaN is stored as −1E38 and the denormal 1e-39 is flushed to 0; positive infinity
            // stored this way reads back through DbToFloat as NaN.
            Assert.Equal(-1E38f, QUADETORConvert.OsetriFloat(float.NaN));
            Assert.Equal(0f, QUADETORConvert.OsetriFloat(1e-39f));
            Assert.True(float.IsNaN(QUADETORConvert.DbToFloat(QUADETORConvert.OsetriFloat(float.PositiveInfinity))));
            // The checks widen step by step: IsNaN matches only NaN, the next also matches
            // infinities, and the last also matches float.MinValue, while 1e38 still passes.
            Assert.True(QUADETORConvert.IsNaN(float.NaN) && !QUADETORConvert.IsNaN(float.PositiveInfinity));
            Assert.True(QUADETORConvert.IsNaNorInfinity(double.NegativeInfinity) && !QUADETORConvert.IsNaNorInfinity(double.MaxValue));
            Assert.True(QUADETORConvert.IsNaNInfinityOrMaxMin(float.MinValue) && !QUADETORConvert.IsNaNInfinityOrMaxMin(1e38f));

            // Out-of-range input saturates to the type's maximum, including negatives for ushort
            // and −40000 for short, while the in-range −12 is kept.
            Assert.Equal((ushort)65535, QUADETORConvert.ToUInt16(70000f));
            Assert.Equal((ushort)65535, QUADETORConvert.ToUInt16(-1.0));
            Assert.Equal((short)32767, QUADETORConvert.ToInt16(-40000.0));
            Assert.Equal((short)-12, QUADETORConvert.ToInt16(-12f));

            DayOfWeek d;
            Assert.True(QUADETORConvert.TryParseEnum("Friday", out d) && d == DayOfWeek.Friday);
            Assert.False(QUADETORConvert.TryParseEnum("Someday", out d));
            // A null name returns false instead of throwing.
            Assert.False(QUADETORConvert.TryParseEnum(null, out d));
            // A non-numeric octet makes StringToIPAdress throw FormatException.
            Assert.Throws<FormatException>(() => QUADETORConvert.StringToIPAdress("192.168.x.1"));
            // The slash is replaced by the given character.
            Assert.Equal("a_b", QUADETORConvert.CorrectFileName("a/b", '_'));
        }
    }
}
