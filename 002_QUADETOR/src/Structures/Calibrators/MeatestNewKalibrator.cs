/*
 * Controls a serial-port calibrator with text commands, keeping the port and the last requested
 * output in static state shared by the whole process. OpenPort must run first: it builds and opens
 * the port, identifies the unit and returns its model, after which callers use that model's
 * setters and off command. Every command passes through Comunicate, which never throws and reports
 * failures as reply strings. Setters store their values in Gvalues and then send the whole set
 * from there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using System.Globalization;

namespace QUADETOR.Structures.Calibrators
{
    public class MeatestNewKalibrator
    {
        #region Structures

        /// <summary>
        /// Process-wide connection state: OpenPort sets connected and errorStatus, and Kalibrator
        /// holds the single port every other method uses; it is null until OpenPort runs.
        /// </summary>
        public class Globls
        {
            public static bool connected = false;
            public static string errorStatus;
            public static DeviceKalibrator Kalibrator;

        }

        public class DeviceKalibrator
        {
            public SerialPort serialPort;
        }
        
        /// <summary>
        /// Last requested output; setters overwrite it and the SetByValues methods resend every
        /// value from it, not only the changed ones. Defaults: U 230, I 0.5, F 50, output off.
        /// </summary>
        public class Gvalues
        {
            public static float U = 230;
            public static float I = 0.5F;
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
                public int number;
                public float Value;
                public float Phase;
                public SHarm(int number, float Amplitude, float Phase)
                {
                    this.number = number;
                    this.Value = Amplitude;
                    this.Phase = Phase;
                }
                /// <summary>
                /// Numbers use the current culture and any comma then becomes a dot, so with a
                /// comma-decimal culture harmonic 3 at 1.5, phase 90 prints "3 1.5,90"; the
                /// separating comma is added after the replace and stays.
                /// </summary>
                public override string ToString()
                {
                    return number + " " + Value.ToString().Replace(',', '.') + ","
                        + Phase.ToString().Replace(',', '.');
                }
            };
        }

        #endregion



        /// <summary>
        /// Open the serial port (New Meatest)
        /// </summary>
        /// <param name="portName"></param>
        /// <param name="portSpeed"></param>
        /// <returns></returns>
        public static CalibratorsBasic.ETyp_Kalibratoru OpenPort(string portName,int portSpeed)
        {
            Parity parita = Parity.None;
            int stopbity = 8;
            StopBits bity = StopBits.One;

            try
            {

            if (Globls.Kalibrator == null)
            {
                Globls.Kalibrator = new DeviceKalibrator();
            }

            // Closes and replaces any earlier port object.
            Close();
            // The 8 fills the data-bits argument of SerialPort, giving 8 data bits, no parity and
            // one stop bit.
            Globls.Kalibrator.serialPort = new SerialPort(portName, portSpeed, parita, stopbity, bity);
            Globls.Kalibrator.serialPort.ReadTimeout = 2000;
            Globls.Kalibrator.serialPort.WriteTimeout = 2000;


            // Open throws for a port that cannot be opened; the catch below then closes it,
            // records the message and returns Undefined.
            Open();

            Comunicate("*REM");
            string identifikacia = Comunicate("*IDN?");

            // No reply ends in the failure path below, with the reply text as the error.
            if (identifikacia == "Zadna Odpoved" || identifikacia == "Nejde Zapsat")
                throw new System.IO.IOException(identifikacia);

            // Only a reply that contains MEATEST but not MEATEST,M133 counts as the old model; a
            // missing reply leaves the calibrator unconnected.
            if (!identifikacia.Contains("MEATEST,M133") && identifikacia.Contains("MEATEST"))
            {
                // Stara verzia meatest.
                Comunicate("FUNC SIN");
                Comunicate("FREQ 50");
                Globls.connected = true;
                return CalibratorsBasic.ETyp_Kalibratoru.Meatest_Old;
            }
            else
            {
                //nova verzia Meatest
                Comunicate("SYST:REM");
                // Taken for any other reply, e.g. one with MEATEST,M133 or one not naming MEATEST
                // at all, so any answer to *IDN? that is not the old model counts as the new
                // model.
                Comunicate("PAC:FREQ 50");
                Globls.connected = true;
                return CalibratorsBasic.ETyp_Kalibratoru.Meatest_New;
            }
            }
            catch (Exception e)
            {
                // Every failure lands here, including the IOException carrying the reply text: the
                // port is closed, the message kept in errorStatus and Undefined returned instead
                // of throwing.
                Close();
                Globls.errorStatus = e.Message;
                Globls.connected = false;
            }
            return CalibratorsBasic.ETyp_Kalibratoru.Undefined;
        }

        /// <summary>
        /// Port Open
        /// </summary>
        public static void  Open()
        {
            if(!Globls.Kalibrator.serialPort.IsOpen)
                Globls.Kalibrator.serialPort.Open();                                                                                                                                                                                                                                           
        }

        /// <summary>
        /// Port close
        /// </summary>
        public static void Close()
        {
            try
            {
                // Skips a missing port and swallows any error, even a still-null Kalibrator, so
                // OpenPort can call it before any port exists.
                if (Globls.Kalibrator.serialPort != null)
                {

                    Globls.Kalibrator.serialPort.Close();
                }
            }
            catch
            {

            }

        }

        /// <summary>
        /// Communication with the port
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string Comunicate(string s)
        {
            string navrat = "";

            try
            {
                s = s.Trim();
                // Unread input is dropped before writing so the line read below answers this
                // command, not an earlier one.
                Globls.Kalibrator.serialPort.DiscardInBuffer();

                Globls.Kalibrator.serialPort.WriteLine(s);

                // Only commands ending in '?' wait for a line; e.g. "*IDN?" reads one, while "FREQ
                // 50" returns "Necekam Odpoved" right after writing. A read timeout gives "Zadna
                // Odpoved"; a null command, no port or a failed write gives "Nejde Zapsat".
                if (s.Length > 0 && s[s.Length - 1] == '?')
                    try
                    {
                        navrat = Globls.Kalibrator.serialPort.ReadLine();
                    }
                    catch
                    {
                        navrat = "Zadna Odpoved";
                    }
                else
                    navrat = "Necekam Odpoved";
            }
            catch
            {
                navrat = "Nejde Zapsat";
            }
            // Removes carriage returns at both ends, which a CR LF reply leaves behind when
            // ReadLine stops at the newline.
            navrat = navrat.Trim(new char[] { '\r' });

            return navrat;
        }

        /// <summary>
        /// Meatest string to float conversion
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private static float MeatestStringToFloat(string s)
        {
            // Parses mantissa and exponent separately: digits and , . + - collect into num, an E
            // or e converts what came before into value, and the rest becomes the power of ten.
            // With a culture whose decimal separator is a comma, "1.5E+2" gives value 1.5,
            // exponent 2 and 150; without E, "2.5" gives 2.5. Null, empty or any other character
            // throws.
            if (string.IsNullOrEmpty(s))
                throw new Exception();

            int lenght = s.Length;
            char act;
            bool exp = false;
            string num = "";
            float value = 0;
            float moc = 0;
            for (int i = 0; i < lenght; i++)
            {
                act = s[i];
                if (act < '0' || act > '9')
                {
                    if (act == ',' || act == '.' || act == 'E' || act == 'e' || act == '+' || act == '-')
                    {
                        if (act == 'E' || act == 'e')
                        {
                            exp = true;
                            num = num.Replace('.', ',');
                            value = Convert.ToSingle(num);
                            num = "";
                            continue;
                        }
                        num += act;
                    }
                    else
                        throw new Exception();
                }
                else
                    num += act;
            }
            num = num.Replace('.', ',');
            if (exp)
                moc = Convert.ToSingle(num);
            else
            {
                value = Convert.ToSingle(num);
                moc = 0;
            }
            return value * (float)Math.Pow(10, moc);
        }

        /// <summary>
        /// Setting values (New Meatest)
        /// </summary>
        /// <param name="f"></param>
        /// <param name="U"></param>
        /// <param name="I"></param>
        public static void SetValues(float f, float U, float I)
        {
            // Resets phase to 0 and marks the output on, then sends everything in Gvalues with the
            // new-model commands; the four-argument form keeps the given phase.
            Gvalues.F = f;
            Gvalues.U = U;
            Gvalues.I = I;
            Gvalues.Fi = 0;
            Gvalues.Zapnuto = true;
            SetByValues();

        }

        /// <summary>
        /// Setting values (New Meatest)
        /// </summary>
        /// <param name="f"></param>
        /// <param name="U"></param>
        /// <param name="I"></param>
        /// <param name="Fi"></param>
        public static void SetValues(float f, float U, float I, float Fi)
        {
            Gvalues.F = f;
            Gvalues.U = U;
            Gvalues.I = I;
            Gvalues.Fi = Fi;
            Gvalues.Zapnuto = true;
            SetByValues();
        }

        /// <summary>
        /// Setting values (Old Meatest)
        /// </summary>
        /// <param name="f"></param>
        /// <param name="U"></param>
        /// <param name="I"></param>
        /// <param name="Fi"></param>
        public static void SetValuesOld(float f, float U, float I, float Fi)
        {
            Gvalues.F = f;
            Gvalues.U = U;
            Gvalues.I = I;
            Gvalues.Fi = Fi;
            Gvalues.Zapnuto = true;
            SetByValuesOld();
        }

        /// <summary>
        /// Value adjustment (New Meatest)
        /// </summary>
        public static void SetByValues()
        {
            // Resends the whole set in a fixed order: remote mode, frequency, clamp off, voltage,
            // current, phase, output state. Invariant formatting keeps a dot, so 0.5 goes out as
            // "0.5".
            Comunicate("SYST:REM");
            Comunicate("PAC:FREQ " + Gvalues.F.ToString(NumberFormatInfo.InvariantInfo));
          
            Comunicate("OUTP:CURC OFF"); // vypnuti mereni v kleste, netreba donekonecna pro normalni test.
            Comunicate("PAC:VOLT " + Gvalues.U.ToString(NumberFormatInfo.InvariantInfo));
            Comunicate("PAC:CURR " + Gvalues.I.ToString(NumberFormatInfo.InvariantInfo));
            Comunicate("PAC:PHAS " + Gvalues.Fi.ToString(NumberFormatInfo.InvariantInfo));

            // Every SetValues call leaves Zapnuto true, so the output ends on; it goes off only
            // while Zapnuto is false, as by default.
            if (Gvalues.Zapnuto)
            {
                Comunicate("OUTP:STAT ON");
            }
            else
            {
                Comunicate("OUTP:STAT OFF");
            }
        }

        /// <summary>
        /// Value adjustment (Old Meatest)
        /// </summary>
        public static void SetByValuesOld()
        {
            Comunicate("*REM");
            Comunicate("FREQ " + Gvalues.F.ToString(NumberFormatInfo.InvariantInfo));

            if (Gvalues.I == 0 || Gvalues.U == 0)
            {
                if (Gvalues.U != 0)
                    Comunicate("VOLT " + Gvalues.U.ToString(NumberFormatInfo.InvariantInfo));
                if (Gvalues.I != 0)
                    Comunicate("CURR " + Gvalues.I.ToString(NumberFormatInfo.InvariantInfo));
                Comunicate("FUNC SIN");
                if (Gvalues.U != 0)
                    Comunicate("VOLT " + Gvalues.U.ToString(NumberFormatInfo.InvariantInfo));
                if (Gvalues.I != 0)
                    Comunicate("CURR " + Gvalues.I.ToString(NumberFormatInfo.InvariantInfo));
            }
            else
            {
                Comunicate("POWE:VOLT " + Gvalues.U.ToString(NumberFormatInfo.InvariantInfo));
                Comunicate("POWE:CURR " + Gvalues.I.ToString(NumberFormatInfo.InvariantInfo));
                Comunicate("POWE:PHAS " + Gvalues.Fi.ToString(NumberFormatInfo.InvariantInfo));
            }

            if (Gvalues.Zapnuto)
            {
                Comunicate("OUTP ON");
            }
            else
            {
                Comunicate("OUTP OFF");
            }

        }

        

        /// <summary>
        /// Output off (New meatest)
        /// </summary>
        public static void Vypni() 
        {
           
            // Leaves Gvalues.Zapnuto as it is, so a later SetByValues turns the output back on
            // when Zapnuto is true.
            Comunicate("OUTP:STAT OFF");
        }

        /// <summary>
        /// Output off (Old Meatest)
        /// </summary>
        public static void VypniOld() 
        { 
            Comunicate("OUTP OFF"); 
        }
    }

}
