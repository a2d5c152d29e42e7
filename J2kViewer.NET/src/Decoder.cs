/*
 * Decodes JPEG 2000 files on the GPU in two steps. Predecode reads the whole file into memory and
 * parses its header into j2k_info. Transform then decodes a chosen resolution and window from
 * those bytes into a System.Drawing Bitmap. The constructor checks GPU capability and driver
 * version, initializes the SDK library for the first instance only, and creates a GPU timer. The
 * native decoder and host-export adapter are created by the first Transform and then reused or
 * rebuilt, with three destroyed flags recording which native objects Dispose and ResetAfterError
 * must release. IsRunning rejects overlapping calls, and both steps return the elapsed time
 * measured by the GPU timer.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

using System.Drawing;
using System.Drawing.Imaging;

using Zenrerio.SDK;
using Zenrerio.SDK.Samples;
using System.Runtime;
using System.IO;

namespace J2kViewer.NET
{
	class Decoder : IDisposable
	{
		/// <summary>
		/// Minimum GPU compute capability (5.0) and driver-supported CUDA version (12.1); the
		/// constructor compares against both and throws DecoderException when either is lower.
		/// </summary>
		public static readonly int REQUIRE_GPU_CAPABILITY_MAJOR = 5;
		public static readonly int REQUIRE_GPU_CAPABILITY_MINOR = 0;
		public static readonly int REQUIRE_CUDA_TOOLKIT_MAJOR = 12;
		public static readonly int REQUIRE_CUDA_TOOLKIT_MINOR = 1;

		
		/// <summary>
		/// Every native call in this class is routed through here: any status other than FAST_OK
		/// fetches the last CUDA error name and description and throws DecoderException with the
		/// status text and the operation name, so callers never see a failing status code.
		/// </summary>
		static public void CheckError(fastStatus_t status, string operation)
		{
			if (status != fastStatus_t.FAST_OK)
			{
				string err_name;
				string err_descr;

				var err = Samples.fastSamplesGetCudaLastError(out err_name, out err_descr);
				
				throw new DecoderException(Samples.ErrorToText(status),
					operation,
					new CudaErrorDescription(err, err_name, err_descr));
			}
		}
		/// <summary>
		/// Byte size of the image info structure, used to allocate the unmanaged block that
		/// pImageInfo points to.
		/// </summary>
		private readonly int size_image_info = Marshal.SizeOf(typeof(fastJ2kImageInfo_t));

		/// <summary>
		/// Static, so each new Decoder replaces the options seen by every instance; Transform also
		/// writes back into it (MaxWidth, WindowWidth, tile sizes, SurfaceFmt).
		/// </summary>
		public static J2kDecoderOptions options = null;
		private fastSurfaceFormat_t surface_format;
		private static readonly int size_IntPtr = Marshal.SizeOf(typeof(IntPtr));

		/// <summary>
		/// Static handles for the SDK parameter object; a nonzero pSdkParameters marks the library
		/// as already initialized so later instances skip initialization.
		/// </summary>
		private static IntPtr ppSdkParameters = IntPtr.Zero;
		private static IntPtr pSdkParameters = IntPtr.Zero;

		private fastDecoderJ2kStaticParameters_t parameters;

		protected fastDecoderJ2kDynamicParameters_t dynamic_parameters;

		/// <summary>
		/// Each pp field is a pointer-sized unmanaged slot that a native create call writes a
		/// handle into; the matching p field holds the handle read back with Marshal.ReadIntPtr.
		/// </summary>
		private IntPtr ppDecoder;
		private IntPtr pDecoder;
		private IntPtr ppAdapter;
		private IntPtr pAdapter;
		private IntPtr ppDstBuffer;
		private IntPtr pDstBuffer;
		private IntPtr ppStub;
		private IntPtr pStub;
		private IntPtr ppTimer;
		private IntPtr pTimer;

		private IntPtr pImageInfo;

		public string Filename { get; private set; }

		/// <summary>
		/// True means the native object is not live, so Dispose and the reset paths skip destroying
		/// it.
		/// </summary>
		private bool is_decoder_destroyed;
		private bool is_adapter_destroyed;
		private bool is_imageInfo_destroyed;

		public bool IsRunning { get; private set; }

		private fastJ2kImageInfo_t j2k_info;

        

        private byte[] input_data;

		public ulong RequestedMemorySize { get; private set; }

		public GeopositionByGDAL Geo { get; private set; }
        public GeopositionException GeoException { get; private set; }

        /// <summary>
        /// Length of the file bytes loaded by the last Predecode, or 0 before any file is loaded.
        /// </summary>
        public int InputSize
		{
			get
			{
				if (input_data != null)
				{
					return input_data.Length;
				}
				else
				{
					return 0;
				}
			}
		}

        /// <summary>
        /// Samples.Init parses args into a fresh options object; the GPU and driver checks run
        /// before any unmanaged memory is allocated, so a failed check leaves nothing to free.
        /// </summary>
        public Decoder(string[] args)
		{
            GeoException = null;
			options = new J2kDecoderOptions();
			Samples.Init(args, options, false, false);


			int maj, min;
			CheckError(Samples.fastSamplesGetGpuCapability(options.DeviceId, out maj, out min), "fastSamplesGetGpuCapability");
			if (maj < REQUIRE_GPU_CAPABILITY_MAJOR ||
				(maj == REQUIRE_GPU_CAPABILITY_MAJOR && min < REQUIRE_GPU_CAPABILITY_MINOR))
			{
				throw new DecoderException(string.Format("FATAL ERROR: The selected GPU has not enough compute capability. Please, select another GPU with compute capability {0}.{1} or higher",
					REQUIRE_GPU_CAPABILITY_MAJOR, REQUIRE_GPU_CAPABILITY_MINOR),
					"fastSamplesGetGpuCapability");
			}
			int driverVersion;
			CheckError(Samples.fastSamplesGetCudaDriverVersion(out driverVersion), "fastSamplesGetCudaDriverVersion");
			// The driver reports an integer version; for example, 12010 gives maj = 12010 / 1000 =
			// 12 and min = (12010 % 100) / 10 = 1, which meets the 12.1 requirement.
			maj = driverVersion / 1000;
			min = (driverVersion % 100) / 10;

			if (maj < REQUIRE_CUDA_TOOLKIT_MAJOR ||
				(maj == REQUIRE_CUDA_TOOLKIT_MAJOR && min < REQUIRE_CUDA_TOOLKIT_MINOR))
			{
				throw new DecoderException(string.Format("FATAL ERROR: Your GPU driver doesn't support CUDA {0}.{1}. Please, update the driver",
					REQUIRE_CUDA_TOOLKIT_MAJOR, REQUIRE_CUDA_TOOLKIT_MINOR),
					"fastSamplesGetGpuCapability");
			}

			if (pSdkParameters == IntPtr.Zero)
			{
				// The handle slot is only needed to read pSdkParameters, so it is freed right
				// after library initialization.
				ppSdkParameters = Marshal.AllocHGlobal(size_IntPtr);
				CheckError(Initialization.fastGetSdkParametersHandle(ppSdkParameters), "fastGetSdkParametersHandle");
				pSdkParameters = Marshal.ReadIntPtr(ppSdkParameters);
				CheckError(Decoder_J2k.fastDecoderJ2kLibraryInit(pSdkParameters), "fastDecoderJ2kLibraryInit");
				Marshal.FreeHGlobal(ppSdkParameters);
				ppSdkParameters = IntPtr.Zero;
			}


			ppDecoder = Marshal.AllocHGlobal(size_IntPtr);
			ppAdapter = Marshal.AllocHGlobal(size_IntPtr);
			ppDstBuffer = Marshal.AllocHGlobal(size_IntPtr);
			ppStub = Marshal.AllocHGlobal(size_IntPtr);
			pImageInfo = Marshal.AllocHGlobal(size_image_info);
			
			// These settings override whatever args requested: output is always forced to 8 bits
			// and converted to BGR, which Transform relies on when it picks the surface and pixel
			// format.
			options.ConvertToBGR = true;
			options.ForceTo8bits = true;
			options.SurfaceFmt = fastSurfaceFormat_t.FAST_BGR8;
			
			parameters.maxStreamSize = 0;
			parameters.maxMemoryAvailable = options.MaxMemoryAvailable;
			// A zero reserve option falls back to 800,000,000 bytes.
			parameters.reserveMemorySize = options.ReserveMemorySize == 0 ? 800 * 1000 * 1000 : options.ReserveMemorySize;
			parameters.maxTileWidth = options.MaxTileWidth;
			parameters.maxTileHeight = options.MaxTileHeight;
			parameters.maxWindowWidth = options.WindowWidth;
			parameters.maxWindowHeight = options.WindowHeight;
			parameters.enableMemoryReallocation = false;
			parameters.sequentialTiles = options.SequentialTiles;
			parameters.enableROI = false;
			parameters.verboseLevel = options.Info ? 1 : 0;

			dynamic_parameters.useActualSurfaceFmt = true;
			dynamic_parameters.surfaceFmt = options.SurfaceFmt;
			dynamic_parameters.resolutionLevels = options.ResolutionLevels;
			dynamic_parameters.decodePasses = options.DecodePasses;
			dynamic_parameters.tier2Threads = options.Tier2Threads;
			dynamic_parameters.truncationRate = 0;
			dynamic_parameters.truncationLength = 0;
			dynamic_parameters.truncationMode = false;
			dynamic_parameters.windowX0 = options.WindowLeftTopCoordsX;
			dynamic_parameters.windowY0 = options.WindowLeftTopCoordsY;
			dynamic_parameters.windowWidth = options.WindowWidth;
			dynamic_parameters.windowHeight = options.WindowHeight;

			
			// Unlike the other slots, the timer slot is freed at once; only pTimer is kept and
			// destroyed in Dispose.
			ppTimer = Marshal.AllocHGlobal(size_IntPtr);
			CheckError(Timer.fastGpuTimerCreate(ppTimer), "fastGpuTimerCreate");
			pTimer = Marshal.ReadIntPtr(ppTimer);
			Marshal.FreeHGlobal(ppTimer);

			IsRunning = false;
			// Starting with every flag set to true makes the first Transform take the create path,
			// and lets Dispose skip native destroy calls when nothing was decoded.
			is_decoder_destroyed = true;
			is_adapter_destroyed = true;
			is_imageInfo_destroyed = true;
		}

		/// <summary>
		/// Destroys only the native objects the flags mark as live, then frees the handle slots and
		/// the image info block, and destroys the timer last.
		/// </summary>
		public void Dispose()
		{
			if (!is_decoder_destroyed)
			{
				CheckError(Decoder_J2k.fastDecoderJ2kDestroy(pDecoder), "fastDecoderJ2kDestroy");
			}
			if (!is_adapter_destroyed)
			{
				CheckError(Adapters.fastExportToHostDestroy(pAdapter), "fastExportToHostDestroy");
			}
			if (!is_imageInfo_destroyed)
			{
				Samples.fastSamplesFreeJ2kImageInfo(pImageInfo);
			}
			is_decoder_destroyed = true;
			is_adapter_destroyed = true;
			is_imageInfo_destroyed = true;
			Marshal.FreeHGlobal(ppDecoder);
			Marshal.FreeHGlobal(ppAdapter);
			Marshal.FreeHGlobal(ppDstBuffer);
			Marshal.FreeHGlobal(ppStub);
			Marshal.DestroyStructure(pImageInfo, typeof(fastJ2kImageInfo_t));
			Marshal.FreeHGlobal(pImageInfo);
			Timer.fastGpuTimerDestroy(pTimer);
		}


		/// <summary>
		/// Throws if another operation is running. An exception after IsRunning is set leaves it
		/// true until ResetRunningState or ResetAfterError clears it.
		/// </summary>
		public unsafe float Predecode(string filename, out fastJ2kImageInfo_t info)
		{
			if (IsRunning) { throw new DecoderException("Cannot start predecoding while the previous operation is not finished", "Predecode"); }
			IsRunning = true;
			GeoException = null;
			GML = string.Empty;

			// Releases native data held for the previous file's image info before its header is
			// replaced.
			if (!is_imageInfo_destroyed)
			{
				Samples.fastSamplesFreeJ2kImageInfo(pImageInfo);
				is_imageInfo_destroyed = true;
			}
			
			Timer.fastGpuTimerStart(pTimer);
			this.input_data = File.ReadAllBytes(filename);
			this.Filename = filename;

			unsafe
			{
				// Pins input_data so the native predecoder receives a stable pointer for the whole
				// call.
				fixed (byte* input = input_data)
				{
					CheckError(Decoder_J2k.fastDecoderJ2kPredecode(out j2k_info, input, (ulong)input_data.Length), "fastDecoderJ2kPredecode");
				}
			}
			// Runs after j2k_info is filled, because ReadGML reads the association box count and
			// copies j2k_info to native memory.
			GML = ReadGML();
			

			float work_time = 0;
			Timer.fastGpuTimerStop(pTimer);
			Timer.fastGpuTimerGetTime(pTimer, out work_time);
			IsRunning = false;
			info = j2k_info;
			return work_time;
		}

		/// <summary>
		/// Needs j2k_info from a prior Predecode. Creates the decoder and adapter on first use,
		/// reconfigures them on later calls, decodes the window at the given resolution, and copies
		/// the result into a new Bitmap.
		/// </summary>
		public unsafe float Transform(uint resolution, uint window_x0, uint window_y0, uint window_width, uint window_height, out Bitmap bitmap, out fastDecoderJ2kReport_t report)
		{
			if (IsRunning) { throw new DecoderException("Cannot start decoding while the previous operation is not finished", "Transform"); }
			IsRunning = true;

            // Georeferencing is attempted only for files with association boxes. Geo is created
            // once and reopened only when the file changes, and a GeopositionException is recorded
            // in GeoException and closes Geo without stopping the decode.
            if (j2k_info.asocBoxesCount > 0)
            {
                try
                {
                    if (Geo == null)
                    {
                        Geo = new GeopositionByGDAL();
                    }
                    if (Filename != Geo.Filename)
                    {
                        Geo.Open(Filename);
                    }
                }
                catch (GeopositionException ex)
                {
                    GeoException = ex;

                    if (Geo != null)
                    {
                        Geo.Close();
                    }
                }
            }
            

			float work_time = 0;
			Timer.fastGpuTimerStart(pTimer);


			// Resetting to zero first makes MaxWidth and MaxHeight equal the current image size
			// instead of growing across files.
			options.MaxWidth = options.MaxHeight = 0;
			options.MaxWidth = Math.Max(options.MaxWidth, j2k_info.width);
			options.MaxHeight = Math.Max(options.MaxHeight, j2k_info.height);
			// With ForceTo8bits the surface keeps the image's channel count but uses 8 bits per
			// channel; the result is written back into both j2k_info and options.
			j2k_info.decoderSurfaceFmt = options.SurfaceFmt = options.ForceTo8bits ? Sample.IdentifySurface(8, SurfaceTraits.GetNumberOfChannelsFromSurface(j2k_info.decoderSurfaceFmt)) : j2k_info.decoderSurfaceFmt;

			dynamic_parameters.surfaceFmt = options.SurfaceFmt;
			dynamic_parameters.resolutionLevels = resolution;
			dynamic_parameters.windowX0 = window_x0;
			dynamic_parameters.windowY0 = window_y0;
			dynamic_parameters.windowWidth = window_width;
			dynamic_parameters.windowHeight = window_height;
			// Because the window limits are set to the image size here, the two clamps below leave
			// the requested size equal to the image width and height.
			parameters.maxWindowWidth = options.WindowWidth = options.MaxWidth;
			parameters.maxWindowHeight = options.WindowHeight = options.MaxHeight;


			uint requested_window_width = options.MaxWidth;
			uint requested_window_height = options.MaxHeight;
			if (parameters.maxWindowWidth != 0) 
			{ 
				requested_window_width = Math.Min(requested_window_width, parameters.maxWindowWidth); 
			}
			if (parameters.maxWindowHeight != 0) 
			{ 
				requested_window_height = Math.Min(requested_window_height, parameters.maxWindowHeight); 
			}

			// Only tiled images, where one tile does not cover the whole image, raise the tile
			// limits to at least the file's tile size.
			if ((j2k_info.tileWidth != j2k_info.width) || (j2k_info.tileHeight != j2k_info.height))
			{
				parameters.maxTileWidth = options.MaxTileWidth = Math.Max(options.MaxTileWidth, j2k_info.tileWidth);
				parameters.maxTileHeight = options.MaxTileHeight = Math.Max(options.MaxTileHeight, j2k_info.tileHeight);
			}

			// The native parameters take image info by pointer, so j2k_info is copied to unmanaged
			// memory and flagged for release later.
			Marshal.StructureToPtr(j2k_info, pImageInfo, false);
			parameters.imageInfo = pImageInfo;
			is_imageInfo_destroyed = false;



			// Create path. A temporary stub surface of the requested size lets the export adapter
			// be created before the decoder exists. The decoder is created next, the adapter is
			// then pointed at the decoder's destination buffer, and the stub is destroyed.
			// RequestedMemorySize sums the GPU memory of adapter and decoder.
			if (is_decoder_destroyed)
			{
				if (!is_adapter_destroyed)
				{
					CheckError(Adapters.fastExportToHostDestroy(pAdapter), "fastExportToHostDestroy");
				}
				CheckError(Adapters.fastDeviceSurfaceBufferStubCreate(options.SurfaceFmt, requested_window_width, requested_window_height, ppStub), "fastDeviceSurfaceBufferStubCreate");
				pStub = Marshal.ReadIntPtr(ppStub);
				RequestedMemorySize = 0;

				CheckError(Adapters.fastExportToHostExclusiveCreate(ppAdapter, ref surface_format, pStub), "fastExportToHostExclusiveCreate");
				pAdapter = Marshal.ReadIntPtr(ppAdapter);
				ulong gpu_reserved_memory;
				CheckError(Adapters.fastExportToHostGetAllocatedGpuMemorySize(pAdapter, out gpu_reserved_memory), "fastExportToHostGetAllocatedGpuMemorySize");
				RequestedMemorySize += gpu_reserved_memory;
				is_adapter_destroyed = false;

				CheckError(Decoder_J2k.fastDecoderJ2kCreate(ppDecoder, ref parameters, j2k_info.width, j2k_info.height, 1, ppDstBuffer), "fastDecoderJ2kCreate");
				pDecoder = Marshal.ReadIntPtr(ppDecoder);
				pDstBuffer = Marshal.ReadIntPtr(ppDstBuffer);
				CheckError(Decoder_J2k.fastDecoderJ2kGetAllocatedGpuMemorySize(pDecoder, out gpu_reserved_memory), "fastDecoderJ2kGetAllocatedGpuMemorySize");
				RequestedMemorySize += gpu_reserved_memory;
				is_decoder_destroyed = false;
				CheckError(Adapters.fastExportToHostChangeSrcBuffer(pAdapter, pDstBuffer), "fastExportToHostChangeSrcBuffer");

				CheckError(Adapters.fastDeviceSurfaceBufferStubDestroy(ppStub), "fastDeviceSurfaceBufferStubDestroy");
			}
			else
			{
				bool reallocated = false;
				// Reuse path: the decoder is reconfigured for the new image. When reallocated is
				// false, the adapter, buffer and RequestedMemorySize stay as they were.
				CheckError(Decoder_J2k.fastDecoderJ2kReconfigure(pDecoder, ref parameters, j2k_info.width, j2k_info.height, 1, ppDstBuffer, out reallocated), "fastDecoderJ2kReconfigure");
				is_decoder_destroyed = false;

				// A reallocated destination buffer makes the old adapter point at freed memory, so
				// the adapter is rebuilt through a stub and attached to the new buffer read from
				// ppDstBuffer.
				if (reallocated)
				{
					if (!is_adapter_destroyed)
					{
						CheckError(Adapters.fastExportToHostDestroy(pAdapter), "fastExportToHostDestroy");
					}
					CheckError(Adapters.fastDeviceSurfaceBufferStubCreate(options.SurfaceFmt, requested_window_width, requested_window_height, ppStub), "fastDeviceSurfaceBufferStubCreate");
					pStub = Marshal.ReadIntPtr(ppStub);
					RequestedMemorySize = 0;
					CheckError(Adapters.fastExportToHostExclusiveCreate(ppAdapter, ref surface_format, pStub), "fastExportToHostExclusiveCreate");
					pAdapter = Marshal.ReadIntPtr(ppAdapter);
					ulong gpu_reserved_memory;
					CheckError(Adapters.fastExportToHostGetAllocatedGpuMemorySize(pAdapter, out gpu_reserved_memory), "fastExportToHostGetAllocatedGpuMemorySize");
					RequestedMemorySize += gpu_reserved_memory;
					is_adapter_destroyed = false;
					pDstBuffer = Marshal.ReadIntPtr(ppDstBuffer);
					CheckError(Decoder_J2k.fastDecoderJ2kGetAllocatedGpuMemorySize(pDecoder, out gpu_reserved_memory), "fastDecoderJ2kGetAllocatedGpuMemorySize");
					RequestedMemorySize += gpu_reserved_memory;
					is_decoder_destroyed = false;
					CheckError(Adapters.fastExportToHostChangeSrcBuffer(pAdapter, pDstBuffer), "fastExportToHostChangeSrcBuffer");

					CheckError(Adapters.fastDeviceSurfaceBufferStubDestroy(ppStub), "fastDeviceSurfaceBufferStubDestroy");
				}
			}

			Adapters.fastExportParameters_t export_parameters = new Adapters.fastExportParameters_t();
			export_parameters.convert = options.ConvertToBGR ? Adapters.fastConvertType_t.FAST_CONVERT_BGR : Adapters.fastConvertType_t.FAST_CONVERT_NONE;

			// Maps the decoded surface to a Bitmap format: FAST_I8 becomes 8-bit indexed, BGR8 and
			// RGB8 become 24-bit, and any other surface throws NotSupportedException.
			PixelFormat pixel_format = PixelFormat.Format24bppRgb;
			switch (options.SurfaceFmt)
			{
				case fastSurfaceFormat_t.FAST_I8:
					pixel_format = PixelFormat.Format8bppIndexed;
					break;
				case fastSurfaceFormat_t.FAST_BGR8:
				case fastSurfaceFormat_t.FAST_RGB8:
					pixel_format = PixelFormat.Format24bppRgb;
					break;
				default:
					throw new NotSupportedException();
			}

			report = default(fastDecoderJ2kReport_t);
			unsafe
			{
				fixed (byte* input = input_data)
				{
					CheckError(Decoder_J2k.fastDecoderJ2kTransform(pDecoder, ref dynamic_parameters, input, (ulong)input_data.Length, fastJ2kDecodingHeredity_t.FAST_J2K_NEW_DATA,
						 out report), "fastDecoderJ2kTransform");
				}
			}



			// The Bitmap takes its size from the decode report, which reflects the requested
			// window and resolution.
			bitmap = new Bitmap(report.width, report.height, pixel_format);
			BitmapData bd = bitmap.LockBits(new Rectangle(0, 0, report.width, report.height),
				System.Drawing.Imaging.ImageLockMode.WriteOnly, bitmap.PixelFormat);
			// The row pitch comes from surface_format, which fastExportToHostExclusiveCreate
			// filled through its ref argument.
			uint bitmap_pitch = SurfaceTraits.GetPitchFromSurface(surface_format, (uint)report.width);
			fastStatus_t copy_status;
			unsafe
			{
				copy_status = Adapters.fastExportToHostCopy(pAdapter, bd.Scan0.ToPointer(), (uint)report.width, bitmap_pitch, (uint)report.height, ref export_parameters);
			}
			// Bits are unlocked before the status is checked; on failure the Bitmap is disposed
			// before CheckError throws, so the caller gets no partly written image.
			bitmap.UnlockBits(bd);
			if (copy_status != fastStatus_t.FAST_OK)
			{
				bitmap.Dispose();
			}
			CheckError(copy_status, "fastExportToHostCopy");
			// An 8-bit indexed Bitmap needs a palette for its gray values, so entry i is set to
			// (i, i, i); for example, value 128 displays as mid gray.
			if (options.SurfaceFmt == fastSurfaceFormat_t.FAST_I8 && bitmap.Palette != null)
			{
				ColorPalette cp = bitmap.Palette;
				for (int i = 0; i < 256; i++)
				{
					cp.Entries[i] = Color.FromArgb(i, i, i);
				}
				bitmap.Palette = cp;
			}

			Timer.fastGpuTimerStop(pTimer);
			Timer.fastGpuTimerGetTime(pTimer, out work_time);
			IsRunning = false;
			return work_time;
		}
		/// <summary>
		/// GML text of the loaded file (its GMLJP2 boxes), empty when it has none
		/// </summary>
		public string GML { get; private set; } = string.Empty;

		/// <summary>
		/// Returns empty when the file has no association boxes. Otherwise the native sample helper
		/// writes the GML to a temporary file, and the text is returned only when that call returns
		/// 0. The finally block deletes the temporary file even if reading it throws.
		/// </summary>
		private string ReadGML()
		{
			if (j2k_info.asocBoxesCount == 0)
			{
				return string.Empty;
			}
			Marshal.StructureToPtr(j2k_info, pImageInfo, false);
			is_imageInfo_destroyed = false;
			string gml_filename = Path.GetTempFileName();
			try
			{
				return Samples.fastSamplesWriteJ2kGML(gml_filename, pImageInfo) == 0 ? File.ReadAllText(gml_filename) : string.Empty;
			}
			finally
			{
				File.Delete(gml_filename);
			}
		}

		/// <summary>
		/// Clears only the busy flag, leaving every native object as it is.
		/// </summary>
		public void ResetRunningState()
		{
			IsRunning = false;
		}

		/// <summary>
		/// Clears the busy flag after a failed call. A decoder that is no longer initialized is
		/// destroyed together with its adapter and image info, and the flags are set so the next
		/// Transform takes the create path.
		/// </summary>
		public void ResetAfterError()
		{
			IsRunning = false;
			if (!is_decoder_destroyed)
			{
				bool is_initialized;
				CheckError(Decoder_J2k.fastDecoderJ2kIsInitialized(pDecoder, out is_initialized), "IsInitialized");
				// An initialized decoder is kept for the next Transform, with the adapter that reads its buffer
				if (!is_initialized)
				{
					CheckError(Decoder_J2k.fastDecoderJ2kDestroy(pDecoder), "fastDecoderJ2kDestroy");
					if (!is_adapter_destroyed)
					{
						CheckError(Adapters.fastExportToHostDestroy(pAdapter), "fastExportToHostDestroy");
					}
					if (!is_imageInfo_destroyed)
					{
						Samples.fastSamplesFreeJ2kImageInfo(pImageInfo);
					}
					is_decoder_destroyed = true;
					is_adapter_destroyed = true;
					is_imageInfo_destroyed = true;
				}
			}
		}
	}


	/// <summary>
	/// Carries the name of the failing operation and, when CheckError raised it, the CUDA error
	/// reported at that moment.
	/// </summary>
	class DecoderException : ApplicationException
	{
    

		public string Operation { get; set; }

		public CudaErrorDescription CudaError { get; set; }

		public DecoderException(string message, string operation, CudaErrorDescription cuda_error = null, Exception inner = null) :
			base(message, inner)
		{
			Operation = operation;

			CudaError = cuda_error;
		}
	}
}
