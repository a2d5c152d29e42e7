/*
 * P/Invoke bindings to the native JPEG 2000 decoder library. Every decoder call after creation
 * takes the same IntPtr handle and returns a fastStatus_t, so callers should check each status
 * before going on. fastDecoderJ2kLibraryInit takes an SDK parameters handle, like the one
 * Initialization.fastGetSdkParametersHandle fills in. Compressed input is passed as a raw byte
 * pointer plus length, so managed arrays must stay pinned for the length of each call. Decoding
 * works either one stream at a time through Transform, or in batches: images are added, the batch
 * is transformed, and decoded results are read back one at a time.
 */
using System;
using System.Runtime.InteropServices;

namespace Zenrerio.SDK
{
    public class Decoder_J2k
    {
        public const string dll_filename = "zenrerio_decoder_j2k.dll";

        [DllImport(dll_filename)]
        public static extern fastStatus_t fastDecoderJ2kLibraryInit(IntPtr fastSdkParametersHandle);

        /// <summary>
        /// Reads image information straight from a byte stream without a decoder handle, so it can
        /// run before Create to learn the sizes that Create needs.
        /// </summary>
        [DllImport(dll_filename)]
        public static extern unsafe fastStatus_t fastDecoderJ2kPredecode(out fastJ2kImageInfo_t imageInfo, byte* byteStream, ulong streamSize);

        /// <summary>
        /// maxWidth, maxHeight and maxBatchSize set the capacity of the handle; images larger than
        /// this need Reconfigure or a new handle.
        /// </summary>
        [DllImport(dll_filename)]
        public static extern fastStatus_t fastDecoderJ2kCreate([In] IntPtr fastDecoderJ2kHandle, [In] ref fastDecoderJ2kStaticParameters_t parameters,
                                                               UInt32 maxWidth, UInt32 maxHeight, UInt32 maxBatchSize, [In] IntPtr dstBuffer);

        [DllImport(dll_filename)]
        public static extern fastStatus_t fastDecoderJ2kIsInitialized([In] IntPtr fastDecoderJ2kHandle, out Boolean value);

        [DllImport(dll_filename)]
        public static extern fastStatus_t fastDecoderJ2kGetAllocatedGpuMemorySize([In] IntPtr fastDecoderJ2kHandle, out UInt64 value);

        [DllImport(dll_filename)]
        public static extern unsafe fastStatus_t fastDecoderJ2kTransform([In] IntPtr fastDecoderJ2kHandle, [In] ref fastDecoderJ2kDynamicParameters_t parameters,
                                                                         [In] byte* byteStream, UInt64 streamSize, fastJ2kDecodingHeredity_t heredity, out fastDecoderJ2kReport_t report);

        /// <summary>
        /// Takes the same arguments as Create plus an out flag that says whether the destination
        /// buffer was rebuilt, so anything holding the old buffer should check it.
        /// </summary>
        [DllImport(dll_filename)]
        public static extern fastStatus_t fastDecoderJ2kReconfigure([In] IntPtr fastDecoderJ2kHandle, [In] ref fastDecoderJ2kStaticParameters_t parameters,
                                                                    UInt32 maxWidth, UInt32 maxHeight, UInt32 maxBatchSize, [In] IntPtr dstBuffer, out bool bufferRecreated);


        [DllImport(dll_filename)]
        public static extern fastStatus_t fastDecoderJ2kFreeSlotsInBatch([In] IntPtr fastDecoderJ2kHandle, out Int32 value);
        [DllImport(dll_filename)]
        public static extern fastStatus_t fastDecoderJ2kUnprocessedImagesCount([In] IntPtr fastDecoderJ2kHandle, out Int32 value);
        [DllImport(dll_filename)]
        public static extern unsafe fastStatus_t fastDecoderJ2kAddImageToBatch([In] IntPtr fastDecoderJ2kHandle, [In] ref fastDecoderJ2kDynamicParameters_t parameters,
                                                                               [In] byte* byteStream, UInt64 streamSize);
        [DllImport(dll_filename)]
        public static extern fastStatus_t fastDecoderJ2kTransformBatch([In] IntPtr fastDecoderJ2kHandle, out fastDecoderJ2kReport_t report);

        /// <summary>
        /// Returns one report per call, and imagesLeft gives the count a caller can loop on after
        /// TransformBatch.
        /// </summary>
        [DllImport(dll_filename)]
        public static extern fastStatus_t fastDecoderJ2kGetNextDecodedImage([In] IntPtr fastDecoderJ2kHandle, out fastDecoderJ2kReport_t report, out Int32 imagesLeft);

        [DllImport(dll_filename)]
        public static extern fastStatus_t fastDecoderJ2kDestroy([In] IntPtr fastDecoderJ2kHandle);


    };
};
