/*
 * Type converters that give device configuration and status values a readable display text, as
 * ExpandableObjectConverter types do for property grids, plus a holder for an asynchronous SQL
 * non-query. The flag converters share one scheme: flagstr assigns a label to each bit position,
 * ConvertTo joins the labels of set bits and ConvertFrom rebuilds the bits from labels found in
 * the text. Subclasses replace flagstr, and InputOutputConverter also replaces the formatting.
 */
using System;
using System.Globalization;
using System.ComponentModel;
using QUADETOR.Structures.SMP;
using QUADETOR.Lib.Resources;
using QUADETOR.Structures.SMU;
using System.Data.SqlClient;

namespace QUADETOR.Types
{
    public class SmpMsgCfgIntConverter : ExpandableObjectConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string) || destinationType == typeof(SmpMsgCfgInt))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }
        /// <summary>
        /// Builds a compact summary: the set phases among 0 to 3, D for actual data, a harm block
        /// with the count and tags when any harmonic or interharmonic flag is set, then the set
        /// wave sample indexes among 0 to 7. Example: phases 0 and 2, actual data, no harmonics,
        /// wave 1 gives "pha:0,2,D,wave:1,"; trailing commas are kept.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if ((destinationType == typeof(string)) && value is SmpMsgCfgInt)
            {
                string ret = "pha:";
                SmpMsgCfgInt v = value as SmpMsgCfgInt;
                if (v == null)
                {
                    return "";
                }
                for (byte i = 0; i < 4; i++)
                {
                    if (v.isPhase(i))
                    { ret += i + ","; }
                }
                if (v.isActualData)
                {
                    ret += "D,";
                }
                if (v.isHarmonicVoltage || v.isHarmonicCurrent || v.isHarmonicPhaseShift || v.isInterharmonicVoltage || v.isInterharmonicCurrent)
                {
                    string harm = "cnt=" + v.HarmonicCount + ", ";
                    if (v.isHarmonicVoltage)
                    { harm += "hU,"; }
                    if (v.isHarmonicCurrent)
                    { harm += "hI,"; }
                    if (v.isHarmonicPhaseShift)
                    { harm += "hFI,"; }
                    if (v.isInterharmonicVoltage)
                    { harm += "ihU,"; }
                    if (v.isInterharmonicCurrent)
                    { harm += "ihI,"; }
                    // E is appended to every harm block whatever the flags; only O depends on
                    // isOdd.
                    harm += "E,";
                    if (v.isOdd)
                    { harm += "O,"; }
                    ret += String.Format("harm:({0}),", harm);
                }
                ret += "wave:";
                for (byte i = 0; i < 8; i++)
                {
                    if (v.isWavesamples(i))
                    { ret += i + ","; }
                }
                return ret;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
    public class SmpArcConfigConverter : ExpandableObjectConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(SmpArcConfig))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Any SmpArcConfig shows the same fixed label; its details appear only when its
            // properties are expanded.
            if ((destinationType == typeof(string)) && value is SmpArcConfig)
            {
                return "SMP Arc Config";
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    public class SmuMaxValueArrayConverter : ExpandableObjectConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(SmuMaxValue))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if ((destinationType == typeof(string)) && value is SmuMaxValue)
            {
                SmuMaxValue sm = (SmuMaxValue)value;
                // Shows the time as short date and short time in the current culture rather than
                // the culture argument, then a space and the value.
                return sm.Time.ToShortDateString() + "/" + sm.Time.ToShortTimeString() + " " + sm.value;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
    public class FlagsConverter : ExpandableObjectConverter
    {
        /// <summary>
        /// Label for each bit position, index i naming bit i; its length limits which bits get a
        /// label.
        /// </summary>
        protected string[] flagstr;

        public FlagsConverter()
        {
            // Six labels cover bits 0 to 5; higher bits have no name in the base converter.
            this.flagstr = new String[] { Translation.PowerFailure, Translation.VoltageEvent, Translation.FrequencyChange, Translation.TimeAdjustment, 
                Translation.FrequencyError, Translation.SynchronisationError }; // error flags or Input Status Flags
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(UInt16))
                return true;
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if ((destinationType == typeof(string)) && value is UInt16)
            {
                String ret = "";
                uint stat = (UInt16)value;
                // Each labelled bit is cleared from stat after it is checked, so whatever remains
                // after the loop is only unlabelled bits.
                for (uint i = 0; i < (uint)flagstr.Length; i++)
                {
                    if (((1 << ((int)i)) & stat) > 0)
                    {
                        ret += (ret.Length == 0 ? "" : ",") + flagstr[i];
                    }
                    stat &= (ushort)(0xFFFF - (1 << ((int)i)));
                }
                if (ret.Length == 0)
                    ret = "OK";
                // Example with six labels: 0x41 gives the bit-0 label followed by ";65" because
                // bit 6 has no label; 0 gives "OK"; 64 gives "OK;64". The number appended is the
                // whole input value, not just the leftover bits.
                return ret + (stat != 0 ? ";"+((UInt16)value).ToString() : "");
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
        /// <summary>
        /// Sets bit i whenever the text contains label i as a substring, so it reads back the
        /// labels ConvertTo wrote; "OK" and any ";number" suffix add nothing, and non-string input
        /// goes to the base converter.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is String)
            {
                UInt16 stat = 0;
                string instr = (string)value;
                for (uint i = 0; i < (uint)flagstr.Length; i++)
                {
                    if (instr.Contains(flagstr[i]))
                    {
                        stat |= (ushort) (1U << ((int)i));
                    }
                }
                return stat;
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
    /// <summary>
    /// Labels bits 0 to 7 as U1 to U4 and then I1 to I4; higher bits keep no label and show up
    /// through the raw-value suffix.
    /// </summary>
    public class SampleStatusConverter : FlagsConverter
    {
        public SampleStatusConverter(): base()
        {
            this.flagstr = new String[] { "U1", "U2", "U3", "U4", "I1", "I2", "I3", "I4" }; 
        }
    }
    public class InputOutputConverter : FlagsConverter
    {
        public InputOutputConverter()
            : base()
        {
            // Sixteen labels cover every bit of a UInt16: LED1 and LED2 on bits 0 and 1, the two
            // outputs on bits 2 and 3, "?" for bits 4 to 14 and the input on bit 15.
            this.flagstr = new String[] { "LED1", "LED2", Translation.Output + "1", Translation.Output + "2", "?", "?", "?", "?", "?", "?", "?", "?", "?", "?", "?", Translation.Input };
        }
        /// <summary>
        /// Unlike the base, lists the set bits after "ON: " or gives "OFF" when none is set, with
        /// no raw-value suffix because every bit has a label. Example: 0x8001 gives "ON: LED1,"
        /// followed by the input label.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if ((destinationType == typeof(string)) && value is UInt16)
            {
                String ret = "";
                int stat = (UInt16)value;
                for (int i = 0; i < flagstr.Length; i++)
                {
                    if (((1 << i) & stat) > 0)
                    {
                        ret += (ret.Length == 0 ? "" : ",") + flagstr[i];
                    }
                }
                if (ret.Length > 0)
                    ret = "ON: " + ret;
                else
                    ret = "OFF";
                return ret;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>
    /// Keeps the IAsyncResult, connection and command of an asynchronous SQL non-query together so
    /// they can be retrieved as one object and the command cancelled.
    /// </summary>
    public class SqlNonQueryAsyncResult : IQuadetorAsyncResult
    {
        private IAsyncResult _result;
        private SqlCommand _command;
        private SqlConnection _connection;
        /// <summary>
        /// For internal use only
        /// </summary>
        public IAsyncResult asyncResult
        { 
            get
            { 
                return _result; 
            } 
        }
        public SqlCommand sqlCommand
        {
            get
            {
                return _command;
            }
        }
        public SqlConnection sqlConnection
        {
            get
            {
                return _connection;
            }
        }
        /// <summary>
        /// Forwards to SqlCommand.Cancel, and does nothing when no command was given.
        /// </summary>
        public void Cancel()
        {
            if (_command != null)
            {
                _command.Cancel();
            }
        }
        public SqlNonQueryAsyncResult(IAsyncResult r, SqlConnection conn, SqlCommand c) 
        {
            _command = c;
            _result = r;
            _connection = conn;
        }
    }
}
