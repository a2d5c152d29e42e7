/*
 * Exercises the SDK's native entry points directly: writing a host buffer to PGM or PPM, sample
 * start-up and the licence check, and the JPEG 2000 chain of predecode, transform and export to
 * host. Pixel data is packed into long arrays with Buffer.BlockCopy. Decoder, adapter and stub
 * handles come back through pointer-sized unmanaged cells that are read with Marshal.ReadIntPtr.
 * The private Decode helper runs create, transform, export and destroy in that order for one
 * resolution level.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;
using Zenrerio.SDK;
using Zenrerio.SDK.Samples;

namespace Tests
{
    /// <summary> The SDK's C# declarations over the native stand-ins </summary>
    public class NativeTests
    {
        /// <summary>
        /// Resolves a file in the data folder beside the test assembly, so results do not depend on
        /// the working directory; ViewerTests uses it too.
        /// </summary>
        public static string Data(string name)
        {
            return Path.Combine(Path.GetDirectoryName(typeof(NativeTests).Assembly.Location), "data", name);
        }

        [Fact]
        public void SaveImageToFileWritesPgmAndPpm()
        {
            string dir = Path.Combine(Path.GetTempPath(), "save_test");
            Directory.CreateDirectory(dir);
            // 3x2 gray, pitch 4
            var gray = new long[1];
            // Each row is 3 pixels plus one zero, filling the pitch of 4; the 8 bytes exactly fill
            // the one long.
            byte[] g = { 10, 20, 30, 0, 40, 50, 60, 0 };
            Buffer.BlockCopy(g, 0, gray, 0, 8);
            // The name asks for g.ppm, but a one-channel surface is written as g.pgm, and the next
            // two lines check that. The pixels read back are the 6 image bytes, with both padding
            // zeros dropped.
            Assert.Equal(fastStatus_t.FAST_OK, Samples.fvSaveImageToFile(Path.Combine(dir, "g.ppm"), gray, fastSurfaceFormat_t.FAST_I8, 8, 2, 3, 4, false));
            Assert.False(File.Exists(Path.Combine(dir, "g.ppm")));
            Assert.Equal(new byte[] { 10, 20, 30, 40, 50, 60 }, new PGM_Image(Path.Combine(dir, "g.pgm")).Data8bit);
            // A path into a folder that does not exist gives the status FAST_IO_ERROR, not an
            // exception.
            Assert.Equal(fastStatus_t.FAST_IO_ERROR, Samples.fvSaveImageToFile(Path.Combine(dir, "missing", "g.pgm"), gray, fastSurfaceFormat_t.FAST_I8, 8, 2, 3, 4, false));

            // 2x1 RGB at 16 bits
            var rgb = new long[2];
            // Two RGB pixels of 16-bit samples fill 12 bytes, which is also the pitch passed.
            // Values such as 65535 and 256 show that both bytes of each sample survive.
            ushort[] c = { 1, 2, 3, 65535, 256, 4095 };
            Buffer.BlockCopy(c, 0, rgb, 0, 12);
            Assert.Equal(fastStatus_t.FAST_OK, Samples.fvSaveImageToFile(Path.Combine(dir, "c.ppm"), rgb, fastSurfaceFormat_t.FAST_RGB16, 16, 1, 2, 12, false));
            Assert.Equal(c, new PPM_Image(Path.Combine(dir, "c.ppm")).Data16bit);

            Assert.Equal(fastStatus_t.FAST_UNSUPPORTED_FORMAT, Samples.fvSaveImageToFile(Path.Combine(dir, "c.bmp"), rgb, fastSurfaceFormat_t.FAST_RGB8, 8, 1, 2, 8, false));
        }

        [Fact]
        public void InitStopsAtTheLicenceRefusal()
        {
            // Init returns false both with arguments and flags set and with none, and so does the
            // licence print. The CUDA error query must still report Success afterwards.
            Assert.False(Samples.Init(new[] { "-i", "a.pgm", "-o", "b.pgm" }, new BaseOptions(), true, true));
            Assert.False(Samples.Init(new string[0], new BaseOptions(), false, false));
            Assert.False(LicenseInfoPrinter.Print());
            string name, description;
            Assert.Equal(CudaError.Success, Samples.fastSamplesGetCudaLastError(out name, out description));
        }

        /// <summary>
        /// Decodes bytes at resolution level level into a tightly packed host array of report.width
        /// × report.height × 3 bytes. The export adapter is created over a stub device surface of
        /// the same format and size. It is then pointed at the decoder's output buffer, taken from
        /// ppDst, so the copy reads the decoded image.
        /// </summary>
        private static unsafe fastDecoderJ2kReport_t Decode(byte[] bytes, fastJ2kImageInfo_t info, uint level, out byte[] pixels)
        {
            IntPtr ppDecoder = Marshal.AllocHGlobal(IntPtr.Size), ppDst = Marshal.AllocHGlobal(IntPtr.Size), ppStub = Marshal.AllocHGlobal(IntPtr.Size), ppAdapter = Marshal.AllocHGlobal(IntPtr.Size);
            IntPtr pInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(fastJ2kImageInfo_t)));
            // The surface format is forced to RGB8 before the info is copied to unmanaged memory,
            // so the decoder is created for that format.
            info.decoderSurfaceFmt = fastSurfaceFormat_t.FAST_RGB8;
            Marshal.StructureToPtr(info, pInfo, false);
            var parameters = new fastDecoderJ2kStaticParameters_t { imageInfo = pInfo };
            Assert.Equal(fastStatus_t.FAST_OK, Decoder_J2k.fastDecoderJ2kCreate(ppDecoder, ref parameters, info.width, info.height, 1, ppDst));
            IntPtr decoder = Marshal.ReadIntPtr(ppDecoder);
            var dyn = new fastDecoderJ2kDynamicParameters_t { surfaceFmt = fastSurfaceFormat_t.FAST_RGB8, resolutionLevels = level };
            fastDecoderJ2kReport_t report;
            fixed (byte* input = bytes)
            {
                Assert.Equal(fastStatus_t.FAST_OK, Decoder_J2k.fastDecoderJ2kTransform(decoder, ref dyn, input, (ulong)bytes.Length, fastJ2kDecodingHeredity_t.FAST_J2K_NEW_DATA, out report));
            }
            Assert.Equal(fastStatus_t.FAST_OK, Adapters.fastDeviceSurfaceBufferStubCreate(fastSurfaceFormat_t.FAST_RGB8, info.width, info.height, ppStub));
            var fmt = fastSurfaceFormat_t.FAST_I8;
            // fmt goes in as FAST_I8, and the next line checks that it comes back as the stub's
            // FAST_RGB8.
            Assert.Equal(fastStatus_t.FAST_OK, Adapters.fastExportToHostExclusiveCreate(ppAdapter, ref fmt, Marshal.ReadIntPtr(ppStub)));
            Assert.Equal(fastSurfaceFormat_t.FAST_RGB8, fmt);
            IntPtr adapter = Marshal.ReadIntPtr(ppAdapter);
            Assert.Equal(fastStatus_t.FAST_OK, Adapters.fastExportToHostChangeSrcBuffer(adapter, Marshal.ReadIntPtr(ppDst)));
            pixels = new byte[report.width * report.height * 3];
            var export = new Adapters.fastExportParameters_t { convert = Adapters.fastConvertType_t.FAST_CONVERT_NONE };
            fixed (byte* dst = pixels)
            {
                // The destination pitch is width × 3 with no padding, which matches the size of
                // the array allocated above.
                Assert.Equal(fastStatus_t.FAST_OK, Adapters.fastExportToHostCopy(adapter, dst, (uint)report.width, (uint)report.width * 3, (uint)report.height, ref export));
            }
            // Handles are released in the reverse order of creation: adapter, stub, decoder.
            Adapters.fastExportToHostDestroy(adapter);
            Adapters.fastDeviceSurfaceBufferStubDestroy(ppStub);
            Decoder_J2k.fastDecoderJ2kDestroy(decoder);
            return report;
        }

        [Fact]
        public unsafe void PredecodeAndTransformAColourFile()
        {
            byte[] bytes = File.ReadAllBytes(Data("color.jp2"));
            fastJ2kImageInfo_t info;
            fixed (byte* input = bytes)
            {
                Assert.Equal(fastStatus_t.FAST_OK, Decoder_J2k.fastDecoderJ2kPredecode(out info, input, (ulong)bytes.Length));
            }
            Assert.Equal(64u, info.width);
            Assert.Equal(48u, info.height);
            Assert.Equal(32u, info.tileWidth);
            Assert.Equal(3u, info.resolutionLevels);
            Assert.Equal(3u, info.componentCount);
            Assert.Equal(8, info.components[2].bitDepth);
            Assert.Equal(fastSurfaceFormat_t.FAST_RGB8, info.decoderSurfaceFmt);
            // streamSize covers the whole file.
            Assert.Equal((ulong)bytes.Length, info.streamSize);

            byte[] pixels;
            // Level 3 equals the stream's resolution count, so it gives the full 64-pixel width.
            var report = Decode(bytes, info, 3, out pixels);
            Assert.Equal(64, report.width);
            Assert.Equal(4, report.tileCount);
            Assert.Equal(fastJ2kDwtType_t.FAST_J2K_DWT_53_REVERSIBLE, report.dwtType);
            // (10 × 64 + 7) × 3 = 1941 is the byte offset of pixel x 7, y 10.
            int i = (10 * 64 + 7) * 3; // pixel (7, 10) of the lossless file: R = 4x, G = 5y, B = 2(x + y)
            Assert.Equal(new byte[] { 28, 50, 34 }, new[] { pixels[i], pixels[i + 1], pixels[i + 2] });

            // One level fewer halves each side: 64 × 48 becomes 32 × 24.
            report = Decode(bytes, info, 2, out pixels);
            Assert.Equal(32, report.width);
            Assert.Equal(24, report.height);
        }

        [Fact]
        public unsafe void PredecodeRejectsGarbage()
        {
            byte[] bytes = File.ReadAllBytes(Data("corrupt.jp2"));
            fastJ2kImageInfo_t info;
            fixed (byte* input = bytes)
            {
                Assert.Equal(fastStatus_t.FAST_INVALID_FORMAT, Decoder_J2k.fastDecoderJ2kPredecode(out info, input, (ulong)bytes.Length));
            }
            bytes = File.ReadAllBytes(Data("color.jp2"));
            // A valid file cut to its first 60 bytes fails as FAST_BITSTREAM_CORRUPT, which is
            // kept apart from the FAST_INVALID_FORMAT given for data that is not JPEG 2000.
            Array.Resize(ref bytes, 60);
            fixed (byte* input = bytes)
            {
                Assert.Equal(fastStatus_t.FAST_BITSTREAM_CORRUPT, Decoder_J2k.fastDecoderJ2kPredecode(out info, input, (ulong)bytes.Length));
            }
        }
    }
}
