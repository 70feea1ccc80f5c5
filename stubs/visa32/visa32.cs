// Stand-in for the vendor VISA wrapper visa32 (interop over the native visa32.dll), with the
// members FlukeKalibrator_Puvodni calls. No VISA library or GPIB bus is on this platform: the
// resource manager opens, no instrument is found, and every session call reports so through the
// VISA status codes.
using System.Text;

public static class visa32
{
    public const int VI_SUCCESS = 0;
    public const int VI_NULL = 0;
    public const int VI_ATTR_TMO_VALUE = 0x3FFF001A;
    public const int VI_ERROR_INV_OBJECT = unchecked((int)0xBFFF000E);
    public const int VI_ERROR_RSRC_NFOUND = unchecked((int)0xBFFF0011);

    private static int lastRM;

    public static int viOpenDefaultRM(out int sesn)
    {
        sesn = ++lastRM;
        return VI_SUCCESS;
    }

    public static int viOpen(int sesn, string viDesc, int mode, int timeout, out int vi)
    {
        vi = VI_NULL;
        return sesn > 0 && sesn <= lastRM ? VI_ERROR_RSRC_NFOUND : VI_ERROR_INV_OBJECT;
    }

    public static int viClose(int vi)
    {
        return vi > 0 && vi <= lastRM ? VI_SUCCESS : VI_ERROR_INV_OBJECT;
    }

    public static int viSetAttribute(int vi, int attrName, int attrValue)
    {
        return VI_ERROR_INV_OBJECT;
    }

    public static int viPrintf(int vi, string writeFmt)
    {
        return VI_ERROR_INV_OBJECT;
    }

    public static int viScanf(int vi, string readFmt, StringBuilder arg)
    {
        return VI_ERROR_INV_OBJECT;
    }
}
