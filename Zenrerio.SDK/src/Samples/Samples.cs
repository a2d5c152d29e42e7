/*
 * Bindings and shared helpers for the sample programs. The native calls select a GPU, query CUDA
 * and memory state, write PPM/PGM images and print or free J2K metadata. Managed helpers turn
 * status codes into messages, save a host surface to a file, and bracket a sample run: Init parses
 * options, checks the license, selects the device and may open a trace log, and Destroy closes
 * that log. Init and Destroy should get the same options object, because both decide from
 * options.LogFile whether tracing is active.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;

namespace Zenrerio.SDK.Samples
{
    public class Samples
    {
        public const string dll_filename = "zenrerio_samples.dll";

        [DllImport(dll_filename)]
        public static extern fastStatus_t fastSamplesSetGpuDeviceId(Int32 deviceId);

        [DllImport(dll_filename)]
        public static extern fastStatus_t fastSamplesGetGpuCapability(Int32 deviceId, out Int32 major, out Int32 minor);

        [DllImport(dll_filename)]
        public static extern fastStatus_t fastSamplesGetCudaDriverVersion(out Int32 version);

        [DllImport(dll_filename)]
        public static extern CudaError fastSamplesGetCudaLastError(StringBuilder name, StringBuilder description);

        [DllImport(dll_filename)]
        public static extern fastStatus_t fastSamplesGetNvmlMemoryInfo(Int32 cudaDeviceId,out UInt64 freeMemory, out UInt64 totalMemory);

        /// <summary>
        /// Returns an int where zero means success; fvSaveImageToFile turns any other value into
        /// FAST_IO_ERROR. wPitch is the row stride in bytes and may be larger than w times the
        /// bytes per pixel.
        /// </summary>
        [DllImport(dll_filename)]
        public static extern unsafe int fastSamplesSavePPM([MarshalAs(UnmanagedType.LPStr)] string filename,
                                                           byte* data, UInt32 w, UInt32 wPitch, UInt32 h,
                                                           Int32 bitsPerChannel, UInt32 channels);

        [DllImport(dll_filename)]
        public static extern void fastSamplesFreeJ2kImageInfo(IntPtr info);

        [DllImport(dll_filename)]
        public static extern int fastSamplesWriteJ2kGML([MarshalAs(UnmanagedType.LPStr)] string filename, IntPtr info);

        [DllImport(dll_filename)]
        public static extern int fastSamplesPrintJ2kGML(IntPtr info);

        [DllImport(dll_filename)]
        public static extern void fastSamplesPrintJ2kReaderRequirementBox(IntPtr info);

        [DllImport(dll_filename)]
        public static extern void fastSamplesPrintJ2kAsocBoxes(IntPtr info);

        [DllImport(dll_filename)]
        public static extern void fastSamplesPrintJ2kUUIDboxes(IntPtr info);

        /// <summary>
        /// Managed wrapper that gives the native call two 256-character StringBuilder buffers,
        /// which the marshaller passes as writable strings, and then returns their contents as
        /// ordinary strings together with the error code.
        /// </summary>
        public static CudaError fastSamplesGetCudaLastError(out string name, out string description)
        {
            StringBuilder sName = new StringBuilder(256);
            StringBuilder sDescription = new StringBuilder(256);
            CudaError err = fastSamplesGetCudaLastError(sName, sDescription);
            name = sName.ToString();
            description = sDescription.ToString();
            return err;
        }

        /// <summary>
        /// FAST_INVALID_DEVICE and FAST_INCOMPATIBLE_DEVICE share one message, so the text cannot
        /// tell them apart; any code not listed, including future ones, gives "Unknown statement".
        /// </summary>
        public static string ErrorToText(fastStatus_t code)
        {
            switch (code)
            {
                case fastStatus_t.FAST_TRIAL_PERIOD_EXPIRED:                return "Trial period has been expired";
                case fastStatus_t.FAST_INVALID_DEVICE:                      return "Incompatible device or no CUDA-capable devices present";
                case fastStatus_t.FAST_INCOMPATIBLE_DEVICE:                 return "Incompatible device or no CUDA-capable devices present";
                case fastStatus_t.FAST_INSUFFICIENT_DEVICE_MEMORY:          return "Image file size exceeds GPU memory limits";
                case fastStatus_t.FAST_INSUFFICIENT_HOST_MEMORY:            return "Image file size exceeds RAM limits";
                case fastStatus_t.FAST_INVALID_HANDLE:                      return "Invalid handle";
                case fastStatus_t.FAST_INVALID_VALUE:                       return "Invalid API enum value";
                case fastStatus_t.FAST_UNAPPLICABLE_OPERATION:              return "This operation cannot be applied for current type of data";
                case fastStatus_t.FAST_INVALID_SIZE:                        return "Invalid image dimensions";
                case fastStatus_t.FAST_UNALIGNED_DATA:                      return "Buffer base pointers or pitch not properly aligned";
                case fastStatus_t.FAST_INVALID_TABLE:                       return "Invalid quantization / Huffman table";
                case fastStatus_t.FAST_BITSTREAM_CORRUPT:                   return "Decoding error";
                case fastStatus_t.FAST_EXECUTION_FAILURE:                   return "Device execution failure";
                case fastStatus_t.FAST_INTERNAL_ERROR:                      return "Internal error";
                case fastStatus_t.FAST_IO_ERROR:                            return "Failed to open/access file";
                case fastStatus_t.FAST_INVALID_FORMAT:                      return "Invalid file format";
                case fastStatus_t.FAST_UNSUPPORTED_FORMAT:                  return "File format is unsupported by the current version";
                case fastStatus_t.FAST_UNSUPPORTED_SURFACE:                 return "Surface is unsupported by the current version";
                case fastStatus_t.FAST_END_OF_STREAM:                       return "End of stream";
                case fastStatus_t.FAST_MJPEG_THREAD_ERROR:                  return "Error in child process";
                case fastStatus_t.FAST_TIMEOUT:                             return "Free buffer item waiting error";
                case fastStatus_t.FAST_MJPEG_OPEN_FILE_ERROR:               return "Open file error";
                case fastStatus_t.FAST_UNKNOWN_ERROR:                       return "Unrecognized error";
                case fastStatus_t.FAST_OK:                                  return "Ok";
                default:                                                    return "Unknown statement";
            }
        }

        /// <summary>
        /// Writes the message to standard error only on failure and returns true only for FAST_OK,
        /// so callers can write if (!DecodeError(...)) return.
        /// </summary>
        public static bool DecodeError(fastStatus_t code)
        {
            if (code != fastStatus_t.FAST_OK)
            {
                Console.Error.WriteLine(ErrorToText(code));
            }
            return code == fastStatus_t.FAST_OK;
        }
        /// <summary>
        /// Writes a host surface as PGM (one channel) or PPM (three channels) through the native
        /// writer. The surface format decides the channel count, and the file extension is switched
        /// to match it. The extension comparison is case sensitive, so ".PPM" or ".bmp" give
        /// FAST_UNSUPPORTED_FORMAT and no file is written.
        /// </summary>
        public static unsafe fastStatus_t fvSaveImageToFile(string imageFileName, long[] h_Surface, fastSurfaceFormat_t surfaceFmt, UInt32 bitsPerChannel, UInt32 surfaceHeight, UInt32 surfaceWidth, UInt32 surfacePitch8, bool info)
        {
            string extension = Path.GetExtension(imageFileName);
            bool isGrayColor = SurfaceTraits.GetNumberOfChannelsFromSurface(surfaceFmt) == 1;
            UInt32 bytesPerChannel = SurfaceTraits.GetBytesPerChannelFromSurface(surfaceFmt);
            bool isBMP = (extension == ".bmp");
            bool isPPM = (extension == ".ppm");
            bool isPGM = (extension == ".pgm");

            // Corrects a mismatch between the extension and the channel count: for example,
            // "out.ppm" with a one-channel FAST_I8 surface becomes "out.pgm" and is written with
            // one channel.
            if (isPPM && isGrayColor)
            {
                Console.Error.WriteLine("Unappropriate output file extension. Set to PGM");
                extension = ".pgm";
                imageFileName = Path.ChangeExtension(imageFileName, extension);
            }
            if (isPGM && !isGrayColor)
            {
                Console.Error.WriteLine("Unappropriate output file extension. Set to PPM");
                extension = ".ppm";
                imageFileName = Path.ChangeExtension(imageFileName, extension);
            }

            switch (extension)
            {
                case ".pgm":
                    {
                        // Pins the managed long[] so the garbage collector cannot move it while
                        // the native writer reads it, and passes it as a byte pointer; the array
                        // is only a byte buffer, and its element type plays no part.
                        fixed (long* h_Surface_ptr = h_Surface)
                        {
                            if (fastSamplesSavePPM(imageFileName, ((byte*)h_Surface_ptr), surfaceWidth, surfacePitch8, surfaceHeight, (int)bitsPerChannel, 1) != 0)
                                return fastStatus_t.FAST_IO_ERROR;
                        }
                    }
                    break;
                case ".ppm":
                    {
                        fixed (long* h_Surface_ptr = h_Surface)
                        {
                            if (fastSamplesSavePPM(imageFileName, ((byte*)h_Surface_ptr), surfaceWidth, surfacePitch8, surfaceHeight, (int)bitsPerChannel, 3) != 0)
                                return fastStatus_t.FAST_IO_ERROR;
                        }
                    }
                    break;
                case ".bmp":
                    {
                        return fastStatus_t.FAST_UNSUPPORTED_FORMAT;
                    }
                default:
                    {
                        return fastStatus_t.FAST_UNSUPPORTED_FORMAT;
                    }
            }
            return fastStatus_t.FAST_OK;
        }

        /// <summary>
        /// Returns false to tell the sample to exit. With consoleEnabled, parse failure and the
        /// help flag both print Help and stop, and license and device errors are reported through
        /// LicenseInfoPrinter and DecodeError. Without the console, the result of Parse is ignored
        /// and the license and device calls fail silently.
        /// </summary>
        public static bool Init(string[] args, BaseOptions options, bool requireInputOutput, bool consoleEnabled)
        {
            if (consoleEnabled)
            {
                if (!options.Parse(args, requireInputOutput))
                {
                    Help.Print();
                    return false;
                }

                if (options.Help)
                {
                    Help.Print();
                    return false;
                }

                // Runs before device selection, so a license failure stops the sample before any
                // GPU call.
                if (!LicenseInfoPrinter.Print())
                {
                    return false;
                }

                if (!DecodeError(Samples.fastSamplesSetGpuDeviceId(options.DeviceId)))
                {
                    return false;
                }
            }
            else
            {
                options.Parse(args, requireInputOutput);

                SDK.fastLicenseInfo_t licInfo;
                if (SDK.License.fastLicenseInfo(out licInfo) != SDK.fastStatus_t.FAST_OK)
                {
                    return false;
                }
                if (Samples.fastSamplesSetGpuDeviceId(options.DeviceId) != SDK.fastStatus_t.FAST_OK)
                {
                    return false;
                }
            }

            // Tracing starts only after every check has passed, so an early return never leaves a
            // trace log open.
            if (options.LogFile != null)
            {
                SDK.Trace.fastTraceCreate(options.LogFile);
                SDK.Trace.fastTraceEnableLUTDump(true);
            }

            return true;
        }
        /// <summary>
        /// Closes the trace only when Init could have opened one; it always returns true.
        /// </summary>
        public static bool Destroy(BaseOptions options)
        {
            if (options.LogFile != null)
            {
                SDK.Trace.fastTraceClose();
            }

            return true;
        }
    }
}
