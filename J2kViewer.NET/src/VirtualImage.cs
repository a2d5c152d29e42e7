using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace J2kViewer.NET
{
    /// <summary>
    /// Part of virtual image, its metainformation and (optionally) drawing area
    /// </summary>
    public class TileResolution
    {
        #region Fields
        /// <summary>
        /// Indicates whether tile isn't loaded yet
        /// </summary>
        private bool is_empty = true;
        /// <summary>
        /// Left edge of the rectanle
        /// </summary>
        private int x0 = 0;
        /// <summary>
        /// Top edge of the rectangle
        /// </summary>
        private int y0 = 0;
        /// <summary>
        /// Width of tile from the original image
        /// </summary>
        private int full_width = 0;
        /// <summary>
        /// Height of the tile from the original image
        /// </summary>
        private int full_height = 0;
        /// <summary>
        /// Width of the tile (0, if tile wasn't loaded yet)
        /// </summary>
        private int width = 0;
        /// <summary>
        /// Height of the tile (0, if tile wasn't loaded yet)
        /// </summary>
        private int height = 0;
        /// <summary>
        /// Resolution
        /// </summary>
        private int resolution = 0;
        /// <summary>
        /// Total resolutions
        /// </summary>
        private int resolution_levels = 0;
        /// <summary>
        /// Horizontal scale of the tile relative to the original tile
        /// </summary>
        private float scale_x = 0.0F;
        /// <summary>
        /// Vertical scale of the tile relative to the original tile
        /// </summary>
        private float scale_y = 0.0F;
        /// <summary>
        /// Pixel format of the tile's bitmap
        /// </summary>
        private PixelFormat format;
        /// <summary>
        /// Approximate memory size taken by this tile and its resolution
        /// </summary>
        private int memory_size = 0;
        /// <summary>
        /// Time of last access to this tile and tile resolution
        /// </summary>
        private DateTime last_access;
        /// <summary>
        /// Bitmap of the tile at given resolution
        /// </summary>
        private Image buffer = null;
        #endregion Fields

        #region Properties
        /// <summary>
        /// Indicates whether tile isn't loaded yet
        /// </summary>
        public bool IsEmpty { get { return is_empty; } }
        /// <summary>
        /// Left edge of the tile rectangle
        /// </summary>
        public int X0 { get { return x0; } }
        /// <summary>
        /// Top edge of the tile rectangle
        /// </summary>
        public int Y0 { get { return y0; } }
        /// <summary>
        /// Getting width of drawing area and
        /// indicating whether this tile's resolution is not loaded
        /// </summary>
        public int Width { get { return width; } }
        /// <summary>
        /// Getting height of drawing area and
        /// indicating whether this tile's resolution is not loaded
        /// </summary>
        public int Height { get { return height; } }
        /// <summary>
        /// Getting width of the whole tile in original image
        /// </summary>
        public int FullWidth { get { return full_width; } }
        /// <summary>
        /// Getting height of the whole tile in original image
        /// </summary>
        public int FullHeight { get { return full_height; } }
        /// <summary>
        /// Horizontal ratio between actual drawing area and tile's original size
        /// </summary>
        public float ScaleX { get { return scale_x; } }
        /// <summary>
        /// Vertical ratio between actual drawing area and tile's original size
        /// </summary>
        public float ScaleY { get { return scale_y; } }
        /// <summary>
        /// The resolution of the tile drawing area
        /// </summary>
        public int Resolution { get { return resolution; } }
        /// <summary>
        /// Approximate memory taken by this tile and its resolution in memory
        /// </summary>
        public int MemorySize { get { return memory_size; } }
        /// <summary>
        /// Time of last access to tile resolution, used to unload tiles by memory limit
        /// </summary>
        public DateTime LastAccess { get { return last_access; } }
        /// <summary>
        /// Bitmap for tile with given resolution
        /// </summary>
        public Image Buffer { get { last_access = DateTime.Now; return buffer; } }
        #endregion Properties

        /// <summary>
        /// Constructor of tile
        /// </summary>
        /// <param name="x0">Left edge of the tile rectangle</param>
        /// <param name="y0">Top edge of the tile rectangle</param>
        /// <param name="width">Width of tile in original image</param>
        /// <param name="height">Height of tile in original image</param>
        /// <param name="resolution">Resolution of the tile buffer</param>
        /// <param name="resolution_levels">Resolution levels of the image file</param>
        /// <param name="format">Pixel format of the created bitmap</param>
        /// <param name="is_empty">Indicates whether this tile resolution is empty</param>
        public TileResolution(int x0, int y0, int width, int height, int resolution, int resolution_levels, PixelFormat format, bool is_empty)
        {
            this.is_empty = is_empty;
            this.x0 = x0;
            this.y0 = y0;
            full_width = width;
            full_height = height;
            this.resolution = resolution;
            this.resolution_levels = resolution_levels;
            this.format = format;

            int w = width;
            int h = height;
            for(int r = resolution_levels; r > resolution; r--)
            {
                w = (w + 1) / 2;
                if (w < 1)
                    w = 1;
                h = (h + 1) / 2;
                if (h < 1)
                    h = 1;
            }

            scale_x = (float) w / width;
            scale_y = (float) h / height;

            this.width = w;
            this.height = h;

            int pf = Image.GetPixelFormatSize(format) / 8;
            if(pf == 0)
            {
                throw new ArgumentOutOfRangeException("format");
            }
            if (!is_empty)
            {
                SetImage(null);
            }

            memory_size = Width * Height * pf;
            last_access = DateTime.Now;
        }

        /// <summary>
        /// Checks whether image contains given pixel in coordinate space of the original image ([0...width), [0...height))
        /// </summary>
        public bool Contains(int x, int y)
        {
            return x >= x0 && x < x0 + full_width && y >= y0 && y < y0 + full_height;
        }

        /// <summary>
        /// Checks whether image contains given pixel in coordinate space of the original image ([0...width), [0...height))
        /// </summary>
        public bool Contains(float x, float y)
        {
            return x >= x0 && x < x0 + full_width && y >= y0 && y < y0 + full_height;
        }

        /// <summary>
        /// Sets the bitmap for this tile resolution
        /// </summary>
        /// <param name="image">Image for this tile</param>
        public void SetImage(Image image)
        {
            buffer = image;
            is_empty = false;
        }

        /// <summary>
        /// Updates time of last access to this tile resolution, used for memory limit control
        /// </summary>
        public void UpdateLastAccess()
        {
            last_access = DateTime.Now;
        }
    }

    /// <summary>
    /// Arguments of event TilesRequested, contains list of tiles to load
    /// </summary>
    public class TilesRequestedEventArgs : EventArgs
    {
        /// <summary>
        /// Getting list of requested tiles, can be loaded in any order
        /// </summary>
        public IEnumerable<RequestedTileResolution> Tiles { get { return list; } }
        /// <summary>
        /// Number of requested tiles, equals Tiles.Count()
        /// </summary>
        public int TileCount { get { return list.Length; } }
        /// <summary>
        /// Minimal value of X0 in the Tiles sequence
        /// </summary>
        public uint MinX { get { return min_x; } }
        /// <summary>
        /// Maximum value of X0 + Width in the Tiles sequence
        /// </summary>
        public uint MaxX { get { return max_x; } }
        /// <summary>
        /// Minimal value of Y0 in the Tiles sequence
        /// </summary>
        public uint MinY { get { return min_y; } }
        /// <summary>
        /// Maximm value of Y0 + Height in the Tiles sequence
        /// </summary>
        public uint MaxY { get { return max_y; } }
        /// <summary>
        /// Array of requested tiles
        /// </summary>
        private RequestedTileResolution[] list;
        /// <summary>
        /// Minimal value of X0 in the Tiles
        /// </summary>
        private uint min_x;
        /// <summary>
        /// Maximum value of X0 + Width in the Tiles
        /// </summary>
        private uint max_x;
        /// <summary>
        /// Minimal value of Y0 in the Tiles
        /// </summary>
        private uint min_y;
        /// <summary>
        /// Maximum value of Y0 + Height in the Tiles
        /// </summary>
        private uint max_y;
        /// <summary>
        /// Constructor of the event arguments
        /// </summary>
        /// <param name="list">Array of requested tiles</param>
        public TilesRequestedEventArgs(RequestedTileResolution[] list)
        {
            this.list = list;
            CalculateRectangle();
        }

        /// <summary>
        /// Constructor of the event arguments
        /// </summary>
        /// <param name="tiles">List of requested tiles</param>
        public TilesRequestedEventArgs(IEnumerable<RequestedTileResolution> tiles)
        {
            list = tiles.ToArray();
            CalculateRectangle();
        }

        /// <summary>
        /// Calculates bounding rectangle of the tiles
        /// </summary>
        private void CalculateRectangle()
        {
            min_x = UInt32.MaxValue;
            max_x = 0;
            min_y = UInt32.MaxValue;
            max_y = 0;
            foreach(var t in list)
            {
                if (min_x > t.X0)
                    min_x = (uint) t.X0;
                if (max_x < t.X0 + t.Width)
                    max_x = (uint) (t.X0 + t.Width);
                if (min_y > t.Y0)
                    min_y = (uint) t.Y0;
                if (max_y < t.Y0 + t.Height)
                    max_y = (uint) (t.Y0 + t.Height);
            }
        }
    }

    /// <summary>
    /// Image buffer that loads parts of image from data source (like QuickTime Player does for QTVR panoramas).
    /// This might be used to load even extremely large images that exceeds RAM size, assuming that source has multiple resolutions and we need to draw data only for some area of image.
    /// Update Platform Target to x64 to consume more than 2GB of memory, ensure you have sufficient amount of memory (e.g. 16051710x15534290 24bpp panorama takes at least 713GB of memory)
    /// </summary>
    public class VirtualImage: IDisposable
    {
        #region Fields
        /// <summary>
        /// Indicates whether this VirtualImage object id not needed anymore
        /// </summary>
        private bool is_disposed = false;
        /// <summary>
        /// Width of original image
        /// </summary>
        private int width;
        /// <summary>
        /// Height of original image
        /// </summary>
        private int height;
        /// <summary>
        /// Width of each tile
        /// </summary>
        private int tile_width;
        /// <summary>
        /// Height of each tile
        /// </summary>
        private int tile_height;
        /// <summary>
        /// Number of resolution levels of image
        /// </summary>
        private int resolution_levels;
        /// <summary>
        /// Minimal resolution level
        /// </summary>
        private int min_resolution;
        /// <summary>
        /// The needed resolution level at the last render
        /// </summary>
        private int last_resolution;
        /// <summary>
        /// Memory limit, when loaded tiles exceeds this size they're deleted, 0 = no limit
        /// </summary>
        private long memory_limit;
        /// <summary>
        /// Pixel format of each tile's bitmap
        /// </summary>
        private PixelFormat format;
        /// <summary>
        /// List of loaded tiles (with unique coordinates)
        /// </summary>
        private List<TileResolution> tiles;

        /// <summary>
        /// Virtual buffer for 2x-scale-down downsampling with help of the graphics
        /// </summary>
        private Image buffer = null;
        /// <summary>
        /// Thread that controls loading of tiles from the data source
        /// </summary>
        private Thread worker;
        /// <summary>
        /// Background thread for CalculateVirtualImage function
        /// </summary>
        private Thread redraw_thread;
        /// <summary>
        /// Queue of tiles to load for worker thread
        /// </summary>
        private Queue<RequestedTileResolution> requested_tiles;
        #endregion Fields

        #region Events
        /// <summary>
        /// An event that occurs when one or more tiles were loaded.
        /// When handling this event, call RefreshVirtualImage.
        /// </summary>
        public event EventHandler RequestedTilesReceived;
        /// <summary>
        /// An event which requests to load one or more tiles. This event occurs on background thread, so you should use Invoke for setting tile's Buffer property.
        /// When all tiles are loaded, call OnRequestedTilesReceived.
        /// </summary>
        public event EventHandler<TilesRequestedEventArgs> TilesRequested;
        #endregion Events

        #region Properties
        /// <summary>
        /// Size of the original image
        /// </summary>
        public Size Size
        {
            get
            {
                return new Size(width, height);
            }
        }
        /// <summary>
        /// Width of the tile from source
        /// </summary>
        public int TileWidth
        {
            get
            {
                return tile_width;
            }
        }
        /// <summary>
        /// Height of the tile from source
        /// </summary>
        public int TileHeight
        {
            get
            {
                return tile_height;
            }
        }
        /// <summary>
        /// Size of the tile from source
        /// </summary>
        public Size TileSize
        {
            get
            {
                return new Size(tile_width, tile_height);
            }
        }
        /// <summary>
        /// Resolution levels of the drawn image
        /// </summary>
        public int ResolutionLevels
        {
            get
            {
                return resolution_levels;
            }
        }
        /// <summary>
        /// The needed resolution of drawing-window at the last rendering
        /// </summary>
        public int LastResolution
        {
            get
            {
                return last_resolution;
            }
        }
        /// <summary>
        /// Approximate memory size of time buffers of currently loaded tiles
        /// </summary>
        public long TotalMemorySize
        {
            get
            {
                long size = 0;
                lock (this)
                    foreach (var t in tiles)
                    {
                        size += t.MemorySize;
                    }
                return size;
            }
        }

        /// <summary>
        /// Memory limit, when loaded tiles exceeds this size they're deleted, 0 = no limit
        /// </summary>
        public long MemoryLimit
        {
            get
            {
                return memory_limit;
            }
            set
            {
                if (value < 0)
                    return;
                if (memory_limit == 0 && value > 0 || memory_limit > value)
                {
                    long size = TotalMemorySize - value;
                    if (value > 0 && size > 0)
                        DisposeEldestTiles(size);
                }
                memory_limit = value;
            }
        }

        /// <summary>
        /// Pixel format of each tile's bitmap
        /// </summary>
        public PixelFormat Format
        {
            get
            {
                return format;
            }
        }

        /// <summary>
        /// Number of loaded tiles with different resolutions
        /// </summary>
        public int TotalTileCount
        {
            get
            {
                return tiles.Count;
            }
        }
        /// <summary>
        /// Number of loaded tiles sorted by resolution
        /// </summary>
        public string TileCountPerResolution
        {
            get
            {
                const int RESOLUTION_MAX = 20;
                var res = new int[RESOLUTION_MAX];
                foreach(var t in tiles)
                {
                    res[t.Resolution]++;
                }
                var builder = new StringBuilder();
                for (int i = 0; i < res.Length; i++)
                {
                    if (res[i] > 0)
                    {
                        builder.AppendFormat("{0}: {1};  ", i, res[i]);
                    }
                }
                return builder.ToString();
            }
        }
        #endregion Properties

        /// <summary>
        /// Brush to draw background of tiles that aren't loaded yet
        /// </summary>
        private Brush brush_stub = new SolidBrush(SystemColors.Control);

        /// <summary>
        /// Initializes VirtualImage with image parameters
        /// </summary>
        /// <param name="width">Width of the original image</param>
        /// <param name="height">Height of the original image</param>
        /// <param name="tile_width">Width of each tile</param>
        /// <param name="tile_height">Height of each tile</param>
        /// <param name="resolution_levels">Number of resolution levels of image</param>
        /// <param name="min_resolution">Minimal resolution level</param>
        /// <param name="format">Pixel format of each tile's bitmap</param>
        /// <param name="memory_limit">Memory limit, when loaded tiles exceeds this size they're deleted, 0 = no limit</param>
        public VirtualImage(uint width, uint height, uint tile_width, uint tile_height, uint resolution_levels,
                            uint min_resolution, PixelFormat format, long memory_limit = 0)
        {
            this.width = (int)width;
            this.height = (int)height;
            this.tile_width = (int)tile_width;
            this.tile_height = (int)tile_height;
            this.format = format;
            this.resolution_levels = (int)resolution_levels;
            this.min_resolution = (int) Math.Min(min_resolution, resolution_levels);
            this.memory_limit = memory_limit;

            tiles = new List<TileResolution>();
            requested_tiles = new Queue<RequestedTileResolution>();
        }
        /// <summary>
        /// Releases the resources used by the VirtualImage.
        /// Aborts background threads.
        /// </summary>
        public void Dispose()
        {
            lock (this)
            {
                if (worker != null && worker.IsAlive)
                {
                    worker.Abort();
                }
                if (redraw_thread != null && redraw_thread.IsAlive)
                {
                    redraw_thread.Abort();
                }
                tiles.Clear();
                requested_tiles.Clear();
                if (buffer != null)
                    buffer.Dispose();
            }
            is_disposed = true;
        }

        /// <summary>
        /// Calculates a window area of the virtual image
        /// </summary>
        /// <param name="virtual_buffer">Window to update (should be initialized manually)</param>
        /// <param name="view_size">Actual size of view</param>
        /// <param name="offset">Offset of buffer</param>
        /// <param name="zoom">The zoom of result buffer relative to original image</param>
        /// <param name="interpolation">Interpolation mode of tiles scaling</param>
        /// <param name="is_abortable_thread">Pass true to redraw_thread variable and enable aborting by Dispose</param>
        /// <param name="max_x">Right edge of the drawn tiles</param>
        /// <param name="max_y">Bottom edge of the drawn tiles</param>
        public void DrawWindow(Image virtual_buffer, Size view_size, PointF offset, float zoom, InterpolationMode interpolation, bool is_abortable_thread, out int max_x, out int max_y)
        {
            if(is_abortable_thread)
                redraw_thread = Thread.CurrentThread;
            var graph = Graphics.FromImage(virtual_buffer);
            Graphics buffer_graph = null;
            graph.InterpolationMode = interpolation;
            graph.Clear(Color.Transparent);
            graph.PixelOffsetMode = PixelOffsetMode.Half;
            graph.CompositingMode = CompositingMode.SourceCopy;
            var attrs = new ImageAttributes();
            attrs.SetWrapMode(WrapMode.Tile);
            float s_tile_width = tile_width * zoom;
            float s_tile_height = tile_height * zoom;

            int first_tile_x = (int)Math.Floor(offset.X) / tile_width * tile_width;
            int first_tile_y = (int)Math.Floor(offset.Y) / tile_height * tile_height;
            float first_tile_rel_x = offset.X - first_tile_x;
            float first_tile_rel_y = offset.Y - first_tile_y;

            double rx = 0;
            double ry = 0;

            // The resolution that is needed for scaling tiles, it's lower than tile's actual resolution for scaling down and greater for up
            int need_resolution = ResolutionLevels;
            int full_tile_width = tile_width;
            int full_tile_height = tile_height;
            while(full_tile_width > s_tile_width && full_tile_height > s_tile_height && need_resolution > 0)
            {
                full_tile_width = (full_tile_width + 1) / 2;
                full_tile_height = (full_tile_height + 1) / 2;
                
                need_resolution--;
            }
            if(full_tile_width < s_tile_width || full_tile_height < s_tile_height)
                need_resolution = Math.Min(need_resolution + 1, ResolutionLevels);
            if (need_resolution < min_resolution)
                need_resolution = min_resolution;

            // Remember it to give to user when he asks to receive resolutions
            last_resolution = need_resolution;
                
            // to calculate coordinates space, lowest resolution used will be total virtual_buffer size by maximal resolution that's going to be used
            // but we need to know it before creation of tiles, 
            full_tile_width = tile_width;
            full_tile_height = tile_height;
            // Have to calculate dimensions manually, because minimap virtual_buffer has size of Size
            for (int i = ResolutionLevels; i > need_resolution; i--)
            {
                full_tile_width = (full_tile_width + 1) / 2;
                full_tile_height = (full_tile_height + 1) / 2;
            }
            int cx = 0;
            int cy = 0;
            
            bool use_temp_buffer = false;
            if (interpolation == InterpolationMode.Bilinear || interpolation == InterpolationMode.Bicubic || interpolation == InterpolationMode.HighQualityBilinear || interpolation == InterpolationMode.HighQualityBicubic)
            {
                use_temp_buffer = true;
                // making buffer 3x bigger then visible area to make sure that enough tiles are taken for scaledown
                for (int xpos = 0; ((first_tile_x - offset.X) * zoom + xpos * s_tile_width < view_size.Width * 3) && (first_tile_x + xpos * tile_width < width); xpos++)
                {
                    cx += full_tile_width;
                }
                for (int ypos = 0; ((first_tile_y - offset.Y) * zoom + ypos * s_tile_height < view_size.Height * 3) && (first_tile_y + ypos * tile_height < height); ypos++)
                {
                    cy += full_tile_height;
                }

                if(buffer == null || buffer.Width < cx || buffer.Height < cy)
                    buffer = new Bitmap(cx, cy);
                
                buffer_graph = Graphics.FromImage(buffer);
                buffer_graph.InterpolationMode = InterpolationMode.NearestNeighbor;
                buffer_graph.Clear(Color.Transparent);
                buffer_graph.PixelOffsetMode = PixelOffsetMode.Half;
                buffer_graph.CompositingMode = CompositingMode.SourceCopy;
            }
            else
            {
                buffer = null;
            }

            var requested_on_next_refresh = new List<RequestedTileResolution>();
            var virtual_tiles = new List<TileResolution>();
            
            // stepping through tiles to draw, coordinates are measured in result-zoomed space
            // (under the lock, as the worker thread evicts tiles from the list and disposes them):
            lock (this)
            for (int xpos = 0; (first_tile_x - offset.X) * zoom + xpos * s_tile_width < view_size.Width * 3; xpos++)
            {
                for (int ypos = 0; (first_tile_y - offset.Y) * zoom + ypos * s_tile_height < view_size.Height * 3; ypos++)
                {
                    // calculate coordinates for image space
                    float tile_x = first_tile_x + xpos * tile_width;
                    float tile_y = first_tile_y + ypos * tile_height;
                    // Don't try to draw out-of-bounds tiles
                    if (tile_x >= this.width || tile_y >= this.height)
                        continue;
                    
                    // search existing buffer for each tile with largest resolution less or equal to need_resolution (higher resolution = more space but worse quality)
                    bool already_queued = false;
                    TileResolution existing_buffer = null;
                    foreach (var t in tiles)
                    {
                        if (t.Contains(tile_x, tile_y))
                        {
                            if (t.IsEmpty)
                            {
                                if (t.Resolution == need_resolution)
                                {
                                    already_queued = true;
                                }
                            }
                            else
                            {
                                if (existing_buffer == null || t.Resolution == need_resolution)// need only one best tile of all the intersecting tiles
                                    existing_buffer = t;
                                if (existing_buffer.Resolution > need_resolution && t.Resolution > need_resolution && t.Resolution < existing_buffer.Resolution)
                                    existing_buffer = t;
                                if (existing_buffer.Resolution < need_resolution && t.Resolution < need_resolution && t.Resolution > existing_buffer.Resolution)
                                    existing_buffer = t;
                                if(existing_buffer.Resolution < need_resolution && t.Resolution > need_resolution)
                                    existing_buffer = t;
                            }

                        }
                    }
                    if (existing_buffer == null || existing_buffer.Resolution != need_resolution)
                    {
                        if (!already_queued)
                        {
                            // Create empty tile clipped by image bounds and add it into queue collection
                            int new_tile_x = first_tile_x + xpos * tile_width;
                            int new_tile_y = first_tile_y + ypos * tile_height;
                            int new_tile_right = Math.Min(first_tile_x + (xpos + 1) * tile_width, width);
                            int new_tile_bottom = Math.Min(first_tile_y + (ypos + 1) * tile_height, height);
                            int new_tile_width = new_tile_right - new_tile_x;
                            int new_tile_height = new_tile_bottom - new_tile_y;
                            if (new_tile_x < width && new_tile_y < height && new_tile_width > 0 && new_tile_height > 0)
                            {
                                var tile_empty = new TileResolution(new_tile_x, new_tile_y, new_tile_width, new_tile_height,
                                                                    need_resolution, ResolutionLevels, format, true);
                                requested_on_next_refresh.Add(new RequestedTileResolution(new_tile_x, new_tile_y,
                                    new_tile_width, new_tile_height, need_resolution, tile_empty));
                                virtual_tiles.Add(tile_empty);
                            }
                        }
                        if (existing_buffer == null)
                        {
                            use_temp_buffer = false;
                            continue;
                        }
                    }

                    float draw_width = existing_buffer.FullWidth * zoom;
                    float draw_height = existing_buffer.FullHeight * zoom;
                    float draw_x = (first_tile_x - offset.X) * zoom + xpos * s_tile_width;
                    float draw_y = (first_tile_y - offset.Y) * zoom + ypos * s_tile_height;
                    if (draw_x < 0)
                    {
                        draw_width += draw_x;
                        draw_x = 0;
                    }
                    if (draw_y < 0)
                    {
                        draw_height += draw_y;
                        draw_y = 0;
                    }
                    // round draw coordinates to reduce distortion
                    draw_x = (float)Math.Round(draw_x);
                    draw_y = (float)Math.Round(draw_y);
                    draw_width = (float) Math.Round(draw_width);
                    draw_height = (float) Math.Round(draw_height);

                    float tmp_draw_x = (first_tile_x - offset.X) * zoom + (xpos + 1) * s_tile_width;
                    float tmp_draw_y = (first_tile_y - offset.Y) * zoom + (ypos + 1) * s_tile_height;
                    tmp_draw_x = (float)Math.Round(tmp_draw_x);
                    tmp_draw_y = (float)Math.Round(tmp_draw_y);

                    if (draw_x + draw_width < tmp_draw_x)
                        draw_width = tmp_draw_x - draw_x;

                    if (draw_y + draw_height < tmp_draw_y)
                        draw_height = tmp_draw_y - draw_y;

                    if (ypos == 0)
                        rx += draw_width;
                    if (xpos == 0)
                        ry += draw_height;
                    if (existing_buffer.Buffer == null)
                    {
                        graph.FillRectangle(brush_stub, draw_x, draw_y, draw_width, draw_height);
                        use_temp_buffer = false;
                    }
                    else if (use_temp_buffer)
                    {
                        int quality_width = existing_buffer.FullWidth;
                        int quality_height = existing_buffer.FullHeight;
                        for (int r = ResolutionLevels; r > need_resolution; r--)
                        {
                            quality_width = (quality_width + 1) / 2;
                            quality_height = (quality_height + 1) / 2;
                        }

                        buffer_graph.DrawImage(
                            existing_buffer.Buffer,
                            new Rectangle(
                                xpos * full_tile_width,
                                ypos * full_tile_height,
                                quality_width,
                                quality_height),
                            0, 0,
                            existing_buffer.Width, existing_buffer.Height,
                            GraphicsUnit.Pixel, attrs);
                    }
                    else
                    {
                        // take non-overlaping part of tile, expamle: tile_width = 1024, window_width = 1280:
                        // at 50% offet (640) we should draw from 640px (50% of tile length) to 1024px
                        // in this case we offset y by first_tile_shift.X (in example=640) and
                        // draw rectangle with width = s_tile_width - first_tile_shift.X, 0, tile_width * scale_x - first_tile_offset.X
                        float src_x = xpos == 0 ? first_tile_rel_x : 0;
                        float src_y = ypos == 0 ? first_tile_rel_y : 0;

                        graph.DrawImage(
                            existing_buffer.Buffer,
                            new Rectangle(
                                (int)draw_x,
                                (int)draw_y,
                                (int)draw_width,
                                (int)draw_height),
                            src_x * existing_buffer.ScaleX, src_y * existing_buffer.ScaleY,
                            (tile_width - src_x) * existing_buffer.ScaleX, (tile_height - src_y) * existing_buffer.ScaleY,
                            GraphicsUnit.Pixel, attrs);
                    }
                }
            }

            if (use_temp_buffer)
            {
                // updating result buffer from the temporary buffer
                buffer_graph.Dispose();
                first_tile_rel_x *= (float)full_tile_width / tile_width;
                first_tile_rel_y *= (float)full_tile_height / tile_height;
                graph.DrawImage(
                    buffer,
                    new Rectangle(
                        0,
                        0,
                        (int)Math.Round(rx),
                        (int)Math.Round(ry)),
                    first_tile_rel_x, first_tile_rel_y, cx - first_tile_rel_x, cy - first_tile_rel_y,
                    GraphicsUnit.Pixel, attrs);
            }
            else
            {
                buffer_graph?.Dispose();
            }
            graph.Dispose();
            attrs.Dispose();
            
            // start background worker if it's not running:
            if (worker == null)
            {
                worker = new Thread(RequestTilesWorker);
                worker.Start();
            }

            // Send requests to background worker
            if (requested_on_next_refresh.Count > 0 || virtual_tiles.Count > 0)
            {
                lock (this)
                {
                    foreach (var resolution in requested_on_next_refresh)
                        requested_tiles.Enqueue(resolution);
                    foreach (var tile in virtual_tiles)
                        tiles.Add(tile);
                }
            }
            redraw_thread = null;
            // because tiles on top/left are skipped
            max_x = Math.Min((int)Math.Floor(rx), virtual_buffer.Width);
            max_y = Math.Min((int)Math.Floor(ry), virtual_buffer.Height);
        }

        /// <summary>
        /// Deletes eldest tiles until it frees at least <param name="memory_size"/> bytes of memory
        /// </summary>
        /// <param name="memory_size">Memory size to free</param>
        private void DisposeEldestTiles(long memory_size)
        {
            long disposed = 0;
            lock (this)
            {
                if (ResolutionLevels > 2)
                {
                    // update old resolutions
                    foreach (var t in tiles)
                    {
                        if (t.Resolution <= min_resolution)
                            t.UpdateLastAccess();
                    }
                }
                else if (ResolutionLevels == 2)
                {
                    // update old resolutions (we toubleshoot lower than the lowest)
                    foreach (var t in tiles)
                    {
                        if (t.Resolution == 0)
                            t.UpdateLastAccess();
                    }
                }
                tiles.Sort((a, b) => { return b.LastAccess.CompareTo(a.LastAccess); });
                while (tiles.Count > 0 && disposed < memory_size)
                {
                    int ind = tiles.Count - 1;
                    if (!tiles[ind].IsEmpty)
                        disposed += tiles[ind].MemorySize;
                    tiles[ind].Buffer?.Dispose();
                    tiles.RemoveAt(ind);
                }
            }
        }

        /// <summary>
        /// Thread - data provider
        /// </summary>
        void RequestTilesWorker()
        {
            while(!is_disposed && MainForm.form != null && !MainForm.form.IsDisposed)
            {
                // if any thread set buffer null, redraw it
                if (requested_tiles.Count > 0)
                {
                    RequestedTileResolution[] list;
                    lock (this)
                    {
                        list = requested_tiles.ToArray();
                        requested_tiles.Clear();
                    }
                    // sorting will reduce number of tiles latency for switching resolution level
                    Array.Sort(list, (a, b) => { return a.Resolution.CompareTo(b.Resolution); });
                    // send list of single-resolution lists to avoid freeing and querying to be done alternately (causing massive slowdow because of fseek)
                    var resolutions = new List<int>();
                    for (int i = 0; i < list.Length; i++)
                    {
                        if(i == 0 || list[i-1].Resolution != list[i].Resolution)
                            resolutions.Add(list[i].Resolution);
                    }
                    var tile_lists = new List<TilesRequestedEventArgs>();
                    foreach (var resolution in resolutions)
                    {
                        tile_lists.Add(new TilesRequestedEventArgs(list.Where(t => t.Resolution == resolution)));
                    }
                    foreach (var tiles in tile_lists)
                    {
                        OnTilesRequested(tiles);
                    }

                    OnRequestedTilesReceived(new EventArgs());
                }
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Occurs when one or more tiles were loaded.
        /// When handling this event, call RefreshVirtualImage.
        /// </summary>
        /// <param name="e">Event arguments</param>
        protected virtual void OnRequestedTilesReceived(EventArgs e)
        {
            RequestedTilesReceived?.Invoke(this, e);
        }
        /// <summary>
        /// Occurs when tiles should be loaded.
        /// This event occurs on background thread, so you should use Invoke for setting tile's Buffer property.
        /// When all tiles are loaded, call OnRequestedTilesReceived.
        /// </summary>
        protected virtual void OnTilesRequested(TilesRequestedEventArgs e)
        {
            EventHandler<TilesRequestedEventArgs> tr = TilesRequested;

            // Exceeded memory limit, need to free some
            long total_size = TotalMemorySize;
            long incoming_size = 0;
            foreach (var t in e.Tiles)
                incoming_size += t.Tile.MemorySize;
            long delete_size = (total_size + incoming_size - memory_limit);
            if (memory_limit > 0 && delete_size > 0)
            {
                DisposeEldestTiles(delete_size);
            }

            tr?.Invoke(this, e);
        }
    }
}
