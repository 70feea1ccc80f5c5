/*
 * Defines numeric alarm-type codes for several device families and the modes that say when an
 * alarm fires, and turns both into display text and back. Codes are grouped by hundreds, and every
 * device check compares the integer value against a range, so the enum values, the Start_/End_
 * constants and the hex bounds in the NRC checks must all agree. GetAvailableTypes builds the list
 * of codes a device can offer, and IsAvailableForDev answers a similar question for one code.
 * AlarmTypeToString calls IsAvailableForDev first and only then maps the code to a short label and
 * unit. TriggerAtToString and StringToTriggerAt share two translated strings held in static
 * fields, so the two methods stay inverse for Every and First.
 */
using System;
using System.Collections.Generic;

namespace QUADETOR.Remoting.Structures
{
    /// <summary>
    /// Holds no instance state: every member is an enum, a constant, a nested type or a static
    /// method, so callers use it only through the class name.
    /// </summary>
    public class AlarmsTypes
    {
        /// <summary>
        /// Read once, when the class is first initialized, and reused by both trigger conversions
        /// after that. The same string must serve as both the shown text and the value parsed back.
        /// </summary>
        private static String Every = QUADETOR.Lib.Resources.Translation.EveryTime;
        /// <summary>
        /// Pairs with Every. If the two translated strings were equal, StringToTriggerAt would
        /// return TriggerAt.Every for both, because it tests Every first.
        /// </summary>
        private static string First = QUADETOR.Lib.Resources.Translation.WhenFirstNoticed;

        /// <summary>
        /// Values are explicit and grouped by hundreds: 1xx general, 2xx digital outputs and
        /// inputs, 3xx SMLMN, 4xx SMP and 5xx NOVAR. The helpers below test these integers
        /// directly, so renumbering a member changes which device accepts it and which label it
        /// gets.
        /// </summary>
        public enum AlarmTypes
        {
            /// <summary>
            /// These three are outside every range that GetAvailableTypes, IsAvailableForDev, the
            /// is* helpers and IsDigital test, so no device lists or accepts them, and
            /// AlarmTypeToString returns only the member name for them.
            /// </summary>
            Power3p = 102,
            Debug = 103,
            Other = 104,

            /// <summary>
            /// b0 to b15 occupy 201 to 216, which is 0xC9 to 0xD8 in the NRC checks.
            /// AlarmTypeToString parses the digits after "b" from the member name, so renaming
            /// these members breaks their labels.
            /// </summary>
            b0 = 201,
            b1 = 202,
            b2 = 203,
            b3 = 204,
            b4 = 205,
            b5 = 206,
            b6 = 207,
            b7 = 208,
            b8 = 209,
            b9 = 210,
            b10 = 211,
            b11 = 212,
            b12 = 213,
            b13 = 214,
            b14 = 215,
            b15 = 216,
            /// <summary>
            /// in0 to in15 occupy 217 to 232, which is 0xD9 to 0xE8. The NRC label code takes the
            /// number from the name after "in" and adds one, so in0 is shown as "Input 1".
            /// </summary>
            in0 = 217,
            in1 = 218,
            in2 = 219,
            in3 = 220,
            in4 = 221,
            in5 = 222,
            in6 = 223,
            in7 = 224,
            in8 = 225,
            in9 = 226,
            in10 = 227,
            in11 = 228,
            in12 = 229,
            in13 = 230,
            in14 = 231,
            in15 = 232,

            /// <summary>
            /// Runs from 301 to 340 without gaps, matching Start_SMLMN and End_SMLMN. Both
            /// GetAvailableTypes and IsAvailableForDev rely on that full, inclusive range for
            /// SMM/SML/SMN devices.
            /// </summary>
            SMLMN_uLN1C = 301,
            SMLMN_uLN2C = 302,
            SMLMN_uLN3C = 303,
            SMLMN_uLL1C = 304,
            SMLMN_uLL2C = 305,
            SMLMN_uLL3C = 306,
            SMLMN_uTHD1C = 307,
            SMLMN_uTHD2C = 308,
            SMLMN_uTHD3C = 309,
            SMLMN_iTHD1C = 310,
            SMLMN_iTHD2C = 311,
            SMLMN_iTHD3C = 312,
            SMLMN_uTHDA1C = 313,
            SMLMN_uTHDA2C = 314,
            SMLMN_uTHDA3C = 315,
            SMLMN_i1C = 316,
            SMLMN_i2C = 317,
            SMLMN_i3C = 318,
            SMLMN_i4C = 319,
            SMLMN_p1C = 320,
            SMLMN_p2C = 321,
            SMLMN_p3C = 322,
            SMLMN_p3PC = 323,
            SMLMN_PF1C = 324,
            SMLMN_PF2C = 325,
            SMLMN_PF3C = 326,
            SMLMN_PF3PC = 327,
            SMLMN_S1C = 328,
            SMLMN_S2C = 329,
            SMLMN_S3C = 330,
            SMLMN_S3PC = 331,
            SMLMN_var1C = 332,
            SMLMN_var2C = 333,
            SMLMN_var3C = 334,
            SMLMN_var3PC = 335,
            SMLMN_fi1C = 336,
            SMLMN_fi2C = 337,
            SMLMN_fi3C = 338,
            SMLMN_frequencyc = 339,
            SMLMN_temperaturec = 340,

            /// <summary>
            /// Runs from 401 to 471 without gaps, matching Start_SMP and End_SMP. Groups of four
            /// cover phases 1 to 3 and N, and groups of five add a three-phase total as the fifth
            /// member.
            /// </summary>
            uLL_0 = 401,
            uLL_1 = 402,
            uLL_2 = 403,
            uLL_3 = 404,
            uLN_0 = 405,
            uLN_1 = 406,
            uLN_2 = 407,
            uLN_3 = 408,
            uTHD_0 = 409,
            uTHD_1 = 410,
            uTHD_2 = 411,
            uTHD_3 = 412,
            iTHD_0 = 413,
            iTHD_1 = 414,
            iTHD_2 = 415,
            iTHD_3 = 416,
            pst_0 = 417,
            pst_1 = 418,
            pst_2 = 419,
            pst_3 = 420,
            plt_0 = 421,
            plt_1 = 422,
            plt_2 = 423,
            plt_3 = 424,
            pwr_0 = 425,
            pwr_1 = 426,
            pwr_2 = 427,
            pwr_3 = 428,
            pwr_4 = 429,
            pwrfh_0 = 430,
            pwrfh_1 = 431,
            pwrfh_2 = 432,
            pwrfh_3 = 433,
            pwrfh_4 = 434,
            var_0 = 435,
            var_1 = 436,
            var_2 = 437,
            var_3 = 438,
            var_4 = 439,
            varfh_0 = 440,
            varfh_1 = 441,
            varfh_2 = 442,
            varfh_3 = 443,
            varfh_4 = 444,
            iL_0 = 445,
            iL_1 = 446,
            iL_2 = 447,
            iL_3 = 448,
            iL_4 = 449,
            D_0 = 450,
            D_1 = 451,
            D_2 = 452,
            D_3 = 453,
            D_4 = 454,
            S_0 = 455,
            S_1 = 456,
            S_2 = 457,
            S_3 = 458,
            S_4 = 459,
            PF_0 = 460,
            PF_1 = 461,
            PF_2 = 462,
            PF_3 = 463,
            PF_4 = 464,
            CosFi_0 = 465,
            CosFi_1 = 466,
            CosFi_2 = 467,
            CosFi_3 = 468,
            CosFi_4 = 469,
            frekvence = 470,
            Analog = 471,

            /// <summary>
            /// Takes its value from the constant Start_NOVAR (501) declared later in the outer
            /// class. Changing that constant moves this member too, while NOVAR_u50C keeps its
            /// literal 502.
            /// </summary>
            NOVAR_uC = Start_NOVAR,
            NOVAR_u50C = 502,
            NOVAR_iC = 503,
            NOVAR_i50C = 504,
            NOVAR_iRC = 505,
            NOVAR_iIC = 506,
            NOVAR_fiC = 507,
            NOVAR_ThdIC = 508,
            NOVAR_ThdUC = 509,
            NOVAR_frC = 510,
            NOVAR_chlC = 511,
            NOVAR_deltaIC = 512,
            NOVAR_TC = 513,
            NOVAR_Pfh3PC = 514,
            NOVAR_Qfh3PC = 515,
            NOVAR_Sfh3PC = 516,
            NOVAR_S3PC = 517,
            NOVAR_Input = 518,
            NOVAR_Phase1 = 519,
            NOVAR_Phase2 = 520,
            NOVAR_Phase3 = 521,
            NOVAR_CosFi = 522,
            NOVAR_relayState1 = 523,
            NOVAR_relayState2 = 524,
            NOVAR_relayState3 = 525,
            NOVAR_relayState4 = 526,
            NOVAR_relayState5 = 527,
            NOVAR_relayState6 = 528,
            NOVAR_relayState7 = 529,
            NOVAR_relayState8 = 530,
            NOVAR_relayState9 = 531,
            NOVAR_relayState10 = 532,
            NOVAR_relayState11 = 533,
            NOVAR_relayState12 = 534,
            NOVAR_relayState13 = 535,
            NOVAR_relayState14 = 536,
            NOVAR_HarmI3 = 537,
            NOVAR_HarmI5 = 538,
            NOVAR_HarmI7 = 539,
            NOVAR_HarmI9 = 540,
            NOVAR_HarmI11 = 541,
            NOVAR_HarmI13 = 542,
            NOVAR_HarmI15 = 543,
            NOVAR_HarmI17 = 544,
            NOVAR_HarmI19 = 545,
            NOVAR_HarmU3 = 546,
            NOVAR_HarmU5 = 547,
            NOVAR_HarmU7 = 548,
            NOVAR_HarmU9 = 549,
            NOVAR_HarmU11 = 550,
            NOVAR_HarmU13 = 551,
            NOVAR_HarmU15 = 552,
            NOVAR_HarmU17 = 553,
            NOVAR_HarmU19 = 554,
            NOVAR_NovarPhase = 555,
            /// <summary>
            /// Bound to End_NOVAR (556), so the NOVAR range check in AlarmTypeToString and this
            /// member's value always end together.
            /// </summary>
            NOVAR_Unom = End_NOVAR,
            
            /// <summary>
            /// Lies outside every range tested in this class, so each helper returns false for it,
            /// and AlarmTypeToString returns the text "Invalid".
            /// </summary>
            Invalid = 999,
        };


        /// <summary>
        /// Says when an alarm fires. Only Every and First have translated labels; the other two are
        /// returned by name from TriggerAtToString.
        /// </summary>
        public enum TriggerAt
        {
            /// <summary>
            /// Zero is the default for any TriggerAt field or variable that was never assigned.
            /// </summary>
            NotSet = 0,
            Every= 1,
            First = 2,
            /// <summary>
            /// Returned by StringToTriggerAt for any text that matches neither translated label.
            /// </summary>
            Invalid = 99,
        };

        /// <summary>
        /// Both bounds are inclusive, so the NOVAR range is 501 to 556, which is 56 codes.
        /// </summary>
        public const int Start_NOVAR = 501;
        public const int End_NOVAR = 556;
        /// <summary>
        /// Inclusive SMP bounds: 401 to 471, 71 codes. The loops use &lt;= and the checks use &gt;=
        /// and &lt;=, so End_SMP itself is a valid code.
        /// </summary>
        public const int Start_SMP = 401;
        public const int End_SMP = 471;
        /// <summary>
        /// Inclusive SMLMN bounds: 301 to 340, 40 codes, all of which GetAvailableTypes returns for
        /// an SMM/SML/SMN device.
        /// </summary>
        public const int Start_SMLMN = 301;
        public const int End_SMLMN = 340;

        /// <summary>
        /// Bundles a code with its display alias and a quantity string, so one object can be bound
        /// to a list where the alias is what shows.
        /// </summary>
        public class AlarmTypeAndString
        {
            /// <summary>
            /// The property has the same name as the enum type, so inside this class "AlarmTypes"
            /// refers to this property where a value is expected.
            /// </summary>
            public AlarmTypes AlarmTypes { get; set; }
            public String AlarmTypesAlias { get; set; }
            /// <summary>
            /// Stored exactly as given to the constructor; nothing in this class reads or checks
            /// it.
            /// </summary>
            public string quantity { get; set; }

            /// <summary>
            /// Copies the three arguments with no checks, so null strings are kept as null.
            /// </summary>
            public AlarmTypeAndString(AlarmTypes at, String ata, string q)
            {
                AlarmTypes = at;
                AlarmTypesAlias = ata;
                quantity = q;
            }
            /// <summary>
            /// Leaves AlarmTypes at 0, which is not a named member, and both strings null. ToString
            /// then returns null until AlarmTypesAlias is set.
            /// </summary>
            public AlarmTypeAndString()
            {

            }

            /// <summary>
            /// Returns the alias, not the enum name, so controls that show an object's ToString
            /// display the friendly label.
            /// </summary>
            public override string ToString()
            {
                return AlarmTypesAlias;
            }
        }

        /// <summary>
        /// Returns a new list each call, empty when ident is null. The order is digital codes
        /// first, then analog ones. When onlyanalog is true, the digital 2xx codes are left out.
        /// NRC devices have nothing else to offer, so they get an empty list. SMM/SML/SMN devices
        /// ignore the flag because their codes are all analog.
        /// </summary>
        public static List<AlarmTypes> GetAvailableTypes(QUADETOR.Structures.SMP.SmpIdentify ident, bool onlyanalog)
        {
            List<AlarmTypes> result = new List<AlarmTypes>();
            // Only ident itself is checked for null; its Identifycation member is used directly
            // below.
            if (ident != null)
            {
                // These counts decide how many NRC output and input codes are listed. The other
                // device branches do not use them.
                int outputs = ident.Identifycation.GetMaxOutputs();
                int inputs = ident.Identifycation.GetMaxInput();

                // The branches are exclusive and are tested in a fixed order: NRC, then SMP, then
                // SMM/SML/SMN. A device type that matches none of them gets an empty list.
                if (ident.Identifycation.isDeviceType(QUADETOR.Lib.EDeviceType.DT1_NRC))
                {
                    if (!onlyanalog)
                    {

                        // 0xC8 is 200, so this caps outputs at 16, one per b0..b15 member. For
                        // example, outputs = 20 gives 220 > 216, so it becomes 16, while outputs =
                        // 5 gives 205 and stays 5.
                        if (outputs + 0xC8 > 0xD8)
                        {
                            outputs = 0x10;
                        }
                        // 0xD8 is 216, so this caps inputs at 16, one per in0..in15 member. For
                        // example, inputs = 18 gives 234 > 232, so it becomes 16.
                        if (inputs + 0xD8 > 0xE8)
                        {
                            inputs = 0x10;
                        }
                        // Starts at 0xC9 (201, b0) and adds one code per output. For example,
                        // outputs = 4 adds b0 to b3 (201..204). Zero or a negative count adds
                        // nothing.
                        for (int i = 0xC9; i < (0xC9 + outputs); i++)
                        {
                            result.Add((AlarmTypes)i);
                        }
                        // Starts at 0xD9 (217, in0). For example, inputs = 8 adds in0 to in7
                        // (217..224) after the output codes.
                        for (int i = 0xD9; i < (0xD9 + inputs); i++)
                        {
                            result.Add((AlarmTypes)i);
                        }
                    }
                }
                else if (ident.Identifycation.isDeviceType(QUADETOR.Lib.EDeviceType.DT1_SMP))
                {
                    // SMP devices list a fixed digital set that does not depend on their output
                    // and input counts: b0 to b3 and b15, five codes.
                    if (!onlyanalog)
                    {
                        result.Add(AlarmTypes.b0);
                        result.Add(AlarmTypes.b1);
                        result.Add(AlarmTypes.b2);
                        result.Add(AlarmTypes.b3);
                        // b15 (216) is the only code above b3 in the SMP set; AlarmTypeToString
                        // shows it as "Input".
                        result.Add(AlarmTypes.b15);

                    }
                    // Adds every SMP code from 401 through 471 inclusive except the one skipped
                    // below. That gives 70 analog codes, or 75 in total when digital codes are
                    // included.
                    for (int i = Start_SMP; i <= End_SMP; ++i)
                    {
                        // 404 is uLL_3, so this list leaves it out. IsAvailableForDev's SMP range
                        // check still accepts 404.
                        if (i != 404)
                            result.Add((AlarmTypes)i);
                    }
                }
                else if (ident.Identifycation.isDeviceType(QUADETOR.Lib.EDeviceType.DT1_SMM_SML_SMN))
                {
                    // Adds all 40 codes from 301 to 340 whatever onlyanalog says.
                    for (int i = Start_SMLMN; i <= End_SMLMN; ++i)
                    {
                        result.Add((AlarmTypes)i);
                    }
                }

            }
            // Callers get an empty list for a null ident, for an unknown device type, and for an
            // NRC device when onlyanalog is true.
            return result;
        }



        /// <summary>
        /// Every and First return the cached translated strings. Any other value, including NotSet,
        /// Invalid or an undefined number, falls back to the enum's own ToString, for example
        /// "NotSet".
        /// </summary>
        public static string TriggerAtToString(TriggerAt etype)
        {
            switch (etype)
            {
                case TriggerAt.Every:
                    return Every;
                case TriggerAt.First:
                    return First;
                default:
                    // For an undefined value such as (TriggerAt)5, Enum.ToString returns the
                    // number as text, "5".
                    return etype.ToString();
            }


        }
        /// <summary>
        /// Compares with ordinal, case-sensitive string equality against the cached labels. Any
        /// other input, null included, yields Invalid. So TriggerAtToString(NotSet) gives "NotSet",
        /// which comes back as Invalid, not as NotSet.
        /// </summary>
        public static TriggerAt StringToTriggerAt(string stype)
        {
            // Tested before First, so Every wins if the two translated strings were ever the same.
            if (stype == Every)
            {
                return TriggerAt.Every;
            }
            if (stype == First)
            {
                return TriggerAt.First;
            }
            return TriggerAt.Invalid;
        }

        /// <summary>
        /// Answers true only when the code's integer falls inside the range assigned to the device
        /// family. A null ident, an unmatched device type, or a code outside the range all give
        /// false. The family branches are exclusive and are tested in the order NRC, SMP,
        /// SMM/SML/SMN, so a device that matches more than one is judged by the first.
        /// </summary>
        public static bool IsAvailableForDev(QUADETOR.Structures.SMP.SmpIdentify ident, AlarmTypes etype)
        {
            if (ident != null)
            {

                // Unlike GetAvailableTypes, this NRC check ignores the device's actual output and
                // input counts. It accepts all of 0xC9..0xE8 (201..232), so b10 passes even on a
                // device with four outputs.
                if (ident.Identifycation.isDeviceType(QUADETOR.Lib.EDeviceType.DT1_NRC))
                {
                    // For example, in3 (220) passes and Power3p (102) fails.
                    if ((int)etype >= 0xC9 && (int)etype <= 0xE8)
                        return true;
                }
                else if (ident.Identifycation.isDeviceType(QUADETOR.Lib.EDeviceType.DT1_SMP))
                {
                    // Mirrors the fixed SMP digital set from GetAvailableTypes: 201..204 (b0..b3)
                    // and 216 (b15). For example, b4 (205) falls through to the analog range test
                    // and fails there.
                    if (((int)etype >= 201 && (int)etype <= 204)
                        || ((int)etype == 216)
                        )
                        return true;
                    // Includes 404, so uLL_3 counts as available here even though
                    // GetAvailableTypes leaves it out.
                    if ((int)etype >= Start_SMP && (int)etype <= End_SMP)
                        return true;
                }
                else if (ident.Identifycation.isDeviceType(QUADETOR.Lib.EDeviceType.DT1_SMM_SML_SMN))
                {
                    // Same inclusive 301..340 range that GetAvailableTypes lists for these
                    // devices.
                    if ((int)etype >= Start_SMLMN && (int)etype <= End_SMLMN)
                        return true;
                }



            }
            // Also reached when a device branch matched but the code was out of its range, because
            // each failed range test falls through to this line.
            return false;
        }

        /// <summary>
        /// Repeats the SMP test of IsAvailableForDev without any device check, so it classifies by
        /// the number alone. b0 (201) and frekvence (470) give true, b4 (205) gives false.
        /// </summary>
        public static bool isSMP(AlarmTypes etype)
        {
            if (((int)etype >= 201 && (int)etype <= 204)
                || ((int)etype == 216)
                )
                return true;
            // Inclusive bounds, so Analog (471, End_SMP) counts as SMP.
            if ((int)etype >= Start_SMP && (int)etype <= End_SMP)
                return true;
            return false;
        }
        /// <summary>
        /// True for 301..340 inclusive. For example, SMLMN_temperaturec (340) gives true and uLL_0
        /// (401) gives false.
        /// </summary>
        public static bool isSMLMN(AlarmTypes etype)
        {
            if ((int)etype >= Start_SMLMN && (int)etype <= End_SMLMN)
                return true;
            return false;
        }
        /// <summary>
        /// True for the whole 2xx output and input block, 0xC9..0xE8 (201..232), which is the same
        /// span IsAvailableForDev accepts for NRC devices.
        /// </summary>
        public static bool isNRC(AlarmTypes etype)
        {
            if ((int)etype >= 0xC9 && (int)etype <= 0xE8)
                return true;
            return false;
        }

        public static bool isNOVAR(AlarmTypes etype)
        {
            return false;
        }

        /// <summary>
        /// Returns a display label for the type and passes its unit out through unit, which is
        /// set to "" before anything else, so the caller never gets back its own earlier value. If
        /// ident is null, or the type is not available for the device, the label falls back to the
        /// enum member name, such as "pwr_2", and the unit stays empty.
        /// </summary>
        public static string AlarmTypeToString(QUADETOR.Structures.SMP.SmpIdentify ident, AlarmTypes etype, ref string unit)
        {
            // The member name is the fallback label. Each path below that finds no label leaves it
            // in place, so callers get text such as "D_3" rather than an empty string.
            string result = etype.ToString();
            unit = "";
            if (ident != null)
            {

                // Checked before any mapping, so a code that the device family does not accept is
                // returned by name with no unit, even if a case below would match it.
                if (IsAvailableForDev(ident, etype))
                {
                    // Tested in the same order as in IsAvailableForDev. Since that check passed, a
                    // device reaching this branch holds a code in 201..232, so only b and in names
                    // come through.
                    if (ident.Identifycation.isDeviceType(QUADETOR.Lib.EDeviceType.DT1_NRC))
                    {
                        // The label is built from the enum name, not the number, so it depends on
                        // the b and in member names staying as they are.
                        String num = etype.ToString();
                        // No accepted "in" name contains "b", so the two tests cannot both match.
                        // For example, "b7" becomes "7", which parses, and the label is "Output
                        // 8".
                        if (num.Contains("b"))
                        {
                            num = num.Replace("b", "");
                            int ib;
                            if (int.TryParse(num, out ib))
                            {
                                // Adds one so labels count from 1. b0 is shown as "Output 1" and
                                // b15 as "Output 16".
                                result = string.Format("Output {0}", ib + 1);
                            }
                        }
                        else if (num.Contains("in"))
                        {
                            // For example, "in12" leaves "12", and the label is "Input 13". If
                            // parsing failed, the enum name would remain.
                            num = num.Replace("in", "");
                            int ib;
                            if (int.TryParse(num, out ib))
                            {
                                // No unit is set for NRC labels, so unit stays the empty string
                                // set at entry.
                                result = string.Format("Input {0}", ib + 1);
                            }
                        }
                    }
                    else if (ident.Identifycation.isDeviceType(QUADETOR.Lib.EDeviceType.DT1_SMP))
                    {
                        // The same digital set that SMP devices accept: 201..204 and 216. These
                        // five codes get fixed labels that do not follow the b-number pattern used
                        // for NRC devices.
                        if (((int)etype > 200 && (int)etype < 205) || ((int)etype == 216))
                        {
                            switch(etype)
                            {

                                case AlarmTypes.b0:
                                    // On SMP, b0 and b1 are LEDs and b2 and b3 are outputs, so b2
                                    // is labelled "Output 1", not "Output 3" as the NRC scheme
                                    // would give.
                                    result = "LED 1";; break;
                                case AlarmTypes.b1:
                                    result = "LED 2";; break;
                                case AlarmTypes.b2:
                                    result = "Output 1"; break;
                                case AlarmTypes.b3:
                                    result = "Output 2"; break;
                                case AlarmTypes.b15:
                                    // b15 is the single SMP input, so its label has no number.
                                    result = "Input"; break;
                                default:
                                    break;

                            }
                        }
                        else  if (((int)etype >= Start_SMP) && ((int)etype <= End_SMP))
                        {
                            // An empty unit for Pst, Plt, PF, cos φ and Analog means the
                            // quantity has no unit. It does not mean the case failed.
                            switch (etype)
                            {
                                // Line-to-line voltages in volts. The labels give the phase pair,
                                // for example uLL_0 is "U12".
                                case AlarmTypes.uLL_0:
                                    result = "U12";
                                    unit = "V";
                                    break;
                                case AlarmTypes.uLL_1:
                                    result = "U23";
                                    unit = "V";
                                    break;
                                case AlarmTypes.uLL_2:
                                    result = "U31";
                                    unit = "V";
                                    break;
                                case AlarmTypes.uLL_3:
                                    result = "U23";
                                    unit = "V";
                                    break;
                                // Phase voltages U1 to U3 and UN, in volts.
                                case AlarmTypes.uLN_0:
                                    result = "U1";
                                    unit = "V";
                                    break;
                                case AlarmTypes.uLN_1:
                                    result = "U2";
                                    unit = "V";
                                    break;
                                case AlarmTypes.uLN_2:
                                    result = "U3";
                                    unit = "V";
                                    break;
                                case AlarmTypes.uLN_3:
                                    result = "UN";
                                    unit = "V";
                                    break;
                                // Voltage THD per phase and neutral, in percent. The iTHD cases
                                // below follow the same pattern for current.
                                case AlarmTypes.uTHD_0:
                                    result = "THDU1";
                                    unit = "%";
                                    break;
                                case AlarmTypes.uTHD_1:
                                    result = "THDU2";
                                    unit = "%";
                                    break;
                                case AlarmTypes.uTHD_2:
                                    result = "THDU3";
                                    unit = "%";
                                    break;
                                case AlarmTypes.uTHD_3:
                                    result = "THDUN";
                                    unit = "%";
                                    break;
                                case AlarmTypes.iTHD_0:
                                    result = "THDI1";
                                    unit = "%";
                                    break;
                                case AlarmTypes.iTHD_1:
                                    result = "THDI2";
                                    unit = "%";
                                    break;
                                case AlarmTypes.iTHD_2:
                                    result = "THDI3";
                                    unit = "%";
                                    break;
                                case AlarmTypes.iTHD_3:
                                    result = "THDIN";
                                    unit = "%";
                                    break;
                                // Pst and Plt get labels with no unit; the existing comment above
                                // explains what an empty unit means.
                                case AlarmTypes.pst_0:
                                    result = "Pst1";
                                    unit = "";
                                    break;
                                case AlarmTypes.pst_1:
                                    result = "Pst2";
                                    unit = "";
                                    break;
                                case AlarmTypes.pst_2:
                                    result = "Pst3";
                                    unit = "";
                                    break;
                                case AlarmTypes.pst_3:
                                    result = "PstN";
                                    unit = "";
                                    break;
                                case AlarmTypes.plt_0:
                                    result = "Plt1";
                                    unit = "";
                                    break;
                                case AlarmTypes.plt_1:
                                    result = "Plt2";
                                    unit = "";
                                    break;
                                case AlarmTypes.plt_2:
                                    result = "Plt3";
                                    unit = "";
                                    break;
                                case AlarmTypes.plt_3:
                                    result = "PltN";
                                    unit = "";
                                    break;
                                // Active power per phase, neutral, and as a three-phase total in
                                // the fifth member. pwr_4 shows as "3P", in watts.
                                case AlarmTypes.pwr_0:
                                    result = "P1";
                                    unit = "W";
                                    break;
                                case AlarmTypes.pwr_1:
                                    result = "P2";
                                    unit = "W";
                                    break;
                                case AlarmTypes.pwr_2:
                                    result = "P3";
                                    unit = "W";
                                    break;
                                case AlarmTypes.pwr_3:
                                    result = "PN";
                                    unit = "W";
                                    break;
                                case AlarmTypes.pwr_4:
                                    result = "3P";
                                    unit = "W";
                                    break;
                                // The "fh" group adds the suffix " 1.h" to the matching pwr label,
                                // for example pwrfh_2 gives "P3 1.h", and keeps watts.
                                case AlarmTypes.pwrfh_0:
                                    result = "P1 1.h";
                                    unit = "W";
                                    break;
                                case AlarmTypes.pwrfh_1:
                                    result = "P2 1.h";
                                    unit = "W";
                                    break;
                                case AlarmTypes.pwrfh_2:
                                    result = "P3 1.h";
                                    unit = "W";
                                    break;
                                case AlarmTypes.pwrfh_3:
                                    result = "PN 1.h";
                                    unit = "W";
                                    break;
                                case AlarmTypes.pwrfh_4:
                                    result = "3P 1.h";
                                    unit = "W";
                                    break;
                                // Reactive power uses the unit "VAr". The varfh group below adds "
                                // 1.h" in the same way as pwrfh.
                                case AlarmTypes.var_0:
                                    result = "Q1";
                                    unit = "VAr";
                                    break;
                                case AlarmTypes.var_1:
                                    result = "Q2";
                                    unit = "VAr";
                                    break;
                                case AlarmTypes.var_2:
                                    result = "Q3";
                                    unit = "VAr";
                                    break;
                                case AlarmTypes.var_3:
                                    result = "QN";
                                    unit = "VAr";
                                    break;
                                case AlarmTypes.var_4:
                                    result = "3Q";
                                    unit = "VAr";
                                    break;
                                case AlarmTypes.varfh_0:
                                    result = "Q1 1.h";
                                    unit = "VAr";
                                    break;
                                case AlarmTypes.varfh_1:
                                    result = "Q2 1.h";
                                    unit = "VAr";
                                    break;
                                case AlarmTypes.varfh_2:
                                    result = "Q3 1.h";
                                    unit = "VAr";
                                    break;
                                case AlarmTypes.varfh_3:
                                    result = "QN 1.h";
                                    unit = "VAr";
                                    break;
                                case AlarmTypes.varfh_4:
                                    result = "3Q 1.h";
                                    unit = "VAr";
                                    break;
                                // Currents in amperes. The fifth member, iL_4, is shown as "3IL".
                                case AlarmTypes.iL_0:
                                    result = "I1";
                                    unit = "A";
                                    break;
                                case AlarmTypes.iL_1:
                                    result = "I2";
                                    unit = "A";
                                    break;
                                case AlarmTypes.iL_2:
                                    result = "I3";
                                    unit = "A";
                                    break;
                                case AlarmTypes.iL_3:
                                    result = "IN";
                                    unit = "A";
                                    break;
                                // Ends the current group. D and S follow with the same five-member
                                // layout, both in VA.
                                case AlarmTypes.iL_4:
                                    result = "3IL";
                                    unit = "A";
                                    break;
                                // D_0 to D_4 are shown in VA, the same unit as the S group.
                                case AlarmTypes.D_0:
                                    result = "D1";
                                    unit = "VA";
                                    break;
                                case AlarmTypes.D_1:
                                    result = "D2";
                                    unit = "VA";
                                    break;
                                case AlarmTypes.D_2:
                                    result = "D3";
                                    unit = "VA";
                                    break;
                                case AlarmTypes.D_3:
                                    result = "DN";
                                    unit = "VA";
                                    break;
                                case AlarmTypes.D_4:
                                    result = "3D";
                                    unit = "VA";
                                    break;
                                // Apparent power per phase, neutral and three-phase total, in VA.
                                case AlarmTypes.S_0:
                                    result = "S1";
                                    unit = "VA";
                                    break;
                                case AlarmTypes.S_1:
                                    result = "S2";
                                    unit = "VA";
                                    break;
                                case AlarmTypes.S_2:
                                    result = "S3";
                                    unit = "VA";
                                    break;
                                case AlarmTypes.S_3:
                                    result = "SN";
                                    unit = "VA";
                                    break;
                                case AlarmTypes.S_4:
                                    result = "3S";
                                    unit = "VA";
                                    break;
                                // Power factor has no unit, so these cases set unit to "" again,
                                // which keeps the value it already had.
                                case AlarmTypes.PF_0:
                                    result = "PF1";
                                    unit = "";
                                    break;
                                case AlarmTypes.PF_1:
                                    result = "PF2";
                                    unit = "";
                                    break;
                                case AlarmTypes.PF_2:
                                    result = "PF3";
                                    unit = "";
                                    break;
                                case AlarmTypes.PF_3:
                                    result = "PFN";
                                    unit = "";
                                    break;
                                case AlarmTypes.PF_4:
                                    result = "3PF";
                                    unit = "";
                                    break;

                                // (char)0x3C6 is the Greek small letter phi, so the label reads
                                // "cos φ1". The SMLMN and NOVAR branches write the letter directly
                                // in the string.
                                case AlarmTypes.CosFi_0:
                                    result = "cos " + (char)0x3C6 + "1";
                                    unit = "";
                                    break;
                                case AlarmTypes.CosFi_1:
                                    result = "cos " + (char)0x3C6 + "2";
                                    unit = "";
                                    break;
                                case AlarmTypes.CosFi_2:
                                    result = "cos " + (char)0x3C6 + "3";
                                    unit = "";
                                    break;
                                case AlarmTypes.CosFi_3:
                                    result = "cos " + (char)0x3C6 + "N";
                                    unit = "";
                                    break;
                                case AlarmTypes.CosFi_4:
                                    // The three-phase total puts the "3" in front, "3cos φ",
                                    // instead of after the symbol as in the per-phase labels.
                                    result = "3cos " + (char)0x3C6;
                                    unit = "";
                                    break;
                                case AlarmTypes.Analog:
                                    result = "Analog";
                                    unit = "";
                                    break;
                                // Frequency is labelled "f" in hertz, the same label the SMLMN and
                                // NOVAR branches use.
                                case AlarmTypes.frekvence:
                                    result = "f";
                                    unit = "Hz";
                                    break;
                                // No SMP analog code reaches this default at present, because
                                // every member from 401 to 471 has its own case.
                                default:
                                    break;



                            }
                        }

                    }
                    else if (ident.Identifycation.isDeviceType(QUADETOR.Lib.EDeviceType.DT1_SMM_SML_SMN))
                    {
                        // This repeats the range check IsAvailableForDev already made for this
                        // device family, so every code reaching the switch is in 301..340.
                        if (((int)etype >= Start_SMLMN) && ((int)etype <= End_SMLMN))
                        {
                            switch (etype)
                            {
                                // SMLMN codes reuse many SMP labels, such as "U1", "P1" and
                                // "THDI1". The label alone does not say which family a code
                                // belongs to.
                                case AlarmTypes.SMLMN_uLN1C:
                                    result = "U1";
                                    unit = "V";
                                    break;
                                case AlarmTypes.SMLMN_uLN2C:
                                    result = "U2";
                                    unit = "V";
                                    break;
                                case AlarmTypes.SMLMN_uLN3C:
                                    result = "U3";
                                    unit = "V";
                                    break;
                                // Line-to-line voltages for these devices, in volts.
                                case AlarmTypes.SMLMN_uLL1C:
                                    result = "U12";
                                    unit = "V";
                                    break;
                                case AlarmTypes.SMLMN_uLL2C:
                                    result = "U13";
                                    unit = "V";
                                    break;
                                case AlarmTypes.SMLMN_uLL3C:
                                    result = "U23";
                                    unit = "V";
                                    break;
                                case AlarmTypes.SMLMN_uTHD1C:
                                    result = "THDU1";
                                    unit = "%";
                                    break;
                                case AlarmTypes.SMLMN_uTHD2C:
                                    result = "THDU2";
                                    unit = "%";
                                    break;
                                case AlarmTypes.SMLMN_uTHD3C:
                                    result = "THDU3";
                                    unit = "%";
                                    break;
                                case AlarmTypes.SMLMN_iTHD1C:
                                    result = "THDI1";
                                    unit = "%";
                                    break;
                                case AlarmTypes.SMLMN_iTHD2C:
                                    result = "THDI2";
                                    unit = "%";
                                    break;
                                case AlarmTypes.SMLMN_iTHD3C:
                                    result = "THDI3";
                                    unit = "%";
                                    break;
                                // The uTHDA codes are voltage THD between phase pairs, labelled by
                                // pair in percent.
                                case AlarmTypes.SMLMN_uTHDA1C:
                                    result = "THDU12";
                                    unit = "%";
                                    break;
                                case AlarmTypes.SMLMN_uTHDA2C:
                                    result = "THDU23";
                                    unit = "%";
                                    break;
                                case AlarmTypes.SMLMN_uTHDA3C:
                                    result = "THDU31";
                                    unit = "%";
                                    break;
                                case AlarmTypes.SMLMN_i1C:
                                    result = "I1";
                                    unit = "A";
                                    break;
                                case AlarmTypes.SMLMN_i2C:
                                    result = "I2";
                                    unit = "A";
                                    break;
                                case AlarmTypes.SMLMN_i3C:
                                    result = "I3";
                                    unit = "A";
                                    break;
                                // The fourth current is labelled "I4", unlike SMP, which uses "IN"
                                // for the neutral current.
                                case AlarmTypes.SMLMN_i4C:
                                    result = "I4";
                                    unit = "A";
                                    break;
                                case AlarmTypes.SMLMN_p1C:
                                    result = "P1";
                                    unit = "W";
                                    break;
                                case AlarmTypes.SMLMN_p2C:
                                    result = "P2";
                                    unit = "W";
                                    break;
                                case AlarmTypes.SMLMN_p3C:
                                    result = "P3";
                                    unit = "W";
                                    break;
                                case AlarmTypes.SMLMN_p3PC:
                                    result = "3P";
                                    unit = "W";
                                    break;

                                case AlarmTypes.SMLMN_PF1C:
                                    result = "PF1";
                                    unit = "";
                                    break;
                                case AlarmTypes.SMLMN_PF2C:
                                    result = "PF2";
                                    unit = "";
                                    break;
                                case AlarmTypes.SMLMN_PF3C:
                                    result = "PF3";
                                    unit = "";
                                    break;
                                case AlarmTypes.SMLMN_PF3PC:
                                    result = "3PF";
                                    unit = "";
                                    break;

                                case AlarmTypes.SMLMN_S1C:
                                    result = "S1";
                                    unit = "VA";
                                    break;
                                case AlarmTypes.SMLMN_S2C:
                                    result = "S2";
                                    unit = "VA";
                                    break;
                                case AlarmTypes.SMLMN_S3C:
                                    result = "S3";
                                    unit = "VA";
                                    break;
                                case AlarmTypes.SMLMN_S3PC:
                                    result = "3S";
                                    unit = "VA";
                                    break;

                                case AlarmTypes.SMLMN_var1C:
                                    result = "Q1";
                                    unit = "VAr";
                                    break;
                                case AlarmTypes.SMLMN_var2C:
                                    result = "Q2";
                                    unit = "VAr";
                                    break;
                                case AlarmTypes.SMLMN_var3C:
                                    result = "Q3";
                                    unit = "VAr";
                                    break;
                                case AlarmTypes.SMLMN_var3PC:
                                    result = "3Q";
                                    unit = "VAr";
                                    break;
                                // Phase angles, in degrees, with φ written directly in the label.
                                case AlarmTypes.SMLMN_fi1C:
                                    result = "φ1";
                                    unit = "°";
                                    break;
                                case AlarmTypes.SMLMN_fi2C:
                                    result = "φ2";
                                    unit = "°";
                                    break;
                                case AlarmTypes.SMLMN_fi3C:
                                    result = "φ3";
                                    unit = "°";
                                    break;
                                case AlarmTypes.SMLMN_frequencyc:
                                    result = "f";
                                    unit = "Hz";
                                    break;
                                // Temperature, in degrees Celsius.
                                case AlarmTypes.SMLMN_temperaturec:
                                    result = "T";
                                    unit = "°C";
                                    break;
                                // Every member from 301 to 340 has its own case, so this default
                                // leaves the enum name only for values outside that set.
                                default:
                                    break;



                            }
                        }

                    }

                    else if (ident.Identifycation.isDeviceType(QUADETOR.Lib.EDeviceType.DT1_NOVAR))
                    {
                        // Inclusive NOVAR range 501..556, which follows the enum bounds because
                        // the first and last members are set from these same constants.
                        if (((int)etype >= Start_NOVAR) && ((int)etype <= End_NOVAR))
                        {
                            // NOVAR cases are not in numeric order, and unlike the other switches
                            // this one has no default. A code in range with no case keeps its enum
                            // name.
                            switch (etype)
                            {
                                // The input and phase codes have no unit; they are named states
                                // rather than measured quantities.
                                case AlarmTypes.NOVAR_Input:
                                    result = "Input";
                                    unit = "";
                                    break;
                                case AlarmTypes.NOVAR_Phase1:
                                    result = "Phase 1";
                                    unit = "";
                                    break;
                                case AlarmTypes.NOVAR_Phase2:
                                    result = "Phase 2";
                                    unit = "";
                                    break;
                                case AlarmTypes.NOVAR_Phase3:
                                    result = "Phase 3";
                                    unit = "";
                                    break;
                                // "U" and "U50" are in volts, and the current codes below use
                                // amperes with "I" labels.
                                case AlarmTypes.NOVAR_uC:
                                    result = "U";
                                    unit = "V";
                                    break;
                                case AlarmTypes.NOVAR_u50C:
                                    result = "U50";
                                    unit = "V";
                                    break;
                               case  AlarmTypes.NOVAR_iC:
                                    result="I";
                                    unit="A"; break;
                               case  AlarmTypes.NOVAR_i50C:
                                    result="I50";
                                    unit="A"; break;
                              case   AlarmTypes.NOVAR_iRC:
                                    result="Ir";
                                    unit="A"; break;
                              case   AlarmTypes.NOVAR_iIC:
                                   result="Ii";
                                   unit="A"; break;
                              case   AlarmTypes.NOVAR_fiC:
                                   result="φI";
                                   unit="°";
                                   break;
                              case   AlarmTypes.NOVAR_ThdIC:
                                   result="ThdI";
                                   unit="%";
                                   break;
                              case   AlarmTypes.NOVAR_ThdUC:
                                   result="ThdU";
                                   unit="%"; break;
                              case   AlarmTypes.NOVAR_frC:
                                   result="f";
                                   unit="Hz"; break;
                              case   AlarmTypes.NOVAR_chlC:
                                   result="CHL";
                                   unit="%"; break;
                              case   AlarmTypes.NOVAR_deltaIC:
                                   result="deltaI";
                                   unit="A"; break;
                              case   AlarmTypes.NOVAR_TC:
                                   result="T";
                                   unit="°C"; break;
                              case   AlarmTypes.NOVAR_Pfh3PC:
                                   result="3Pfh";
                                   unit="W"; break;
                              case   AlarmTypes.NOVAR_Qfh3PC:
                                   result="3Qfh";
                                   unit="VAr"; break;
                              case   AlarmTypes.NOVAR_Sfh3PC:
                                   result="3Sfh";
                                   unit="VA"; break;
                              case   AlarmTypes.NOVAR_S3PC:
                                   result="3S";
                                   unit="VA"; break;
                              // NOVAR_CosFi (522) is the last code before the relay block.
                              // IsDigital starts above it, at 523, so this one counts as analog.
                              case   AlarmTypes.NOVAR_CosFi:
                                   result="3Cos φ";
                                   unit=""; break;
                              // The relay codes 523..536 have no unit. The same span is what
                              // IsDigital treats as digital in the 5xx block.
                              case   AlarmTypes.NOVAR_relayState1:
                                   result="Relay 1";
                                   unit="";
                                   break;
                              case   AlarmTypes.NOVAR_relayState2:
                                   result="Relay 2";
                                   unit="";
                                   break;
                              case   AlarmTypes.NOVAR_relayState3:
                                   result="Relay 3";
                                   unit="";
                                   break;
                              case   AlarmTypes.NOVAR_relayState4:
                                   result="Relay 4";
                                   unit="";
                                   break;
                              case   AlarmTypes.NOVAR_relayState5:
                                   result="Relay 5";
                                   unit="";
                                   break;
                              case   AlarmTypes.NOVAR_relayState6:
                                   result="Relay 6";
                                   unit="";
                                   break;
                              case   AlarmTypes.NOVAR_relayState7:
                                   result="Relay 7";
                                   unit="";
                                   break;
                              case   AlarmTypes.NOVAR_relayState8:
                                   result="Relay 8";
                                   unit="";
                                   break;
                              case   AlarmTypes.NOVAR_relayState9:
                                   result="Relay 9";
                                   unit="";
                                   break;
                              case   AlarmTypes.NOVAR_relayState10:
                                   result="Relay 10";
                                   unit="";
                                   break;
                              case   AlarmTypes.NOVAR_relayState11:
                                   result="Relay 11";
                                   unit="";
                                   break;
                              case   AlarmTypes.NOVAR_relayState12:
                                   result="Relay 12";
                                   unit="";
                                   break;
                              case   AlarmTypes.NOVAR_relayState13:
                                   result="Relay 13";
                                   unit="";
                                   break;
                              case   AlarmTypes.NOVAR_relayState14:
                                   result="Relay 14";
                                   unit="";
                                   break;
                              // Harmonic current orders 3 to 19, odd only, labelled "Ih, n" with
                              // no unit. The HarmU group follows with "Uh, n".
                              case   AlarmTypes.NOVAR_HarmI3:
                                   result="Ih, 3";
                                   unit="";
                                   break;
                              case   AlarmTypes.NOVAR_HarmI5:
                                   result="Ih, 5";
                                   unit="";
                                   break;
                              case   AlarmTypes.NOVAR_HarmI7:
                                   result="Ih, 7";
                                   unit="";
                                   break;
                              case   AlarmTypes.NOVAR_HarmI9:
                                   result="Ih, 9";
                                   unit="";
                                   break;
                              case   AlarmTypes.NOVAR_HarmI11:
                                   result="Ih, 11";
                                   unit="";
                                   break;
                              case   AlarmTypes.NOVAR_HarmI13:
                                   result="Ih, 13";
                                   unit="";
                                   break;
                              case   AlarmTypes.NOVAR_HarmI15:
                                   result="Ih, 15";
                                   unit="";
                                   break;
                              case   AlarmTypes.NOVAR_HarmI17:
                                   result="Ih, 17";
                                   unit="";
                                   break;
                              case   AlarmTypes.NOVAR_HarmI19:
                                   result="Ih, 19";
                                   unit="";
                                   break;
                              // Harmonic voltage orders, 546..554, in the same layout as the
                              // current harmonics.
                              case   AlarmTypes.NOVAR_HarmU3:
                                   result="Uh, 3";
                                   unit="";
                                   break;
                              case   AlarmTypes.NOVAR_HarmU5:
                                   result="Uh, 5";
                                   unit="";
                                   break;
                              case   AlarmTypes.NOVAR_HarmU7:
                                   result="Uh, 7";
                                   unit="";
                                   break;
                              case   AlarmTypes.NOVAR_HarmU9:
                                   result="Uh, 9";
                                   unit="";
                                   break;
                              case   AlarmTypes.NOVAR_HarmU11:
                                   result="Uh, 11";
                                   unit="";
                                   break;
                              case   AlarmTypes.NOVAR_HarmU13:
                                   result="Uh, 13";
                                   unit="";
                                   break;
                              case   AlarmTypes.NOVAR_HarmU15:
                                   result="Uh, 15";
                                   unit="";
                                   break;
                              case   AlarmTypes.NOVAR_HarmU17:
                                       result="Uh, 17";
                                       unit="";
                                   break;
                              case   AlarmTypes.NOVAR_HarmU19:
                                       result="Uh, 19";
                                       unit="";
                                   break;
                              case   AlarmTypes.NOVAR_NovarPhase:
                                   // The NovarPhase label is "A", with no unit.
                                   result="A";
                                   unit=""; break;
                              // The last NOVAR code, End_NOVAR (556), is labelled "Unom" in volts.
                              case   AlarmTypes.NOVAR_Unom:
                                   result="Unom";
                                   unit="V";
                                       break;



                            }
                        }

                    }




                }
            }
            // unit is already set on every path: by a matching case, or left as the empty string
            // assigned at entry.
            return result;
        }

        /// <summary>
        /// Classifies by number only, with no device check. It is true for 201..299 and for the
        /// relay span 523..536.
        /// </summary>
        public static bool IsDigital(AlarmTypes type)
        {
            // Both tests are strict. For example, 200 and 300 give false, 216 (b15) gives true,
            // 522 (NOVAR_CosFi) gives false, 523 (relay 1) gives true, and 537 (NOVAR_HarmI3)
            // gives false.
            if (((int)type > 200 && (int)type < 300) || ((int)type > 522 && (int)type < 537))
                return true;
            return false;
        }
    }
}
