/*
 * Controls a calibrator's phase-1 voltage and current output by sending newline-terminated text
 * commands and reading replies. Two static classes do the same job over different links: the first
 * uses a TcpIpIO channel kept in Globls.cm, the second uses VISA calls on a session handle. In
 * both, callers put targets into the static Gvalues fields, directly or through SetValues/SetU.
 * SetByValues then turns those targets into enable flags, range choices, amplitude or
 * first-harmonic commands, and a final output on/off. OpenPort must succeed first, because every
 * command goes through the channel or session it opens. The first class can also ramp the voltage
 * amplitude in steps instead of setting it at once.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using QUADETOR.Communication;
using QUADETOR.Lib;
using System.Globalization;
using System.Threading;

namespace QUADETOR.Structures.Calibrators
{
    /// <summary>
    /// All members are static, so there is a single shared connection and a single set of target
    /// values for the whole process.
    /// </summary>
    public class FlukeKalibrator : Object
    {
        /// <summary>
        /// Holds the open channel and whether the last identification check passed. OpenPort_Int
        /// replaces cm and sets connected.
        /// </summary>
        public class Globls
        {
            public static QUADETOR.Communication.AbstractChannel cm;
            public static bool connected = false;
        }
        public class Gvalues
        {
            public static float U = 230;
            public static float I = 0.5f;
            public static float F = 50;
            public static float Fi = 0;
            public static bool Uenable = true;
            public static bool Ienable = true;
            /// <summary>
            /// Decides whether SetByValues and SetSlowMode end with output ON. Vypni leaves it
            /// unchanged, so a later SetByValues can switch output back on.
            /// </summary>
            public static bool Zapnuto = false;

            /// <summary>
            /// Range numbers last sent to the instrument. A range command is sent only when the
            /// newly chosen number differs. The starting value of -1 matches no range, so the first
            /// call always sends one.
            /// </summary>
            public static int Urozsah = -1;
            public static int Irozsah = -1;
            /// <summary>
            /// Harmonic lists that SetHarmonics sends. Each entry becomes one command built from
            /// SHarm.ToString.
            /// </summary>
            public static List<SHarm> Uh = new List<SHarm>();
            public static List<SHarm> Ih = new List<SHarm>();


                public static bool _SlowValues = false;
                /// <summary>
                /// Setting true runs SetSlowMode immediately and stores the flag in _SlowValues.
                /// SetByValues checks that field to choose the stepped SlowMode path.
                /// </summary>
                public static bool SlowValues
                {
                    get { return false; }
                    set
                    {
                        if (value)
                        { SetSlowMode(); }
                        _SlowValues = value;
                    }
                }

            /// <summary>
            /// One harmonic entry: its order number, its amplitude and its phase, as SetHarmonics
            /// sends them.
            /// </summary>
            public struct SHarm
            {
                public Int32 number;
                public float Value;
                public float Phase;

                public SHarm(Int32 number, float Amplitude, float Phase){
                    this.number = number;
                    this.Value = Amplitude;
                    this.Phase = Phase;
                }
                /// <summary>
                /// Uses invariant formatting, so the decimal separator is always a dot whatever the
                /// current culture. For example, number 3, Value 10.5 and Phase 45 give "3
                /// 10.5,45".
                /// </summary>
                public override string ToString()
                {
                    return number + " " + Value.ToString(NumberFormatInfo.InvariantInfo) + "," + Phase.ToString(NumberFormatInfo.InvariantInfo);
                }
            }
        }

        /// <summary>
        /// Voltage amplitude most recently sent by SetSlowMode or SlowMode. SlowMode uses it as the
        /// starting point of its ramp.
        /// </summary>
        public static float ActValueU;
        public static float ActValueI;


        /// <summary>
        /// Tries the addresses in turn and keeps the first that answers *IDN? with a reply
        /// containing "Fluke". The addresses and the port are registry settings (RegENVIS key
        /// "Fluke", values "IP" and "Port"); without them the two fixed addresses and port 1234.
        /// </summary>
        public static bool OpenPort(int Addr)
        {
            foreach (string IP in RegENVIS.Read("Fluke", "IP", new string[] { "10.0.0.70", "10.0.0.80" }))
                if (OpenPort_Int(Addr, IP))
                { return true; }
            return false;
        }
        /// <summary>
        /// Connects to one IP address and keeps the channel only if the identification reply
        /// contains the expected text. Any earlier channel is closed first, so at most one stays
        /// open.
        /// </summary>
        public static bool OpenPort_Int(int Addr, string IP)
        {
            if (FlukeKalibrator.Globls.cm != null)
            { FlukeKalibrator.Globls.cm.close(); }
            
            // The port setting is cast to ushort. The two 2000 timeouts bound both connecting and
            // waiting for each byte, so an unreachable address fails quickly and OpenPort can move
            // on to the next one.
            FlukeKalibrator.Globls.cm = new TcpIpIO(IP, (ushort)RegENVIS.Read("Fluke", "Port", 1234));
            FlukeKalibrator.Globls.cm.Timeout_Connection = 2000;
            FlukeKalibrator.Globls.cm.Timeout_Byte = 2000;
            try
            {
                FlukeKalibrator.Globls.cm.open();

                // If no reply comes, GetData returns null and s.IndexOf throws. The catch then
                // returns false.
                SendCmd("*IDN?");
                string s = GetData();
                // Ordinal-free substring test, so any reply that contains the text anywhere counts
                // as a match.
                if (s.IndexOf("Fluke") < 0)
                {
                    Globls.connected = false;
                    return false;
                }
                Globls.connected = true;
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Fire-and-forget write: null or empty commands are skipped, and every exception,
        /// including a null channel, is swallowed. A failed send is therefore invisible to callers.
        /// </summary>
        public static void SendCmd(string Cmd)
        {
            try
            {
                if (String.IsNullOrEmpty(Cmd))
                { return; }
                // The instrument expects each command to end with a line feed.
                Cmd = Cmd + "\n";
                FlukeKalibrator.Globls.cm.write(null, Zapamatuj.StringToQuadetorLong(Cmd));
              
            }
            catch { }
        }
        /// <summary>
        /// Reads everything the channel returns and converts it to a string. It returns null when
        /// nothing comes back or when the read throws.
        /// </summary>
        public static string GetData()
        {
            try
            {

                QUADETOR.Structures.ByteArray res = FlukeKalibrator.Globls.cm.readAllData(null, true);
                if (res == null)
                { return null; }

                return QUADETOR.Lib.Zapamatuj.ByteArrayToString(res);


            }
            catch
            { return null; }
        }
        /// <summary>
        /// Sends three ++ configuration lines: address 18, mode 1 and EOI-terminated reads.
        /// </summary>
        public static void SendSetUpCommands()
        {
            SendCmd("++addr 18");
            SendCmd("++mode 1");
            SendCmd("++read eoi");
        }

        /// <summary>
        /// Prepares a low-voltage starting point for SlowMode. It forces U and ActValueU to 25,
        /// turns output off, selects voltage range 2 and current range 2, and then restores output
        /// only if Zapnuto is set.
        /// </summary>
        public static void SetSlowMode()
        {
            
            // Because U is set to 25 just above, the check that follows always enables voltage.
            // The current flag still follows I.
            Gvalues.U = 25;
            ActValueU = 25;
            
            if (Gvalues.U == 0)
                Gvalues.Uenable = false;
            else
                Gvalues.Uenable = true;
            if (Gvalues.I == 0)
                Gvalues.Ienable = false;
            else
                Gvalues.Ienable = true;
           
            
            
            // Output is switched off before the range changes and is only turned back on at the
            // end.
            SendCmd("OUTPut OFF");
            if (Gvalues.Uenable)
                SendCmd("PHASe1:VOLTage ON");
            else
                SendCmd("PHASe1:VOLTage OFF");
            if (Gvalues.Ienable)
                SendCmd("PHASe1:CURRent ON");
            else
                SendCmd("PHASe1:CURRent OFF");
            SendCmd("FREQ " + Gvalues.F.ToString(NumberFormatInfo.InvariantInfo));


            // The cached range numbers are updated here, so a later SetByValues or SlowMode skips
            // re-sending these same ranges.
            Gvalues.Urozsah = 2;
            SendCmd("PHAS1:VOLT:RANG 23,336");
            // Each range command is followed by a four-second pause before the next command, so
            // this method takes at least eight seconds.
            Thread.Sleep(4000);
            Gvalues.Irozsah = 2;
            SendCmd("PHAS1:CURR:RANG 0.5,5");
            Thread.Sleep(4000);
            
            SendCmd("PHASe1:VOLT:MHARmonics OFF");
            SendCmd("PHAS1:VOLT:MHAR:AMPL " + Gvalues.U.ToString(NumberFormatInfo.InvariantInfo));
            // A zero phase uses a plain current amplitude. Any other phase sends harmonic 1 with
            // amplitude and phase, for example "PHAS1:CURR:MHAR:HARM1 0.5,30".
            if (Gvalues.Fi == 0)
            {
                SendCmd("PHAS1:CURR:MHARmonics OFF");
                SendCmd("PHAS1:CURR:MHAR:AMPL " + Gvalues.I.ToString(NumberFormatInfo.InvariantInfo));
            }
            else
            {
                SendCmd("PHAS1:CURR:MHARmonics ON");
                SendCmd("PHAS1:CURR:MHAR:HARM1 " + Gvalues.I.ToString(NumberFormatInfo.InvariantInfo) + "," + Gvalues.Fi.ToString(NumberFormatInfo.InvariantInfo));
            }
            if (Gvalues.Zapnuto)
                SendCmd("OUTPut ON");
        }

         
       
        
        /// <summary>
        /// Ramps the voltage amplitude from ActValueU up to Gvalues.U with output on, then sets the
        /// current range and value. It sends no frequency or voltage range command, so the voltage
        /// range stays whatever was last selected, for example 23–336 by SetSlowMode.
        /// </summary>
        public static void SlowMode()
        {
            if (Gvalues.U == 0)
                Gvalues.Uenable = false;
            else
                Gvalues.Uenable = true;
            if (Gvalues.I == 0)
                Gvalues.Ienable = false;
            else
                Gvalues.Ienable = true;

            if (Gvalues.Uenable)
                SendCmd("PHASe1:VOLTage ON");
            else
                SendCmd("PHASe1:VOLTage OFF");
            if (Gvalues.Ienable)
                SendCmd("PHASe1:CURRent ON");
            else
                SendCmd("PHASe1:CURRent OFF");




            // The step is +5 only when the target is above the current amplitude. Equal or lower
            // targets give -5, and then the outer check below skips the ramp entirely.
            Single PostupVnahoru = (Gvalues.U > ActValueU) ?  5 : -5;

            SendCmd("OUTPut ON");
            Thread.Sleep(200);
            // With a lower or equal target there is no ramp: the final amplitude is sent in one
            // step after the loop.
            if (PostupVnahoru > 0)
            {
            // The ramp is capped at 1000 steps. Trace from 25 to 230: +5 steps reach 45; +1 steps
            // go from 45 to 60; +2 steps go to 100; +3 steps run 100, 103 … 148, 151; then +5
            // steps run 156 … 231, and the check stops the loop at 231.
            for (int i = 0; i < 1000; i++)
            {
                if(PostupVnahoru > 0){ 
                    if (ActValueU >= Gvalues.U) { break; }
                }
                else
                {
                    if (ActValueU <= Gvalues.U) { break; }
                } 

                // Between 43 and 150 the step size shrinks to 1, 2 or 3, with 100 ms pauses.
                // Elsewhere the step is 5, with 200 ms pauses.
                if (PostupVnahoru > 0 && ActValueU >= 43 && ActValueU< 60)
                {

                    ActValueU += 1;
                    SendCmd("PHAS1:VOLT:MHAR:AMPL " + ActValueU.ToString(NumberFormatInfo.InvariantInfo));
                    Thread.Sleep(100);
                }
                else
                if (PostupVnahoru > 0 && ActValueU >= 60 && ActValueU < 100)
                {

                    ActValueU += 2;
                    SendCmd("PHAS1:VOLT:MHAR:AMPL " + ActValueU.ToString(NumberFormatInfo.InvariantInfo));
                    Thread.Sleep(100);
                }
                else
                if (PostupVnahoru > 0 && ActValueU >= 100 && ActValueU < 150)
                {

                    ActValueU += 3;
                    SendCmd("PHAS1:VOLT:MHAR:AMPL " + ActValueU.ToString(NumberFormatInfo.InvariantInfo));
                    Thread.Sleep(100);
                }
                else
                {
                    ActValueU += PostupVnahoru;
                    SendCmd("PHAS1:VOLT:MHAR:AMPL " + ActValueU.ToString(NumberFormatInfo.InvariantInfo));
                    Thread.Sleep(200);
                }

               
            }
            }
            // The last ramp step can overshoot, as in 231 for a target of 230. Setting ActValueU
            // to the exact target and resending it removes the overshoot and keeps ActValueU equal
            // to the sent amplitude.
            ActValueU = Gvalues.U;
            SendCmd("PHAS1:VOLT:MHAR:AMPL " + ActValueU.ToString(NumberFormatInfo.InvariantInfo));

            // Same thresholds as in SetByValues. Here only the current channel is switched off and
            // on around the range change, so the voltage output stays up.
            if (Gvalues.Ienable)
            {
                if (Gvalues.I > 5f)
                {
                    if (Gvalues.I > 10f)
                    {
                        if (Gvalues.Irozsah != 4)
                        {
                            Gvalues.Irozsah = 4;
                            SendCmd("PHASe1:CURRent OFF");
                            SendCmd("PHAS1:CURR:RANG 2,21");
                            SendCmd("PHASe1:CURRent ON");
                            Thread.Sleep(4000);
                        }
                    }
                    else
                    {
                        if (Gvalues.Irozsah != 3)
                        {
                            Gvalues.Irozsah = 3;
                            SendCmd("PHASe1:CURRent OFF");
                            SendCmd("PHAS1:CURR:RANG 1,10");
                            SendCmd("PHASe1:CURRent ON");
                            Thread.Sleep(4000);
                        }
                    }
                }
                else
                    if (Gvalues.I >= 0.5)
                    {
                        if (Gvalues.Irozsah != 2)
                        {
                            Gvalues.Irozsah = 2;

                            SendCmd("PHASe1:CURRent OFF");
                            SendCmd("PHAS1:CURR:RANG 0.5,5");
                            SendCmd("PHASe1:CURRent ON");
                            Thread.Sleep(4000);
                        }
                    }
                    else
                    {
                        if (Gvalues.Irozsah != 1)
                        {
                            Gvalues.Irozsah = 1;
                            SendCmd("PHASe1:CURRent OFF");
                            SendCmd("PHAS1:CURR:RANG 0.05,0.5");
                            SendCmd("PHASe1:CURRent ON");
                            Thread.Sleep(4000);
                        }
                    }
            }
            if (Gvalues.Fi == 0)
            {
                SendCmd("PHAS1:CURR:MHARmonics OFF");
                SendCmd("PHAS1:CURR:MHAR:AMPL " + Gvalues.I.ToString(NumberFormatInfo.InvariantInfo));
            }
            else
            {
                SendCmd("PHAS1:CURR:MHARmonics ON");
                SendCmd("PHAS1:CURR:MHAR:HARM1 " + Gvalues.I.ToString(NumberFormatInfo.InvariantInfo) + "," + Gvalues.Fi.ToString(NumberFormatInfo.InvariantInfo));
            }


            // Output ends ON regardless of Zapnuto.
            SendCmd("OUTPut ON");
        }
        /// <summary>
        /// Applies every Gvalues target in a fixed order: enable flags, frequency, voltage range
        /// and amplitude, current range and amplitude or phase, then output state. Range changes
        /// turn output off and wait four seconds each.
        /// </summary>
        public static void SetByValues()
        {
            // The stepped path replaces the whole method, including the frequency command, which
            // SlowMode does not send.
            if (Gvalues._SlowValues)
            {
                SlowMode();
                return;
            }
            // A zero target disables that quantity. Negative values still count as enabled.
            if (Gvalues.U == 0)
                Gvalues.Uenable = false;
            else
                Gvalues.Uenable = true;
            if (Gvalues.I == 0)
                Gvalues.Ienable = false;
            else
                Gvalues.Ienable = true;

            if (Gvalues.Uenable)
                SendCmd("PHASe1:VOLTage ON");
            else
                SendCmd("PHASe1:VOLTage OFF");
            if (Gvalues.Ienable)
                SendCmd("PHASe1:CURRent ON");
            else
                SendCmd("PHASe1:CURRent OFF");
            SendCmd("FREQ " + Gvalues.F.ToString(NumberFormatInfo.InvariantInfo));
            
            // The voltage range is chosen only when voltage is enabled. U above 336 selects range
            // 3, above 23 up to 336 selects range 2, and 23 or below selects range 1. For example,
            // 230 gives range 2 and "23,336".
            if (Gvalues.Uenable)
            {
                if (Gvalues.U > 336)
                {
                    if (Gvalues.Urozsah != 3)
                    {
                        Gvalues.Urozsah = 3;
                        SendCmd("OUTPut OFF");
                        SendCmd("PHAS1:VOLT:RANG 56,1008");
                        Thread.Sleep(4000);
                    }
                }
                else
                    if (Gvalues.U > 23)
                    {
                        if (Gvalues.Urozsah != 2)
                        {
                            Gvalues.Urozsah = 2;
                            SendCmd("OUTPut OFF");
                            SendCmd("PHAS1:VOLT:RANG 23,336");
                            Thread.Sleep(4000);
                        }
                    }
                    else
                    {
                        if (Gvalues.Urozsah != 1)
                        {
                            Gvalues.Urozsah = 1;
                            SendCmd("OUTPut OFF");
                            SendCmd("PHAS1:VOLT:RANG 2.3,33");
                            Thread.Sleep(4000);
                        }
                    }
            }
            // The amplitude is sent even when voltage is disabled, in which case it is 0.
            SendCmd("PHASe1:VOLT:MHARmonics OFF");
            SendCmd("PHAS1:VOLT:MHAR:AMPL " + Gvalues.U.ToString(NumberFormatInfo.InvariantInfo));
            // Current ranges use the same four bands as SlowMode, but here a change switches the
            // whole output off instead of only the current.
            if (Gvalues.Ienable)
            {
                if (Gvalues.I > 5f)
                {
                    if (Gvalues.I > 10f)
                    {
                        if (Gvalues.Irozsah != 4)
                        {
                            Gvalues.Irozsah = 4;
                            SendCmd("OUTPut OFF");
                            SendCmd("PHAS1:CURR:RANG 2,21");
                            Thread.Sleep(4000);
                        }
                    }
                    else
                    {
                        if (Gvalues.Irozsah != 3)
                        {
                            Gvalues.Irozsah = 3;
                            SendCmd("OUTPut OFF");
                            SendCmd("PHAS1:CURR:RANG 1,10");
                            Thread.Sleep(4000);
                        }
                    }
                }
                else
                    if (Gvalues.I >= 0.5)
                    {
                        if (Gvalues.Irozsah != 2)
                        {
                            Gvalues.Irozsah = 2;
                            SendCmd("OUTPut OFF");
                            SendCmd("PHAS1:CURR:RANG 0.5,5");
                            Thread.Sleep(4000);
                        }
                    }
                    else
                    {
                        if (Gvalues.Irozsah != 1)
                        {
                            Gvalues.Irozsah = 1;
                            SendCmd("OUTPut OFF");
                            SendCmd("PHAS1:CURR:RANG 0.05,0.5");
                            Thread.Sleep(4000);
                        }
                    }
            }
            if (Gvalues.Fi == 0)
            {
                SendCmd("PHAS1:CURR:MHARmonics OFF");
                SendCmd("PHAS1:CURR:MHAR:AMPL " + Gvalues.I.ToString(NumberFormatInfo.InvariantInfo));
            }
            else
            {
                SendCmd("PHAS1:CURR:MHARmonics ON");
                SendCmd("PHAS1:CURR:MHAR:HARM1 " + Gvalues.I.ToString(NumberFormatInfo.InvariantInfo) + "," + Gvalues.Fi.ToString(NumberFormatInfo.InvariantInfo));
            }


            // Output is on only when Zapnuto is set and at least one of voltage or current is
            // non-zero. In every other case it is off.
            if (Gvalues.Ienable || Gvalues.Uenable)
            {
                if (Gvalues.Zapnuto)
                    SendCmd("OUTPut ON");
                else
                    SendCmd("OUTPut OFF");
            }
            else
                SendCmd("OUTPut OFF");
        }
        /// <summary>
        /// Clears both harmonic tables and sends UNIT:ANGL DEG and ABS for the harmonic units. The
        /// phase and amplitude values sent later are interpreted under these settings.
        /// </summary>
        public static void ClearHarmonics()
        {
            SendCmd("PHASe1:VOLT:MHAR:CLEar");
            SendCmd("PHASe1:CURR:MHAR:CLEar");
            SendCmd("UNIT:ANGL DEG");
            SendCmd("UNIT:MHAR:CURR ABS");
            SendCmd("UNIT:MHAR:VOLT ABS");
        }
        /// <summary>
        /// Turns harmonic mode on for both quantities and sends every list entry in order. For
        /// example, entry {3, 10.5, 45} becomes "PHAS1:VOLT:MHAR:HARM3 10.5,45".
        /// </summary>
        public static void SetHarmonics()
        {
            SendCmd("PHASe1:VOLT:MHARmonics ON");
            SendCmd("PHASe1:CURR:MHARmonics ON");

            for (int i = 0; i < Gvalues.Uh.Count; i++)
            {
                SendCmd("PHAS1:VOLT:MHAR:HARM" + Gvalues.Uh[i]);
            }
            for (int i = 0; i < Gvalues.Ih.Count; i++)
            {
                SendCmd("PHAS1:CURR:MHAR:HARM" + Gvalues.Ih[i]);
            }
        }
        /// <summary>
        /// Sets frequency, voltage and current, resets the phase to 0 and arms output, then applies
        /// everything at once through SetByValues.
        /// </summary>
        public static void SetValues(float f, float U, float I)
        {
            FlukeKalibrator.Gvalues.F = f;
            FlukeKalibrator.Gvalues.U = U;
            FlukeKalibrator.Gvalues.I = I;
            FlukeKalibrator.Gvalues.Fi = 0;
            FlukeKalibrator.Gvalues.Zapnuto = true;
            SetByValues();
        }
        public static void SetValues(float f, float U, float I, float Fi)
        {
            FlukeKalibrator.Gvalues.F = f;
            FlukeKalibrator.Gvalues.U = U;
            FlukeKalibrator.Gvalues.I = I;
            FlukeKalibrator.Gvalues.Fi = Fi;
            FlukeKalibrator.Gvalues.Zapnuto = true;
            SetByValues();
        }
        /// <summary>
        /// Changes only the voltage target. Frequency, current and phase keep their previous
        /// Gvalues and are sent again by SetByValues.
        /// </summary>
        public static void SetU(float U)
        {
            FlukeKalibrator.Gvalues.U = U;
            FlukeKalibrator.Gvalues.Zapnuto = true;
            SetByValues();
        }
        /// <summary>
        /// Clears harmonics and switches output off, but leaves Zapnuto and the cached ranges as
        /// they are.
        /// </summary>
        public static void Vypni()
        {
            ClearHarmonics();
            SendCmd("OUTPut OFF");
        }
        /// <summary>
        /// Sends any raw command. A reply is read only when a '?' appears after the first
        /// character, so "*IDN?" returns the identification while a plain setting returns an empty
        /// string.
        /// </summary>
        public static string SendMessage(string msg)
        {
            SendCmd(msg);
            if (msg.IndexOf('?') > 0)
                return GetData();
            return "";
        }
    }

    /// <summary>
    /// Same control logic as FlukeKalibrator, but it talks through VISA to a GPIB address and has
    /// no slow ramp and only three current ranges.
    /// </summary>
    public class FlukeKalibrator_Puvodni : Object
    {
        public class Globls
        {
            /// <summary>
            /// VISA resource-manager handle, instrument session handle and last VISA status code.
            /// OpenPort, SendCmd and GetData all use them.
            /// </summary>
            public static int videfaultRM = 0;
            public static int vi = 0;
            public static int errorStatus;
            public static string addrtype;
            public static int NumRdgs;
            public static double TotTime;
            public static float TrigCount;
            public static short NumChan;
            public static bool connected = false;
        }
        public class Gvalues
        {
            public static float U = 230;
            public static float I = 0.5f;
            public static float F = 50;
            public static float Fi = 0;
            public static bool Uenable = true;
            public static bool Ienable = true;
            public static bool Zapnuto = false;

            public static int Urozsah = -1;
            public static int Irozsah = -1;
            public static List<SHarm> Uh = new List<SHarm>();
            public static List<SHarm> Ih = new List<SHarm>();

            public struct SHarm
            {
                public Int32 number;
                public float Value;
                public float Phase;

                public SHarm(Int32 number, float Amplitude, float Phase){
                    this.number = number;
                    this.Value = Amplitude;
                    this.Phase = Phase;
                }
                public override string ToString()
                {
                    return number + " " + Value.ToString(NumberFormatInfo.InvariantInfo) + "," + Phase.ToString(NumberFormatInfo.InvariantInfo);
                }
            }
        }
        /// <summary>
        /// Opens a VISA session to GPIB board 0 at the given address and keeps it only if *IDN?
        /// returns the expected text.
        /// </summary>
        public static bool OpenPort(int Addr)
        {
            try
            {
                // For example, Addr 18 gives "GPIB0::18" and the resource "GPIB0::18::INSTR". The
                // first four characters are kept in addrtype for GetData's trimming.
                string Adress = ("GPIB0::" + Addr).ToUpper();
                Globls.addrtype = Adress.Substring(0, 4);

                // A previous session is closed before a new one is opened, but only when the last
                // identification check succeeded.
                if (Globls.connected)
                    Globls.errorStatus = visa32.viClose(Globls.vi);
                Globls.errorStatus = visa32.viOpenDefaultRM(out Globls.videfaultRM);
                // VISA error codes are negative, so any status below VI_SUCCESS means the open
                // failed.
                Globls.errorStatus = visa32.viOpen(Globls.videfaultRM, Adress + "::INSTR", visa32.VI_NULL, visa32.VI_NULL, out Globls.vi);
                if (Globls.errorStatus < visa32.VI_SUCCESS)
                {
                    Globls.connected = false;
                    return false;
                }

                // VISA timeout in milliseconds, so a silent instrument makes GetData fail after
                // two seconds.
                Globls.errorStatus = visa32.viSetAttribute(Globls.vi, visa32.VI_ATTR_TMO_VALUE, 2000);

                SendCmd("*IDN?");
                string s = GetData();
                // A null reply from GetData throws here and is caught, so the method returns
                // false.
                if (s.IndexOf("Fluke") < 0)
                {
                    Globls.connected = false;
                    return false;
                }
                Globls.connected = true;
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Writes the command with a line feed through viPrintf. Exceptions are swallowed, and
        /// errorStatus only records the last status.
        /// </summary>
        public static void SendCmd(string SCPICmd)
        {
            try
            {
                Globls.errorStatus = visa32.viPrintf(Globls.vi, SCPICmd + "\n");
            }
            catch { }
        }
        /// <summary>
        /// Reads up to the terminator into a 2048-character buffer and strips the line ending: one
        /// character for GPIB, two for ASRL addresses. A failed read or an empty reply, whose
        /// Remove throws, returns null.
        /// </summary>
        public static string GetData()
        {
            StringBuilder strbuff = new StringBuilder(2048);
            try
            {
                Globls.errorStatus = visa32.viScanf(Globls.vi, "%2048t", strbuff);
                if (Globls.errorStatus < visa32.VI_SUCCESS)
                    return null;
                if (Globls.addrtype == "ASRL")
                {
                    string s = strbuff.ToString();
                    return s.Remove(s.Length - 2, 2);
                }
                else
                {
                    string s = strbuff.ToString();
                    return s.Remove(s.Length - 1, 1);
                }
            }
            catch
            { return null; }
        }
        public static void SetByValues()
        {
            if (Gvalues.U == 0)
                Gvalues.Uenable = false;
            else
                Gvalues.Uenable = true;
            if (Gvalues.I == 0)
                Gvalues.Ienable = false;
            else
                Gvalues.Ienable = true;

            if (Gvalues.Uenable)
                SendCmd("PHASe1:VOLTage ON");
            else
                SendCmd("PHASe1:VOLTage OFF");
            if (Gvalues.Ienable)
                SendCmd("PHASe1:CURRent ON");
            else
                SendCmd("PHASe1:CURRent OFF");
            SendCmd("FREQ " + Gvalues.F.ToString(NumberFormatInfo.InvariantInfo));

            if (Gvalues.Uenable)
            {
                if (Gvalues.U > 336)
                {
                    if (Gvalues.Urozsah != 3)
                    {
                        Gvalues.Urozsah = 3;
                        SendCmd("OUTPut OFF");
                        SendCmd("PHAS1:VOLT:RANG 56,1008");
                        Thread.Sleep(4000);
                    }
                }
                else
                    if (Gvalues.U > 23)
                    {
                        if (Gvalues.Urozsah != 2)
                        {
                            Gvalues.Urozsah = 2;
                            SendCmd("OUTPut OFF");
                            SendCmd("PHAS1:VOLT:RANG 23,336");
                            Thread.Sleep(4000);
                        }
                    }
                    else
                    {
                        if (Gvalues.Urozsah != 1)
                        {
                            Gvalues.Urozsah = 1;
                            SendCmd("OUTPut OFF");
                            SendCmd("PHAS1:VOLT:RANG 2.3,33");
                            Thread.Sleep(4000);
                        }
                    }
            }
            SendCmd("PHASe1:VOLT:MHARmonics OFF");
            SendCmd("PHAS1:VOLT:MHAR:AMPL " + Gvalues.U.ToString(NumberFormatInfo.InvariantInfo));
            if (Gvalues.Ienable)
            {
                if (Gvalues.I > 5f)
                {
                    if (Gvalues.Irozsah != 3)
                    {
                        Gvalues.Irozsah = 3;
                        SendCmd("OUTPut OFF");
                        SendCmd("PHAS1:CURR:RANG 1,10");
                        Thread.Sleep(4000);
                    }
                }
                else
                    if (Gvalues.I >= 0.5)
                    {
                        if (Gvalues.Irozsah != 2)
                        {
                            Gvalues.Irozsah = 2;
                            SendCmd("OUTPut OFF");
                            SendCmd("PHAS1:CURR:RANG 0.5,5");
                            Thread.Sleep(4000);
                        }
                    }
                    else
                    {
                        if (Gvalues.Irozsah != 1)
                        {
                            Gvalues.Irozsah = 1;
                            SendCmd("OUTPut OFF");
                            SendCmd("PHAS1:CURR:RANG 0.05,0.5");
                            Thread.Sleep(4000);
                        }
                    }
            }
            if (Gvalues.Fi == 0)
            {
                SendCmd("PHAS1:CURR:MHARmonics OFF");
                SendCmd("PHAS1:CURR:MHAR:AMPL " + Gvalues.I.ToString(NumberFormatInfo.InvariantInfo));
            }
            else
            {
                SendCmd("PHAS1:CURR:MHARmonics ON");
                SendCmd("PHAS1:CURR:MHAR:HARM1 " + Gvalues.I.ToString(NumberFormatInfo.InvariantInfo) + "," + Gvalues.Fi.ToString(NumberFormatInfo.InvariantInfo));
            }


            // Output is on only when Zapnuto is set and at least one quantity is non-zero.
            if (Gvalues.Ienable || Gvalues.Uenable)
            {
                if (Gvalues.Zapnuto)
                    SendCmd("OUTPut ON");
                else
                    SendCmd("OUTPut OFF");
            }
            else
                SendCmd("OUTPut OFF");
        }
        public static void ClearHarmonics()
        {
            SendCmd("PHASe1:VOLT:MHAR:CLEar");
            SendCmd("PHASe1:CURR:MHAR:CLEar");
            SendCmd("UNIT:ANGL DEG");
            SendCmd("UNIT:MHAR:CURR ABS");
            SendCmd("UNIT:MHAR:VOLT ABS");
        }
        /// <summary>
        /// Sends each harmonic as HARM followed by SHarm.ToString, for example "HARM2 5,0".
        /// </summary>
        public static void SetHarmonics()
        {
            SendCmd("PHASe1:VOLT:MHARmonics ON");
            SendCmd("PHASe1:CURR:MHARmonics ON");

            for (int i = 0; i < Gvalues.Uh.Count; i++)
            {
                SendCmd("PHAS1:VOLT:MHAR:HARM" + Gvalues.Uh[i]);
            }
            for (int i = 0; i < Gvalues.Ih.Count; i++)
            {
                SendCmd("PHAS1:CURR:MHAR:HARM" + Gvalues.Ih[i]);
            }
        }
        /// <summary>
        /// Stores the targets, resets the phase to 0 and arms output before applying them.
        /// </summary>
        public static void SetValues(float f, float U, float I)
        {
            Gvalues.F = f;
            Gvalues.U = U;
            Gvalues.I = I;
            Gvalues.Fi = 0;
            Gvalues.Zapnuto = true;
            SetByValues();
        }
        public static void SetValues(float f, float U, float I, float Fi)
        {
            Gvalues.F = f;
            Gvalues.U = U;
            Gvalues.I = I;
            Gvalues.Fi = Fi;
            Gvalues.Zapnuto = true;
            SetByValues();
        }
        public static void SetU(float U)
        {
            Gvalues.U = U;
            Gvalues.Zapnuto = true;
            SetByValues();
        }
        /// <summary>
        /// Clears the harmonic tables and turns output off. Zapnuto is left set.
        /// </summary>
        public static void Vypni()
        {
            ClearHarmonics();
            SendCmd("OUTPut OFF");
        }
        /// <summary>
        /// Returns the reply only for commands with '?' after the first character, and an empty
        /// string otherwise.
        /// </summary>
        public static string SendMessage(string msg)
        {
            SendCmd(msg); 
            if (msg.IndexOf('?') > 0)
                return GetData();
            return "";
        }

    }
}
