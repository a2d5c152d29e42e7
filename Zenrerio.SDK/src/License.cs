/*
 * Binds the native license query, which fills a fastLicenseInfo_t through an out parameter;
 * Samples.Init calls it and treats any status other than FAST_OK as failure.
 */
using System.Runtime.InteropServices;

namespace Zenrerio.SDK
{
    public partial struct fastLicenseInfo_t
    {
        public const int FAST_STR_LENGTH = 1024;
        public const int FAST_LIC_TYPE = 256;
        public const int FAST_LIC_OPTS = 32;
        public const int FAST_LIC_PROD = 32;
        public const int FAST_LIC_VER  =32;
    }
    public class License
    {
        public const string dll_filename = "draronia.dll";

        [DllImport(dll_filename)]
        public static extern fastStatus_t fastLicenseInfo(out fastLicenseInfo_t pLicenseInfo);


    }
}
