using System;
using System.Runtime.InteropServices;

namespace Zenrerio.SDK
{
    public class Adapters
    {
        private const string dll_filename = "draronia.dll";
        public enum fastConvertType_t
        {
            FAST_CONVERT_NONE = 0,
            FAST_CONVERT_BGR = 1
        }

        public struct fastExportParameters_t
        {
            public fastConvertType_t convert;
        }

        /// <summary> Creates handle for working with ExportToHost adapter </summary>
        [DllImport(dll_filename)]
        public static extern fastStatus_t fastExportToHostCreate(IntPtr handle, ref fastSurfaceFormat_t surfaceFmt,
                                                                 IntPtr srcBuffer);

        /// <summary> Creates handle for working with ExportToHost adapter with exclusive GPU memory allocation</summary>
        [DllImport(dll_filename)]
        public static extern fastStatus_t fastExportToHostExclusiveCreate(IntPtr handle, ref fastSurfaceFormat_t surfaceFmt,
                                                                          IntPtr srcBuffer);

        /// <summary> Change handle source buffer </summary>
        [DllImport(dll_filename)]
        public static extern fastStatus_t fastExportToHostChangeSrcBuffer(IntPtr handle, IntPtr srcBuffer);

        /// <summary> Copies surface asynchronous from GPU memory to host memory </summary>
        [DllImport(dll_filename)]
        public static extern unsafe fastStatus_t fastExportToHostCopy(IntPtr handle, void* h_dst,
                                                                      uint width, uint pitch, uint height, ref fastExportParameters_t parameters);
        [DllImport(dll_filename)]
        public static extern fastStatus_t fastExportToHostGetAllocatedGpuMemorySize(IntPtr handle, out ulong requestedGpuSizeInBytes);

        /// <summary> Frees all allocated GPU resources. </summary>

        [DllImport(dll_filename)]
        public static extern fastStatus_t fastExportToHostDestroy(IntPtr handle);

        /// <summary> Creates a stab handle for a custom device surface buffer </summary>
        [DllImport(dll_filename)]
        public static extern fastStatus_t fastDeviceSurfaceBufferStubCreate(fastSurfaceFormat_t surfaceFormat, UInt32 maxWidth, UInt32 maxHeight, IntPtr dstBuffer);


        /// <summary> Destroys a stab handle for a custom device surface buffer </summary>
        [DllImport(dll_filename)]
        public static extern fastStatus_t fastDeviceSurfaceBufferStubDestroy(IntPtr bufferStub);

    }
}
