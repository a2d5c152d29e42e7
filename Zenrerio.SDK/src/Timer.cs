using System;
using System.Runtime.InteropServices;


namespace Zenrerio.SDK
{
    public class Timer
    {
        private const string dll_filename = "draronia.dll";

        /// <summary> Creates GPU timer </summary>
        [DllImport(dll_filename)]
        public static extern fastStatus_t fastGpuTimerCreate(IntPtr handle);

        /// <summary> Starts GPU timer </summary>
        [DllImport(dll_filename)]
        public static extern fastStatus_t fastGpuTimerStart(IntPtr handle);

        /// <summary> Stops GPU timer </summary>
        [DllImport(dll_filename)]
        public static extern fastStatus_t fastGpuTimerStop(IntPtr handle);

        /// <summary> Gets elapsed time between last start and last stop events </summary>
        [DllImport(dll_filename)]
        public static extern fastStatus_t fastGpuTimerGetTime(IntPtr handle, out float elapsed);

        [DllImport(dll_filename)]
        public static extern fastStatus_t fastGpuTimerDestroy(IntPtr handle);
    }
}
