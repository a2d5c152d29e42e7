/*
 * Binds the native trace log: it is opened on a file, flush and LUT-dump modes can be switched,
 * and it is closed. Samples.Init opens it and turns on LUT dumps when a log file is set, and
 * Samples.Destroy closes it.
 */
using System.Runtime.InteropServices;

namespace Zenrerio.SDK
{
    public class Trace
    {
        private const string dll_filename = "draronia.dll";
        [DllImport(dll_filename)]
        public static extern fastStatus_t fastTraceCreate([MarshalAs(UnmanagedType.LPStr)] string filename);

        [DllImport(dll_filename)]
        public static extern fastStatus_t fastTraceClose();

        /// <summary> Enables/disables FLUSH mode. </summary>
        [DllImport(dll_filename)]
        public static extern fastStatus_t fastTraceEnableFlush(bool enableFlush);
        [DllImport(dll_filename)]
        public static extern fastStatus_t fastTraceEnableLUTDump(bool enableLutDump);
    }
}
