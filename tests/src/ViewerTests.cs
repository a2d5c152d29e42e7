/*
 * Drives the J2kViewer.NET classes from outside: the Decoder wrapper over the SDK, DecoderStub,
 * geoposition through GDAL, the tiled VirtualImage with its buffer, the zooming image box and the
 * main form. Some tests need main-form behaviour. They set the static MainForm.form or
 * first_filename fields, or reach private members through reflection. The last test runs a real
 * form on its own STA thread and reaches it only through Invoke and BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using J2kViewer.NET;
using Xunit;
using Zenrerio.SDK;

namespace Tests
{
    public class ViewerTests
    {
        private static string Data(string name)
        {
            return NativeTests.Data(name);
        }

        [Fact]
        public void DecoderDecodesColourAndGrayAtTheRequestedLevel()
        {
            using (var decoder = new J2kViewer.NET.Decoder(new string[0]))
            {
                fastJ2kImageInfo_t info;
                fastDecoderJ2kReport_t report;
                Bitmap bitmap;
                decoder.Predecode(Data("color.jp2"), out info);
                // A file without GML leaves GML empty.
                Assert.Equal(string.Empty, decoder.GML);
                // Arguments are level, then the region's x, y, width and height. The full level
                // gives 64 × 48 and the same pixel value that the native test reads at (7, 10).
                decoder.Transform(info.resolutionLevels, 0, 0, info.width, info.height, out bitmap, out report);
                Assert.Equal(new Size(64, 48), bitmap.Size);
                Assert.Equal(Color.FromArgb(28, 50, 34), bitmap.GetPixel(7, 10));
                // One level down, the right half (32 wide, 48 high) comes back as 16 × 24.
                decoder.Transform(info.resolutionLevels - 1, 32, 0, 32, 48, out bitmap, out report);
                Assert.Equal(new Size(16, 24), bitmap.Size);

                decoder.Predecode(Data("gray.j2k"), out info);
                decoder.Transform(info.resolutionLevels, 0, 0, info.width, info.height, out bitmap, out report);
                // A one-component stream yields an 8-bit indexed bitmap.
                Assert.Equal(PixelFormat.Format8bppIndexed, bitmap.PixelFormat);
                Assert.Equal(Color.FromArgb(31, 31, 31), bitmap.GetPixel(7, 10));
            }
        }

        [Fact]
        public void DecoderReadsGmlAndGoesOnAfterErrors()
        {
            using (var decoder = new J2kViewer.NET.Decoder(new string[0]))
            {
                fastJ2kImageInfo_t info;
                decoder.Predecode(Data("geo.jp2"), out info);
                Assert.Contains("<gml:FeatureCollection", decoder.GML);

                // The failure carries the status text and clears the previous file's GML.
                var e = Assert.Throws<DecoderException>(() => decoder.Predecode(Data("corrupt.jp2"), out info));
                Assert.Equal("Invalid file format", e.Message);
                Assert.Equal(string.Empty, decoder.GML);
                // ResetAfterError comes before the next Predecode; after it, the same decoder
                // reads a valid file.
                decoder.ResetAfterError();
                decoder.Predecode(Data("color.jp2"), out info);
                Assert.Equal(64u, info.width);
            }
        }

        [Fact]
        public void DecoderStartFailsWithoutTheDevice()
        {
            var e = Assert.Throws<DecoderException>(() => new J2kViewer.NET.Decoder(new[] { "-d", "1" }));
            // Operation names the SDK call that failed while the constructor was asking for device
            // 1.
            Assert.Equal("fastSamplesGetGpuCapability", e.Operation);
        }

        [Fact]
        public void DecoderStubDrawsALevel()
        {
            var stub = new DecoderStub(1024, 1024, 512, 512, 3, PixelFormat.Format24bppRgb);
            int kx, ky;
            // A 512 × 512 region at level 2 returns a 256 × 256 bitmap with scale factors of 2 on
            // each axis.
            Bitmap bitmap = stub.Decode(0, 0, 512, 512, 2, out kx, out ky);
            Assert.Equal(new Size(256, 256), bitmap.Size);
            Assert.Equal(2, kx);
            Assert.Equal(2, ky);
        }

        [Fact]
        public void GeopositionOfAGeoJp2()
        {
            // Points the projection data lookup at the test assembly's folder; the variable is set
            // for the whole process.
            Environment.SetEnvironmentVariable("PROJ_LIB", Path.GetDirectoryName(typeof(ViewerTests).Assembly.Location));
            var geo = new GeopositionByGDAL();
            geo.Open(Data("geo.jp2"));
            Assert.Equal("500492, 4649146", geo.GetPositionInMeters(10, 20));
            Assert.Equal("41.994322, 15.005943", geo.GetPositionInDecimalDegrees(10, 20));
            Assert.Equal("41° 59′ 39.5596″ N 15° 0′ 21.3930″ E", geo.GetPositionInSexagesimalDegrees(10, 20));
            Assert.Equal("metre", geo.GetUnits());
            Assert.Contains("UTM zone 33N", geo.GetWKT());
            Assert.Equal("EPSG 32633", geo.GetCoordinateSystem());

            var e = Assert.Throws<GeopositionException>(() => geo.Open(Data("corrupt.jp2")));
            Assert.StartsWith("Cannot get dataset from file", e.Message);
            // a file with no coordinate system keeps nothing of the previous file's transformation
            Assert.Throws<GeopositionException>(() => geo.Open(Data("color.jp2")));
            Assert.Equal(string.Empty, geo.GetPositionInDecimalDegrees(10, 20));
        }

        [Fact]
        public void VirtualImageRequestsVisibleTilesAndKeepsItsMemoryLimit()
        {
            MainForm.form = new MainForm(new string[0]); // the tile worker runs while the main form lives
            // The handler answers each requested tile at once with a new bitmap of the tile's
            // size. It keeps every bitmap for the disposal check below.
            var image = new VirtualImage(1000, 800, 256, 256, 4, 1, PixelFormat.Format24bppRgb);
            var requests = new List<TilesRequestedEventArgs>();
            var bitmaps = new List<Bitmap>();
            var received = new ManualResetEvent(false);
            image.TilesRequested += (s, e) =>
            {
                requests.Add(e);
                foreach (var t in e.Tiles)
                {
                    bitmaps.Add(new Bitmap(t.Tile.Width, t.Tile.Height));
                    t.Tile.SetImage(bitmaps.Last());
                }
            };
            image.RequestedTilesReceived += (s, e) => received.Set();
            int max_x, max_y;
            image.DrawWindow(new Bitmap(600, 300), new Size(200, 100), PointF.Empty, 0.25f, InterpolationMode.NearestNeighbor, false, out max_x, out max_y);
            // Tiles are requested and received on the tile worker, so the test waits up to 5 s.
            Assert.True(received.WaitOne(5000));
            long total = image.TotalMemorySize;
            // Halving the limit evicts tiles until the total fits, but some memory stays in use.
            image.MemoryLimit = total / 2;
            Assert.InRange(image.TotalMemorySize, 1, total / 2);
            // the evicted tiles' bitmaps are disposed: a disposed bitmap throws on Width
            Assert.Contains(bitmaps, b => { try { return b.Width < 0; } catch (ArgumentException) { return true; } });
            image.Dispose();
            MainForm.form.Dispose();

            // Zoom 0.25 is two halvings, so resolution 2. At 256-pixel tiles, 1000 and 800 each
            // need four, which makes 4 × 4 = 16 tiles covering the whole image.
            var request = requests.Single();
            Assert.Equal(2, image.LastResolution);
            Assert.Equal(16, request.TileCount);
            Assert.All(request.Tiles, t => Assert.Equal(2, t.Resolution));
            Assert.Equal(new uint[] { 0, 1000, 0, 800 }, new[] { request.MinX, request.MaxX, request.MinY, request.MaxY });
        }

        [Fact]
        public async Task BufferKeepsTheNewZoomOverAStaleBackgroundRedraw()
        {
            var image = new VirtualImage(4000, 1000, 256, 256, 4, 1, PixelFormat.Format24bppRgb);
            var buffer = new VirtualImageBuffer(new Size(200, 100));
            var redrawn = new ManualResetEvent(false);
            buffer.BackBufferRedrawn += (s, e) => redrawn.Set();
            var port = new Rectangle(0, 0, 200, 100);
            await Task.Run(() => // a thread without a synchronization context, like the tile worker's
            {
                // The first draw is at origin and zoom 1. Inside the lock, a pan to x 500 is
                // followed by a zoom-2 draw at the origin.
                buffer.Draw(image, null, port.Size, port, new RectangleF(0, 0, 200, 100), 1, InterpolationMode.NearestNeighbor);
                lock (image) // holds the background redraw inside DrawWindow
                {
                    buffer.Draw(image, null, port.Size, port, new RectangleF(500, 0, 200, 100), 1, InterpolationMode.NearestNeighbor);
                    buffer.Draw(image, null, port.Size, port, new RectangleF(0, 0, 100, 50), 2, InterpolationMode.NearestNeighbor);
                }
            });
            // No redraw is reported within 2 s and Offset stays zero, so the later zoom draw wins
            // over the queued redraw for the pan.
            Assert.False(redrawn.WaitOne(2000));
            Assert.Equal(PointF.Empty, buffer.Offset);
            image.Dispose();
        }

        [Fact]
        public void ImageBoxZoomsWithinItsLevels()
        {
            using (var form = new Form { ClientSize = new Size(200, 100) })
            {
                var box = new ImageBoxWithConstrainedZoom { Dock = DockStyle.Fill, VirtualMode = true };
                form.Controls.Add(box);
                form.Show();
                box.VirtualSize = new Size(1000, 500);
                var zooms = new List<int>();
                box.ZoomChanged += (s, e) => zooms.Add(box.Zoom);
                int levels = box.ZoomLevels.Count();
                // One call more than the number of levels reaches the top and then raises no
                // event. The events therefore list exactly the levels above the starting 100.
                for (int i = 0; i < levels + 1; i++) box.ZoomIn();
                Assert.Equal(box.ZoomLevels.Where(z => z > 100), zooms);
                zooms.Clear();
                // Going down records every level except the top, in reverse; the extra call at the
                // bottom adds nothing.
                for (int i = 0; i < levels + 1; i++) box.ZoomOut();
                Assert.Equal(box.ZoomLevels.Reverse().Skip(1), zooms);

                // A zoom past the list is clamped to the largest level.
                box.Zoom = 5000;
                Assert.Equal(box.ZoomLevels.Last(), box.Zoom);
                box.ZoomToFit();
                Assert.InRange(box.Zoom, 1, 20);
                Assert.True(box.GetImageViewPort().Width <= box.ClientSize.Width && 1000 * box.ZoomFactor <= box.ClientSize.Width);

                box.Zoom = 200;
                box.AutoScrollPosition = new Point(300, 100);
                Rectangle view_port = box.GetImageViewPort();
                RectangleF region = box.GetSourceImageRegion();
                // At 200 %, a scroll of (300, 100) starts the source at (150, 50). A point 10, 20
                // into the view port maps to 150 + 10 / 2 = 155 and 50 + 20 / 2 = 60.
                Assert.Equal(new PointF(150, 50), region.Location);
                Assert.Equal(view_port.Width / 2f, region.Width);
                Assert.Equal(new Point(155, 60), box.PointToImage(new Point(view_port.X + 10, view_port.Y + 20)));
                Assert.True(box.IsPointInImage(new Point(view_port.X + 10, view_port.Y + 20)));

                box.Zoom = 10;
                view_port = box.GetImageViewPort();
                // At 10 % the image is 100 × 50, smaller than the client, so it is centred. An
                // offset of 50, 25 maps to 500, 250.
                Assert.Equal(new Rectangle((box.ClientSize.Width - 100) / 2, (box.ClientSize.Height - 50) / 2, 100, 50), view_port);
                Assert.False(box.IsPointInImage(new Point(view_port.X - 1, view_port.Y)));
                Assert.Equal(new Point(500, 250), box.PointToImage(new Point(view_port.X + 50, view_port.Y + 25)));
            }
        }

        /// <summary>
        /// The private Information menu handler, called through reflection by the two tests below.
        /// </summary>
        private static readonly MethodInfo information = typeof(MainForm).GetMethod("informationToolStripMenuItem_Click", BindingFlags.NonPublic | BindingFlags.Instance);

        [Fact]
        public void InformationNeedsAFileThatLoaded()
        {
            using (var form = new MainForm(new string[0]))
            {
                // the first file's decode has ended without loading it
                typeof(MainForm).GetField("decoder_thread", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, new Thread(() => { }));
                // decoder_thread holds a thread that was never started and no image has loaded;
                // the test passes if the handler returns without throwing.
                information.Invoke(form, new object[] { form, null });
            }
        }

        [Fact]
        public void MainFormOpensAFileAndDescribesIt()
        {
            // Set before the form is built so that it opens this file on start-up.
            MainForm.first_filename = Data("color.jp2");
            MainForm form = null;
            // The form runs its message loop on its own STA thread, as Windows Forms needs. Being
            // a background thread, it cannot keep the test process alive.
            var thread = new Thread(() =>
            {
                form = new MainForm(new string[0]);
                Application.Run(form);
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            var label = typeof(MainForm).GetField("toolStripStatusLabelMessage", BindingFlags.NonPublic | BindingFlags.Instance);
            string status = null;
            // Polls the private status label every 100 ms for up to 30 s, reading it on the form's
            // thread.
            for (int i = 0; i < 300 && (status == null || !status.StartsWith("Image decoded")); i++)
            {
                Thread.Sleep(100);
                if (form != null && form.IsHandleCreated)
                    status = (string)form.Invoke(new Func<string>(() => ((ToolStripStatusLabel)label.GetValue(form)).Text));
            }
            // key I while the wait cursor still shows, as right after a decode
            form.Invoke(new Action(() => form.Cursor = Cursors.WaitCursor));
            var returned = new ManualResetEvent(false);
            // BeginInvoke is used because the handler shows a modal dialog and would block the
            // caller; returned is set once that dialog closes.
            form.BeginInvoke(new Action(() => { information.Invoke(form, new object[] { form, null }); returned.Set(); }));
            ImagePropertiesForm dialog = null;
            for (int i = 0; i < 50 && dialog == null; i++)
            {
                Thread.Sleep(100);
                dialog = Application.OpenForms.OfType<ImagePropertiesForm>().FirstOrDefault();
            }
            Dictionary<string, string> rows = null;
            if (dialog != null)
            {
                // Rows map the first column to the second and are read on the dialog's thread.
                rows = (Dictionary<string, string>)dialog.Invoke(new Func<Dictionary<string, string>>(() => dialog.List.Items.Cast<ListViewItem>().ToDictionary(r => r.Text, r => r.SubItems[1].Text)));
                dialog.Invoke(new Action(dialog.Close));
                returned.WaitOne(5000); // the modal loop has ended
                form.Invoke(new Action(form.Close));
                thread.Join(10000);
            }
            // The static is cleared before the assertions, so a failing one does not leave it set
            // for later tests.
            MainForm.first_filename = null;
            Assert.StartsWith("Image decoded in", status);
            Assert.Contains("size: 64x48, 3 components, bit depth 8", status);
            Assert.NotNull(rows);
            Assert.Equal("color.jp2", rows["File name"]);
            Assert.Equal("64 x 48", rows["Size"]);
            Assert.Equal("5/3 reversible", rows["Wavelet type"]);
            Assert.Equal("32 x 32", rows["Tile size"]);
        }
    }
}
