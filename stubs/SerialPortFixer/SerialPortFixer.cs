// Stand-in for the public Win32 "SerialPortFixer" snippet: on Windows it opens the port and clears
// the driver's abort-on-error flag so that SerialPort keeps working after a line error. Ports on
// this platform have no such flag, so there is nothing to fix; like the original it fails for a
// port that is not there.
using System.IO;

public static class SerialPortFixer
{
    public static void Execute(string portName)
    {
        if (!File.Exists(portName))
            throw new IOException("Port " + portName + " not found.");
    }
}
