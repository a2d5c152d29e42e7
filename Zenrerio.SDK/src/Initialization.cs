/*
 * Binds native SDK start-up: fastInit takes an affinity value and an OpenGL mode flag, and a
 * second call fills in the SDK parameters handle that the decoder library init uses.
 */
using System;
using System.Runtime.InteropServices;

namespace Zenrerio.SDK
{
    public class Initialization
    {
        private const string dll_filename = "draronia.dll";

        [DllImport(dll_filename)]
        public static extern fastStatus_t fastInit(uint affinity, bool openGlMode);

        [DllImport(dll_filename)]
        public static extern fastStatus_t fastGetSdkParametersHandle(IntPtr handle);
    }
}
