/*
 * Reads a PGM (one channel) or PPM (three channels) image and copies its tightly packed rows into
 * a buffer laid out with the SDK surface's row pitch. It then writes that buffer out with
 * fvSaveImageToFile. The steps run in a fixed order: parse options, check file types, load, repack
 * rows, save, print licence. A failing step ends Main with exit code 1.
 */
using System;
using System.IO;
using Zenrerio.SDK;
using Zenrerio.SDK.Samples;

namespace Example
{
    /// <summary>
    /// Copies a PGM or PPM image through the SDK's sample helpers, then prints the licence information
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            Help.projectName = "Example: copies a PGM or PPM image through the SDK's sample helpers";
            Help.projectMessage = "Usage: Example.exe -i in.pgm|in.ppm -o out.pgm|out.ppm";
            var options = new BaseOptions();
            // A parse failure and an explicit help request both print help; the exit code is 0
            // whenever help was asked for, even if parsing also failed.
            if (!options.Parse(args, true) || options.Help)
            {
                Help.Print();
                return options.Help ? 0 : 1;
            }
            if (FilesParameterChecker.Validate(options.InputPath, fastFileType_t.FAST_RAW, options.OutputPath, fastFileType_t.FAST_RAW) != fastFileStatus_t.FAST_OK)
            {
                Console.Error.WriteLine("Input and output must be PGM or PPM files");
                return 1;
            }

            Array data;
            int width, height, bits;
            uint channels;
            try
            {
                // Any input not ending in .pgm goes to the PPM reader, which fixes channels at 3.
                if (BaseOptions.CheckFileExtension(options.InputPath, ".pgm"))
                {
                    var pgm = new PGM_Image(options.InputPath);
                    width = pgm.Width; height = pgm.Height; bits = pgm.BitDepth; channels = 1;
                    // Depths up to 8 bits take the byte data and deeper ones the 16-bit data;
                    // typing it as Array lets both reach Buffer.BlockCopy.
                    data = bits <= 8 ? (Array)pgm.Data8bit : pgm.Data16bit;
                }
                else
                {
                    var ppm = new PPM_Image(options.InputPath);
                    width = ppm.Width; height = ppm.Height; bits = ppm.BitDepth; channels = 3;
                    data = bits <= 8 ? (Array)ppm.Data8bit : ppm.Data16bit;
                }
            }
            catch (IOException e)
            {
                // Only IOException is caught; with no inner exception the null-conditional adds
                // nothing after the space.
                Console.Error.WriteLine(e.Message + " " + e.InnerException?.Message);
                return 1;
            }

            fastSurfaceFormat_t surfaceFmt = Sample.IdentifySurface((uint)bits, channels);
            // Unpadded bytes per input row: with one byte per channel, a 3-pixel RGB row gives 3 *
            // 3 * 1 = 9.
            uint row = (uint)width * channels * SurfaceTraits.GetBytesPerChannelFromSurface(surfaceFmt);
            uint pitch = SurfaceTraits.GetPitchFromSurface(surfaceFmt, (uint)width);
            // Rounds up to whole 8-byte longs: a pitch times height of 13 bytes gives (13 + 7) / 8
            // = 2 longs, 16 bytes.
            var surface = new long[(pitch * height + 7) / 8];
            for (int y = 0; y < height; y++)
            {
                // BlockCopy offsets are in bytes; each row starts at its pitched offset, and any
                // bytes between row and pitch stay zero.
                Buffer.BlockCopy(data, (int)(y * row), surface, (int)(y * pitch), (int)row);
            }
            if (!Samples.DecodeError(Samples.fvSaveImageToFile(options.OutputPath, surface, surfaceFmt, (uint)bits, (uint)height, (uint)width, pitch, false)))
            {
                return 1;
            }
            Console.WriteLine("Written {0}x{1}, {2} bits, {3} channel(s) to {4}", width, height, bits, channels, options.OutputPath);

            // The exit code follows the licence printer's result.
            return LicenseInfoPrinter.Print() ? 0 : 1;
        }
    }
}
