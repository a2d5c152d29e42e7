/*
 * Tests the managed SDK helpers that need no device: option parsing, file-name checks per file
 * type, PGM and PPM round trips, surface arithmetic, and status and enum texts. The assembly
 * attribute below turns off parallel runs for every test class in the assembly. This matters
 * because tests share temporary file names, static MainForm fields and process environment
 * variables.
 */
using System.IO;
using Xunit;
using Zenrerio.SDK;
using Zenrerio.SDK.Common;
using Zenrerio.SDK.Samples;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class SdkTests
    {
        [Fact]
        public void ParseReadsSampleOptions()
        {
            var o = new BaseOptions();
            // The .bmp output leads to an RGB8 surface with ConvertToBGR set, and -bits 9 is
            // expected to come out as 8.
            Assert.True(o.Parse(new[] { "-i", "in.ppm", "-o", "out.bmp", "-maxWidth", "640", "-bits", "9", "-d", "1", "-log", "t.log" }, true));
            Assert.Equal("in.ppm", o.InputPath);
            Assert.Equal("out.bmp", o.OutputPath);
            Assert.Equal(640u, o.MaxWidth);
            Assert.Equal(8u, o.BitsPerChannel);
            Assert.Equal(1, o.DeviceId);
            Assert.Equal("t.log", o.LogFile);
            Assert.Equal(fastSurfaceFormat_t.FAST_RGB8, o.SurfaceFmt);
            Assert.True(o.ConvertToBGR);

            // The same object is parsed again; flags match regardless of case, so -HELP sets Help.
            Assert.True(o.Parse(new[] { "-HELP", "-i", "a.pgm" }, true));
            Assert.True(o.Help);
            // Any unknown flag, here -x, makes Parse return false.
            Assert.False(new BaseOptions().Parse(new[] { "-o", "out.pgm", "-x" }, true));
        }

        [Fact]
        public void ValidateChecksNamesPerFileType()
        {
            // Extensions match regardless of case, as b.PPM shows. The status names the side that
            // failed.
            Assert.Equal(fastFileStatus_t.FAST_OK, FilesParameterChecker.Validate("a.jp2", fastFileType_t.FAST_JPEG2000, "b.PPM", fastFileType_t.FAST_RAW_COLOR));
            Assert.Equal(fastFileStatus_t.FAST_INPUT_ERROR, FilesParameterChecker.Validate("a.jpg", fastFileType_t.FAST_JPEG2000, "b.pgm", fastFileType_t.FAST_RAW_GRAY));
            // .j2k is accepted for JPEG 2000, but .ppm does not fit raw gray.
            Assert.Equal(fastFileStatus_t.FAST_OUTPUT_ERROR, FilesParameterChecker.Validate("a.j2k", fastFileType_t.FAST_JPEG2000, "b.ppm", fastFileType_t.FAST_RAW_GRAY));
            Assert.Equal(fastFileStatus_t.FAST_BOTH_ERROR, FilesParameterChecker.Validate("a.avi", fastFileType_t.FAST_MP4, "b.ppm", fastFileType_t.FAST_JPEG));
            // Null names count as errors on either side.
            Assert.Equal(fastFileStatus_t.FAST_BOTH_ERROR, FilesParameterChecker.Validate(null, fastFileType_t.FAST_MP4, null, fastFileType_t.FAST_JPEG));
            Assert.Equal(fastFileStatus_t.FAST_OUTPUT_ERROR, FilesParameterChecker.Validate("a.mp4", fastFileType_t.FAST_MP4, null, fastFileType_t.FAST_JPEG));
            // The overload without an output checks only the input name.
            Assert.Equal(fastFileStatus_t.FAST_INPUT_ERROR, FilesParameterChecker.Validate("a.mxf", fastFileType_t.FAST_AVI));
        }

        [Theory]
        [InlineData(8)]
        [InlineData(16)]
        public void PgmAndPpmRoundTrip(int bits)
        {
            string dir = Path.GetTempPath();
            // The top values, 255 or 65535, check that the full sample range survives at the
            // theory's bit depth.
            var pgm = bits == 8 ? new PGM_Image(3, 2, 8, new byte[] { 0, 1, 2, 3, 4, 255 }) : new PGM_Image(3, 2, 16, new ushort[] { 0, 1, 2, 3, 4, 65535 });
            pgm.WriteToPath(Path.Combine(dir, "rt.pgm"));
            var pgm2 = new PGM_Image(Path.Combine(dir, "rt.pgm"));
            Assert.Equal(bits, pgm2.BitDepth);
            if (bits == 8) Assert.Equal(pgm.Data8bit, pgm2.Data8bit); else Assert.Equal(pgm.Data16bit, pgm2.Data16bit);
            // an image over a long buffer (the path for images past 2 GB) clones too
            var wide = new PGM_Image(3, 2, bits, new long[] { 0x0706050403020100, 0x0B0A0908 });
            wide.Clone().WriteToPath(Path.Combine(dir, "clone.pgm"));
            wide.WriteToPath(Path.Combine(dir, "wide.pgm"));
            // The clone must write the same bytes as the original.
            Assert.Equal(File.ReadAllBytes(Path.Combine(dir, "wide.pgm")), File.ReadAllBytes(Path.Combine(dir, "clone.pgm")));

            var ppm = bits == 8 ? new PPM_Image(2, 1, 8, new byte[] { 1, 2, 3, 250, 251, 252 }) : new PPM_Image(2, 1, 16, new ushort[] { 1, 2, 3, 60000, 300, 65535 });
            ppm.WriteToPath(Path.Combine(dir, "rt.ppm"));
            var ppm2 = new PPM_Image(Path.Combine(dir, "rt.ppm"));
            Assert.Equal(2, ppm2.Width);
            if (bits == 8) Assert.Equal(ppm.Data8bit, ppm2.Data8bit); else Assert.Equal(ppm.Data16bit, ppm2.Data16bit);
        }

        [Fact]
        public void SurfaceFacts()
        {
            // A width of 3 in RGB8 is 9 bytes but pitch 12, and a width of 5 in I8 gives pitch 8.
            // Both results fit rows being rounded up to a multiple of 4 bytes.
            Assert.Equal(12u, SurfaceTraits.GetPitchFromSurface(fastSurfaceFormat_t.FAST_RGB8, 3));
            Assert.Equal(8u, SurfaceTraits.GetPitchFromSurface(fastSurfaceFormat_t.FAST_I8, 5));
            Assert.Equal(3u, SurfaceTraits.GetNumberOfChannelsFromSurface(fastSurfaceFormat_t.FAST_RGB16));
            Assert.Equal(2u, SurfaceTraits.GetBytesPerChannelFromSurface(fastSurfaceFormat_t.FAST_I12));
            Assert.Equal(14u, SurfaceTraits.GetBitsPerChannelFromSurface(fastSurfaceFormat_t.FAST_I14));
            Assert.Equal(fastSurfaceFormat_t.FAST_I8, Sample.IdentifySurface(8, 1));
            // Four channels map to RGB8, and 10-bit colour rises to RGB12 while 10-bit gray stays
            // I10. An unhandled depth of 20 falls back to I8.
            Assert.Equal(fastSurfaceFormat_t.FAST_RGB8, Sample.IdentifySurface(8, 4));
            Assert.Equal(fastSurfaceFormat_t.FAST_I10, Sample.IdentifySurface(10, 1));
            Assert.Equal(fastSurfaceFormat_t.FAST_RGB12, Sample.IdentifySurface(10, 3));
            Assert.Equal(fastSurfaceFormat_t.FAST_RGB16, Sample.IdentifySurface(16, 3));
            Assert.Equal(fastSurfaceFormat_t.FAST_I8, Sample.IdentifySurface(20, 1));
        }

        [Fact]
        public void StatusAndEnumsAsText()
        {
            Assert.Equal("Trial period has been expired", Samples.ErrorToText(fastStatus_t.FAST_TRIAL_PERIOD_EXPIRED));
            Assert.Equal("Ok", Samples.ErrorToText(fastStatus_t.FAST_OK));
            // A code outside the known set gets fixed text rather than an exception.
            Assert.Equal("Unknown statement", Samples.ErrorToText((fastStatus_t)999));
            Assert.Equal("5/3 reversible", EnumToStringJ2kDecoder.Convert(fastJ2kDwtType_t.FAST_J2K_DWT_53_REVERSIBLE));
            Assert.Equal("LRCP", EnumToStringJ2kDecoder.Convert(fastJ2kProgressionType_t.FAST_J2K_PROGRESSION_LRCP));
            Assert.Equal("Reversible (RCT)", EnumToStringJ2kDecoder.Convert(fastJ2kMctType_t.FAST_J2K_MCT_REVERSIBLE));
            // Unknown capability bits print as four hex digits.
            Assert.Equal("Unknown (0x0100)", EnumToStringJ2kDecoder.Convert((fastJ2kCapabilities_t)0x100));
        }
    }
}
