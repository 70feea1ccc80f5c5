/*
 * Defines numeric codes that identify device models and property groups. EDeviceType keeps several
 * kinds of codes in one uint enum, told apart by the DT1 to DT5 name prefix. DT1 to DT4 values
 * begin with hex digit 1 to 4, while DT5 values begin with F. EPropsType is a separate ushort set.
 * Members are matched by value, so changing a number changes which member a raw value casts to.
 */
namespace QUADETOR.Lib
{
    using QUADETOR.Structures;

    #region DEVICE ENUMS

    /// <summary> Typ zařízení </summary>
    public enum EDeviceType : uint
    {
        /// <summary> SMP  </summary>
        DT1_SMP = 0x11000000,
        /// <summary>
        /// Each SMP subtype keeps the 0x11 leading byte of DT1_SMP and differs only in the lower
        /// bytes, for example 0x11100128 for SIMON PLUS.
        /// </summary>
        DT1_SMP_SIMON_PLUS = 0x11100128,
        DT1_SMP_SIMON_PQ   = 0x11208000,
        DT1_SMP_BRAVO	   = 0x11301000,
        DT1_SMP_SMV		   = 0x11403000,
        DT1_SMP_SMP		   = 0x11504000,
        DT1_SMP_SMPQ	   = 0x11606000,

        /// <summary>
        /// SMY and SMZ share the 0x12 leading byte with the combined family entry 0x12000000.
        /// </summary>
        DT1_SMY_SMZ = 0x12000000,
        DT1_SMY     = 0x12100900,
        DT1_SMZ     = 0x12201100,

        DT1_NOVAR = 0x13000000,
        DT1_M_NOVAR = 0x13001000,

        /// <summary> SML,SMM,SMN </summary>
        DT1_SMM_SML_SMN	 = 0x14001000,

        /// <summary> QUADETOR-GPRS </summary>
        DT1_KM_GPRS	= 0x15000001, // 352321537

        /// <summary> ES module </summary>
        DT1_ES_MODULE = 0x16000002, // 369098754

        /// <summary> KWZ </summary>
        DT1_KWZ	= 0x17000000,

        /// <summary> ZPA </summary>
        DT1_ZPA = 0x18000000,

        /// <summary> NZR </summary>
        DT1_NZR = 0x1D000000, // 486539264

        /// <summary> PA33 </summary>
        DT1_PA33 = 0x1900A000,

        /// <summary> SMC </summary>
        DT1_SMC	  = 0x1A000000,

        /// <summary> SMCA </summary>
        DT1_SMCA  = 0x1A100000,

        /// <summary> SMD </summary>
        DT1_SMD	  = 0x1A200000,

        /// <summary> NRC </summary>
        DT1_NRC = 0x16110000,

        /// <summary> IOd </summary>
        DT1_IOd = 0x16120000,

        /// <summary> QUADETOR SHORT - POČÍTAČ A KOMUNIKACE JSOU SLOUČENY DOHROMADY </summary>
        DT1_QUADETOR_SHORT = 0x1B000000,

        /// <summary> NONE </summary>
        DT1_None = 0x1C000000,

        /// <summary> DEVTYPE2 : N </summary>
        /// <summary> 4,4 mA  </summary>
        DT2_N_314 = 0x23000002,
        /// <summary> 20 mA  </summary>
        DT2_N_206 = 0x23000003,
        /// <summary> 4,4 mA  </summary>
        DT2_N_214 = 0x23000004,
        /// <summary> 200 V  </summary>
        DT2_N_106 = 0x23000005,
        /// <summary> 1 mA </summary>
        DT2_N_114	   = 0x23000006,

        /// <summary>
        /// Numbering jumps from 0x23000006 to 0x23000012, so the values in between have no named
        /// member.
        /// </summary>
        DT2_N_1312     = 0x23000012,

        DT2_N_1206     = 0x23000013,
        DT2_N_1214     = 0x23000014,
        DT2_N_1106     = 0x23000015,
        DT2_N_1114     = 0x23000016,
        DT2_N_1414     = 0x23000034,
        
        /// <summary>
        /// For most families the DT2 value's second hex digit repeats that of its DT1 entry:
        /// SML/SMM/SMN 0x14 pairs with 0x24, KWZ 0x17 with 0x27, and SMC 0x1A with 0x2A. IOd breaks
        /// this, because DT1_IOd is 0x16120000 but DT2_IOd is 0x2E000001.
        /// </summary>
        DT2_SML_33		   = 0x24000000,
        DT2_SMM_33		   = 0x24000001,
        DT2_SMN_33	   = 0x24000002,

        DT2_PA33		   = 0x29000000,

        DT2_ES_101_485_232Line = 0x26000012,
        DT2_ES_01_Novar = 0x26000022,

        /// <summary>
        /// The 0x26 leading byte is shared with the ES DT2 entries, just as DT1_NRC shares 0x16
        /// with DT1_ES_MODULE.
        /// </summary>
        DT2_NRC86_85   = 0x26110081,

        DT2_KWZ		   = 0x27000001,

        DT2_ZPA		   = 0x28000001,

        DT2_NZR		   = 0x2D000001,

        DT2_IOd		   = 0x2E000001,

        DT2_SMC_33		= 0x2A001100,
        DT2_SMC_11	= 0x2A001110,
        DT2_SMC_11_C	= 0x2A001118,
        DT2_SMC101_05	= 0x2A102011,
        DT2_SMC101_15	= 0x2A102012,
        DT2_SMC101_25	= 0x2A102013,
        DT2_SMC101_35	= 0x2A102014,
        DT2_SMC101_50	= 0x2A102015,
        DT2_SMC101_75	= 0x2A102016,
        DT2_SMC101_100	= 0x2A102017,
        DT2_SMC101_150	= 0x2A102018,
        DT2_SMC101_200	= 0x2A102019,
        DT2_SMC101_250	= 0x2A10201a,
        DT2_SMC101_300	= 0x2A10201b,
        DT2_SMC101_400	= 0x2A10201c,
        DT2_SMC101_500	= 0x2A10201d,
        DT2_SMC101_600	= 0x2A10201e,
        DT2_SMC101_T	= 0x2A100080,

        DT2_SIMON_PLUS_IS0 = 0x21100000,
        DT2_SIMON_PLUS_IS1 = 0x21100001,
        DT2_SIMON_PLUS_D0 = 0x21110000,
        DT2_SIMON_PLUS_D1 = 0x21100002,
        DT2_SIMON_PLUS_K0 = 0x21120000,
        DT2_SIMON_PLUS_K1 = 0x21100004,

        DT2_BRAVO_304	 = 0x21301100,
        DT2_BRAVO_332_4  = 0x21301700,
        DT2_BRAVO_332_8  = 0x21301800,
        DT2_BRAVO_332_16 = 0x21301900,
        DT2_BRAVO_332_32 = 0x21301A00,
        DT2_BRAVO_PT100  = 0x21300001,    
        DT2_BRAVO_D		 = 0x21300008,

        
        DT2_SMY_33	   = 0x22100000,
        DT2_SMY_33T	   = 0x22100001,
        DT2_SMY_33R	   = 0x22100002,
        DT2_SMY_33RT   = 0x22100003,
        DT2_SMY_CAN    = 0x22100B00,
        DT2_SMY_485	   = 0x22100D00,
        DT2_SMY_232	   = 0x22100F00,

        DT2_SMZ_33	   = 0x22200000,
        DT2_SMZ_33T	   = 0x22200001,
        DT2_SMZ_33R	   = 0x22200002,
        DT2_SMZ_33RT   = 0x22200003,
        DT2_SMZ_33ERT  = 0x22200007,
        DT2_SMZ_33ERA  = 0x2220000E,
        DT2_SMZ_CAN    = 0x22200300,
        DT2_SMZ_485	   = 0x22200500,
        DT2_SMZ_232	   = 0x22200700,

        DT2_SMP_44 = 0x21130000,
        DT2_SMP_33 = 0x21130010,
        

        // device type 5
        DT5_SMP_2 = 0xF0000010,
        /// <summary>
        /// DT5 values exceed int.MaxValue (0xF0000010 is 4026531856, against 2147483647). They only
        /// fit because the enum is based on uint, and casting them to int wraps them to negative
        /// numbers.
        /// </summary>
        DT5_SMP_L = 0xF0000020,
        DT5_SMP_NormalCT = 0xF0010000,
        DT5_SMP_F = 0xF0000080,
        DT5_SMP_X005 = 0xF0000001,
        DT5_SMP_X025 = 0xF0000002,
        DT5_SMP_X050 = 0xF0000003,
        DT5_SMP_X075 = 0xF0000004,
        DT5_SMP_X100 = 0xF0000005,
        DT5_SMP_X150 = 0xF0000006,
        DT5_SMP_X200 = 0xF0000007,
        DT5_SMP_X250 = 0xF0000008,
        DT5_SMP_X300 = 0xF0000009,
        DT5_SMP_X400 = 0xF000000a,
        DT5_SMP_X500 = 0xF000000b,
        DT5_SMP_X600 = 0xF000000c,

        DT5_SMP_MINUS = 0xF0008000,

        /// <summary>
        /// These DT2 SMP entries come after the DT5 block in the source. Declaration order has no
        /// effect, because only the numeric values count for casts and comparisons.
        /// </summary>
        DT2_SMP_RR = 0x21130001,
        DT2_SMP_II = 0x21130002,
        DT2_SMP_RI = 0x21130003,

        DT2_SMP_A = 0x21100008,
        
        DT2_SMP_T = 0x2110000C,
        DT2_SMP_485	   = 0x21100100,
        DT2_SMP_ETH = 0x21100300,
        DT2_SMP_Wifi  = 0x21100400,
        DT2_SMP_Wifi2  = 0x21110004,
        DT2_SMP_232	   = 0x21100600,

        DT2_SMP_SMP_PLUS	  = 0x21150000,

        /// <summary>
        /// DT3 class codes all begin with hex digit 3 and differ only in the second byte.
        /// </summary>
        DT3_CLASS_SMP = 0x31100000,
        DT3_CLASS_SIMON = 0x31200000,
        DT3_CLASS_ELMER = 0x31300000,
        DT3_CLASS_SMCD = 0x31400000,
        DT3_CLASS_IOModules = 0x31500000,

        /// <summary>
        /// DT4 communication codes use leading bytes 0x41 to 0x46 with all lower bytes zero.
        /// </summary>
        DT4_CM_QUADETOR_LONG  = 0x41000000,
        DT4_CM_QUADETOR_SHORT = 0x42000000,
        DT4_CM_EL_MODBUS = 0x43000000,
        DT4_CM_EL_TEXT	 = 0x44000000,
        DT4_CM_EL_MBUS	 = 0x45000000,
        DT4_CM_MODBUS	 = 0x46000000
    }

    // #### CM-PROP ####
    public enum EPropsType : ushort
    {
        /// <summary>
        /// Values are not in numeric order. Casting a ushort that matches none of them gives an
        /// unnamed EPropsType rather than an exception.
        /// </summary>
        SM = 48,
        Simon = 24,
        Novar = 64,
        SMC_Comar = 80,
        SMD = 88,
        Modem = 128,
        KWZ = 4097,
        ZPA = 4098,
        NZR = 4099,
        IOd = 8193,
        RC = 144,
        Pegas = 8,
        PQT = 16,
        Sydam = 32,
        Peggy = 12,
        Hades = 56,

        /// <summary>
        /// Because Undefined is 0, it is the value of default(EPropsType).
        /// </summary>
        Undefined = 0
    }
    #endregion
}
