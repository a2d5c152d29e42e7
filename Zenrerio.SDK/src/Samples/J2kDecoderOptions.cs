/*
 * Extends BaseOptions with JPEG 2000 decoder settings: memory limits, tile and window sizes,
 * resolution levels, pass and thread counts, and the window's top-left corner.
 */
namespace Zenrerio.SDK.Samples
{
    public class J2kDecoderOptions : BaseOptions
    {
        public bool ForceTo8bits;
        public ulong MaxMemoryAvailable;
        public ulong ReserveMemorySize;
        public uint MaxTileWidth;
        public uint MaxTileHeight;
        public uint WindowWidth;
        public uint WindowHeight;
        public bool SequentialTiles;
        public uint ResolutionLevels;
        public int DecodePasses;
        public int Tier2Threads;
        public uint WindowLeftTopCoordsX;
        public uint WindowLeftTopCoordsY;
    }
}
