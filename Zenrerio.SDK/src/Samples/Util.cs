/*
 * Prints licence details and reads sample command-line options. LicenseInfoPrinter asks
 * License.fastLicenseInfo for the SDK version and the licensed products, and turns product and
 * feature ids into names. MtResult gathers timing, size and status figures for a multithreaded
 * run. BaseOptions.Parse fills its public fields from the arguments through ParametersParser,
 * applying defaults and range rules, and picks a surface format from the input file extension.
 */
using System;
using System.Linq;

namespace Zenrerio.SDK.Samples
{
    public class LicenseInfoPrinter
    {
        /// <summary>
        /// Unknown ids give an empty name, so the line prints as just "(id)".
        /// </summary>
        public static string GetProductName(int productId)
        {
            switch (productId)
            {
                case 0x01:
                    return "Runtime License";
                case 0x02:
                    return "Developer License";
                default:
                    return String.Empty;
            }
        }

        public static string GetFeatureName(int featureId)
        {
            switch (featureId)
            {
                case 0x01:
                    return "Runtime Core functionality";
                case 0x02:
                    return "Core functionality";
                default:
                    return String.Empty;
            }
        }

        private static void PrintProduct(fastLicenseProviderGuardantProduct_t product)
        {
            Console.WriteLine("Product: {0}({1})", GetProductName((int)product.id), ((int)product.id));

            // The product carries four fixed feature slots, and only the first featuresCount are
            // printed.
            fastLicenseProviderGuardantFeature_t[] features = new fastLicenseProviderGuardantFeature_t[] { product.features0, product.features1, product.features2, product.features3 };
            for (int i = 0; i < product.featuresCount; i++)
            {
                Console.WriteLine("Feature: {0}({1})", GetFeatureName((int)features[i].id), ((int)features[i].id));
            }
        }

        /// <summary>
        /// The text must split into exactly three parts on the separator, or an ArgumentException
        /// is thrown. A part that is not an unsigned integer makes uint.Parse throw.
        /// </summary>
        static void sscanf(char[] str, char seperator, out uint year, out uint month, out uint day)
        {
            string[] strings = new string(str).Split(seperator);
            if (strings.Length != 3)
                throw new ArgumentException();
            year = uint.Parse(strings[0]);
            month = uint.Parse(strings[1]);
            day = uint.Parse(strings[2]);
        }

        /// <summary>
        /// Stops with false when DecodeError rejects the licence query. SDKVersionPrinter queries
        /// again on its own, and its result is not checked here.
        /// </summary>
        public static bool Print()
        {
            fastLicenseInfo_t info;
            if (Samples.DecodeError(License.fastLicenseInfo(out info)) == false)
                return false;
            SDKVersionPrinter();
            for (int i = 0; i < info.guardantProductsCount; i++)
            {
                PrintProduct(info.guardantProducts[i]);
            }
            return true;
        }

        public static bool SDKVersionPrinter()
        {
            fastLicenseInfo_t info;
            if (Samples.DecodeError(License.fastLicenseInfo(out info)) == false)
                return false;
            Console.WriteLine("SDK version: {0}.{1}.{2}.{3}", info.sdkVersion0, info.sdkVersion1, info.sdkVersion2, info.sdkVersion3);
            return true;
        }
    }

    public class MtResult
    {
        public double requestedMemSize;
        public double totalTime;
        public double totalFileSize;
        public uint processedItem;
        public double pipelineHostTime;
        public double readerWaitTime, writerWaitTime;
        public double allocationTime;
        public double componentTime;
        public fastStatus_t lastStatus;
        public volatile bool isCreated;
    }

    public partial class BaseOptions
    {
        private bool IsMustBeConverted(string fname)
        {
            return CheckFileExtension(fname, ".bmp") || CheckFileExtension(fname, ".jpg");
        }

        public BaseOptions()
        {
            IgnoreOutput = false;
            IgnoreMaxDimension = false;
            ConvertToBGR = false;
        }

        public BaseOptions(bool ignoreOutput, bool ignoreMaxDimension)
        {
            IgnoreOutput = ignoreOutput;
            IgnoreMaxDimension = ignoreMaxDimension;
            ConvertToBGR = false;
        }

        public virtual bool Parse(string[] args, bool requireInputOutput)
        {
            // A single argument counts as a help request. Returning early leaves every other field
            // untouched.
            Help = ParametersParser.CheckCmdLineFlag(args, "help") || args.Length == 1;

            if (Help == true)
                return true;

            MultiProcess = ParametersParser.CheckCmdLineFlag(args, "multiprocess");
            // parsing user arguments
            InputPath = OutputPath = null;

            // The input path is taken from "i" first, then "if". A missing input is an error only
            // when requireInputOutput is set.
            if (!ParametersParser.GetCmdLineArgumentString(args, "i", out InputPath) && 
                !ParametersParser.GetCmdLineArgumentString(args, "if", out InputPath) && requireInputOutput)
            {
                Console.Error.WriteLine("Input path parameter is not found");
                return false;
            }
            // An output path is needed only when input and output are required and IgnoreOutput is
            // off. A .bmp or .jpg output turns on ConvertToBGR.
            if (requireInputOutput && !IgnoreOutput)
            {
                if (!ParametersParser.GetCmdLineArgumentString(args, "o", out OutputPath) && requireInputOutput)
                {
                    Console.Error.WriteLine("Output file parameter is not found");
                    return false;
                }
                // if user defines path for BMP just make conversion
                ConvertToBGR = IsMustBeConverted(OutputPath);
            }
            IsFolder = ParametersParser.CheckCmdLineFlag(args, "if");
            MaxWidth = (uint)ParametersParser.GetCmdLineArgumentInt(args, "maxWidth");
            MaxHeight = (uint)ParametersParser.GetCmdLineArgumentInt(args, "maxHeight");
            RawWidth = (uint)ParametersParser.GetCmdLineArgumentInt(args, "w");
            RawHeight = (uint)ParametersParser.GetCmdLineArgumentInt(args, "h");

            // A raw size raises the maximum to at least its value, so w=1920 with no maxWidth
            // gives MaxWidth 1920.
            if (RawWidth > 0)
                MaxWidth = Math.Max(RawWidth, MaxWidth);
            if (RawHeight > 0)
                MaxHeight = Math.Max(RawHeight, MaxHeight);

            // Folder input needs both maximum dimensions unless IgnoreMaxDimension is set. For
            // these uint values, <= 0 means exactly 0.
            if (IsFolder == true && IgnoreMaxDimension == false)
                if (MaxWidth <= 0 || MaxHeight <= 0)
                {
                    Console.Error.WriteLine("maxWidth or maxHeight option was not set");
                    return false;
                }

            // A repeat count of 0 becomes 1.
            RepeatCount = (uint)ParametersParser.GetCmdLineArgumentInt(args, "repeat", 1);
            if (RepeatCount <= 0)
                RepeatCount = 1;

            NumberOfThreads = (uint)ParametersParser.GetCmdLineArgumentInt(args, "thread", 1);
            if (NumberOfThreads <= 1)
                NumberOfThreads = 1;

            BitsPerChannel = (uint)ParametersParser.GetCmdLineArgumentInt(args, "bits");
            // Only 8, 10, 12, 14 and 16 are accepted, and any other value, including a missing
            // one, becomes 8.
            if (BitsPerChannel != 8 && BitsPerChannel != 12 && BitsPerChannel != 16 && BitsPerChannel != 10 && BitsPerChannel != 14)
                BitsPerChannel = 8;

            ParametersParser.GetCmdLineArgumentString(args, "lut", out Lut);
            DeviceId = ParametersParser.GetCmdLineArgumentInt(args, "d");

            if (InputPath != null)
                SurfaceFmt = GetSurfaceFormatFromExtension(InputPath);

            ExclusiveMode = ParametersParser.CheckCmdLineFlag(args, "exclusive");

            Info = ParametersParser.CheckCmdLineFlag(args, "info");
            // -info is switched off when more than one thread is requested.
            if (NumberOfThreads > 1 && Info)
            {
                Info = false;
                Console.WriteLine("-info is ignored for thread > 0");
            }

            ParametersParser.GetCmdLineArgumentString(args, "log", out LogFile);
            return true;
        }

        public static bool CheckFileExtension(string fileName, string extension)
        {
            // ToLower makes the match case-insensitive, and the extension includes its dot, for
            // example ".ppm".
            string ext = System.IO.Path.GetExtension(fileName).ToLower();
            return ext == extension;
        }

        public static fastSurfaceFormat_t GetSurfaceFormatFromExtension(string fname)
        {
            // .bmp, .dib, .jpg and .jpeg give BGR8, .ppm gives RGB8, .ppm16 gives RGB16 and .pgm16
            // gives I16. Anything else, including .pgm, falls through to I8.
            if (CheckFileExtension(fname, ".bmp") || CheckFileExtension(fname, ".dib") || CheckFileExtension(fname, ".jpg") || CheckFileExtension(fname, ".jpeg"))
            {
                return fastSurfaceFormat_t.FAST_BGR8;
            }
            else if (CheckFileExtension(fname, ".ppm"))
            {
                return fastSurfaceFormat_t.FAST_RGB8;
            }
            else if (CheckFileExtension(fname, ".ppm16"))
            {
                return fastSurfaceFormat_t.FAST_RGB16;
            }
            else if (CheckFileExtension(fname, ".pgm16"))
            {
                return fastSurfaceFormat_t.FAST_I16;
            }

            return fastSurfaceFormat_t.FAST_I8;
        }

        public string InputPath;
        public string OutputPath;
        public bool IsFolder;
        public uint RawWidth;
        public uint RawHeight;
        public uint BitsPerChannel;
        public string Lut;
        public bool Info;
        public bool Help;
        public bool ConvertToBGR;
        public bool ExclusiveMode;
        public int DeviceId;
        public uint MaxWidth;
        public uint MaxHeight;
        public fastSurfaceFormat_t SurfaceFmt;
        public uint RepeatCount;
        public uint NumberOfThreads;
        public bool MultiProcess;
        public string LogFile;
        public bool IgnoreOutput;
        public bool IgnoreMaxDimension;
    }
}
