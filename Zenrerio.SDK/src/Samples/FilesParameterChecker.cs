/*
 * Decides from file extensions alone whether a path matches a fastFileType_t; no file is opened or
 * read. Each Is* helper checks one or more extensions through CheckFileExtension, IsValid maps a
 * file type to the right helper, and the two Validate overloads turn those results into a
 * fastFileStatus_t. Several helpers overlap, so one extension such as .bmp or .tif can be valid
 * for several types.
 */
using System;
using System.IO;

namespace Zenrerio.SDK.Samples
{
    public class FilesParameterChecker
    {
        /// <summary>
        /// Only the file's extension is lowercased, so the extension argument must be passed
        /// lowercase with its leading dot; for example "IMG.TIF" gives ".tif" and matches ".tif",
        /// but never ".TIF". A name with no extension gives an empty string and matches nothing.
        /// </summary>
        public static bool CheckFileExtension(string fileName, string extension)
        {
            return (Path.GetExtension(fileName).ToLower() == extension);
        }
        public static bool IsRaw(string fileName)
        {
            return CheckFileExtension(fileName, ".bmp") ||
                   CheckFileExtension(fileName, ".ppm") ||
                   CheckFileExtension(fileName, ".pgm") ||
                   CheckFileExtension(fileName, ".tif") ||
                   CheckFileExtension(fileName, ".tiff");
        }

        public static bool IsGrayColor(string fileName)
        {
            return CheckFileExtension(fileName, ".bmp") ||
                   CheckFileExtension(fileName, ".ppm") ||
                   CheckFileExtension(fileName, ".pgm") ||
                   CheckFileExtension(fileName, ".tif") ||
                   CheckFileExtension(fileName, ".tiff");
        }
        public static bool IsBmp(string fileName)
        {
            return CheckFileExtension(fileName, ".bmp");
        }

        /// <summary>
        /// Unlike IsRaw, this accepts ".ppm16" and rejects ".pgm".
        /// </summary>
        public static bool IsRawColor(string fileName)
        {

            return CheckFileExtension(fileName, ".bmp") ||
                   CheckFileExtension(fileName, ".ppm") ||
                   CheckFileExtension(fileName, ".ppm16") ||
                   CheckFileExtension(fileName, ".tif") ||
                   CheckFileExtension(fileName, ".tiff");
        }

        /// <summary>
        /// Accepts ".raw" and ".pgm16", neither of which IsRaw or IsRawColor accepts.
        /// </summary>
        public static bool IsRawGray(string fileName)
        {
            return CheckFileExtension(fileName, ".bmp") ||
                   CheckFileExtension(fileName, ".pgm") ||
                   CheckFileExtension(fileName, ".pgm16") ||
                   CheckFileExtension(fileName, ".raw") ||
                   CheckFileExtension(fileName, ".tif") ||
                   CheckFileExtension(fileName, ".tiff");
        }

        public static bool IsJpeg(string fileName)
        {
            return CheckFileExtension(fileName, ".jpg") ||
                   CheckFileExtension(fileName, ".jpeg") ||
                   CheckFileExtension(fileName, ".jfif");
        }

        public static bool IsAvi(string fileName)
        {
            return CheckFileExtension(fileName, ".avi");
        }

        public static bool IsMp4(string fileName)
        {
            return CheckFileExtension(fileName, ".mp4");
        }

        public static bool IsMxf(string fileName)
        {
            return CheckFileExtension(fileName, ".mxf");
        }

        public static bool IsJPEG2000(string fileName)
        {
            return CheckFileExtension(fileName, ".jp2") ||
                   CheckFileExtension(fileName, ".j2k");
        }

        public static bool IsJPEGXS(string fileName)
        {
            return CheckFileExtension(fileName, ".jxs");
        }

        public static bool IsYV12(string fileName)
        {
            return CheckFileExtension(fileName, ".yv12");
        }

        public static bool IsSDI(string fileName)
        {
            return CheckFileExtension(fileName, ".sdi");
        }

        /// <summary>
        /// Any file type with no case here, including values outside the listed ones, counts as
        /// invalid.
        /// </summary>
        public static bool IsValid(string fileName, fastFileType_t fileType)
        {
            switch (fileType)
            {
                case fastFileType_t.FAST_RAW:
                    return IsRaw(fileName);
                case fastFileType_t.FAST_BMP:
                    return IsBmp(fileName);
                case fastFileType_t.FAST_RAW_COLOR:
                    return IsRawColor(fileName);
                case fastFileType_t.FAST_RAW_GRAY:
                    return IsRawGray(fileName);
                case fastFileType_t.FAST_JPEG:
                    return IsJpeg(fileName);
                case fastFileType_t.FAST_JPEG2000:
                    return IsJPEG2000(fileName);
                case fastFileType_t.FAST_JPEGXS:
                    return IsJPEGXS(fileName);
                case fastFileType_t.FAST_AVI:
                    return IsAvi(fileName);
                case fastFileType_t.FAST_MXF:
                    return IsMxf(fileName);
                case fastFileType_t.FAST_MP4:
                    return IsMp4(fileName);
                case fastFileType_t.FAST_YV12:
                    return IsYV12(fileName);
                case fastFileType_t.FAST_SDI:
                    return IsSDI(fileName);
                case fastFileType_t.FAST_GRAY_COLOR:
                    return IsGrayColor(fileName);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Null checks come first because CheckFileExtension calls ToLower on the result of
        /// Path.GetExtension, which is null for a null path.
        /// </summary>
        public static fastFileStatus_t Validate(string inputFile, fastFileType_t inputFileType, string outputFile, fastFileType_t outputFileType)
        {
            if (inputFile == null && outputFile == null)
            {
                return (fastFileStatus_t.FAST_BOTH_ERROR);
            }
            if (inputFile == null)
            {
                return (fastFileStatus_t.FAST_INPUT_ERROR);
            }
            if (outputFile == null)
            {
                return (fastFileStatus_t.FAST_OUTPUT_ERROR);
            }

            // Both files are checked before any result is chosen, so one call can report both
            // problems at once.
            bool inputValid = IsValid(inputFile, inputFileType);
            bool outputValid = IsValid(outputFile, outputFileType);

            // Maps the two results: both valid gives FAST_OK, only the input invalid gives
            // FAST_INPUT_ERROR, only the output invalid gives FAST_OUTPUT_ERROR, and both invalid
            // falls through to FAST_BOTH_ERROR.
            if (inputValid && outputValid)
            {
                return (fastFileStatus_t.FAST_OK);
            }
            if (!inputValid && outputValid)
            {
                return (fastFileStatus_t.FAST_INPUT_ERROR);
            }
            if (inputValid && !outputValid)
            {
                return (fastFileStatus_t.FAST_OUTPUT_ERROR);
            }
            return (fastFileStatus_t.FAST_BOTH_ERROR);
        }
        /// <summary>
        /// Single-file form for tools that write no output; any mismatch is reported as an input
        /// error.
        /// </summary>
        public static fastFileStatus_t Validate(string inputFile, fastFileType_t inputFileType)
        {
            if (IsValid(inputFile, inputFileType))
            {
                return (fastFileStatus_t.FAST_OK);
            }
            return (fastFileStatus_t.FAST_INPUT_ERROR);
        }
    }
}
