/*
 * Declares the JPEG 2000 enums and the sequential-layout structs that are marshaled to and from
 * native code: image information, static and dynamic decoder parameters, and the decode report.
 * Sequential layout marshals fields in declaration order, so reordering, adding or retyping a
 * field changes the memory layout that native code sees.
 */
using System;
using System.Runtime.InteropServices;

namespace Zenrerio.SDK
{
    /// <summary> JPEG 2000 capabilities (Rsiz of the SIZ marker) </summary>
    public enum fastJ2kCapabilities_t : int
    {
        FAST_J2K_CAPABILITY_NONE = 0,
        FAST_J2K_CAPABILITY_PROFILE0 = 1,
        FAST_J2K_CAPABILITY_PROFILE1 = 2,
        FAST_J2K_CAPABILITY_CINEMA_2K = 3,
        FAST_J2K_CAPABILITY_CINEMA_4K = 4,
        /// <summary>
        /// A single high bit rather than the next number in the sequence; EnumToStringJ2kDecoder
        /// names only this exact value.
        /// </summary>
        FAST_J2K_CAPABILITY_PART2 = 0x8000
    }

    public enum fastJ2kDwtType_t : int
    {
        /// <summary>
        /// The numbers are what crosses to native code, so 9/7 stays 0 and 5/3 stays 1.
        /// </summary>
        FAST_J2K_DWT_97_IRREVERSIBLE = 0,
        FAST_J2K_DWT_53_REVERSIBLE = 1
    }

    public enum fastJ2kMctType_t : int
    {
        FAST_J2K_MCT_NONE = 0,
        FAST_J2K_MCT_REVERSIBLE = 1,
        FAST_J2K_MCT_IRREVERSIBLE = 2
    }

    public enum fastJ2kProgressionType_t : int
    {
        FAST_J2K_PROGRESSION_LRCP = 0,
        FAST_J2K_PROGRESSION_RLCP = 1,
        FAST_J2K_PROGRESSION_RPCL = 2,
        FAST_J2K_PROGRESSION_PCRL = 3,
        FAST_J2K_PROGRESSION_CPRL = 4
    }

    public enum fastJ2kDecodingHeredity_t : int
    {
        /// <summary>
        /// The only member, with value 0.
        /// </summary>
        FAST_J2K_NEW_DATA = 0
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct fastJ2kComponentInfo_t
    {
        public int bitDepth;
        public int subsamplingX;
        public int subsamplingY;
    }

    [StructLayout(LayoutKind.Sequential)]
    public partial struct fastJ2kImageInfo_t
    {
        /// <summary>
        /// A const takes no space in the struct; it only fixes the inline array length below.
        /// </summary>
        public const int FAST_J2K_MAX_COMPONENTS = 16;

        public uint width;
        public uint height;
        public uint tileWidth;
        public uint tileHeight;
        public uint resolutionLevels;
        public uint componentCount;
        /// <summary>
        /// ByValArray embeds exactly 16 component entries inline in the struct instead of a
        /// pointer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = FAST_J2K_MAX_COMPONENTS)]
        public fastJ2kComponentInfo_t[] components;
        /// <summary>
        /// Marshaled by default as 4-byte integers, not single bytes, which affects the offsets of
        /// every later field.
        /// </summary>
        public bool paletteUsed;
        public bool subsamplingUsed;
        public ulong streamSize;
        public fastJ2kCapabilities_t capabilities;
        public fastSurfaceFormat_t decoderSurfaceFmt;
        public uint asocBoxesCount;
        /// <summary> Native list of the file's asoc boxes, filled by predecode </summary>
        public IntPtr asocBoxes;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct fastDecoderJ2kStaticParameters_t
    {
        public ulong maxMemoryAvailable;
        public ulong reserveMemorySize;
        public ulong maxStreamSize;
        public uint maxTileWidth;
        public uint maxTileHeight;
        public uint maxWindowWidth;
        public uint maxWindowHeight;
        public bool enableMemoryReallocation;
        public bool sequentialTiles;
        public bool enableROI;
        public int verboseLevel;
        /// <summary>
        /// A raw pointer: the structure it points to is not marshaled together with this one.
        /// </summary>
        public IntPtr imageInfo;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct fastDecoderJ2kDynamicParameters_t
    {
        public fastSurfaceFormat_t surfaceFmt;
        public bool useActualSurfaceFmt;
        public uint resolutionLevels;
        public int decodePasses;
        public int tier2Threads;
        public float truncationRate;
        public uint truncationLength;
        public bool truncationMode;
        public uint windowX0;
        public uint windowY0;
        public uint windowWidth;
        public uint windowHeight;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct fastDecoderJ2kReport_t
    {
        public int width;
        public int height;
        public ulong outStreamSize;
        public fastJ2kDwtType_t dwtType;
        public fastJ2kMctType_t mctType;
        public fastJ2kProgressionType_t progressionType;
        public int resolutionLevels;
        public int cbX;
        public int cbY;
        public int tileCount;
        public int tilesX;
        public int tilesY;
    }
}
