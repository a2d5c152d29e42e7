// Stand-in for the Cyotek ImageBox control, which no registry here serves: a small scrollable,
// zoomable WinForms control with only the members J2kViewer.NET uses. In virtual mode it holds
// no image: it scrolls over VirtualSize x zoom and raises VirtualDraw for the owner to paint.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace Cyotek.Windows.Forms
{
    [Flags]
    public enum ImageBoxZoomActions
    {
        None = 0,
        ZoomIn = 1,
        ZoomOut = 2,
        ActualSize = 4
    }

    [Flags]
    public enum ImageBoxActionSources
    {
        None = 0,
        User = 1
    }

    public class ImageBoxZoomEventArgs : EventArgs
    {
        public ImageBoxZoomEventArgs(ImageBoxZoomActions actions, ImageBoxActionSources source)
        {
            Actions = actions;
            Source = source;
        }

        public ImageBoxZoomActions Actions { get; private set; }
        public ImageBoxActionSources Source { get; private set; }
    }

    /// <summary> Zoom levels in percent, in ascending order </summary>
    public class ZoomLevelCollection : IEnumerable<int>
    {
        private readonly int[] levels;

        public ZoomLevelCollection(IEnumerable<int> collection)
        {
            levels = collection.Distinct().OrderBy(z => z).ToArray();
        }

        public IEnumerator<int> GetEnumerator()
        {
            return ((IEnumerable<int>)levels).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary> The first level above zoom, or zoom itself at the top </summary>
        public int NextZoom(int zoom)
        {
            return levels.Where(z => z > zoom).DefaultIfEmpty(zoom).First();
        }

        /// <summary> The last level below zoom, or zoom itself at the bottom </summary>
        public int PreviousZoom(int zoom)
        {
            return levels.Where(z => z < zoom).DefaultIfEmpty(zoom).Last();
        }
    }

    public class ImageBox : ScrollableControl
    {
        private int zoom = 100;
        private Size virtual_size = Size.Empty;
        private ZoomLevelCollection zoom_levels = new ZoomLevelCollection(new[] { 5, 10, 15, 25, 33, 50, 75, 100, 150, 200, 300, 400, 600, 800, 1200, 1600 });

        public event EventHandler ZoomChanged;
        public event EventHandler<ImageBoxZoomEventArgs> Zoomed;
        public event PaintEventHandler VirtualDraw;

        public ImageBox()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer |
                     ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            AutoScroll = true;
            TabStop = true;
            AllowZoom = true;
        }

        public bool AllowZoom { get; set; }
        public bool VirtualMode { get; set; }
        public InterpolationMode InterpolationMode { get; set; }

        public ZoomLevelCollection ZoomLevels
        {
            get { return zoom_levels; }
            set { zoom_levels = value; }
        }

        public Size VirtualSize
        {
            get { return virtual_size; }
            set
            {
                virtual_size = value;
                UpdateScrollSize();
                Invalidate();
            }
        }

        public virtual int Zoom
        {
            get { return zoom; }
            set { SetZoom(value, ImageBoxZoomActions.None, ImageBoxActionSources.None); }
        }

        public double ZoomFactor
        {
            get { return zoom / 100.0; }
        }

        private Point ScrollOffset
        {
            get { return new Point(-AutoScrollPosition.X, -AutoScrollPosition.Y); }
        }

        /// <summary> Sets the zoom, keeping the centre of the view in place </summary>
        private void SetZoom(int value, ImageBoxZoomActions actions, ImageBoxActionSources source)
        {
            value = Math.Max(1, value);
            if (value == zoom)
                return;
            PointF centre = PointToImageF(new Point(ClientSize.Width / 2, ClientSize.Height / 2));
            zoom = value;
            UpdateScrollSize();
            AutoScrollPosition = new Point((int)(centre.X * ZoomFactor - ClientSize.Width / 2.0), (int)(centre.Y * ZoomFactor - ClientSize.Height / 2.0));
            Invalidate();
            if (zoom == 100)
                actions |= ImageBoxZoomActions.ActualSize;
            ZoomChanged?.Invoke(this, EventArgs.Empty);
            Zoomed?.Invoke(this, new ImageBoxZoomEventArgs(actions, source));
        }

        private void ZoomStep(bool zoom_in, ImageBoxActionSources source)
        {
            int target = zoom_in ? ZoomLevels.NextZoom(zoom) : ZoomLevels.PreviousZoom(zoom);
            SetZoom(target, zoom_in ? ImageBoxZoomActions.ZoomIn : ImageBoxZoomActions.ZoomOut, source);
        }

        public void ZoomIn()
        {
            ZoomStep(true, ImageBoxActionSources.None);
        }

        public void ZoomOut()
        {
            ZoomStep(false, ImageBoxActionSources.None);
        }

        /// <summary> Picks the zoom at which the whole VirtualSize fits the client area </summary>
        public void ZoomToFit()
        {
            if (virtual_size.Width <= 0 || virtual_size.Height <= 0)
                return;
            double fit = Math.Min((double)ClientSize.Width / virtual_size.Width, (double)ClientSize.Height / virtual_size.Height);
            Zoom = (int)Math.Floor(fit * 100);
        }

        private void UpdateScrollSize()
        {
            AutoScrollMinSize = new Size((int)(virtual_size.Width * ZoomFactor), (int)(virtual_size.Height * ZoomFactor));
        }

        /// <summary> The client rectangle where the image shows: its scaled size, centred and clipped to the client area </summary>
        public Rectangle GetImageViewPort()
        {
            int width = (int)(virtual_size.Width * ZoomFactor);
            int height = (int)(virtual_size.Height * ZoomFactor);
            int x = Math.Max(0, (ClientSize.Width - width) / 2);
            int y = Math.Max(0, (ClientSize.Height - height) / 2);
            return new Rectangle(x, y, Math.Min(width, ClientSize.Width), Math.Min(height, ClientSize.Height));
        }

        /// <summary> The part of the image, in image pixels, that the viewport shows </summary>
        public RectangleF GetSourceImageRegion()
        {
            Rectangle view_port = GetImageViewPort();
            Point offset = ScrollOffset;
            return new RectangleF((float)(offset.X / ZoomFactor), (float)(offset.Y / ZoomFactor),
                                  (float)(view_port.Width / ZoomFactor), (float)(view_port.Height / ZoomFactor));
        }

        public bool IsPointInImage(Point point)
        {
            return GetImageViewPort().Contains(point);
        }

        private PointF PointToImageF(Point point)
        {
            Rectangle view_port = GetImageViewPort();
            Point offset = ScrollOffset;
            return new PointF((float)((point.X - view_port.X + offset.X) / ZoomFactor), (float)((point.Y - view_port.Y + offset.Y) / ZoomFactor));
        }

        public Point PointToImage(Point point)
        {
            PointF p = PointToImageF(point);
            return new Point((int)Math.Floor(p.X), (int)Math.Floor(p.Y));
        }

        /// <summary>
        /// Only clears to BackColor and, in virtual mode, raises VirtualDraw; Cyotek's ImageBox by
        /// default also paints a transparency grid, which this stub never does.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(BackColor);
            if (VirtualMode)
                VirtualDraw?.Invoke(this, e);
            base.OnPaint(e);
        }

        protected override void OnScroll(ScrollEventArgs se)
        {
            base.OnScroll(se);
            Invalidate();
        }

        /// <summary>
        /// Only takes focus: Cyotek's ImageBox pans when dragged with the left button (AutoPan),
        /// but this stub scrolls only through its scroll bars and the wheel's fallback.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            Focus();
            base.OnMouseDown(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (AllowZoom && e.Delta != 0)
                ZoomStep(e.Delta > 0, ImageBoxActionSources.User);
            else
                base.OnMouseWheel(e);
        }
    }
}
