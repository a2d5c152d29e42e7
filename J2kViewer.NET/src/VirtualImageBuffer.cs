/*
 * Keeps a rendered window of a VirtualImage in a bitmap three screens wide and tall, and copies
 * the visible part of it onto a Graphics on each Draw. Draw snaps the wanted region to a buffer
 * offset. A first draw or a zoom change re-renders the front buffer synchronously. A pan or resize
 * instead renders into a back buffer on a worker task, swaps the two bitmaps when done and raises
 * BackBufferRedrawn. A lock on the instance keeps a swap from happening during a copy, and
 * Invalidate clears both bitmaps so the next Draw starts over.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace J2kViewer.NET
{
    public class VirtualImageBuffer
    {
        /// <summary>
        /// Image coordinates of the front buffer's top-left pixel; it changes only when a render
        /// has finished.
        /// </summary>
        private PointF offset;
        private Size view_size;

        private Image buffer;

        private Image back_buffer;

        /// <summary>
        /// Extent of the drawn content in buffer pixels, as reported by DrawWindow; Draw uses it to
        /// clamp the rectangle it copies.
        /// </summary>
        private int max_x;

        private int max_y;

        private bool first_draw;

        /// <summary>
        /// True while a background render runs; it is also set during a synchronous render, so
        /// Invalidate leaves back_buffer alone then.
        /// </summary>
        private bool redraw_started;

        /// <summary>
        /// Parameters of the last started background render, used to skip duplicate requests.
        /// redraw_zoom is also written by the synchronous path, so it tracks the zoom the front
        /// buffer was drawn at.
        /// </summary>
        private PointF redraw_offset;

        private float redraw_zoom;
        private Size redraw_view_size;

        public PointF Offset { get { return offset; } }

        public event EventHandler BackBufferRedrawn;

        public VirtualImageBuffer(Size view_size)
        {
            this.view_size = view_size;

            var primary_screen_bounds = Screen.PrimaryScreen.Bounds;

            // For example, a 1920x1080 screen gives two 5760x3240 bitmaps.
            buffer = new Bitmap(primary_screen_bounds.Width * 3, primary_screen_bounds.Height * 3);

            back_buffer = new Bitmap(primary_screen_bounds.Width * 3, primary_screen_bounds.Height * 3);

            offset = Point.Empty;

            first_draw = true;

            redraw_started = false;
        }

        public void Draw(VirtualImage image, Graphics g, Size view_size, Rectangle view_port, RectangleF region, float zoom, System.Drawing.Drawing2D.InterpolationMode interpolation)
        {
            var new_offset = ComputeNewOffset(region, zoom, view_size);

            var redraw = false;
            // A zoom change makes the old buffer unusable, so it is redrawn before copying; a mere
            // pan keeps showing the old buffer until the background render swaps in.
            if (first_draw || zoom != redraw_zoom)
            {
                RedrawBuffer(image, zoom, new_offset, view_size, interpolation);
            }
            else if (offset != new_offset || this.view_size != view_size)
            {
                redraw = true;
                RedrawBufferAsync(image, zoom, new_offset, view_size, interpolation);
            }

            if (g != null)
            {
                lock (this)
                {
                    // Position of the region inside the front buffer, in buffer pixels.
                    var x = (region.X - offset.X) * zoom;
                    var y = (region.Y - offset.Y) * zoom;

                    // While a background render is pending, the buffer still holds the old window,
                    // so a position past its end falls back to the origin instead of its far edge.
                    if (redraw && x > max_x - view_port.Width)
                    {
                        x = 0;
                    }

                    if (redraw && y > max_y - view_port.Height)
                    {
                        y = 0;
                    }

                    // Keeps the source rectangle inside the drawn content; if the content is
                    // narrower than the viewport, x ends at 0.
                    x = Math.Max(0, Math.Min(x, max_x - view_port.Width));
                    y = Math.Max(0, Math.Min(y, max_y - view_port.Height));

                    var source_rect = new RectangleF(x, y, view_port.Width, view_port.Height);

                    g.SmoothingMode = SmoothingMode.None;
                    g.DrawImage(buffer, view_port, source_rect, GraphicsUnit.Pixel);
                }
            }
        }

        public void Invalidate()
        {
            using (var g = Graphics.FromImage(buffer))
            {
                g.Clear(Color.Transparent);
            }

            // A background redraw may be drawing into back_buffer; it clears the buffer itself
            if (!redraw_started)
            {
                using (var g = Graphics.FromImage(back_buffer))
                {
                    g.Clear(Color.Transparent);
                }
            }

            first_draw = true;
        }

        /// <summary>
        /// margin_x * zoom equals half of region.Width, so x is region.X minus half its width,
        /// floored at 0 and rounded down to a multiple of the view width in image units. For
        /// example, view width 800 and zoom 2 give window_width 400; region.X 1000 and width 200
        /// give x = 900 and an offset of 800.
        /// </summary>
        private PointF ComputeNewOffset(RectangleF region, float zoom, Size view_size)
        {
            var new_offset = offset;

            var zoom_inv = 1.0f / zoom;

            var margin_x = zoom_inv * region.Width / 2;
            var margin_y = zoom_inv * region.Height / 2;

            var window_width = (int)(Math.Floor(view_size.Width * zoom_inv));
            var window_height = (int)(Math.Floor(view_size.Height * zoom_inv));

            var x = (int)(Math.Floor(Math.Max(0, region.X - margin_x * zoom)));
            var y = (int)(Math.Floor(Math.Max(0, region.Y - margin_y * zoom)));

            new_offset.X = x / window_width * window_width;
            new_offset.Y = y / window_height * window_height;

            return new_offset;
        }

        private void RedrawBuffer(VirtualImage image, float zoom, PointF new_offset, Size view_size, InterpolationMode interpolation)
        {
            if (image == null)
            {
                return;
            }

            // A background redraw that is running keeps its flag
            var background_redraw = redraw_started;
            redraw_started = true;

            try
            {
                image.DrawWindow(buffer, view_size, new_offset, zoom, interpolation, false, out max_x, out max_y);
            }
            catch (InvalidOperationException)
            {
                // State stays as before, so the next Draw retries, since first_draw and the zoom
                // are unchanged.
                redraw_started = background_redraw;
                return;
            }

            this.view_size = view_size;
            offset = new_offset;
            redraw_zoom = zoom;
            first_draw = false;
            redraw_started = background_redraw;
        }

        private async void RedrawBufferAsync(VirtualImage image, float zoom, PointF new_offset, Size view_size, InterpolationMode interpolation)
        {
            // Skips a request identical to the render already running.
            if (redraw_started && new_offset == redraw_offset && redraw_view_size == view_size && zoom == redraw_zoom)
            {
                return;
            }

            // A different request that arrives while a render runs is dropped. Draw keeps asking
            // while the offset differs, so it is picked up later.
            if (!redraw_started)
            {
                redraw_started = true;

                redraw_offset = new_offset;
                redraw_zoom = zoom;
                redraw_view_size = view_size;

                int back_max_x = 0, back_max_y = 0;

                try
                {
                    // DrawWindow runs on a thread-pool thread; the code after the await resumes in
                    // the captured context.
                    await Task.Run(() => image.DrawWindow(back_buffer, view_size, new_offset, zoom, interpolation, true, out back_max_x, out back_max_y));
                }
                catch (NullReferenceException)
                {
                    redraw_started = false;
                    return;
                }
                catch (InvalidOperationException)
                {
                    redraw_started = false;
                    return;
                }

                // Uses the same lock as Draw, so the swap can't happen while the buffer is being
                // copied.
                lock (this)
                {
                    if (zoom != redraw_zoom)
                    {
                        // the buffer was redrawn at another zoom meanwhile: this result is stale
                        redraw_started = false;
                        return;
                    }
                    // The old front buffer becomes the back buffer for the next render.
                    var tmp = buffer;
                    buffer = back_buffer;
                    back_buffer = tmp;

                    max_x = back_max_x;
                    max_y = back_max_y;

                    this.view_size = view_size;
                    offset = new_offset;
                    first_draw = false;
                    redraw_started = false;
                }

                // Lets listeners repaint from the new front buffer.
                OnBackBufferRedrawn(new EventArgs());
            }
        }

        protected virtual void OnBackBufferRedrawn(EventArgs e)
        {
            BackBufferRedrawn?.Invoke(this, e);
        }

        /// <summary>
        /// Re-renders the current window in the background at the current zoom, offset and size; it
        /// is ignored if an identical render is already running.
        /// </summary>
        public void RedrawBuffer(VirtualImage image, InterpolationMode interpolation)
        {
            RedrawBufferAsync(image, this.redraw_zoom, this.offset, this.view_size, interpolation);
        }
    }
}
