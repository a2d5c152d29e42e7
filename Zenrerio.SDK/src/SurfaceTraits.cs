/*
 * Gives per-format pixel facts (channels, bytes and bits per channel) and the aligned row pitch
 * that follows from them. A static table indexed by fastSurfaceFormat_t is filled once in the
 * static constructor, and the static getters read it after a range check.
 * Samples.fvSaveImageToFile uses the channel and byte counts to choose between PGM and PPM output.
 */
using System;
using System.Linq;

namespace Zenrerio.SDK
{
    public struct SurfaceTraitsElement
    {
        public const uint FAST_ALIGNMENT = 4;
        public uint NumberOfChannels;
        public uint BytesPerChannel;
        public uint BitsPerChannel;
        /// <summary>
        /// Rounds a up to the next multiple of b: for a = 10, b = 4, 10 % 4 = 2, 4 - 2 = 2, 2 % 4 =
        /// 2, giving 12. For a = 12 the outer % b turns 4 back into 0, so exact multiples stay
        /// unchanged. b must not be zero, since uint division by zero throws.
        /// </summary>
        public static uint uSnapUp(uint a, uint b)
        {
            return (a + (b - a % b) % b);
        }
        public static uint GetAlignedPitch(uint width, uint channels, uint bytePerChannel, uint boundary)
        {
            return uSnapUp(width * channels * bytePerChannel, boundary);
        }
        public SurfaceTraitsElement(uint channels, uint bytes, uint bits)
        {
            NumberOfChannels = channels;
            BytesPerChannel = bytes;
            BitsPerChannel = bits;
        }
        /// <summary>
        /// For example, a FAST_RGB8 row of width 3 has 3 * 3 * 1 = 9 bytes, which rounds up to a
        /// pitch of 12 with 4-byte alignment.
        /// </summary>
        public uint Pitch(uint width)
        {
            return GetAlignedPitch(width, NumberOfChannels, BytesPerChannel, FAST_ALIGNMENT);
        }
    }
    public class SurfaceTraitsArray
    {
        private readonly SurfaceTraitsElement[] _array;

        public SurfaceTraitsArray()
        {
            // Sizes the table as the largest enum value plus one, so every declared format has a
            // slot even when the values have gaps.
            int size = Enum.GetValues(typeof(fastSurfaceFormat_t)).Cast<int>().Max() + 1;
            _array = new SurfaceTraitsElement[size];
        }

        public SurfaceTraitsElement this[fastSurfaceFormat_t key]
        {
            // Uses the enum's integer value directly as the index; formats that have never been
            // assigned read back as a zeroed element, whose fields are all 0.
            get { return _array[Convert.ToInt32(key)]; }
            set { _array[Convert.ToInt32(key)] = value; }
        }
    }
    public class SurfaceTraits
    {
        static SurfaceTraitsArray elements;

        /// <summary>
        /// Fills only the formats listed here; any other format in range gives 0 from every getter,
        /// and for Pitch this means 0 for any width.
        /// </summary>
        static SurfaceTraits()
        {
            elements = new SurfaceTraitsArray();
            elements[fastSurfaceFormat_t.FAST_I8] = new SurfaceTraitsElement(1, 1, 8);
            elements[fastSurfaceFormat_t.FAST_I12] = new SurfaceTraitsElement(1, 2, 12);
            elements[fastSurfaceFormat_t.FAST_I16] = new SurfaceTraitsElement(1, 2, 16);
            elements[fastSurfaceFormat_t.FAST_I10] = new SurfaceTraitsElement(1, 2, 10);
            elements[fastSurfaceFormat_t.FAST_I14] = new SurfaceTraitsElement(1, 2, 14);
            elements[fastSurfaceFormat_t.FAST_RGB8] = new SurfaceTraitsElement(3, 1, 8);
            elements[fastSurfaceFormat_t.FAST_BGRX8] = new SurfaceTraitsElement(4, 1, 8);
            elements[fastSurfaceFormat_t.FAST_BGR8] = new SurfaceTraitsElement(3, 1, 8);
            elements[fastSurfaceFormat_t.FAST_RGB12] = new SurfaceTraitsElement(3, 2, 12);
            elements[fastSurfaceFormat_t.FAST_RGB16] = new SurfaceTraitsElement(3, 2, 16);
        }
        public static uint GetPitchFromSurface(fastSurfaceFormat_t surfaceFmt, uint width)
        {
            // The upper bound is the FAST_RGB16 enum value, so formats above it return 0 instead
            // of being looked up.
            if ((uint)(surfaceFmt) >= 0 && (uint)(surfaceFmt) <= (uint)(fastSurfaceFormat_t.FAST_RGB16))
            {
                return elements[surfaceFmt].Pitch(width);
            }
            return 0;
        }
        public static uint GetNumberOfChannelsFromSurface(fastSurfaceFormat_t surfaceFmt)
        {
            if ((uint)(surfaceFmt) >= 0 && (uint)(surfaceFmt) <= (uint)(fastSurfaceFormat_t.FAST_RGB16))
            {
                return elements[surfaceFmt].NumberOfChannels;
            }
            return 0;
        }
        public static uint GetBytesPerChannelFromSurface(fastSurfaceFormat_t surfaceFmt)
        {
            if ((uint)(surfaceFmt) >= 0 && (uint)(surfaceFmt) <= (uint)(fastSurfaceFormat_t.FAST_RGB16))
            {
                return elements[surfaceFmt].BytesPerChannel;
            }
            return 0;
        }
        public static uint GetBitsPerChannelFromSurface(fastSurfaceFormat_t surfaceFmt)
        {
            if ((uint)(surfaceFmt) >= 0 && (uint)(surfaceFmt) <= (uint)(fastSurfaceFormat_t.FAST_RGB16))
            {
                return elements[surfaceFmt].BitsPerChannel;
            }
            return 0;
        }
    }
}
