/*
 * Maps a bit depth and channel count to a surface format, and reads and writes binary PGM (P5, one
 * gray plane) and PPM (P6, three colour planes) files. Both image classes take the same path: Read
 * checks the magic line, gathers '#' comment lines, parses width, height and the maximum sample
 * value, and derives the bit depth from that maximum. It then assigns Size, whose setter allocates
 * zeroed planes of the element type the bit depth needs, and fills them from the stream. Because
 * of that setter, bit_depth is assigned before Size in the constructors and in Read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Drawing;

namespace Zenrerio.SDK.Samples
{
    public class Sample
    {
        /// <summary>
        /// The first matching range wins, and the 10- and 14-bit formats exist only for one
        /// channel. For example, 10 bits with 3 channels skips the I10 branch and gets RGB12, 14
        /// bits with 3 channels gets RGB16, and 0 bits counts as at most 8.
        /// </summary>
        unsafe public static fastSurfaceFormat_t IdentifySurface(uint bitsPerChannel, uint nChannels)
        {
            if (bitsPerChannel <= 8)
            {
                if (nChannels != 1)
                    return fastSurfaceFormat_t.FAST_RGB8;
                else
                    return fastSurfaceFormat_t.FAST_I8;
            }
            else if (bitsPerChannel <= 10 && nChannels == 1)
            {
                return fastSurfaceFormat_t.FAST_I10;
            }
            else if (bitsPerChannel <= 12)
            {
                if (nChannels != 1)
                    return fastSurfaceFormat_t.FAST_RGB12;
                else
                    return fastSurfaceFormat_t.FAST_I12;
            }
            else if (bitsPerChannel <= 14 && nChannels == 1)
            {
                return fastSurfaceFormat_t.FAST_I14;
            }
            else if (bitsPerChannel <= 16)
            {
                if (nChannels != 1)
                    return fastSurfaceFormat_t.FAST_RGB16;
                else
                    return fastSurfaceFormat_t.FAST_I16;
            }

            // Reached only when bitsPerChannel is above 16, since every value up to 16 is caught
            // by one of the branches above.
            return fastSurfaceFormat_t.FAST_I8;
        }
    }

    #region Image Classes
    /// <summary>
    /// Represents a PGM (Portable GreyMap) image.
    /// <remarks>This class can read and write both 8-bit and 16-bit PGM images.</remarks>
    /// </summary>
    public class PGM_Image
    {
        /// <summary>
        /// Compared with the whole first line up to the LF, so a first line carrying extra
        /// characters, such as a trailing space, does not match.
        /// </summary>
        public const string MagicString = "P5";
        public const byte LF = 0x0A;    // Line feed
        public const string NewLine = "\n";	// new line

        /// <summary>
        /// width and height mirror size and are kept in step by the Size setter, except in Read,
        /// which assigns them directly before setting Size.
        /// </summary>
        private int width;
        private int height;
        private int bit_depth;
        private Size size;

        /// <summary>
        /// bit_depth is set before Size so the setter allocates an 8-bit plane, here of length
        /// zero.
        /// </summary>
        public PGM_Image()
        {
            this.Path = this.Comment = string.Empty;
            bit_depth = 8;
            max_gray = 255;
            this.Size = new Size(0, 0);
        }

        /// <summary>
        /// max_gray is 2^bit_depth - 1, for example 12 bits gives 4095 and 16 bits gives 65535, the
        /// largest value that fits the ushort cast.
        /// </summary>
        public PGM_Image(int width, int height, int bit_depth)
        {
            // Defaults
            this.Path = this.Comment = string.Empty;
            this.bit_depth = bit_depth;
            max_gray = (ushort)((1 << bit_depth) - 1);
            this.Size = new Size(width, height);
        }

        /// <summary>
        /// The bytes are copied into the plane the Size setter has just allocated, and only for a
        /// depth of at most 8. The source must not be longer than width*height, or CopyTo throws.
        /// At higher depths the argument is not read and pixels16 stays zero.
        /// </summary>
        public PGM_Image(int width, int height, int bit_depth, byte[] pixels)
        {
            // Defaults
            this.Path = this.Comment = string.Empty;
            this.bit_depth = bit_depth;
            max_gray = (ushort)((1 << bit_depth) - 1);
            this.Size = new Size(width, height);
            if (bit_depth <= 8)
                pixels.CopyTo(pixels8, 0);
        }

        /// <summary>
        /// Same as the byte overload, but copies only for depths 9 to 16, into the zeroed pixels16
        /// plane.
        /// </summary>
        public PGM_Image(int width, int height, int bit_depth, ushort[] pixels)
        {
            // Defaults
            this.Path = this.Comment = string.Empty;
            this.bit_depth = bit_depth;
            max_gray = (ushort)((1 << bit_depth) - 1);
            this.Size = new Size(width, height);
            if (bit_depth > 8 && bit_depth <= 16)
                pixels.CopyTo(pixels16, 0);
        }

        /// <summary>
        /// The caller's array is kept as is and assigned before Size, so the setter allocates no
        /// plane and only checks capacity. For example, 1000x1000 at 16 bits needs 2,000,000 bytes,
        /// which is 250,000 longs.
        /// </summary>
        public PGM_Image(int width, int height, int bit_depth, long[] pixels)
        {
            // Defaults
            this.Path = this.Comment = string.Empty;
            this.bit_depth = bit_depth;
            max_gray = (ushort)((1 << bit_depth) - 1);
            pixels64 = pixels;
            this.Size = new Size(width, height);
        }

        /// <summary>
        /// Reads the file at once, and any failure comes out as the IOException built in Read.
        /// </summary>
        public PGM_Image(string path)
        {
            this.Path = path;
            Read();
        }

        /// <summary>
        /// Collects bytes up to the next LF or the end of the stream, mapping each byte straight to
        /// a char. The LF itself is dropped, and at the end of the stream whatever was gathered,
        /// possibly an empty string, is returned.
        /// </summary>
        static public string ReadLine(FileStream stream)
        {
            StringBuilder sb = new StringBuilder();
            int c;
            c = stream.ReadByte();
            while (c >= 0 && c != LF)
            {
                sb.Append((char)c);
                c = stream.ReadByte();
            }
            return sb.ToString();
        }

        /// <summary>
        /// Encodes as ASCII and appends no line ending. WriteLine adds the single LF that ReadLine
        /// splits on.
        /// </summary>
        static public void Write(string line, FileStream stream)
        {
            byte[] buffer = Encoding.ASCII.GetBytes(line);
            stream.Write(buffer, 0, buffer.Length);
        }

        static public void WriteLine(string line, FileStream stream)
        {
            Write(line + NewLine, stream);
        }

        /// <summary>
        /// Written into the header as the maximum sample value, and used by Read to derive
        /// bit_depth.
        /// </summary>
        ushort max_gray = 255;
        /// <summary>
        /// Pixels are stored row-major, index x + y*width. When pixels64 is null the setter
        /// allocates only the plane matching the bit depth, and the other one is left as it was.
        /// When pixels64 is set, it is the buffer WriteToPath uses.
        /// </summary>
        byte[] pixels8;
        ushort[] pixels16;
        long[] pixels64;
        /// <summary>
        /// Both data properties hand out the internal arrays themselves, so changes through them
        /// change the image.
        /// </summary>
        public byte[] Data8bit { get { return pixels8; } }
        public ushort[] Data16bit { get { return pixels16; } }
        public int BitDepth { get { return bit_depth; } }
        public int Width { get { return size.Width; } }
        public int Height { get { return size.Height; } }

        public string Path { get; set; }
        public string Comment { get; set; }
        public Size Size
        {
            get
            {
                return size;
            }
            set
            {
                size = value;
                width = size.Width;
                height = size.Height;
                // Without an external buffer, each assignment allocates a fresh zero-filled plane
                // and drops the old pixel contents. A depth above 16 allocates nothing.
                if (pixels64 == null)
                {
                    if (bit_depth <= 8)
                        pixels8 = new byte[width * height];
                    else if (bit_depth <= 16)
                        pixels16 = new ushort[width * height];
                }
                else
                {
                    // Compares the bytes the image needs (1 per pixel up to 8 bits, else 2) with
                    // the bytes the long array holds (8 per element).
                    if (((long)width * height * (bit_depth <= 8 ? 1 : 2)) > (pixels64.Length * 8))
                        throw new System.IndexOutOfRangeException();
                }
            }
        }

        public void Read()
        {
            try
            {
                using (FileStream stream = new FileStream(Path, FileMode.Open))
                {
                    if (ReadLine(stream) != MagicString)
                        throw new ArgumentException("This is not a PGM file of type P5.");
                    Comment = string.Empty;

                    string line = null;
                    while (true)
                    {
                        line = ReadLine(stream);
                        // Blank lines are skipped while data remains. At the end of the file an
                        // empty line falls through to the break, because it does not start with
                        // '#'.
                        if (line.Length == 0 && stream.Position < stream.Length)
                            continue;
                        if (!line.StartsWith("#"))  //# - is magic for comments in PGM/PPM
                            break;
                        // Comment lines keep their '#' and get a newline, so WriteToPath can write
                        // Comment back unchanged.
                        Comment = Comment + line + NewLine;
                    }

                    // Width and height may share one line, "640 480", or be split over two. When
                    // the line has no space past its first character, the next line is appended,
                    // so "640" followed by "480" becomes "640 480".
                    if (line.IndexOf(' ') <= 0)
                        line = line + " " + ReadLine(stream);
                    string[] wh = line.Split(' ');
                    width = int.Parse(wh[0]);
                    height = int.Parse(wh[1]);
                    // The maximum must stand on its own line. Once its LF is consumed, the stream
                    // sits on the first pixel byte.
                    max_gray = ushort.Parse(ReadLine(stream));

                    // The depth is rounded log2 of the maximum: 255 gives 7.99, rounded to 8; 1023
                    // gives 10; 4095 gives 12; 65535 gives 16. The result is then clamped to
                    // 0..16.
                    bit_depth = (int)Math.Round(Math.Log(max_gray, 2));
                    bit_depth = Math.Max(0, Math.Min(16, bit_depth));
                    // Assigned after bit_depth so the setter allocates the plane type the loops
                    // below fill.
                    Size = new Size(width, height);

                    if (bit_depth <= 8)
                    {
                        for (int y = 0; y < height; y++)
                            for (int x = 0; x < width; x++)
                                pixels8[x + y * width] = (byte)stream.ReadByte();
                    }
                    else if (bit_depth <= 16)
                    {
                        for (int y = 0; y < height; y++)
                            for (int x = 0; x < width; x++)
                                pixels16[x + y * width] = (ushort)(stream.ReadByte() * 256 + stream.ReadByte());
                    }
                }
            }
            catch (Exception e)
            {
                // Every failure, including a wrong magic line and parse errors, is rethrown as an
                // IOException naming the path, with the original as the inner exception.
                throw new IOException("Error in reading image [" + Path + "].", e);
            }
        }

        public void Write()
        {
            WriteToPath(Path);
        }

        /// <summary>
        /// FileMode.Create replaces any existing file. Unlike PPM_Image, Path is not updated to the
        /// path written.
        /// </summary>
        public void WriteToPath(string path)
        {
            try
            {
                using (FileStream stream = new FileStream(path, FileMode.Create))
                {
                    WriteLine(MagicString, stream); //the format of the pgm image is P5 based
                    // Comment already holds its '#' prefixes and line endings, as gathered by
                    // Read, so it is written without adding a newline.
                    if (Comment.Length > 0)
                        Write(Comment, stream);
                    // Width and height go on one line separated by a space, a form Read accepts.
                    WriteLine(width + " " + height, stream); //the width and height of the image are written below
                    WriteLine(max_gray.ToString(), stream); //the maximum gray value

                    //Write the actual pixel grey scale data.
                    if (pixels64 != null)
                    {
                        // Dirty hack for larger than 2 gb
                        if (bit_depth <= 8)
                        {
                            unsafe
                            {
                                // fixed pins the array so the byte pointer stays valid for the
                                // whole loop.
                                fixed (long* pBuff = pixels64)
                                {
                                    long shift = 0;
                                    long bound = 1000000000;
                                    byte* tmp = (byte*)pBuff;
                                    for (int y = 0; y < height; y++)
                                        for (int x = 0; x < width; x++)
                                        {
                                            // The index is a long so it can pass the int range.
                                            // Each time it reaches the bound, the pointer moves
                                            // forward 1,000,000,000 bytes and shift grows by the
                                            // same amount, so index - shift stays below one
                                            // billion. For example, index 2,300,000,000 is read as
                                            // tmp[300,000,000] after two steps.
                                            long index = x + (long)y * width;
                                            if (index >= bound)
                                            {
                                                shift += 1000000000;
                                                bound += 1000000000;
                                                tmp += 1000000000;
                                            }

                                            stream.WriteByte(tmp[index - shift]);
                                        }
                                }
                            }
                        }
                        else if (bit_depth <= 16)
                        {
                            unsafe
                            {
                                fixed (long* pBuff = pixels64)
                                {
                                    long shift = 0;
                                    long bound = 1000000000;
                                    byte* tmp = (byte*)pBuff;
                                    for (int y = 0; y < height; y++)
                                        for (int x = 0; x < width; x++)
                                        {
                                            // The byte offset is twice the pixel index. The bound
                                            // check works as in the 8-bit loop, and since the
                                            // offset grows by 2 per pixel it still crosses each
                                            // bound once.
                                            long index = (x + (long)y * width) * 2;
                                            if (index >= bound)
                                            {
                                                shift += 1000000000;
                                                bound += 1000000000;
                                                tmp += 1000000000;
                                            }

                                            // The two bytes of each pixel are written in the order
                                            // they sit in the buffer, with no swapping. The
                                            // pixels16 branch below instead writes the high byte
                                            // first.
                                            stream.WriteByte(tmp[index - shift]);
                                            stream.WriteByte(tmp[index - shift + 1]);
                                        }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (bit_depth <= 8)
                        {
                            for (int y = 0; y < height; y++)
                                for (int x = 0; x < width; x++)
                                    stream.WriteByte(pixels8[x + y * width]);
                        }
                        else
                        {
                            for (int y = 0; y < height; y++)
                                for (int x = 0; x < width; x++)
                                {
                                    // High byte then low byte, for example 4095 becomes 0x0F,
                                    // 0xFF, the order Read expects.
                                    stream.WriteByte((byte)(pixels16[x + y * width] / 256));
                                    stream.WriteByte((byte)(pixels16[x + y * width] % 256));
                                }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new IOException("Error in writing image [" + path + "].", e);
            }
        }

        /// <summary>
        /// The external buffer is duplicated with Array.Clone. Otherwise the constructors copy the
        /// plane into a newly allocated array, so the clone owns its pixels. Path and Comment are
        /// not carried over.
        /// </summary>
        public PGM_Image Clone()
        {
            if (pixels64 != null)
                return new PGM_Image(width, height, bit_depth, (long[])pixels64.Clone());
            if (bit_depth <= 8)
                return new PGM_Image(width, height, bit_depth, pixels8);
            else
                return new PGM_Image(width, height, bit_depth, pixels16);
        }
    }

    /// <summary>
    /// Same header handling as PGM_Image, but for binary P6. The pixels live in three separate
    /// planes, red, green and blue, each width*height long, and there are no external long buffers.
    /// </summary>
    public class PPM_Image
    {
        public const string MagicString = "P6";
        public const byte LF = (byte)0x0A; // line feed
        public const string NewLine = "\n";	// new line

        private int width;
        private int height;
        private int bit_depth;
        private Size size;

        public PPM_Image()
        {
            this.Path = this.Comment = string.Empty;
            bit_depth = 8;
            max_gray = 255;
            this.Size = new Size(0, 0);
        }

        public PPM_Image(int width, int height, int bit_depth)
        {
            // Defaults
            this.Path = this.Comment = string.Empty;
            this.bit_depth = bit_depth;
            max_gray = (ushort)((1 << bit_depth) - 1);
            this.Size = new Size(width, height);
        }

        /// <summary>
        /// bit_depth must be at most 8, since only then does the Size setter allocate the byte
        /// planes these copies go into.
        /// </summary>
        public PPM_Image(int width, int height, int bit_depth, byte[] R, byte[] G, byte[] B)
        {
            // Defaults
            this.Path = this.Comment = string.Empty;
            this.bit_depth = bit_depth;
            max_gray = (ushort)((1 << bit_depth) - 1);
            this.Size = new Size(width, height);
            R.CopyTo(r8, 0);
            G.CopyTo(g8, 0);
            B.CopyTo(b8, 0);
        }

        /// <summary>
        /// bit_depth must be 9 to 16, so that the Size setter has allocated the ushort planes.
        /// </summary>
        public PPM_Image(int width, int height, int bit_depth, ushort[] R, ushort[] G, ushort[] B)
        {
            // Defaults
            this.Path = this.Comment = string.Empty;
            this.bit_depth = bit_depth;
            max_gray = (ushort)((1 << bit_depth) - 1);
            this.Size = new Size(width, height);
            R.CopyTo(r16, 0);
            G.CopyTo(g16, 0);
            B.CopyTo(b16, 0);
        }

        /// <summary>
        /// Splits interleaved triples, where element 3i is red, 3i+1 green and 3i+2 blue; pixel 2
        /// takes elements 6, 7 and 8. Above 8 bits the input is not read and the planes stay zero.
        /// </summary>
        public PPM_Image(int width, int height, int bit_depth, byte[] RGB)
        {
            // Defaults
            this.Path = this.Comment = string.Empty;
            this.bit_depth = bit_depth;
            max_gray = (ushort)((1 << bit_depth) - 1);
            this.Size = new Size(width, height);
            if (bit_depth <= 8)
                for (int i = 0; i < width * height; i++)
                {
                    R8[i] = RGB[i * 3 + 0];
                    G8[i] = RGB[i * 3 + 1];
                    B8[i] = RGB[i * 3 + 2];
                }
        }

        /// <summary>
        /// Same split into the 16-bit planes, done only for depths 9 to 16.
        /// </summary>
        public PPM_Image(int width, int height, int bit_depth, ushort[] RGB)
        {
            // Defaults
            this.Path = this.Comment = string.Empty;
            this.bit_depth = bit_depth;
            max_gray = (ushort)((1 << bit_depth) - 1);
            this.Size = new Size(width, height);
            if (bit_depth > 8 && bit_depth <= 16)
                for (int i = 0; i < width * height; i++)
                {
                    R16[i] = RGB[i * 3 + 0];
                    G16[i] = RGB[i * 3 + 1];
                    B16[i] = RGB[i * 3 + 2];
                }
        }

        public PPM_Image(string path)
        {
            this.Path = path;
            Read();
        }

        static public string ReadLine(Stream stream)
        {
            StringBuilder sb = new StringBuilder();
            int c;
            c = stream.ReadByte();
            while (c >= 0 && c != LF)
            {
                sb.Append((char)c);
                c = stream.ReadByte();
            }
            return sb.ToString();
        }

        static public void Write(string line, Stream stream)
        {
            byte[] buffer = Encoding.ASCII.GetBytes(line);
            stream.Write(buffer, 0, buffer.Length);
        }

        static public void WriteLine(string line, Stream stream)
        {
            Write(line + NewLine, stream);
        }

        ushort max_gray = 255;
        byte[] r8;
        byte[] g8;
        byte[] b8;
        /// <summary>
        /// Builds a new interleaved array on each call. For a 16-bit image the byte planes are
        /// null, so the result is width*height*3 zeros.
        /// </summary>
        public byte[] Data8bit
        {
            get
            {
                byte[] rGB = new byte[width * height * 3];
                if (r8 != null)
                    for (int x = 0; x < width; x++)
                        for (int y = 0; y < height; y++)
                        {
                            int i = x + y * width;
                            rGB[i * 3 + 0] = r8[i];
                            rGB[i * 3 + 1] = g8[i];
                            rGB[i * 3 + 2] = b8[i];
                        }
                return rGB;
            }
        }
        ushort[] r16;
        ushort[] g16;
        ushort[] b16;
        /// <summary>
        /// Same as Data8bit for the ushort planes. For an 8-bit image the result is all zeros.
        /// </summary>
        public ushort[] Data16bit
        {
            get
            {
                ushort[] rGB = new ushort[width * height * 3];
                if (r16 != null)
                    for (int x = 0; x < width; x++)
                        for (int y = 0; y < height; y++)
                        {
                            int i = x + y * width;
                            rGB[i * 3 + 0] = r16[i];
                            rGB[i * 3 + 1] = g16[i];
                            rGB[i * 3 + 2] = b16[i];
                        }
                return rGB;
            }
        }
        public int BitDepth { get { return bit_depth; } }
        /// <summary>
        /// The plane properties return the live arrays, and the set that does not match the bit
        /// depth is null.
        /// </summary>
        public byte[] R8 { get { return r8; } }
        public byte[] G8 { get { return g8; } }
        public byte[] B8 { get { return b8; } }
        public ushort[] R16 { get { return r16; } }
        public ushort[] G16 { get { return g16; } }
        public ushort[] B16 { get { return b16; } }
        public int Width { get { return width; } }
        public int Height { get { return height; } }

        public string Path { get; set; }
        public string Comment { get; set; }
        public Size Size
        {
            get
            {
                return size;
            }
            set
            {
                size = value;
                width = size.Width;
                height = size.Height;
                // Each assignment allocates fresh zeroed planes for the current depth, discarding
                // the old pixels, and nulls the other set. Above 16 bits neither set changes.
                if (bit_depth <= 8)
                {
                    r8 = new byte[width * height];
                    g8 = new byte[width * height];
                    b8 = new byte[width * height];
                    r16 = null;
                    g16 = null;
                    b16 = null;
                }
                else if (bit_depth <= 16)
                {
                    r16 = new ushort[width * height];
                    g16 = new ushort[width * height];
                    b16 = new ushort[width * height];
                    r8 = null;
                    g8 = null;
                    b8 = null;
                }
            }
        }

        public void Read()
        {
            try
            {
                using (FileStream stream = new FileStream(Path, FileMode.Open))
                {
                    if (ReadLine(stream) != MagicString)
                        throw new ArgumentException("This is not a PPM file of type P6.");
                    Comment = string.Empty;

                    string line = null;
                    while (true)
                    {
                        line = ReadLine(stream);
                        if (line.Length == 0 && stream.Position < stream.Length)
                            continue;
                        if (!line.StartsWith("#"))  //# - is magic for comments in PGM/PPM
                            break;
                        Comment = Comment + line + NewLine;
                    }

                    if (line.IndexOf(' ') <= 0)
                        line = line + " " + ReadLine(stream);
                    string[] wh = line.Split(' ');
                    width = int.Parse(wh[0]);
                    height = int.Parse(wh[1]);
                    max_gray = ushort.Parse(ReadLine(stream));

                    bit_depth = (int)Math.Round(Math.Log(max_gray, 2));
                    bit_depth = Math.Max(0, Math.Min(16, bit_depth));
                    Size = new Size(width, height);

                    // Channels are interleaved per pixel in the file, R then G then B, one byte
                    // each at this depth.
                    if (bit_depth <= 8)
                    {
                        for (int y = 0; y < height; y++)
                            for (int x = 0; x < width; x++)
                            {
                                r8[x + y * width] = (byte)stream.ReadByte();
                                g8[x + y * width] = (byte)stream.ReadByte();
                                b8[x + y * width] = (byte)stream.ReadByte();
                            }
                    }
                    else if (bit_depth <= 16)
                    {
                        for (int y = 0; y < height; y++)
                            for (int x = 0; x < width; x++)
                            {
                                // Each channel sample is two bytes, high byte first, read in R, G,
                                // B order.
                                r16[x + y * width] = (ushort)(stream.ReadByte() * 256 + stream.ReadByte());
                                g16[x + y * width] = (ushort)(stream.ReadByte() * 256 + stream.ReadByte());
                                b16[x + y * width] = (ushort)(stream.ReadByte() * 256 + stream.ReadByte());
                            }
                    }
                }
            }
            catch (Exception e)
            {
                throw new IOException("Error in reading image [" + Path + "].", e);
            }
        }

        public void Write()
        {
            WriteToPath(Path);
        }

        public void WriteToPath(string path)
        {
            try
            {
                using (FileStream stream = new FileStream(path, FileMode.Create))
                {
                    WriteLine(MagicString, stream); //the format of the ppm image is P6 based
                    if (Comment.Length > 0)
                        Write(Comment, stream);
                    WriteLine(width + " " + height, stream); //the width and height of the image are written below
                    WriteLine(max_gray.ToString(), stream); //the maximum gray value

                    if (bit_depth <= 8)
                    {
                        for (int y = 0; y < height; y++)
                            for (int x = 0; x < width; x++)
                            {
                                stream.WriteByte(r8[x + y * width]);
                                stream.WriteByte(g8[x + y * width]);
                                stream.WriteByte(b8[x + y * width]);
                            }
                    }
                    else if (bit_depth <= 16)
                    {
                        // Mirrors Read: six bytes per pixel, each channel high byte first.
                        for (int y = 0; y < height; y++)
                            for (int x = 0; x < width; x++)
                            {
                                stream.WriteByte((byte)(r16[x + y * width] / 256));
                                stream.WriteByte((byte)(r16[x + y * width] % 256));
                                stream.WriteByte((byte)(g16[x + y * width] / 256));
                                stream.WriteByte((byte)(g16[x + y * width] % 256));
                                stream.WriteByte((byte)(b16[x + y * width] / 256));
                                stream.WriteByte((byte)(b16[x + y * width] % 256));
                            }
                    }
                }
                // Path changes to the new location only after the file has been fully written and
                // closed.
                this.Path = path;
            }
            catch (Exception e)
            {
                throw new IOException("Error in writing image [" + path + "].", e);
            }
        }

        /// <summary>
        /// The constructors copy the planes into fresh arrays, so the clone does not share pixels
        /// with this image. Path and Comment start empty.
        /// </summary>
        public PPM_Image Clone()
        {
            if (bit_depth <= 8)
                return new PPM_Image(width, height, bit_depth, r8, g8, b8);
            else
                return new PPM_Image(width, height, bit_depth, r16, g16, b16);
        }
    }

    #endregion
}
