/*
 * Turns raw readings fetched through a DeviceManager into scaled values held in public arrays and
 * fields, picking a conversion path by connected device type. UpdateData is the polling entry
 * point: it fetches the device-specific data object, sets FunkcniKomunikace, calls UpdateConfig
 * when the device's config-change counter differs from configVersion, fills the output arrays and
 * raises DataWasUpdated. UpdateConfig derives the voltage and current multipliers (tu, ti, TU, TI,
 * and S_TI/S_TIN for BRAVO and PQ) that UpdateData multiplies into raw values, so it has to run
 * before scaling is meaningful. SMC-family and SMY devices instead force the multipliers to 1 in
 * SMCDtoSMPD and SMYDtoSMPD, and SIMON_PLUS data is handled by UpdateSIMON_PLUS.
 */
using System;
using QUADETOR.Communication;
using QUADETOR.Lib;
using QUADETOR.Structures.Comar;
using QUADETOR.Structures.NRC;
using QUADETOR.Structures.Novar;
using QUADETOR.Structures.SML_M_N;
using QUADETOR.Structures.SMY_Z;
using QUADETOR.Types;
namespace QUADETOR.Structures.SMP
{
    /// <summary>
    /// Instances are built once per DeviceManager and polled through UpdateData; the device type
    /// read in the constructor fixes the harmonic buffer length, so the instance is tied to the
    /// device connected at construction.
    /// </summary>
    public class SmpActDataC
    {
        #region Promenne
        private IQuadetorDeviceOperations DeviceProvider;
        private DeviceUrl deviceUrl;

        /// <summary>
        /// Source of every GetData call and every device-type check in this class.
        /// </summary>
        private DeviceManager devM;

        public SmpInstallConfig config;
        public SmpIdentify ident;
        public SmpActData data;
        public NovState dataNovar;
        public SmlmnAllActData dataSML;
        public SmyzAllActData dataSMY;
        public SMCconfig configSMC;
        public SMCoutput configSMCoutput;
        public SMCActData dataSMC;
        public NRCconfig configNRC;
        public NRCstatus dataNRC;
        public SmpArcConfig arcConfig;
        /// <summary>
        /// One-shot request flag: UpdateData reads SmpArcConfig once and clears the flag, but only
        /// on the SMP path, after the device-specific branches have returned.
        /// </summary>
        public bool GetArcConfig;

        /// <summary>
        /// Indexed by the multiplexer position ActMPX; UpdateConfig fills entries 0 to 7 of S_TI
        /// and S_TIN for BRAVO and PQ, and UpdateData copies the selected entry into TI.
        /// </summary>
        public float[] S_TU = new float[16];
        public float[] S_TUN = new float[16];
        public float[] S_TI = new float[16];
        public float[] S_TIN = new float[16];
        public float tu;
        public float ti;
        public float tun;
        public float tin;
        /// <summary>
        /// Per-channel multipliers: entries 0 to 2 are the three phases and entry 3 is the fourth
        /// channel, set from tun and tin or from MulN.
        /// </summary>
        public float[] TU = new float[4];
        public float[] TI = new float[4];
        /// <summary>
        /// Set true once any SMP, SMC or SMY reading has been converted; nothing in this class sets
        /// it back to false.
        /// </summary>
        public bool NejakaDataNactena = false;
        /// <summary>
        /// False after a fetch returned null, a required config was missing or a conversion threw;
        /// set true again by the next fetch that returns data.
        /// </summary>
        public bool FunkcniKomunikace = true;
        /// <summary>
        /// Chosen by UpdateConfig from the identified device type; they select the per-MPX current
        /// scaling and the UpdateSIMON_PLUS path in UpdateData.
        /// </summary>
        public bool SIMONPQ = false;
        public bool SIMON_PLUS = false;

        /// <summary>
        /// Last config-change counter seen from the device; -1 until the first reading, so the
        /// first counter that differs from it triggers UpdateConfig.
        /// </summary>
        public int configVersion = -1;

        public int MPX;

        public float fiUnbI;
        public float unbI;
        public float unbU;
        public int errCode;
        public float[] AnalogI = new float[8];
        public float[] AnalogO = new float[8];
        public int inputOutput;
        public int underfl;
        public int overfl;
        /// <summary>
        /// Raised through OnDataWasUpdated after a completed update; a poll whose fetch returns
        /// null returns without raising it.
        /// </summary>
        public event EventHandler<EventArgs> DataWasUpdated;
        public int PhaseOrder;
        
        /// <summary>
        /// For pwr, pwrfh, var, varfh, S, D, PF and CosFi, entries 0 to 2 are phases, 3 is the
        /// fourth channel and 4 holds the three-phase total; iL is replaced by an 11-entry array on
        /// the SMC path.
        /// </summary>
        public float[] uLL = new float[4];
        public float[] uLN = new float[4];
        public float[] iL = new float[5];
        public float[] pwr = new float[5];
        public float[] pwrfh = new float[5];
        public float[] var = new float[5];
        public float[] varfh = new float[5];
        public float[] dQ = new float[4];
        public float[] rcQ = new float[4];
        public float[] rlQ = new float[4];
        public float[] regTime = new float[4];
        public float[] S = new float[5];
        public float[] D = new float[5];
        public float[] PF = new float[5];
        public float[] CosFi = new float[5];
        public float[] uTHD = new float[4];
        public float[] iTHD = new float[4];
        public float frekvence;
        public float[] pst = new float[4];
        public float[] plt = new float[4];
        public float Analog;
        public ushort flags;
        /// <summary>
        /// Jagged harmonic buffers, one row per channel; the constructor allocates the rows and
        /// UpdateSIMON_PLUS can set FiHsgUI[3] to null.
        /// </summary>
        public float[][] HsgU = new float[4][];
        public float[][] HsgI = new float[4][];
        public float[][] IHsgU = new float[4][];
        public float[][] IHsgI = new float[4][];
        public float[][] FiHsgUI = new float[4][];

        /// <summary>
        /// Rows 0 to 3 hold voltage waveforms and rows 4 to 7 current waveforms; a row is replaced
        /// by a longer array when the device sends more samples, and it never shrinks.
        /// </summary>
        public float[][] waveSamples = new float[8][];
        public bool PomocnaData;
        /// <summary>
        /// Receives 512 values copied from SmpActData.pomocnaData when the device sets its
        /// PomocnaData flag.
        /// </summary>
        public float[] pomocnaData = new float[512];
        public float[] Uf = new float[4];
        public float[] If = new float[4];
        public float[] FiU = new float[4];
        public float[] FiI = new float[4];
        #endregion

        #region Konstruktor
        public SmpActDataC(DeviceManager devM)
        {


            // Row length 25 for SIMON_PLUS matches the 25-entry loops in UpdateSIMON_PLUS, and 50
            // for all other types matches the 50-entry loop in UpdateData.
            int size = 50;

            if (devM.DeviceConnected
                .isDeviceType(EDeviceType.DT1_SMP_SIMON_PLUS))
                size = 25;

            for (int i = 0; i < 4; i++)
            {
                HsgU[i] = new float[size];
                HsgI[i] = new float[size];
                IHsgU[i] = new float[size];
                IHsgI[i] = new float[size];
                FiHsgUI[i] = new float[size];
            }

            // 64 samples per waveform row to start; UpdateData and UpdateSIMON_PLUS enlarge a row
            // when the device sends more.
            for (int i = 0; i < 8; i++)
                waveSamples[i] = new float[64];

            this.devM = devM;
            DeviceProvider = devM.devOp;
            deviceUrl = devM.deviceUrl;
            // Resetting to -1 makes the first SMP, NOVAR or SMC reading whose counter is not -1
            // call UpdateConfig.
            configVersion = -1;
        }
        #endregion

        #region Metody

        #region Veřejné
        /// <summary>
        /// Loads the device configuration and recomputes the multipliers; the first matching
        /// device-type check wins and returns, so the order of checks decides which config type is
        /// fetched.
        /// </summary>
        public void UpdateConfig()
        {
            if (devM.DeviceConnected
                .isDeviceType(EDeviceType.DT1_NOVAR))
                return; //Nemá hardcoded prevod => jde o aktualni data

            // SMD and SMCA only store their config here; their multipliers are forced to 1 later
            // in SMCDtoSMPD.
            if (devM.DeviceConnected.
                isDeviceType(EDeviceType.DT1_SMD, EDeviceType.DT1_SMCA))
            {
                configSMC = devM.GetData<SMCconfig>();
                return;
            }

            if (devM.DeviceConnected.isDeviceType(EDeviceType.DT1_NRC))
            {
                configNRC = devM.GetData<NRCconfig>();
                return;
            }

            // Writes into dataSML, so UpdateData has to have stored a non-null SmlmnAllActData
            // before this branch runs; the counter copied from CFGChng becomes the new
            // configVersion.
            if (devM.DeviceConnected.isDeviceType(EDeviceType.DT1_SMM_SML_SMN))
            {
                dataSML.confN = devM.GetData<SmlmnConfig>();
                if (dataSML.confN != null)
                    configVersion = dataSML.CFGChng;
                return;
            }

            //BRAVO, PQ, SIMON_PLUS
            config = devM.GetData<SmpInstallConfig>();
            // Everything below needs both the install config and the identification; if either is
            // missing the method returns and the previous multipliers stay in place.
            ident = devM.ident;

            if (config == null) return;
            if (ident == null) return;

            // The value 65535 is replaced by 1; otherwise MTN is used directly, so MTN 100 gives
            // tu 100.
            if (config.MTN == 65535) tu = 1;
            else tu = config.MTN;
            if (config.MTNN == 65535) tun = 1;
            else tun = config.MTNN;
 
            // Default voltage multipliers; the BRAVO/PQ and SIMON_PLUS branches overwrite them,
            // and the generic tail at the end keeps them.
            TU[0] = TU[1] = TU[2] = tu;
            TU[3] = tun;

            float mul = 1;
            float mulN = 1;
            Byte proben;

            // mul and mulN from the first multiplier entry are what the generic tail applies; the
            // branches below reload them per index.
            if (config.Multiplier != null && config.Multiplier.Length > 0 && config.Multiplier[0] != null)
            {
                mul = config.Multiplier[0].Mul;
                mulN = config.Multiplier[0].MulN;
            }

            // BRAVO and PQ: current multipliers are precomputed for each of 8 multiplexer
            // positions into S_TI and S_TIN, and UpdateData picks one by ActMPX on every reading.
            if (ident.Identifycation.isDeviceType(EDeviceType.DT1_SMP_BRAVO, EDeviceType.DT1_SMP_SIMON_PQ))
            {
                SIMONPQ = true;
                for (int i = 0; i < 8; i++)
                {
                    // Missing multiplier entries default to probe type 0 and multipliers of 1, so
                    // a short or null Multiplier array still yields a full table.
                    if (config.Multiplier != null && config.Multiplier.Length > i && config.Multiplier[i] != null)
                    {
                        proben = config.Multiplier[i].ProbeType;
                        mul = config.Multiplier[i].Mul;
                        mulN = config.Multiplier[i].MulN;
                    }
                    else
                    {
                        proben = 0;
                        mul = 1;
                        mulN = 1;
                    }

                    // Extracts the 2-bit field for position i; with MTP 0x24, i = 1 gives (0x24 &
                    // 0x0C) >> 2 = 1 and i = 2 gives (0x24 & 0x30) >> 4 = 2.
                    int value = (config.MTP & (3 << (i*2))) >> (i*2);

                    // Probe type 0 maps the field values 0, 1, 2 and 3 to 10, 30, 100 and 300.
                    if (proben == 0)
                    {
                        switch (value)
                        {
                            case 0:
                                S_TI[i] = 10;
                                break;
                            case 1:
                                S_TI[i] = 30;
                                break;
                            case 2:
                                S_TI[i] = 100;
                                break;
                            case 3:
                                S_TI[i] = 300;
                                break;
                            default:
                                S_TI[i] = 10;
                                break;
                        }
                        // value is reused for the same 2-bit position of MTPN, which drives the
                        // fourth-channel table S_TIN.
                        value = (config.MTPN & (3 << (i*2))) >> (i*2);
                        switch (value)
                        {
                            case 0:
                                S_TIN[i] = 10;
                                break;
                            case 1:
                                S_TIN[i] = 30;
                                break;
                            case 2:
                                S_TIN[i] = 100;
                                break;
                            case 3:
                                S_TIN[i] = 300;
                                break;
                            default:
                                S_TIN[i] = 10;
                                break;
                        }
                    }

                    // Probe type 1 maps the same field values one step lower, to 3, 10, 30 and
                    // 100.
                    if (proben == 1)
                    {
                        switch (value)
                        {
                            case 0:
                                S_TI[i] = 3;
                                break;
                            case 1:
                                S_TI[i] = 10;
                                break;
                            case 2:
                                S_TI[i] = 30;
                                break;
                            case 3:
                                S_TI[i] = 100;
                                break;
                            default:
                                S_TI[i] = 3;
                                break;
                        }
                        value = (config.MTPN & (3 << (i*2))) >> (i*2);
                        switch (value)
                        {
                            case 0:
                                S_TIN[i] = 3;
                                break;
                            case 1:
                                S_TIN[i] = 10;
                                break;
                            case 2:
                                S_TIN[i] = 30;
                                break;
                            case 3:
                                S_TIN[i] = 100;
                                break;
                            default:
                                S_TIN[i] = 10;
                                break;
                        }
                    }

                    // The per-position multiplier is applied after the table lookup, e.g. field 1
                    // with probe type 0 gives 30, and Mul 2 makes S_TI[i] 60.
                    S_TI[i] *= mul;
                    S_TIN[i] *= mulN;
                    
                }

                // For these types tu is only 1 or 2: MTN of 0 or 1 gives 1, any larger value gives
                // 2, and the fourth channel uses the same value.
                if (config.MTN <= 1)
                    tu = 1;
                else
                    tu = 2;

                tun = tu;

                TU[0] = TU[1] = TU[2] = tu;
                TU[3] = tun;

                // Returning here skips the generic TI assignment; for BRAVO and PQ, UpdateData
                // sets TI from S_TI and S_TIN on each reading.
                return;
            }

            // SIMON_PLUS and SMC identities both switch on SIMON_PLUS, which sends UpdateData
            // through UpdateSIMON_PLUS; the two types then take different multiplier rules.
            if (ident.Identifycation.isDeviceType(EDeviceType.DT1_SMP_SIMON_PLUS, EDeviceType.DT1_SMC))
            {
                SIMON_PLUS = true;
                SIMONPQ = false;

                if (ident.Identifycation.isDeviceType(EDeviceType.DT1_SMP_SIMON_PLUS))
                {
                    for (int i = 0; i < 4; i++)
                    {
                        int index;
                        // Phases 0 to 2 read consecutive 2-bit fields of MTP, while the fourth
                        // channel reads the lowest two bits of MTPN.
                        if (i < 3)
                            index = (config.MTP & (3 << (i*2))) >> (i*2);
                        else
                            index = config.MTPN & 3;

                        switch (index)
                        {
                            case 0:
                                this.ti = 10;
                                break;
                            case 1:
                                this.ti = 30;
                                break;
                            case 2:
                                this.ti = 100;
                                break;
                            case 3:
                                this.ti = 300;
                                break;
                            default:
                                this.ti = 10;
                                break;
                        }

                        // Each channel uses its own multiplier entry, falling back to 1 when it is
                        // missing; phases use Mul and the fourth channel uses MulN.
                        if (config.Multiplier != null && config.Multiplier.Length > i && config.Multiplier[i] != null)
                        {
                            mul = config.Multiplier[i].Mul;
                            mulN = config.Multiplier[i].MulN;
                        }
                        else
                        {
                            mul = 1;
                            mulN = 1;
                        }

                        // With field value 2 (ti 100) and Mul 5, TI[i] becomes 500.
                        if (i < 3)
                            TI[i] = ti * mul;
                        else
                            TI[i] = ti * mulN;
                    }

                    // When the low 12 bits of MTN are all set (4095), tu defaults to 1 with bit 15
                    // clear or 4 with bit 15 set; otherwise the low 12 bits are used, so MTN
                    // 0x8064 gives 100 and 0x8FFF gives 4.
                    if ((config.MTN >> 15) == 0)
                    {
                        if ((config.MTN & 4095) == 4095)
                            this.tu = 1;
                        else
                            this.tu = config.MTN & 4095;
                    }
                    else
                    {
                        if ((config.MTN & 4095) == 4095)
                            this.tu = 4;
                        else
                            this.tu = config.MTN & 4095;
                    }

                    this.tun = this.tu;

                    TU[0] = TU[1] = TU[2] = tu;
                    TU[3] = tun;
                }
                else
                {
                    // With bit 15 set, the low 15 bits are divided by 5: MTP 0x8019 gives 25 / 5 =
                    // 5, and TI then becomes 50 because of the factor 10 below; without bit 15 the
                    // raw value is used.
                    if ((config.MTP & 32768) != 0)
                        this.ti = (config.MTP & 32767) / 5f;
                    else
                        this.ti = config.MTP;

                    if ((config.MTPN & 32768) != 0)
                        this.tin = (config.MTPN & 32767) / 5f;
                    else
                        this.tin = config.MTPN;

                    TI[0] = TI[1] = TI[2] = this.ti * 10;
                    TI[3] = this.tin * 10;
                }

                return;
            }

            // All remaining identities use the same bit-15 rule, scaled by the first multiplier
            // entry, with TU left at the defaults set from MTN and MTNN.
            SIMONPQ = false;
            SIMON_PLUS = false;
            if ((config.MTP & 32768) != 0)
                this.ti = (config.MTP & 32767) / 5f;
            else
                this.ti = config.MTP;

            if ((config.MTPN & 32768) != 0)
                this.tin = (config.MTPN & 32767) / 5f;
            else
                this.tin = config.MTPN;

            TI[0] = TI[1] = TI[2] = this.ti * mul;
            TI[3] = this.tin * mulN;
        }

        /// <summary>
        /// Polls the device once and refreshes the output fields; the device-type checks run in a
        /// fixed order and the first match returns, with the SMP path at the end serving every
        /// other type.
        /// </summary>
        public void UpdateData()
        {

            if (devM.DeviceConnected
                .isDeviceType(EDeviceType.DT1_NOVAR))
            {
                dataNovar = devM.GetData<NovState>();

                // A null fetch marks communication as failed and returns without raising the
                // event, so subscribers keep the previous values.
                if (dataNovar == null)
                {
                    if (FunkcniKomunikace) FunkcniKomunikace = false;
                    return;
                }

                FunkcniKomunikace = true;

                // UpdateConfig returns at once for NOVAR, so a changed counter only updates
                // configVersion here.
                if (dataNovar.confChange != this.configVersion)
                {
                    this.configVersion = dataNovar.confChange;
                    this.UpdateConfig();
                }

                OnDataWasUpdated();
                return;
            }

            if (devM.DeviceConnected.isDeviceType(EDeviceType.DT1_SMM_SML_SMN))
            {
                dataSML = devM.GetData<SmlmnAllActData>();

                if (dataSML == null)
                {
                    if (FunkcniKomunikace) FunkcniKomunikace = false;
                    return;
                }

                FunkcniKomunikace = true;
                // The config is fetched on every poll; if it is missing, FunkcniKomunikace turns
                // false but the event is still raised with the new readings.
                dataSML.confN = devM.GetData<SmlmnConfig>();

                if (dataSML.confN == null)
                    FunkcniKomunikace = false;

                OnDataWasUpdated();
                return;
            }

            if (devM.DeviceConnected.isDeviceType(EDeviceType.DT1_SMY_SMZ))
            {
                dataSMY = devM.GetData<SmyzAllActData>();

                if (dataSMY == null)
                {
                    if (FunkcniKomunikace) FunkcniKomunikace = false;
                    return;
                }

                FunkcniKomunikace = true;
                dataSMY.confN = devM.GetData<SmyzConfig>();

                if (dataSMY.confN == null)
                    FunkcniKomunikace = false;

                // A conversion exception is swallowed: the flag turns false and the event is still
                // raised with whatever fields were converted before the throw.
                try
                {
                    SMYDtoSMPD();
                }
                catch
                {
                    FunkcniKomunikace = false;
                }
                OnDataWasUpdated();
                return;
            }

            if (devM.DeviceConnected.isDeviceType(EDeviceType.DT1_NRC))
            {
                dataNRC = devM.GetData<NRCstatus>();

                if (dataNRC == null)
                {
                    if (FunkcniKomunikace) FunkcniKomunikace = false;
                    return;
                }

                FunkcniKomunikace = true;

                // The NRC config is loaded only while configNRC is still null; later config
                // changes on the device are not reloaded here.
                if (configNRC == null)
                    UpdateConfig();

                OnDataWasUpdated();
                return;
            }

            if (devM.DeviceConnected.isDeviceType(EDeviceType.DT1_SMD, EDeviceType.DT1_SMCA))
            {
                dataSMC = devM.GetData<SMCActData>();

                if (dataSMC == null)
                {
                    if (FunkcniKomunikace)
                        FunkcniKomunikace = false;
                    return;
                }

                FunkcniKomunikace = true;

                // A changed counter reloads SMCconfig before the readings are converted.
                if (dataSMC.CfgChangeCnt != this.configVersion)
                {
                    this.configVersion = dataSMC.CfgChangeCnt;
                    UpdateConfig();
                }

                try
                {
                    SMCDtoSMPD();
                }
                catch
                {
                    FunkcniKomunikace = false;
                }
                OnDataWasUpdated();
                return;
            }

            // The arc config is fetched only on this SMP path and only once per request.
            if (GetArcConfig == true)
            {
                GetArcConfig = false;
                arcConfig = devM.GetData<SmpArcConfig>();
            }

            data = devM.GetData<SmpActData>();

            if (data != null)
                FunkcniKomunikace = true;
            else
            {
                if (FunkcniKomunikace)
                    FunkcniKomunikace = false;
                return;
            }


            NejakaDataNactena = true;

            // For PA33, configVersion is forced to the device counter, so the comparison below
            // never calls UpdateConfig for this type.
            if (devM.DeviceConnected.isDeviceType(EDeviceType.DT1_PA33))
                configVersion = data.configChange;

            if (data.configChange != configVersion)
            {
                this.configVersion = data.configChange;
                UpdateConfig();
            }

            // PA33 readings use unit multipliers for the three phases; TU[3] and TI[3] keep
            // earlier values but are not read on this path. A raw uLL of 9200 gives 9200 / 40 =
            // 230, and a raw iL of 5000 gives 1.
            if (this.devM.DeviceConnected.isDeviceType(EDeviceType.DT1_PA33))
            {
                TI[0] = TI[1] = TI[2] = 1;
                TU[0] = TU[1] = TU[2] = 1;
                ti = tu = 1;

                frekvence = this.data.freq / 100f;
                for (int i = 0; i < 3; i++)
                {
                    uLL[i] = this.data.uLL[i] / 40f * TU[i];
                    uLN[i] = this.data.uLN[i] / 40f * TU[i];
                    iL[i] = this.data.iL[i] / 5000f * TI[i];
                    pwr[i] = this.data.pwr[i] * TU[i] * TI[i];
                    var[i] = this.data.var[i] * TU[i] * TI[i];
                    S[i] = this.data.pwrfh[i] * TU[i] * TI[i];
                }

                // PA33 totals come from raw entry 3, and S is taken from the raw pwrfh values
                // rather than from the voltage times current product used further down.
                pwr[4] = this.data.pwr[3] * TU[0] * TI[0];
                var[4] = this.data.var[3] * TU[0] * TI[0];
                S[4] = this.data.pwrfh[3] * TU[0] * TI[0];

                uTHD[0] = this.data.uTHD[0] / 100f;
                uTHD[1] = this.data.uTHD[1] / 100f;
                uTHD[2] = this.data.uTHD[2] / 100f;

                iTHD[0] = this.data.iTHD[0] / 100f;
                iTHD[1] = this.data.iTHD[1] / 100f;
                iTHD[2] = this.data.iTHD[2] / 100f;

                OnDataWasUpdated();
                return;
            }

            if (SIMONPQ == true)
            {
                int mpxIndex = 0;
                // ActMPX of 100 or more falls back to the multipliers at position 0.
                if (data.ActMPX < 100)
                    mpxIndex = data.ActMPX;
                TI[0] = TI[1] = TI[2] = S_TI[mpxIndex];
                TI[3] = S_TIN[mpxIndex];
            }

            // The raw value 65535 becomes NaN; otherwise it is divided by 100, so 5000 gives 50.
            frekvence = this.data.freq == 65535 ? float.NaN : this.data.freq / 100f;
            Analog = FloatFormat(data.analogValue, 1);
            for (int i = 0; i < 8; i++)
            {
                AnalogI[i] = FloatFormat(data.analogValueI[i], 2);
                AnalogO[i] = FloatFormat(data.analogValueO[i], 2);
            }
            PhaseOrder = data.phaseOrder;
            fiUnbI = data.fiUnbI;
            unbI = data.unbI;
            unbU = data.unbU;
            errCode = data.errCode;
            flags = data.flags;
            inputOutput = data.inputOutput;
            underfl = data.underfl;
            overfl = data.overfl;
            MPX = this.data.ActMPX;

            // For SMC_11, only bits 0 and 4 (mask 17) are kept in both flag words.
            if (devM.DeviceConnected.isDeviceType(EDeviceType.DT2_SMC_11))
            {
                underfl = underfl & 17;
                overfl = overfl & 17;
            }

            // SIMON_PLUS has its own channel layout and raises the event itself, so the rest of
            // this method is skipped.
            if (SIMON_PLUS)
            {
                this.UpdateSIMON_PLUS(data);
                return;
           }

            // For M_NOVAR the i = 3 value of dQ is computed with TU[3] and TI[3], then replaced by
            // one scaled with the phase-0 multipliers.
            if (devM.DeviceConnected.isDeviceType(EDeviceType.DT1_M_NOVAR))
            {
                for (int i = 0; i < 4; i++)
                {
                    dQ[i] = this.data.dQ[i] * TU[i] * TI[i];
                    rcQ[i] = this.data.rcQ[i];
                    rlQ[i] = this.data.rlQ[i];
                    regTime[i] = this.data.regTimeStart[i] / this.data.regTime[i];
                }

                dQ[3] = this.data.dQ[3] * TU[0] * TI[0];
            }

            // Only three line-to-line voltages exist, while phase voltages, currents, THD and
            // phasors cover all four channels.
            for (int i = 0; i < 3; i++)
            {
                uLL[i] = this.data.uLL[i] / 40f * TU[i];
                pst[i] = this.data.pst[i];
                plt[i] = this.data.plt[i];
            }

            for (int i = 0; i < 4; i++)
            {
                uLN[i] = this.data.uLN[i] / 40f * TU[i];
                iL[i] = this.data.iL[i] / 5000f * TI[i];
                uTHD[i] = this.data.uTHD[i] / 100f;
                iTHD[i] = this.data.iTHD[i] / 100f;
                Uf[i] = this.data.Phasors.Uf[i] / 40f * TU[i];
                If[i] = this.data.Phasors.If[i] / 5000f * TI[i];
                // Phasor angles are only divided by 4096; no degree conversion is applied here,
                // unlike the harmonic angles below.
                FiU[i] = this.data.Phasors.FiU[i] / 4096f;
                FiI[i] = this.data.Phasors.FiI[i] / 4096f;
            }

            // Output slot 3 reads raw slot 4; output slot 4 is filled afterwards as the sum of
            // phases 0 to 2.
            int index = 0;
            for (int i = 0; i < 4; i++)
            {
                if (i == 3)
                    index = 4;
                else
                    index = i;

                pwr[i] = this.data.pwr[index] * TU[i] * TI[i];
                pwrfh[i] = this.data.pwrfh[index] * TU[i] * TI[i];
                var[i] = this.data.var[index] * TU[i] * TI[i];
                varfh[i] = this.data.varfh[index] * TU[i] * TI[i];
                // Apparent power is recomputed from the scaled voltage and current, and D is
                // sqrt(S² − P² − Q²) clamped at 0: S 10, P 6 and Q 6 give sqrt(28) ≈ 5.29, while a
                // negative radicand gives 0 instead of NaN.
                S[i] = uLN[i] * iL[i];

                if (S[i] * S[i] - pwr[i] * pwr[i] - var[i] * var[i] < 0)
                    D[i] = 0;
                else
                    D[i] = (float)Math.Sqrt((double)(S[i] * S[i] - pwr[i] * pwr[i] - var[i] * var[i]));
                // PF is |P| / S capped at 1, and NaN when S is not positive; P −8 with S 10 gives
                // 0.8.
                PF[i] = S[i] > 0 ? (pwr[i] < 0 ? -pwr[i] : pwr[i]) / S[i] : float.NaN;
                if (PF[i] > 1) PF[i] = 1;
                // CosFi uses the fundamental powers: Pfh 3 and Qfh 4 give 3 / 5 = 0.6, and when
                // both are 0 the float division yields NaN.
                CosFi[i] = pwrfh[i] / (float)Math.Sqrt((double)(pwrfh[i] * pwrfh[i] + varfh[i] * varfh[i]));
            }

            // Totals sum phases 0 to 2 only, and the total PF and CosFi are recomputed from the
            // summed powers instead of averaging the per-phase values.
            pwr[4] = pwr[0] + pwr[1] + pwr[2];
            pwrfh[4] = pwrfh[0] + pwrfh[1] + pwrfh[2];
            var[4] = var[0] + var[1] + var[2];
            varfh[4] = varfh[0] + varfh[1] + varfh[2];
            S[4] = S[0] + S[1] + S[2];
            D[4] = D[0] + D[1] + D[2];
            PF[4] = S[4] > 0 ? (pwr[4] < 0 ? -pwr[4] : pwr[4]) / S[4] : float.NaN;
            if (PF[4] > 1) PF[4] = 1;
            CosFi[4] = pwrfh[4] / (float)Math.Sqrt((double)(pwrfh[4] * pwrfh[4] + varfh[4] * varfh[4]));

            // All 50 harmonic orders of the four channels are converted; 65535 in magnitudes and
            // 32767 in angles become NaN. Angles are divided by 4096, converted with 180/π and
            // passed to AngelToInterval, and all values are rounded by FloatFormat.
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 50; j++)
                {
                    HsgU[i][j] = this.data.HsgU[i][j] == 65535 ? float.NaN : FloatFormat(this.data.HsgU[i][j] / 40f * TU[i], 2);
                    HsgI[i][j] = this.data.HsgI[i][j] == 65535 ? float.NaN : FloatFormat(this.data.HsgI[i][j] / 5000f * TI[i], 4);
                    IHsgU[i][j] = this.data.IHsgU[i][j] == 65535 ? float.NaN : FloatFormat(this.data.IHsgU[i][j] / 40f * TU[i], 2);
                    IHsgI[i][j] = this.data.IHsgI[i][j] == 65535 ? float.NaN : FloatFormat(this.data.IHsgI[i][j] / 5000f * TI[i], 4);
                    FiHsgUI[i][j] = this.data.FiHsgUI[i][j] == 32767 ? float.NaN : FloatFormat(QUADETORConvert.AngelToInterval((float)(this.data.FiHsgUI[i][j] / 4096f * 180 / Math.PI)), 1);
                }
            }

            // When the device sends auxiliary data, the 512 values are copied only at MPX 0, the
            // event is raised and the waveform update is skipped for this poll.
            if (data.PomocnaData)
            {
                MPX = this.data.ActMPX;
                PomocnaData = true;
                if (MPX == 0)
                {
                    for (int i = 0; i < 512; i++)
                        pomocnaData[i] = data.pomocnaData[i];
                }
                OnDataWasUpdated();
                return;
            }

            // Voltage waveforms are scaled by the device calibration factor and TU; when a shorter
            // set arrives, entries past its length keep their older values.
            for (int i = 0; i < 4; i++)
            {
                if (waveSamples[i].Length < data.waveSamples[i].Length)
                    waveSamples[i] = new float[data.waveSamples[i].Length];

                for (int j = 0; j < data.waveSamples[i].Length; j++)
                {
                    waveSamples[i][j] = data.waveSamples[i][j] * data.KalibracniU * TU[i];
                }
            }

            // Current waveform row i uses the multiplier TI[i − 4] of the same channel.
            for (int i = 4; i < 8; i++)
            {
                if (waveSamples[i].Length < data.waveSamples[i].Length)
                    waveSamples[i] = new float[data.waveSamples[i].Length];

                for (int j = 0; j < data.waveSamples[i].Length; j++)
                {
                    waveSamples[i][j] = data.waveSamples[i][j] * data.KalibracniI * TI[i - 4];
                }
            }

            OnDataWasUpdated();
        }

        /// <summary>
        /// Maps SMC and SMD readings onto the shared arrays with unit multipliers; iL is reused as
        /// an 11-slot container holding AC current, DC current and temperature values.
        /// </summary>
        private void SMCDtoSMPD()
        {
            this.TI[0] = this.TI[1] = this.TI[2] = 1;
            this.TU[0] = this.TU[1] = this.TU[2] = 1;
            this.ti = this.tu = 1;

            if (iL.Length < 11)
                iL = new float[11];

            // The value 32767 becomes NaN; other currents are scaled by 0.01, so 1234 gives 12.34.
            iL[0] = dataSMC.Iac == 32767 ? float.NaN : dataSMC.Iac*0.01f;
            iL[1] = dataSMC.Iacavg == 32767 ? float.NaN : dataSMC.Iacavg*0.01f;
            iL[2] = dataSMC.Iacavgmax == 32767 ? float.NaN : dataSMC.Iacavgmax*0.01f; ;
            iL[3] = dataSMC.Iacavgmin == 32767 ? float.NaN : dataSMC.Iacavgmin*0.01f; ;
            iL[4] = dataSMC.Idc == 32767 ? float.NaN : dataSMC.Idc*0.01f;
            iL[5] = dataSMC.Idcavg == 32767 ? float.NaN : dataSMC.Idcavg*0.01f; ;
            iL[6] = dataSMC.Idcavgmax == 32767 ? float.NaN : dataSMC.Idcavgmax*0.01f; ;
            iL[7] = dataSMC.Idcavgmin == 32767 ? float.NaN : dataSMC.Idcavgmin*0.01f; ;
            // Temperatures are copied unscaled, and 127 becomes NaN.
            iL[8] = dataSMC.Temp == 127 ? float.NaN : dataSMC.Temp;
            iL[9] = dataSMC.Tempmax == 127 ? float.NaN : dataSMC.Tempmax;
            iL[10] = dataSMC.Tempmin == 127 ? float.NaN : dataSMC.Tempmin;
            inputOutput = dataSMC.Output;
            errCode = dataSMC.HWError;
            NejakaDataNactena = true;
        }

        /// <summary>
        /// Copies SMY readings that need no scaling into the shared arrays; the multipliers are set
        /// to 1 so that consumers applying TU and TI see unchanged values.
        /// </summary>
        private void SMYDtoSMPD()
        {
            this.TI[0] = this.TI[1] = this.TI[2] = 1;
            this.TU[0] = this.TU[1] = this.TU[2] = 1;
            this.ti = this.tu = 1;

            frekvence = dataSMY.Frc;
            // An infinite temperature value is stored as NaN.
            Analog = Single.IsInfinity(dataSMY.Tc) ? Single.NaN : dataSMY.Tc;
            unbU = float.NaN;
            unbI = float.NaN;
            fiUnbI = float.NaN;
            // The device reports no fundamental powers or distortion power, so these fields and
            // the total CosFi are set to NaN; the totals built from them below therefore come out
            // NaN as well.
            for (int i = 0; i < 5; i++)
            {
                pwrfh[i] = Single.NaN;
                varfh[i] = Single.NaN;
                D[i] = Single.NaN;
            }
            CosFi[4] = Single.NaN;

            uLN[0] = dataSMY.U1c;
            uLL[0] = dataSMY.Upp1c;
            iL[0] = dataSMY.I1c;
            pwr[0] = dataSMY.P1c;
            var[0] = dataSMY.Q1c;
            S[0] = dataSMY.S1c;
            uTHD[0] = dataSMY.ThdU1c;
            iTHD[0] = dataSMY.ThdI1c;
            PF[0] = dataSMY.PF1c;
            CosFi[0] = dataSMY.Cos1c;

            uLN[1] = dataSMY.U2c;
            uLL[1] = dataSMY.Upp2c;
            iL[1] = dataSMY.I2c;
            pwr[1] = dataSMY.P2c;
            var[1] = dataSMY.Q2c;
            S[1] = dataSMY.S2c;
            uTHD[1] = dataSMY.ThdU2c;
            iTHD[1] = dataSMY.ThdI2c;
            PF[1] = dataSMY.PF2c;
            CosFi[1] = dataSMY.Cos2c;

            uLN[2] = dataSMY.U3c;
            uLL[2] = dataSMY.Upp3c;
            iL[2] = dataSMY.I3c;
            pwr[2] = dataSMY.P3c;
            var[2] = dataSMY.Q3c;
            S[2] = dataSMY.S3c;
            uTHD[2] = dataSMY.ThdU3c;
            iTHD[2] = dataSMY.ThdI3c;
            PF[2] = dataSMY.PF3c;
            CosFi[2] = dataSMY.Cos3c;

            pwr[4] = pwr[0] + pwr[1] + pwr[2];
            pwrfh[4] = pwrfh[0] + pwrfh[1] + pwrfh[2];
            var[4] = var[0] + var[1] + var[2];
            varfh[4] = varfh[0] + varfh[1] + varfh[2];
            S[4] = S[0] + S[1] + S[2];
            D[4] = D[0] + D[1] + D[2];
            // Total PF is |P| / S from the summed phases, capped at 1, and NaN when the total S is
            // not positive.
            PF[4] = S[4] > 0 ? (pwr[4] < 0 ? -pwr[4] : pwr[4])/S[4] : float.NaN;
            if (PF[4] > 1) PF[4] = 1;

            for (int i = 0; i < 3; i++)
            {
                // 24 harmonic orders per phase are stored from index 1, leaving index 0 and the
                // fourth channel untouched; index 24 fits the 25-entry rows.
                for (int j = 0; j < 24; j++)
                {
                    HsgU[i][j+1] = dataSMY.HarmUc[i, j];
                    HsgI[i][j+1] = dataSMY.HarmIc[i, j];
                }
            }

            NejakaDataNactena = true;
        }

        /// <summary>
        /// Converts SIMON_PLUS readings: three phases plus a fourth current channel, with 25
        /// harmonic orders and −Infinity instead of NaN as the marker for 65535 and 32767.
        /// </summary>
        private void UpdateSIMON_PLUS(SmpActData data)
        {
            for (int i = 0; i < 3; i++)
            {
                uLL[i] = data.uLL[i] / 40f * TU[i];
                uLN[i] = data.uLN[i] / 40f * TU[i];
                uTHD[i] = data.uTHD[i] == 65535 ? Single.NaN : data.uTHD[i] / 100f;
                iTHD[i] = data.iTHD[i] == 65535 ? Single.NaN : data.iTHD[i] / 100f;
                Uf[i] = data.Phasors.Uf[i] / 40f * TU[i];
                If[i] = data.Phasors.If[i] / 5000f * TI[i];
                FiU[i] = data.Phasors.FiU[i] / 4096f;
                FiI[i] = data.Phasors.FiI[i] / 4096f;
                pst[i] = data.pst[i];
                plt[i] = data.plt[i];
                iL[i] = data.iL[i] / 5000f * TI[i];
                pwr[i] = data.pwr[i] * TU[i] * TI[i];
                pwrfh[i] = data.pwrfh[i] * TU[i] * TI[i];
                var[i] = data.var[i] * TU[i] * TI[i];
                varfh[i] = data.varfh[i] * TU[i] * TI[i];
                // Apparent power, distortion power, PF and CosFi follow the same formulas as in
                // UpdateData, including the clamp of a negative radicand to 0.
                S[i] = uLN[i] * iL[i];

                if (S[i] * S[i] - pwr[i] * pwr[i] - var[i] * var[i] < 0)
                    D[i] = 0;
                else
                    D[i] = (float)Math.Sqrt((double)(S[i] * S[i] - pwr[i] * pwr[i] - var[i] * var[i]));

                PF[i] = S[i] > 0 ? (pwr[i] < 0 ? -pwr[i] : pwr[i]) / S[i] : float.NaN;
                if (PF[i] > 1) PF[i] = 1;
                CosFi[i] = pwrfh[i] / (float)Math.Sqrt((double)(pwrfh[i] * pwrfh[i] + varfh[i] * varfh[i]));
            }

            // The fourth channel only has a current and its THD, with no voltage or power values.
            iL[3] = data.iL[3] / 5000f * TI[3];
            iTHD[3] = data.iTHD[3] / 100f;

            pwr[4] = pwr[0] + pwr[1] + pwr[2];
            pwrfh[4] = pwrfh[0] + pwrfh[1] + pwrfh[2];
            var[4] = var[0] + var[1] + var[2];
            varfh[4] = varfh[0] + varfh[1] + varfh[2];
            S[4] = S[0] + S[1] + S[2];
            D[4] = D[0] + D[1] + D[2];
            PF[4] = S[4] > 0 ? (pwr[4] < 0 ? -pwr[4] : pwr[4]) / S[4] : float.NaN;
            if (PF[4] > 1) PF[4] = 1;
            CosFi[4] = pwrfh[4] / (float)Math.Sqrt((double)(pwrfh[4] * pwrfh[4] + varfh[4] * varfh[4]));

            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 25; j++)
                {
                    HsgU[i][j] = this.data.HsgU[i][j] == 65535 ? (float.NegativeInfinity) : FloatFormat(this.data.HsgU[i][j] / 40f * TU[i], 2);
                    HsgI[i][j] = this.data.HsgI[i][j] == 65535 ? (float.NegativeInfinity) : FloatFormat(this.data.HsgI[i][j] / 5000f * TI[i], 4);
                    IHsgU[i][j] = this.data.IHsgU[i][j] == 65535 ? (float.NegativeInfinity) : FloatFormat(this.data.IHsgU[i][j] / 40f * TU[i], 2);
                    IHsgI[i][j] = this.data.IHsgI[i][j] == 65535 ? (float.NegativeInfinity) : FloatFormat(this.data.IHsgI[i][j] / 5000f * TI[i], 4);
                    FiHsgUI[i][j] = this.data.FiHsgUI[i][j] == 32767 ? (float.NegativeInfinity) : FloatFormat(QUADETORConvert.AngelToInterval((float)(this.data.FiHsgUI[i][j] / 4096f * 180 / Math.PI)), 1);
                }
            }
            // Harmonics for the fourth channel cover current only, scaled with TI[3].
            for (int i = 0; i < 25; i++)
            {
                HsgI[3][i] = this.data.HsgI[3][i] == 65535 ? float.NegativeInfinity : FloatFormat(this.data.HsgI[3][i] / 5000f * TI[3], 4);
                IHsgI[3][i] = this.data.IHsgI[3][i] == 65535 ? (float.NegativeInfinity) : FloatFormat(this.data.IHsgI[3][i] / 5000f * TI[3], 4);
            }
            // The fourth angle row is dropped, so anything reading FiHsgUI[3] after this runs has
            // to handle null.
            FiHsgUI[3] = null;

            // Unlike UpdateData, the auxiliary data is copied at any MPX value, and the waveforms
            // are then skipped for this poll.
            if (data.PomocnaData)
            {
                PomocnaData = true;
                for (int i = 0; i < 512; i++)
                    pomocnaData[i] = data.pomocnaData[i];
            }
            else
            {
                for (int i = 0; i < 3; i++)
                {
                    if (waveSamples[i].Length < data.waveSamples[i].Length)
                        waveSamples[i] = new float[data.waveSamples[i].Length];

                    for (int j = 0; j < data.waveSamples[i].Length; j++)
                    {
                        waveSamples[i][j] = data.waveSamples[i][j] * data.KalibracniU * TU[i];
                    }
                }

                // One current waveform arrives per poll, from raw row 4, and is stored in row 4 +
                // MPX: MPX 2 fills row 6. MPX values of 3 or more skip it, and every row is scaled
                // with TI[0].
                if (MPX < 3)
                {
                    if (waveSamples[4 + MPX].Length < data.waveSamples[4].Length)
                        waveSamples[4 + MPX] = new float[data.waveSamples[4].Length];

                    for (int j = 0; j < data.waveSamples[4].Length; j++)
                        waveSamples[4 + MPX][j] = data.waveSamples[4][j] * data.KalibracniI * TI[0];
                }

            }
            OnDataWasUpdated();
        }

        /// <summary>
        /// Rounds to Mist decimals, lowering the count for large values: 1234.567 with 2 gives
        /// 1234.6 and 12345.67 gives 12346. Math.Round rounds midpoints to even by default, so
        /// 0.125 with 2 gives 0.12. Only positive values above the bounds get fewer decimals.
        /// </summary>
        public static float FloatFormat(float value, int Mist)
        {
            if (value > 1000 && Mist > 1) Mist = 1;
            if (value > 10000) Mist = 0;
            return (float)Math.Round((double)value, Mist);
        }
        #endregion

        #region Privátní

        /// <summary>
        /// Sends this instance as the sender with a new EventArgs; when nothing is subscribed it
        /// does nothing.
        /// </summary>
        public virtual void OnDataWasUpdated()
        {
            if (DataWasUpdated != null)
                DataWasUpdated(this, new EventArgs());
        }
        #endregion

        #endregion
    }
}
