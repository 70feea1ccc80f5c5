/*
 * Lists the states a remote job can report, with explicit values 0 to 8; Running is 0 and so the
 * default.
 */
namespace QUADETOR.Remoting.Structures
{
    public enum Progress
    {
        Running = 0,
        Paused = 1,
        Waiting = 2,
        Starting = 3,
        Pausing = 4,
        Error = 5,
        NoLicense = 6,
        NotIdentified = 7,
        HddIsOutOfFreeSpace = 8,
    }
}
