/*
 * Decodes the device's SxM profile status record from a big-endian byte buffer into properties.
 * The constructor rewinds the buffer and reads it in a fixed order: four value/time pairs for
 * SMaxI, four for MMaxI, then the day counter, a time, a flag byte and the clear time, 99 bytes in
 * all. Times arrive as milliseconds since 2000-01-01 and pass through
 * QUADETORTime.milisecondsToTime. Conversion runs one way only, since both byte-array overrides
 * throw NotSupportedException.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using QUADETOR.Types;

namespace QUADETOR.Structures.SMP
{
    public class SmpSxMProfileStatus : QuadetorStructure
    {
        // SxM profile

        //Maximum current
        private List<UInt16MaxValueTime> _SMaxI;

        // Maximum current
        private List<UInt16MaxValueTime> _MMaxI;

        //Days elapsed since profile has been created (reset from create profile)
        private UInt16 _SProfileDay;

        //MMaxIHTime Record of time with MMaxI
        private DateTime _MProfileTime;

        // Management of process saveing MMax values
        // Who creates this profile Bit 0: SProfile, Bit 1: MProfile: Bit2: BackupMProfile
        private byte _SProfileCreated; 

        //Time of last Profile Clear
        private DateTime _ProfileClearTime;

        public SmpSxMProfileStatus(ByteArray profileStatusStructure)
        {
            // Reading starts at byte 0 whatever the buffer's counter was. Each pair takes 2 bytes
            // of value plus 8 bytes of time, so the two lists cover bytes 0 to 79.
            profileStatusStructure.counter = 0;

            //SMaxI
            _SMaxI = new List<UInt16MaxValueTime>(); 
            // The list field has to exist before the loop because Add goes through the SMaxI
            // getter, which returns that field.
            for (int i = 0; i < 4; i++) {
                // The value must be read before its time, and the argument order keeps that order.
                // An all-0xFF time becomes QuadetorInvalidTime.
                SMaxI.Add(new UInt16MaxValueTime(profileStatusStructure.read_u16_BE(), 
                                        QUADETORTime.milisecondsToTime(profileStatusStructure.read_u64_BE())));
            }
            
            //MMaxI
            _MMaxI = new List<UInt16MaxValueTime>();
            for (int i = 0; i < 4; i++)
            {
                MMaxI.Add(new UInt16MaxValueTime(profileStatusStructure.read_u16_BE(),
                                        QUADETORTime.milisecondsToTime(profileStatusStructure.read_u64_BE())));
            }
            // The offsets follow from the lists: the day counter is at byte 80, MProfileTime at 82
            // to 89, the flag byte at 90 and ProfileClearTime at 91 to 98.
            SProfileDay = profileStatusStructure.read_u16_BE();
            MProfileTime = QUADETORTime.milisecondsToTime(profileStatusStructure.read_u64_BE());
            SProfileCreated = profileStatusStructure.read_u8();
            ProfileClearTime = QUADETORTime.milisecondsToTime(profileStatusStructure.read_u64_BE());
        }

        /// <summary>
        /// Leaves every field at its default, so SMaxI and MMaxI are null until they are assigned.
        /// </summary>
        public SmpSxMProfileStatus()
        {
        }

        public override ByteArray toByteArray()
        {
            throw new System.NotSupportedException("Conversion of the profile status to bytes is not supported.");
        }
        public override void fromByteArray(ByteArray ba)
        {
            throw new System.NotSupportedException("Use the constructor to read the profile status.");
        }
      
        /// <summary>
        /// The Category attribute groups these properties under "Set Profile" or "Max Profile" in a
        /// property grid; ProfileClearTime carries none.
        /// </summary>
        [CategoryAttribute("Set Profile")]
        public List<UInt16MaxValueTime> SMaxI
        {
            get { return _SMaxI; }
            set { SetPropertyValue<List<UInt16MaxValueTime>>("SMaxI", ref _SMaxI, value); }
        }

        [CategoryAttribute("Max Profile")]
        public List<UInt16MaxValueTime> MMaxI
        {
            get { return _MMaxI; }
            set { SetPropertyValue<List<UInt16MaxValueTime>>("MMaxI", ref _MMaxI, value); }
        }

        [CategoryAttribute("Set Profile")]
        public UInt16 SProfileDay
        {
            get { return _SProfileDay; }
            set { SetPropertyValue<UInt16>("SProfileDay", ref _SProfileDay, value); }
        }

        [CategoryAttribute("Max Profile")]
        public DateTime MProfileTime
        {
            get { return _MProfileTime; }
            set { SetPropertyValue<DateTime>("MProfileTime", ref _MProfileTime, value); }
        }

        [CategoryAttribute("Set Profile")]
        public byte SProfileCreated
        {
            get { return _SProfileCreated; }
            set { SetPropertyValue<byte>("SProfileCreated", ref _SProfileCreated, value); }
        }

        public DateTime ProfileClearTime
        {
            get { return _ProfileClearTime; }
            set { SetPropertyValue<DateTime>("ProfileClearTime", ref _ProfileClearTime, value); }
        }
    }
}
