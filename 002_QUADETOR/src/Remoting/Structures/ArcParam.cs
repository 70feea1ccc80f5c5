/*
 * Holds four settable values, ArcStartAddress, ArcStopAddress, RecRepeat and RecInMsg, with no
 * logic of its own.
 */
namespace QUADETOR.Remoting.Structures
{
    public class ArcParam
    {
        public uint ArcStartAddress { get; set; }

        public uint ArcStopAddress { get; set; }

        public byte RecRepeat { get; set; }

        public int RecInMsg { get; set; }
    }
}
