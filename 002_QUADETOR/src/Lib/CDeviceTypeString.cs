/*
 * Turns one EDeviceType value into a short display label. The constructor stores the value, and
 * ToString matches it against a fixed table of cases. Each case returns either a fixed label, an
 * empty string, or the fallback "N/A" for any value the table does not list. No other state is
 * kept, so the label always reflects whatever value the field holds when ToString is called.
 */
using System;

using DevExpress.Xpo;

namespace QUADETOR.Lib
{
    /// <summary>
    /// Holds exactly one device type. Because the field is public, callers may change it after
    /// construction, and the next ToString call reports the new value without any other step.
    /// </summary>
    public class CDeviceTypeString
    {
        /// <summary>
        /// The only constructor always overwrites this initializer. The DT1_None default is only
        /// what the field holds before the constructor body runs.
        /// </summary>
        public EDeviceType deviceType = EDeviceType.DT1_None;

        /// <summary>
        /// DT is stored exactly as given, without any check. An integer cast to EDeviceType that
        /// matches no case is accepted here and later shows as "N/A".
        /// </summary>
        public CDeviceTypeString(EDeviceType DT)
        {
            deviceType = DT;
        }

        /// <summary>
        /// Finds the label by exact match on the enum value and never returns null. For example, a
        /// device type of DT2_SMC_33 returns "SMC 33", and DT5_SMP_X250 returns "X250". Labels are
        /// not unique across cases, so this text cannot be mapped back to a single enum value.
        /// </summary>
        public override String ToString()
        {
            switch (deviceType)
            {
                // These fifteen cases, DT1_None through DT3_CLASS_ELMER, all return an empty
                // string. A caller that sees "" cannot tell which of them, or DT2_SIMON_PLUS_D0,
                // was set. An empty string also differs from "N/A", which marks values missing
                // from the table.
                case EDeviceType.DT1_None:
                    return "";
                case EDeviceType.DT1_SMP:
                    return "";
                case EDeviceType.DT1_SMY_SMZ:
                    return "";
                case EDeviceType.DT1_NOVAR:
                    return "";
                case EDeviceType.DT1_SMM_SML_SMN:
                    return "";
                case EDeviceType.DT1_ES_MODULE:
                    return "";
                case EDeviceType.DT1_KWZ:
                    return "";
                case EDeviceType.DT1_ZPA:
                    return "";
                case EDeviceType.DT1_NZR:
                    return "";
                case EDeviceType.DT1_PA33:
                    return "";
                case EDeviceType.DT1_SMC:
                    return "";
                case EDeviceType.DT1_QUADETOR_SHORT:
                    return "";
                case EDeviceType.DT3_CLASS_SMP:
                    return "";
                case EDeviceType.DT3_CLASS_SIMON:
                    return "";
                case EDeviceType.DT3_CLASS_ELMER:
                    return "";
                // From here on most cases return non-empty text; DT2_SIMON_PLUS_D0 further down is
                // the one exception.
                case EDeviceType.DT1_M_NOVAR:
                    return "M Novar";
                // The DT2_N_ members map to their digits as text, not as numbers. For example,
                // DT2_N_1312 gives "1312" and DT2_N_206 gives "206", so any arithmetic on these
                // labels would need parsing first.
                case EDeviceType.DT2_N_314:
                    return "314";
                case EDeviceType.DT2_N_206:
                    return "206";
                case EDeviceType.DT2_N_214:
                    return "214";
                case EDeviceType.DT2_N_106:
                    return "106";
                case EDeviceType.DT2_N_114:
                    return "114";
                case EDeviceType.DT2_N_1312:
                    return "1312";
                case EDeviceType.DT2_N_1206:
                    return "1206";
                case EDeviceType.DT2_N_1214:
                    return "1214";
                case EDeviceType.DT2_N_1106:
                    return "1106";
                case EDeviceType.DT2_N_1114:
                    return "1114";
                case EDeviceType.DT2_N_1414:
                    return "1414";
                case EDeviceType.DT2_ES_101_485_232Line:
                    return "ES 101 (485/232 Line)";
                case EDeviceType.DT2_ES_01_Novar:
                    return "ES 01 (NOVAR)";
                case EDeviceType.DT2_NRC86_85:
                    return "NRC86-85";
                case EDeviceType.DT2_NZR:
                    return "NZR";
                case EDeviceType.DT2_SMC_33:
                    return "SMC 33";
                case EDeviceType.DT2_SMC_11:
                    return "SMC 11";
                case EDeviceType.DT2_SMC_11_C:
                    return "SMC 11 C";
                case EDeviceType.DT1_SMCA:
                    return "SMC A";
                case EDeviceType.DT1_SMD:
                    return "SMD";
                case EDeviceType.DT2_KWZ:
                    return "KWZ";
                case EDeviceType.DT2_ZPA:
                    return "ZPA";
                case EDeviceType.DT2_SIMON_PLUS_IS0:
                    return "A3000 (standart)";
                case EDeviceType.DT2_SIMON_PLUS_IS1:
                    return "A????? (simon PQ)";
                // D0 returns the empty string while D1 returns "Disp", so only D1 adds visible
                // text.
                case EDeviceType.DT2_SIMON_PLUS_D0:
                    return "";
                case EDeviceType.DT2_SIMON_PLUS_D1:
                    return "Disp";
                // K0 and K1 give "232" and "USB". "232" is also returned by DT2_SMP_232,
                // DT2_SMY_232 and DT2_SMZ_232.
                case EDeviceType.DT2_SIMON_PLUS_K0:
                    return "232";
                case EDeviceType.DT2_SIMON_PLUS_K1:
                    return "USB";
                case EDeviceType.DT2_BRAVO_304:
                    return "304";
                case EDeviceType.DT2_BRAVO_332_4:
                    return "332_4";
                case EDeviceType.DT2_BRAVO_332_8:
                    return "332_8";
                case EDeviceType.DT2_BRAVO_332_16:
                    return "332_16";
                case EDeviceType.DT2_BRAVO_332_32:
                    return "332_32";
                // "T" is shared with DT2_SMP_T and DT2_SMC101_T, so three different device types
                // produce the same label.
                case EDeviceType.DT2_BRAVO_PT100:
                    return "T";
                // This label ends with a period, unlike the "Disp" returned for DT2_SIMON_PLUS_D1.
                // Exact string comparisons will treat the two as different.
                case EDeviceType.DT2_BRAVO_D:
                    return "Disp.";
                case EDeviceType.DT2_SMP_44:
                    return "44";
                case EDeviceType.DT2_SMP_33:
                    return "33";
                case EDeviceType.DT2_SMP_RR:
                    return "RR";
                case EDeviceType.DT2_SMP_II:
                    return "II";
                case EDeviceType.DT2_SMP_RI:
                    return "RI";
                case EDeviceType.DT2_SMP_A:
                    return "A";
                case EDeviceType.DT2_SMP_T:
                    return "T";
                case EDeviceType.DT2_SMP_485:
                    return "485";
                case EDeviceType.DT2_SMP_ETH:
                    return "ETH";
                // Wifi and Wifi2 both return "Wifi", so the two values look the same once shown.
                case EDeviceType.DT2_SMP_Wifi:
                    return "Wifi";
                case EDeviceType.DT2_SMP_Wifi2:
                    return "Wifi";
                case EDeviceType.DT2_SMP_232:
                    return "232";
                // The trailing space in "PLUS " is part of the returned string. Text placed
                // directly after it is separated by that space, and a trimmed comparison against
                // "PLUS" is needed to match it.
                case EDeviceType.DT2_SMP_SMP_PLUS:
                    return "PLUS ";
                case EDeviceType.DT5_SMP_2:
                    return "2";
                case EDeviceType.DT5_SMP_L:
                    return "L";
                case EDeviceType.DT5_SMP_F:
                    return "F";
                // The X labels keep their leading zeros exactly as written. For example, X005
                // gives "X005", not "X5", and X050 gives "X050".
                case EDeviceType.DT5_SMP_X005:
                    return "X005";
                case EDeviceType.DT5_SMP_X025:
                    return "X025";
                case EDeviceType.DT5_SMP_X050:
                    return "X050";
                case EDeviceType.DT5_SMP_X075:
                    return "X075";
                case EDeviceType.DT5_SMP_X100:
                    return "X100";
                case EDeviceType.DT5_SMP_X150:
                    return "X150";
                case EDeviceType.DT5_SMP_X200:
                    return "X200";
                case EDeviceType.DT5_SMP_X250:
                    return "X250";
                case EDeviceType.DT5_SMP_X300:
                    return "X300";
                case EDeviceType.DT5_SMP_X400:
                    return "X400";
                case EDeviceType.DT5_SMP_X500:
                    return "X500";
                case EDeviceType.DT5_SMP_X600:
                    return "X600";
                case EDeviceType.DT5_SMP_MINUS:
                    return "MINUS";
                // The SMY and SMZ cases share their suffix labels ("33", "33T", "33R", "33RT",
                // "CAN", "485", "232"). "33" also comes from DT2_SMP_33, so the family cannot be
                // read from these labels alone.
                case EDeviceType.DT2_SMY_33:
                    return "33";
                case EDeviceType.DT2_SMY_33T:
                    return "33T";
                case EDeviceType.DT2_SMY_33R:
                    return "33R";
                case EDeviceType.DT2_SMY_33RT:
                    return "33RT";
                case EDeviceType.DT2_SMY_CAN:
                    return "CAN";
                case EDeviceType.DT2_SMY_485:
                    return "485";
                case EDeviceType.DT2_SMY_232:
                    return "232";
                case EDeviceType.DT2_SMZ_33:
                    return "33";
                case EDeviceType.DT2_SMZ_33T:
                    return "33T";
                case EDeviceType.DT2_SMZ_33R:
                    return "33R";
                case EDeviceType.DT2_SMZ_33RT:
                    return "33RT";
                case EDeviceType.DT2_SMZ_33ERT:
                    return "33ERT";
                case EDeviceType.DT2_SMZ_33ERA:
                    return "33ERA";
                case EDeviceType.DT2_SMZ_CAN:
                    return "CAN";
                case EDeviceType.DT2_SMZ_485:
                    return "485";
                case EDeviceType.DT2_SMZ_232:
                    return "232";
                // Unlike the SMY and SMZ suffixes, each SMC101 label carries its full prefix. For
                // example, DT2_SMC101_150 gives "SMC101_150". The exception is DT2_SMC101_T, which
                // returns only "T".
                case EDeviceType.DT2_SMC101_05:
                    return "SMC101_05";
                case EDeviceType.DT2_SMC101_15:
                    return "SMC101_15";
                case EDeviceType.DT2_SMC101_25:
                    return "SMC101_25";
                case EDeviceType.DT2_SMC101_35:
                    return "SMC101_35";
                case EDeviceType.DT2_SMC101_50:
                    return "SMC101_50";
                case EDeviceType.DT2_SMC101_75:
                    return "SMC101_75";
                case EDeviceType.DT2_SMC101_100:
                    return "SMC101_100";
                case EDeviceType.DT2_SMC101_150:
                    return "SMC101_150";
                case EDeviceType.DT2_SMC101_200:
                    return "SMC101_200";
                case EDeviceType.DT2_SMC101_250:
                    return "SMC101_250";
                case EDeviceType.DT2_SMC101_300:
                    return "SMC101_300";
                case EDeviceType.DT2_SMC101_400:
                    return "SMC101_400";
                case EDeviceType.DT2_SMC101_500:
                    return "SMC101_500";
                case EDeviceType.DT2_SMC101_600:
                    return "SMC101_600";
                case EDeviceType.DT2_SMC101_T:
                    return "T";
                case EDeviceType.DT1_SMP_SMV:
                    return "SMV";
                case EDeviceType.DT1_SMP_SMP:
                    return "SMP";
                case EDeviceType.DT1_SMP_SMPQ:
                    return "SMPQ";
                case EDeviceType.DT2_PA33:
                    return "PA 33";
                case EDeviceType.DT1_SMY:
                    return "SMY";
                case EDeviceType.DT1_SMZ:
                    return "SMZ";
                case EDeviceType.DT2_SML_33:
                    return "SML 33";
                case EDeviceType.DT2_SMM_33:
                    return "SMM 33";
                case EDeviceType.DT2_SMN_33:
                    return "SMN 33";
                // "SIMON PLUS ", "SIMON PQ " and "BRAVO " keep a trailing space, as "PLUS " does
                // above.
                case EDeviceType.DT1_SMP_SIMON_PLUS:
                    return "SIMON PLUS ";
                case EDeviceType.DT1_SMP_SIMON_PQ:
                    return "SIMON PQ ";
                case EDeviceType.DT1_SMP_BRAVO:
                    return "BRAVO ";
                case EDeviceType.DT1_KM_GPRS:
                    return "KM GPRS";
                case EDeviceType.DT1_NRC:
                    return "NRC";
                // Reached by any EDeviceType value without its own case, including integers cast
                // to the enum that match no named member. The method therefore returns "N/A"
                // instead of throwing.
                default:
                    return "N/A";
            }
        }
    }
}
