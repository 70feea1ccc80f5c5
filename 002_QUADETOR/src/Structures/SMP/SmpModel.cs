/*
 * Enumerations with explicit byte or ushort underlying types for SMP device settings: analog value
 * kinds, overstep types, phase orders and input/output identifiers. Their values convert directly
 * to and from the raw numeric codes.
 */
using DevExpress.Xpo;

namespace QUADETOR.Structures.SMP  {
    public enum AnalogValueType : byte {
        AnameNaMeric = 0,
        AnaDC,
        Aprocent,
        AnA,
        AnA2,
        AnA3,
        AnA4,
        AnA5,
    }

    public enum OverStepType : byte {
        DC_only = 0,
        Below_nominal = 1,
        Average = 2,
        Above_nominal = 3,
    }

    /// <summary>
    /// SmpActData keeps phaseOrder as a raw Byte, so reading it as this enum needs a cast.
    /// </summary>
    public enum PhaseOrder : byte {
        abc = 0,
        acb = 1,
        bca = 2,
        bac = 3,
        cab = 4,
        cba = 5,
       disabled = 255
    }

    /// <summary>
    /// Codes 9–12 and 22–29 have no name here, so casting them gives unnamed values.
    /// </summary>
    public enum InputOutput : ushort {
        Analog_input_1 = 0,
        Analog_input_2 = 1,
        Analog_input_3 = 2,
        Analog_input_4 = 3,
        Analog_input_5 = 4,
        Analog_output_1 = 5,
        Analog_output_2 = 6,
        Analog_output_3 = 7,
        Analog_output_4 = 8,
        Logical_input_1 = 13,
        Logical_input_2 = 14,
        Logical_input_3 = 15,
        Logical_input_4 = 16,
        Logical_output_1 = 17,
        Logical_output_2 = 18,
        Logical_output_3 = 19,
        Logical_output_4 = 20,
        Signalizace_Signalization = 21,
        Reserved = 30,

    }
}
