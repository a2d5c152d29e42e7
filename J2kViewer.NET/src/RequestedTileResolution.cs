namespace J2kViewer.NET
{
    /// <summary>
    /// A tile region requested for decoding: its place and size in full-resolution pixels, the resolution
    /// level to decode it at, and the empty TileResolution that receives the decoded image
    /// </summary>
    public class RequestedTileResolution
    {
        public int X0 { get; private set; }
        public int Y0 { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public int Resolution { get; private set; }
        public TileResolution Tile { get; private set; }

        public RequestedTileResolution(int x0, int y0, int width, int height, int resolution, TileResolution tile)
        {
            X0 = x0;
            Y0 = y0;
            Width = width;
            Height = height;
            Resolution = resolution;
            Tile = tile;
        }
    }
}
