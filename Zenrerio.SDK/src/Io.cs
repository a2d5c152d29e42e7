/*
 * Declares shared value types: a partial image-info struct with no members here, a holder for a
 * description-count constant, the encoding-mode enumeration, and the read-back method enumeration
 * nested inside a static class.
 */
namespace Zenrerio.SDK
{
    public partial struct fastJ2kImageInfo_t
    {
    }
    public struct fastiCoat_t
    {
        public const int MAX_NUM_CS_DESCRIPTIONS = 5;
    }
    public enum fastEncodingMode_t : int
    {
        FAST_CODESTREAM_AND_J2K4QCIF = 0,
        FAST_CODESTREAM_AND_JP2 = 1,
        FAST_CODESTREAM_AND_JPIP = 2,
        FAST_CODESTREAM_AND_JPT = 3,
        FAST_CODESTREAM_AND_MJ2 = 4,
        FAST_CODESTREAM_AND_MJP2 = 5,
        FAST_CODESTREAM_AND_MJPIP = 6,
        FAST_CODESTREAM_AND_JPP_STREAM = 7,
        FAST_CODESTREAM_ONLY = 8
    }
    public static class Io
    {
        public enum fastReadBackMethod_t : int
        {
            FAST_READ_BUFFERED = 0,
            FAST_READ_IN_PLACE = 1
        }
    }
}
