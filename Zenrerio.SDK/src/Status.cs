/*
 * Status and format enums shared across the SDK: native result codes, surface pixel formats, file
 * types and file-check results. CUDA errors are reduced to their success value.
 */
namespace Zenrerio.SDK
{
    public enum fastStatus_t : int
    {
        /// <summary>
        /// The explicit numbers fix each code, so moving members does not change them.
        /// </summary>
        FAST_OK = 0,
        FAST_TRIAL_PERIOD_EXPIRED = 1,
        FAST_INVALID_DEVICE = 2,
        FAST_INCOMPATIBLE_DEVICE = 3,
        FAST_INSUFFICIENT_DEVICE_MEMORY = 4,
        FAST_INSUFFICIENT_HOST_MEMORY = 5,
        FAST_INVALID_HANDLE = 6,
        FAST_INVALID_VALUE = 7,
        FAST_UNAPPLICABLE_OPERATION = 8,
        FAST_INVALID_SIZE = 9,
        FAST_UNALIGNED_DATA = 10,
        FAST_INVALID_TABLE = 11,
        FAST_BITSTREAM_CORRUPT = 12,
        FAST_EXECUTION_FAILURE = 13,
        FAST_INTERNAL_ERROR = 14,
        FAST_IO_ERROR = 15,
        FAST_INVALID_FORMAT = 16,
        FAST_UNSUPPORTED_FORMAT = 17,
        FAST_UNSUPPORTED_SURFACE = 18,
        FAST_END_OF_STREAM = 19,
        FAST_MJPEG_THREAD_ERROR = 20,
        FAST_TIMEOUT = 21,
        FAST_MJPEG_OPEN_FILE_ERROR = 22,
        FAST_UNKNOWN_ERROR = 23
    }

    public enum fastSurfaceFormat_t : int
    {
        FAST_I8 = 0,
        FAST_I10 = 1,
        FAST_I12 = 2,
        FAST_I14 = 3,
        FAST_I16 = 4,
        FAST_RGB8 = 5,
        FAST_BGR8 = 6,
        FAST_BGRX8 = 7,
        FAST_RGB12 = 8,
        FAST_RGB16 = 9
    }

    public enum CudaError : int
    {
        /// <summary>
        /// The only declared value; any other code cast to this type has no name.
        /// </summary>
        Success = 0
    }

    public enum fastFileType_t : int
    {
        /// <summary>
        /// No explicit values: members number from 0 in declaration order, so inserting one shifts
        /// every later value.
        /// </summary>
        FAST_RAW,
        FAST_BMP,
        FAST_RAW_COLOR,
        FAST_RAW_GRAY,
        FAST_JPEG,
        FAST_JPEG2000,
        FAST_JPEGXS,
        FAST_AVI,
        FAST_MXF,
        FAST_MP4,
        FAST_YV12,
        FAST_SDI,
        FAST_GRAY_COLOR
    }

    public enum fastFileStatus_t : int
    {
        /// <summary>
        /// A distinct enum from fastStatus_t; both FAST_OK members are 0, but a comparison needs
        /// the matching type, as Program's file check does.
        /// </summary>
        FAST_OK,
        FAST_INPUT_ERROR,
        FAST_OUTPUT_ERROR,
        FAST_BOTH_ERROR
    }
}
