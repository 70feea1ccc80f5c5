/*
 * Sends a fixed series of AT commands through a DeviceManager. The type itself cannot be converted
 * to or from bytes: both conversions throw NotSupportedException.
 */
using System;
using QUADETOR.Lib;

namespace QUADETOR.Structures.SMP
{
    [Serializable]
    [DevExpress.Xpo.NonPersistent]
    public class SmpWifiATconfig : QuadetorStructure
    {
        public SmpWifiATconfig()
        {
        }

        #region QuadetorStructure Members

        public override void fromByteArray(ByteArray structure)
        {
            throw new NotSupportedException();
        }

        public override ByteArray toByteArray()
        {
            throw new NotSupportedException();
        }

        #endregion

        /// <summary>
        /// Reuses one SmpATcommand, rewriting its text before each of six GetData calls in turn:
        /// "///" first, then ATE and the four query commands, each ending in a carriage return.
        /// </summary>
        public static SmpWifiATconfig GetWifiATconfig(DeviceManager devM)
        {
            SmpWifiATconfig config = new SmpWifiATconfig();

            SmpATcommand cmd = new SmpATcommand("///");
            devM.GetData<SmpATcommand>(cmd.StringToATCommand("///"));
            devM.GetData<SmpATcommand>(cmd.StringToATCommand("ATE\r"));
            devM.GetData<SmpATcommand>(cmd.StringToATCommand("AT*AGSSID?\r"));
            devM.GetData<SmpATcommand>(cmd.StringToATCommand("AT*AGSCAN?\r"));
            devM.GetData<SmpATcommand>(cmd.StringToATCommand("AT*ANIP?\r"));
            devM.GetData<SmpATcommand>(cmd.StringToATCommand("AT*ANDHCP?\r"));
            return config;
        }
    }
}
