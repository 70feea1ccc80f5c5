/*
 * Maps a 64-byte structure to two strings and back: objekt comes from bytes 0 to 31 and measName
 * from bytes 32 to 63. The constructor decodes its argument straight away.
 */
using QUADETOR.Structures;

namespace QUADETOR.Structures.SMU
{
    public class SmuObject : QuadetorStructure
	{
        public SmuObject(ByteArray structure)
        {
            this.fromByteArray(structure);
        }

		private string _objekt;
		public string objekt
		{
			get { return _objekt; }
			set { base.SetPropertyValue("objekt", ref _objekt, value); }
		}
		private string _measName;
		public string measName
		{
			get { return _measName; }
			set { base.SetPropertyValue("measName", ref _measName, value); }
		}
		
		public override void fromByteArray(ByteArray structure)
		{
            ByteArray.checkNullAndLength(structure, "SmuObject", 64);
            // Resetting counter makes the reads start at offset 0, whatever position the buffer
            // was left at.
            structure.counter = 0;

			this.objekt = ByteArray.bytesToString(structure.read_ByteArray(32).bytes);
			this.measName = ByteArray.bytesToString(structure.read_ByteArray(32).bytes); 

		}
		
		public override ByteArray toByteArray()
		{
            ByteArray result = new ByteArray(64);
            result.counter = 0;

            result.append_ByteArray(ByteArray.stringToBytes(this.objekt));
            // Jumping to 32 puts measName at its fixed slot, whatever length the first string
            // took.
            result.counter = 32;
            result.append_ByteArray(ByteArray.stringToBytes(this.measName));
            return result;
		}

	}
}
