/*
 * Main window of a JPEG 2000 viewer. It opens a file from the command line, the Open dialog, drag
 * and drop, or previous/next stepping through the folder's file list, and predecodes it on a
 * worker thread through Decoder. It then builds a VirtualImage whose starting resolution is picked
 * to cover the window. The image box runs in virtual mode: VirtualDraw asks VirtualImageBuffer to
 * paint; TilesRequested decodes the needed region through Decoder.Transform and cuts it into tile
 * bitmaps; RequestedTilesReceived and BackBufferRedrawn then invalidate the box. Methods reached
 * from the worker thread re-post themselves with BeginInvoke, and lock(this) keeps Open's thread
 * swap apart from a running predecode.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Zenrerio.SDK.Common;
using J2kViewer.NET.Properties;

namespace J2kViewer.NET
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Static reference to the running instance, assigned in the constructor before
        /// InitializeComponent.
        /// </summary>
        public static MainForm form = null;
        /// <summary>
        /// File to open when the form loads. When it is null, the navigation list is built from the
        /// current directory and nothing is opened.
        /// </summary>
        public static string first_filename = null;

        /// <summary>
        /// Shared by the UI thread and the decoding thread. Predecode is called only under
        /// lock(this), the same lock Open takes before starting a new thread.
        /// </summary>
        private Decoder decoder = null;
        /// <summary>
        /// Worker running Decode for the current file. It stays null until the first Open, which is
        /// why the navigation and Information handlers do nothing before then.
        /// </summary>
        private Thread decoder_thread = null;
        /// <summary>
        /// Set only at the end of a fully successful Decode, so after a failed decode it still
        /// names the previous good file, or stays null if none has loaded.
        /// </summary>
        private string loaded_filename = null;
        /// <summary>
        /// Filled by Predecode on the worker thread. ShortImageInfo, the resolution choice, the
        /// tile handler and the Information dialog read it.
        /// </summary>
        private Zenrerio.SDK.fastJ2kImageInfo_t j2k_info;
        /// <summary>
        /// Overwritten by every Decoder.Transform call in the tile handler, so the Information
        /// dialog shows the report of the most recent region decode.
        /// </summary>
        private Zenrerio.SDK.fastDecoderJ2kReport_t report;

        /// <summary>
        /// Full paths of the .jp2, .j2k and .jpx files in the current file's folder, sorted;
        /// jp2_file_index points at the file being shown.
        /// </summary>
        private string[] jp2_files;
        private int jp2_file_index;

        /// <summary>
        /// Mode the user picked. The image box itself always uses NearestNeighbor; this value is
        /// passed to VirtualImageBuffer when it draws or redraws its back buffer.
        /// </summary>
        private System.Drawing.Drawing2D.InterpolationMode interpolation;
        /// <summary>
        /// Back buffer sized from the image box client area at construction; BackBufferRedrawn
        /// triggers a repaint of the box.
        /// </summary>
        private VirtualImageBuffer v_buffer = null;
        /// <summary>
        /// Tiled image of the current file. Decode replaces it for each file, and Open disposes it
        /// when swapping threads.
        /// </summary>
        private VirtualImage v_image = null;
        /// <summary>
        /// Image box zoom levels with 1, 2 and 4 percent put in front, so the box can zoom out
        /// further than its default list.
        /// </summary>
        private List<int> zoom_levels = null;
        /// <summary>
        /// Raised by Original Size or a user ActualSize zoom; the next timer tick consumes it by
        /// forcing zoom back to 100 percent.
        /// </summary>
        private bool reset_zoom_on_update = false;
        /// <summary>
        /// Single GML viewer window, reused until the user closes and disposes it.
        /// </summary>
        private GMLForm GML_form = null;
        /// <summary>
        /// Units of the geoposition readout. SetUnits changes it, and UpdateCursorPosition reads it
        /// on every mouse move.
        /// </summary>
        Units units;
        private LogForm log_form;

        /// <summary>
        /// Modal error box. Decode also calls this from the worker thread when predecoding fails.
        /// </summary>
        public static void ShowError(string message)
        {
            MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Formats a duration for the status bar. Values up to one second stay in whole
        /// milliseconds, larger ones become seconds: 1000 gives "1000 ms" and 1500 gives "1.50 s".
        /// </summary>
        private string Time(float milliseconds)
        {
            string result;
            if (milliseconds <= 1000.0f)
            {
                result = string.Format("{0:F0} ms", milliseconds);
            }
            else
            {
                result = string.Format("{0:F2} s", milliseconds / 1000.0);
            }
            return result;
        }

        private void LoadFileList(string filename)
        {
            // An empty name means the current directory; the full-path round trip lets a bare file
            // name resolve against the working directory.
            string folder = (filename.Length == 0) ? "." : Path.GetDirectoryName(Path.GetFullPath(filename));
            // A missing folder leaves the previous list and index untouched.
            if (!Directory.Exists(folder)) return;
            List<string> list = Directory.GetFiles(folder, "*.jp2").ToList();
            list.AddRange(Directory.GetFiles(folder, "*.j2k"));
            list.AddRange(Directory.GetFiles(folder, "*.jpx"));
            // Sorting merges the three extension lists, so previous/next walks the files
            // alphabetically rather than grouped by extension.
            list.Sort();
            jp2_files = list.ToArray();
            string short_name = Path.GetFileName(filename);
            // If no entry has the same file name, for example when the name is empty, the index
            // stays at the first file.
            jp2_file_index = 0;
            for (int i = 0; i < jp2_files.Length; i++)
            {
                if (Path.GetFileName(jp2_files[i]) == short_name)
                    jp2_file_index = i;
            }
        }

        /// <summary>
        /// One-line summary for the status bar. Size is the decoder's input length in mebibytes
        /// (3145728 bytes gives "3.00 MB"). Bit depth comes from the decoder's surface format, not
        /// from the individual components.
        /// </summary>
        private string ShortImageInfo
        {
            get
            {
                uint bits_per_pixel = Zenrerio.SDK.SurfaceTraits.GetBitsPerChannelFromSurface(j2k_info.decoderSurfaceFmt);
                return string.Format("{0:F2} MB, size: {1}x{2}, {3} components, bit depth {4}", decoder.InputSize / (1024.0 * 1024.0), j2k_info.width, j2k_info.height, j2k_info.componentCount, bits_per_pixel);
            }
        }

        /// <summary>
        /// Creates the decoder from the command-line arguments, then sets up the virtual image box,
        /// zoom levels and menu defaults. If the decoder cannot be created, the error goes to the
        /// log file and a message box, the application exits, and the remaining setup is skipped.
        /// </summary>
        public MainForm(string[] args)
        {
            form = this;
            InitializeComponent();
            toolStripStatusLabelGeoposition.Visible = false;
            try
            {
                decoder = new Decoder(args);
            }
            catch (DecoderException e)
            {
                string message;
                // The CUDA part of the message is added only when the exception carries a CUDA
                // error other than Success.
                if (e.CudaError == null || e.CudaError.Error == Zenrerio.SDK.CudaError.Success)
                    message = string.Format("{0}: {1}", e.Operation, e.Message);
                else
                    message = string.Format("{0}: {1} {2} CUDA error {3}: {4}", e.Operation, e.Message, Environment.NewLine, e.CudaError.Name, e.CudaError.Description);
                // Appends a timestamped entry to the log; if that write itself fails, both the
                // original message and the logging exception are shown.
                try
                {
                    var builder = new System.Text.StringBuilder();
                    builder.AppendLine(DateTime.Now.ToString());
                    builder.AppendLine(message);
                    File.AppendAllText(Program.log_filename, builder.ToString());
                }
                catch (Exception ex)
                {
                    ShowError(message);
                    ShowError(ex.ToString());
                }
                ShowError(message);
                Application.Exit();
                return;
            }
            // The buffer takes the box size at construction, before the form's saved size is
            // applied in MainForm_Load.
            v_buffer = new VirtualImageBuffer(imageBox.ClientSize);
            v_buffer.BackBufferRedrawn += v_buffer_BackBufferRedrawn;
            zoom_levels = imageBox.ZoomLevels.ToList<int>();
            // Inserting 4, then 2, then 1 at index 0 leaves them at the front in ascending order
            // 1, 2, 4.
            zoom_levels.Insert(0, 4);
            zoom_levels.Insert(0, 2);
            zoom_levels.Insert(0, 1);
            imageBox.ZoomLevels = new Cyotek.Windows.Forms.ZoomLevelCollection(zoom_levels);
            imageBox.VirtualMode = true;
            imageBox.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
            nearestNeighborToolStripMenuItem.Checked = true;
            units = Units.Meters;
            metreToolStripMenuItem.Checked = true;
            // Information, units and coordinate-system menus stay disabled until a file is opened
            // or SetStatus finds GML in it.
            informationToolStripMenuItem.Enabled = false;
            unitsForCoordinatesToolStripMenuItem.Enabled = false;
            showCoordinateSystemToolStripMenuItem.Enabled = false;

            toolStripStatusLabelMessage.Text = "Ready";
            jp2_files = new string[] { };
            jp2_file_index = 0;
        }

        /// <summary>
        /// Starts decoding of a file on a new worker thread. Callers set jp2_file_index (and reload
        /// jp2_files if needed) before calling, because the previous/next items are enabled from
        /// that index after the thread starts.
        /// </summary>
        private void Open(string filename)
        {
            // Decode holds this lock during Predecode, so entering here waits for any predecode
            // still in progress.
            lock (this)
            {
                if (decoder_thread != null)
                {
                    // Wait till the decoding thread is finished
                    // This should never happen, because we lock ourselves here until the decoding thread is finished.
                    if (decoder_thread.IsAlive) Thread.Sleep(50);
                    // If the decoding thread is still alive, abort it.
                    // This should never happen, as we just waited for the decoding thread to finish
                    if (decoder_thread.IsAlive)
                    {
                        // Join makes sure the aborted thread has ended before its v_image is
                        // disposed and a new thread is created.
                        decoder_thread.Abort();
                        decoder_thread.Join();
                        decoder_thread = null;
                    }
                    // Dispose the virtual image for the old image if present
                    if (v_image != null)
                    {
                        v_image.Dispose();
                        v_image = null;
                    }
                }
                // Reset running state, so after an error reading a file, we can still load other files
                decoder.ResetRunningState();

                // Start a new thread, to not block the GUI while decoding
                // Refer to decoder.Predecode() and various Decoder.Transform() methods for the actual job
                decoder_thread = new Thread(Decode);
                // The file name is passed as the thread argument; Decode returns at once if it is
                // not a string.
                decoder_thread.Start(filename);
            }
            // Previous is enabled only past the first entry, and Next only before the last; with
            // an empty list both end up disabled.
            toolStripMenuItemPrevious.Enabled = jp2_file_index > 0;
            toolStripMenuItemNext.Enabled = (jp2_file_index < jp2_files.Length - 1);
            informationToolStripMenuItem.Enabled = true;
        }

        /// <summary>
        /// Sets the window title and status text; a null argument leaves that part as it is. It
        /// also enables or disables the GML and geolocation menus according to whether the decoder
        /// holds GML text.
        /// </summary>
        private void SetStatus(string title, string text)
        {
            if (InvokeRequired)
            {
                // Called from the worker thread and the tile handler, so it re-posts itself to the
                // UI thread and returns.
                BeginInvoke(new Action<string, string>(SetStatus), new object[] { title, text });
                return;
            }
            if (title != null) this.Text = title;
            if (text != null) toolStripStatusLabelMessage.Text = text;
            bool gml_exists = (decoder != null && decoder.GML.Length > 0);
            showGMLInfoToolStripMenuItem.Enabled = gml_exists;
            exportGMLInfoToolStripMenuItem.Enabled = gml_exists;
            toolStripStatusLabelGeoposition.Visible = gml_exists;
            unitsForCoordinatesToolStripMenuItem.Enabled = gml_exists;
            showCoordinateSystemToolStripMenuItem.Enabled = gml_exists;
            // Runs on every status update, including after each region decode, and each time
            // selects units from the geo file: metres when it reports "metre", sexagesimal degrees
            // otherwise.
            if (decoder.Geo != null && decoder.Geo.Filename != null)
            {
                if (decoder.Geo.GetUnits() == "metre")
                    SetUnits(Units.Meters);
                else
                    SetUnits(Units.SexagesimalDegrees);
            }
        }

        /// <summary>
        /// Changes the form cursor on the UI thread. Decode and the tile handler call it from
        /// background work.
        /// </summary>
        private void SetCursor(Cursor cursor)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<Cursor>(SetCursor), new object[] { cursor });
                return;
            }
            this.Cursor = cursor;
        }

        /// <summary>
        /// Keeps the image box on NearestNeighbor so zooming stays fast, and stores the chosen mode
        /// for the back-buffer redraws. When an image is loaded, the buffer is redrawn at once in
        /// the new mode.
        /// </summary>
        private void SetInterpolationMode(System.Drawing.Drawing2D.InterpolationMode mode)
        {
            imageBox.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor; // for faster zooming
            interpolation = mode;
            nearestNeighborToolStripMenuItem.Checked = (mode == System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor);
            bilinearToolStripMenuItem.Checked = (mode == System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear);
            bicubicToolStripMenuItem.Checked = (mode == System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic);
            if (v_image != null)
                v_buffer.RedrawBuffer(v_image, interpolation);
        }

        /// <summary>
        /// Updates state and menu checks only; the geoposition label shows the new units on the
        /// next cursor update.
        /// </summary>
        private void SetUnits(Units u)
        {
            units = u;
            metreToolStripMenuItem.Checked = (u == Units.Meters);
            sexagesimalDegreesToolStripMenuItem.Checked = (u == Units.SexagesimalDegrees);
            decimalDegreesToolStripMenuItem.Checked = (u == Units.DecimalDegrees);
        }
        /// <summary>
        /// Marks the back buffer as out of date. Decode calls it from the worker thread right after
        /// creating a new VirtualImage.
        /// </summary>
        private void InvalidateVirtualBuffer()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(InvalidateVirtualBuffer));
                return;
            }
            v_buffer.Invalidate();
        }

        private void UpdateCursorPosition(Point location)
        {
            // Outside the image both readouts are cleared and the message is centred; over the
            // image the message is left aligned beside the coordinate labels.
            if (imageBox.IsPointInImage(location))
            {
                // Converts the control point to image pixel coordinates, which are full-resolution
                // coordinates because the box's virtual size is the full image size.
                Point point = imageBox.PointToImage(location);
                toolStripStatusLabelCoordinates.Text = string.Format("X:{0}, Y:{1}", point.X, point.Y);
                // Geographic readout exists only when the decoder opened a geo file; otherwise the
                // label is emptied.
                if (decoder.Geo != null && decoder.Geo.Filename != null)
                {
                    string pos = string.Empty;
                    switch (units)
                    {
                        case Units.Meters:
                            pos = decoder.Geo.GetPositionInMeters(point.X, point.Y);
                            break;
                        case Units.SexagesimalDegrees:
                            pos = decoder.Geo.GetPositionInSexagesimalDegrees(point.X, point.Y);
                            break;
                        case Units.DecimalDegrees:
                            pos = decoder.Geo.GetPositionInDecimalDegrees(point.X, point.Y);
                            break;
                    }
                    toolStripStatusLabelGeoposition.Text = pos;
                }
                else
                    toolStripStatusLabelGeoposition.Text = string.Empty;
                toolStripStatusLabelMessage.TextAlign = ContentAlignment.MiddleLeft;
            }
            else
            {
                toolStripStatusLabelCoordinates.Text = string.Empty;
                toolStripStatusLabelGeoposition.Text = string.Empty;
                toolStripStatusLabelMessage.TextAlign = ContentAlignment.MiddleCenter;
            }
        }

        /// <summary>
        /// Shows the box zoom percentage and the resolution level the VirtualImage last used; with
        /// no image the level text is just "Res ".
        /// </summary>
        private void UpdateZoomLabel()
        {
            toolStripStatusLabelZoom.Text = string.Format("{0}%", imageBox.Zoom);
            toolStripStatusLabelLevel.Text = "Res " + v_image?.LastResolution;
        }

        /// <summary>
        /// Worker-thread body started by Open. It predecodes the file, updates the title and
        /// status, sets the box's virtual size, picks a starting resolution and creates the new
        /// VirtualImage with its tile handlers, then zooms to fit. UI work is queued through the
        /// BeginInvoke wrappers, so it runs in call order on the UI thread.
        /// </summary>
        private void Decode(object obj)
        {
            string filename = obj as string;
            if (filename == null)
                return;
            try
            {
                SetCursor(Cursors.WaitCursor);
                Thread.Sleep(1); // otherwise SetCursor(Cursors.WaitCursor) won't work properly
                float milliseconds;
                lock (this)
                {
                    // Fills j2k_info with the image header data used by everything below.
                    milliseconds = decoder.Predecode(filename, out j2k_info);
                }
                if (decoder.Geo != null) decoder.Geo.Close();
                SetStatus(string.Format("J2KViewer.NET - {0}", Path.GetFileName(filename)), string.Format("Image loaded and predecoded in {0}: ", Time(milliseconds)) + ShortImageInfo);
                // Virtual size is the full-resolution size, so box coordinates stay in
                // full-resolution pixels whatever level is decoded.
                ImageBox_EnableVirtualMode(j2k_info.width, j2k_info.height);

                if (v_image != null) v_image.Dispose();
                // Uses the form's outer bounds as the target size.
                Rectangle bounds = Bounds;
                uint width = j2k_info.width, height = j2k_info.height;
                uint resl = j2k_info.resolutionLevels;
                if (!j2k_info.paletteUsed)
                {
                    // Halves the size while both dimensions exceed the window. Example: 8000x6000
                    // with 5 levels and an 800x600 window goes 4000x3000 (4), 2000x1500 (3),
                    // 1000x750 (2), 500x375 (1) and stops at level 1. Because 500 is smaller than
                    // 800, level 2 (1000x750) is used. Palette images skip this and start at full
                    // resolution.
                    while (width > bounds.Width && height > bounds.Height)
                    {
                        width /= 2;
                        height /= 2;
                        resl--;
                        if (resl <= 1)
                            break; // minimum resolution of 1 is usually OK for scaling down the image to the size of bounds
                    }
                    if (resl < j2k_info.resolutionLevels)
                        if (width < bounds.Width || height < bounds.Height)
                            resl++; // increase resolution to cover the current size of bounds - see WaveletBilinear up/down sampling in CCompressionManager.cpp in the Fast-J2K SDK sources
                }
                // Full size, tile size, total levels and the chosen starting level define the
                // tiling; tiles are 24-bit RGB.
                v_image = new VirtualImage(j2k_info.width, j2k_info.height, j2k_info.tileWidth, j2k_info.tileHeight, j2k_info.resolutionLevels, resl, System.Drawing.Imaging.PixelFormat.Format24bppRgb, 0L);
                // Handlers are attached before the buffer is invalidated and the box zoomed to
                // fit, since those steps can lead to tile requests.
                v_image.RequestedTilesReceived += v_image_RequestedTilesReceived;
                v_image.TilesRequested += v_image_TilesRequested;
                InvalidateVirtualBuffer();
                ImageBox_ZoomToFit();
                // Recorded only once every step above has succeeded; the Information dialog relies
                // on this.
                loaded_filename = filename;
            }
            catch (DecoderException e)
            {
                string msg = string.Format("{0}: {1}", e.Operation, e.Message);
                ShowError(msg);
                SetStatus(null, "Decoding aborted due to error: " + msg);
                // Clears decoder state so the next Open can start cleanly after the failure.
                decoder.ResetAfterError();
            }
            finally
            {
                if (Cursor == Cursors.WaitCursor) SetCursor(Cursors.Default);
            }
            // Reported whether or not decoding succeeded, because a geolocation problem does not
            // stop the image from loading.
            if (decoder.GeoException != null)
                ShowError(string.Format("{0}: {1}. Please, solve the following issue in order to enable the geolocation ability.", decoder.GeoException.Operation, decoder.GeoException.Message));
        }

        /// <summary>
        /// Sets the box's scrollable virtual size on the UI thread; it is queued from Decode.
        /// </summary>
        private void ImageBox_EnableVirtualMode(uint width, uint height)
        {
            if (InvokeRequired)
            {
                this.BeginInvoke(new Action<uint, uint>(ImageBox_EnableVirtualMode), new object[] { width, height });
                return;
            }
            imageBox.VirtualMode = true;
            imageBox.VirtualSize = new Size((int)width, (int)height);
        }

        private void ImageBox_ZoomToFit()
        {
            if (InvokeRequired)
            {
                this.BeginInvoke(new Action(ImageBox_ZoomToFit));
                return;
            }
            // ZoomToFit changes the viewport, so the buffer is refilled for the new view at once.
            // A null Graphics means only the buffer is drawn, not the screen.
            imageBox.ZoomToFit();
            // Draw contents from the buffered virtual image to fit the new size of the image box control
            v_buffer.Draw(v_image, null, imageBox.ClientSize, imageBox.GetImageViewPort(), imageBox.GetSourceImageRegion(), (float)imageBox.ZoomFactor, interpolation);
        }

        private void MainForm_DragEnter(object sender, DragEventArgs e)
        {
            // Only file drops are accepted; other data leaves the effect at None, which refuses
            // the drop.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                e.Effect = DragDropEffects.Copy;
        }

        private void MainForm_DragDrop(object sender, DragEventArgs e)
        {
            // Opens the first dropped file with a JPEG 2000 extension and ignores the rest. The
            // navigation list is not reloaded, so previous/next still walk the earlier folder.
            foreach (string filename in (string[])e.Data.GetData(DataFormats.FileDrop))
            {
                string ext = Path.GetExtension(filename).ToLower();
                if (ext == ".jp2" || ext == ".j2k" || ext == ".jpx" || ext == ".jpc")
                {
                    Open(filename);
                    return;
                }
            }
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            // A saved width of 0 means no user settings exist yet, so Upgrade tries to bring
            // settings over from an earlier install first.
            Settings settings = Settings.Default;
            // When user settings (.config files) are missing (and were never written), the application folder contains only default settings file without any client data
            if (settings.MainFormSize.Width == 0)
                settings.Upgrade(); // try to find settings from older version of the software
            // Without a usable saved size the window starts at 800x600 in the default place;
            // otherwise the saved state, location, size and interpolation are restored.
            if ((settings.MainFormSize.Width == 0) || (settings.MainFormSize.Height == 0))
            {
                WindowState = FormWindowState.Normal;
                StartPosition = FormStartPosition.WindowsDefaultLocation;
                this.Size = new Size(800, 600);
                SetInterpolationMode(System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor);
            }
            else
            {
                // A window saved as minimized reopens in normal state.
                WindowState = (settings.MainFormState == FormWindowState.Minimized) ? FormWindowState.Normal : settings.MainFormState;
                Location = settings.MainFormLocation;
                Size = settings.MainFormSize;
                SetInterpolationMode(settings.Interpolation);
            }
            // A null start file lists the current directory and opens nothing.
            LoadFileList(first_filename ?? "");
            if (first_filename != null)
                Open(first_filename);
            AllowDrop = true;
            if (log_form != null && !log_form.IsDisposed)
            {
                // Places the log window to the right of the main window only when it still fits
                // within the width of the screen under the mouse.
                if (Left + Width < Screen.FromPoint(Control.MousePosition).Bounds.Width)
                    log_form.Left = Left + Width;
            }
        }

        /// <summary>
        /// Saves window state, geometry and interpolation. When the window is maximized or
        /// minimized, RestoreBounds is stored so the normal-size geometry comes back next time.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            Settings settings = Settings.Default;
            bool normal_state = (this.WindowState == FormWindowState.Normal);
            settings.MainFormState = this.WindowState;
            settings.MainFormLocation = normal_state ? this.Location : this.RestoreBounds.Location;
            settings.MainFormSize = normal_state ? this.Size : this.RestoreBounds.Size;
            settings.Interpolation = interpolation;
            Settings.Default.Save();
            if (decoder_thread != null && decoder_thread.IsAlive)
            {
                decoder_thread.Abort();
                decoder_thread = null;
            }
        }

        /// <summary>
        /// Closes the log window, stops a running decode, and then disposes the image and the
        /// decoder.
        /// </summary>
        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (log_form != null && !log_form.IsDisposed)
                log_form.Close();
            if (decoder_thread != null && decoder_thread.IsAlive)
                decoder_thread.Abort();
            if (v_image != null)
                v_image.Dispose();
            if (decoder != null)
                decoder.Dispose();
        }

        // Refreshes image after each pressing of '-' or '+' keys and after each zoom event
        private void refreshImageTimer_Tick(object sender, EventArgs e)
        {
            refreshImageTimer.Stop();
            if (reset_zoom_on_update)
            {
                // Forcing 100 percent here, after the zoom action itself, keeps the box at actual
                // size once the new view has been decoded.
                imageBox.Zoom = 100; // AFTER output image size has been changed on decoding
                reset_zoom_on_update = false;
            }
            imageBox.Invalidate();
            // Mouse position is read directly because no mouse event comes with a keyboard or menu
            // zoom.
            UpdateCursorPosition(imageBox.PointToClient(Control.MousePosition));
        }

        private void imageBox_MouseMove(object sender, MouseEventArgs e)
        {
            UpdateCursorPosition(e.Location);
        }

        private void imageBox_ZoomChanged(object sender, EventArgs e)
        {
            UpdateZoomLabel();
        }

        private void imageBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Oemplus || e.KeyCode == Keys.Add)
            {
                imageBox.ZoomIn();
                refreshImageTimer.Stop();
                refreshImageTimer.Start();
            }
            if (e.KeyCode == Keys.OemMinus || e.KeyCode == Keys.Subtract)
            {
                imageBox.ZoomOut();
                refreshImageTimer.Stop();
                refreshImageTimer.Start();
            }
            if (e.KeyCode == Keys.I)
                informationToolStripMenuItem_Click(this, null);
            if (e.KeyCode == Keys.Escape)
                Close();
        }

        private void imageBox_Zoomed(object sender, Cyotek.Windows.Forms.ImageBoxZoomEventArgs e)
        {
            // Only zooms started by the user trigger a refresh; programmatic changes such as
            // ZoomToFit are ignored here.
            if ((e.Source & Cyotek.Windows.Forms.ImageBoxActionSources.User) == Cyotek.Windows.Forms.ImageBoxActionSources.User)
            {
                if ((e.Actions & Cyotek.Windows.Forms.ImageBoxZoomActions.ActualSize) == Cyotek.Windows.Forms.ImageBoxZoomActions.ActualSize)
                    reset_zoom_on_update = true; // reset zoom after decoding of new-size image
                refreshImageTimer.Stop();
                refreshImageTimer.Start();
            }
        }

        private void imageBox_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // Copying is enabled only when a geo file is open; otherwise the geoposition label
                // holds nothing useful.
                copyGeolocationCoordinatesToolStripMenuItem.Enabled = (decoder.Geo != null) && (decoder.Geo.Filename != null);
                contextMenuStrip1.Show(imageBox.PointToScreen(e.Location));
            }
        }

        private void imageBox_VirtualDraw(object sender, PaintEventArgs e)
        {
            // All painting goes through the buffer, which draws the current viewport and source
            // region at the box's zoom factor.
            v_buffer.Draw(v_image, e.Graphics, imageBox.ClientSize, imageBox.GetImageViewPort(), imageBox.GetSourceImageRegion(), (float)imageBox.ZoomFactor, interpolation);
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The folder list is rebuilt from the chosen file before opening, so previous/next
            // follow that folder.
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                LoadFileList(openFileDialog1.FileName);
                Open(openFileDialog1.FileName);
            }
        }

        private void originalSizeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Set together with the zoom change so the timer tick applies 100 percent again.
            reset_zoom_on_update = true;
            imageBox.Zoom = 100;
            refreshImageTimer.Stop();
            refreshImageTimer.Start();
        }

        private void nearestNeighborToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetInterpolationMode(System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor);
        }

        private void bilinearToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetInterpolationMode(System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear);
        }

        private void bicubicToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetInterpolationMode(System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic);
        }

        /// <summary>
        /// Moves to the next file in the folder list. Nothing happens before the first Open, or
        /// when the current file is the last one.
        /// </summary>
        private void toolStripMenuItemNext_Click(object sender, EventArgs e)
        {
            if (decoder_thread != null)
            {
                // Wait till the decoding thread is finished. WaitCursor alone is not enough, because decoder_thread.Alive stays true until decoding is finished.
                while (decoder_thread.IsAlive)
                {
                    // Polls on the UI thread, so the window does not respond until the running
                    // decode ends.
                    Thread.Sleep(10);
                }
                if ((jp2_files.Length > 0) && (jp2_file_index + 1 < jp2_files.Length))
                {
                    jp2_file_index++;
                    Open(jp2_files[jp2_file_index]);
                }
            }
        }

        private void toolStripMenuItemPrevious_Click(object sender, EventArgs e)
        {
            if (decoder_thread != null)
            {
                // Wait till the decoding thread is finished. WaitCursor alone is not enough, because decoder_thread.Alive stays true until decoding is finished.
                while (decoder_thread.IsAlive)
                {
                    Thread.Sleep(10);
                }
                if ((jp2_files.Length > 0) && (jp2_file_index - 1 >= 0))
                {
                    jp2_file_index--;
                    Open(jp2_files[jp2_file_index]);
                }
            }
        }

        /// <summary>
        /// Shows a dialog with header data from j2k_info and the last decode report. It waits for
        /// any running decode first and returns if no file has loaded successfully yet. Marked
        /// unsafe because the component entries are read through info.components.
        /// </summary>
        private unsafe void informationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (decoder_thread != null)
            {
                // Wait till the decoding thread is finished. WaitCursor alone is not enough, because decoder_thread.Alive stays true until decoding is finished.
                while (decoder_thread.IsAlive)
                {
                    Thread.Sleep(10);
                }
                // No file has loaded yet: the first one failed to decode.
                if (loaded_filename == null)
                    return;
                Zenrerio.SDK.fastJ2kImageInfo_t info = j2k_info;
                Zenrerio.SDK.fastDecoderJ2kReport_t r = report;
                ImagePropertiesForm form = new ImagePropertiesForm();
                var lst = form.List;
                lst.Items.Clear();
                lst.Items.Add(new ListViewItem(new string[] { "File name", Path.GetFileName(loaded_filename) }));
                lst.Items.Add(new ListViewItem(new string[] { "Folder", Path.GetDirectoryName(Path.GetFullPath(loaded_filename)) }));
                lst.Items.Add(new ListViewItem(new string[] { "Size", String.Format("{0} x {1}", info.width, info.height) }));
                lst.Items.Add(new ListViewItem(new string[] { "Components", info.componentCount.ToString() }));
                int max_bit_depth = 0;
                bool multi_bit_depth = false;
                // Tracks the largest depth and whether any two neighbouring components differ. For
                // depths 8, 8, 16 it shows 16 and adds a per-component depth row for each
                // component.
                for (int n = 0; n < info.componentCount; n++)
                {
                    max_bit_depth = Math.Max(max_bit_depth, info.components[n].bitDepth);
                    if (n > 0)
                        if (info.components[n].bitDepth != info.components[n - 1].bitDepth)
                            multi_bit_depth = true;
                }
                lst.Items.Add(new ListViewItem(new string[] { "Bit depth", max_bit_depth.ToString() }));
                // Sizes are shown in mebibytes and exact bytes, for example 1048576 bytes gives
                // "1.00 MB (1,048,576 bytes)".
                lst.Items.Add(new ListViewItem(new string[] { "Disk size", String.Format("{0:F2} MB ({1:N0} bytes)", info.streamSize / (1024.0 * 1024.0), info.streamSize) }));
                lst.Items.Add(new ListViewItem(new string[] { "Decoded size", String.Format("{0:F2} MB ({1:N0} bytes)", r.outStreamSize / (1024.0 * 1024.0), r.outStreamSize) }));
                lst.Items.Add(new ListViewItem(new string[] { "JPEG2000 capability", EnumToStringJ2kDecoder.Convert(info.capabilities) }));
                lst.Items.Add(new ListViewItem(new string[] { "Wavelet type", EnumToStringJ2kDecoder.Convert(r.dwtType) }));
                lst.Items.Add(new ListViewItem(new string[] { "MCT type", EnumToStringJ2kDecoder.Convert(r.mctType) }));
                lst.Items.Add(new ListViewItem(new string[] { "Progression order", EnumToStringJ2kDecoder.Convert(r.progressionType) }));
                lst.Items.Add(new ListViewItem(new string[] { "Resolution levels", r.resolutionLevels.ToString() }));
                lst.Items.Add(new ListViewItem(new string[] { "Codeblock size", String.Format("{0} x {1}", r.cbX, r.cbY) }));
                lst.Items.Add(new ListViewItem(new string[] { "Tile size", String.Format("{0} x {1}", info.tileWidth, info.tileHeight) }));
                lst.Items.Add(new ListViewItem(new string[] { "Tile count", String.Format("{0} ({1} x {2})", r.tileCount, r.tilesX, r.tilesY) }));
                // Per-component subsampling rows are added only when the header reports
                // subsampling.
                if (info.subsamplingUsed)
                {
                    for (int n = 0; n < info.componentCount; n++)
                        lst.Items.Add(new ListViewItem(new string[] { "Comp " + n + " subsampling", String.Format("{0} x {1}", info.components[n].subsamplingX, info.components[n].subsamplingY) }));
                }
                if (multi_bit_depth)
                {
                    for (int n = 0; n < info.componentCount; n++)
                        lst.Items.Add(new ListViewItem(new string[] { "Comp " + n + " bit depth", info.components[n].bitDepth.ToString() }));
                }

                form.StartPosition = FormStartPosition.CenterScreen;
                form.ShowDialog();
            }
        }

        private void zoomInToolStripMenuItem_Click(object sender, EventArgs e)
        {
            imageBox.ZoomIn();
            refreshImageTimer.Stop();
            refreshImageTimer.Start();
        }

        private void zoomOutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            imageBox.ZoomOut();
            refreshImageTimer.Stop();
            refreshImageTimer.Start();
        }

        /// <summary>
        /// Copies the label exactly as displayed, so the text is in the units currently selected.
        /// </summary>
        private void copyGeolocationCoordinatesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Clipboard.SetText(toolStripStatusLabelGeoposition.Text);
        }

        private void contextMenuStrip1_VisibleChanged(object sender, EventArgs e)
        {
            // Disables wheel zoom while the context menu is open, so scrolling over the menu does
            // not zoom the image.
            imageBox.AllowZoom = !(contextMenuStrip1.Visible);
        }

        /// <summary>
        /// Opens or reuses the GML window with the decoder's GML text.
        /// </summary>
        private void showGMLInfoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string gml = decoder.GML;
            if (gml.Length > 0)
            {
                int crlf = gml.IndexOf(Environment.NewLine);
                int lf = gml.IndexOf('\n');
                // When the platform newline is two characters, the text has no such pairs and does
                // have bare line feeds, they are expanded so the viewer shows separate lines.
                if ((Environment.NewLine.Length > 1) && (crlf < 0) && (lf >= 0))
                    gml = gml.Replace("\n", Environment.NewLine);
                if (GML_form == null || GML_form.IsDisposed)
                    GML_form = new GMLForm();
                GML_form.Content = gml;
                GML_form.Show();
                GML_form.BringToFront();
            }
        }

        private void exportGMLInfoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string gml = decoder.GML;
            if (gml.Length > 0)
            {
                if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    // Writes the GML exactly as the decoder returned it, without the newline
                    // conversion used for display.
                    File.WriteAllText(saveFileDialog1.FileName, gml);
                }
            }
        }

        /// <summary>
        /// Opens the product web page through explorer.exe; a failure to start it is reported in a
        /// message box.
        /// </summary>
        private void toolStripMenuItemHelp_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process proc = new System.Diagnostics.Process();
            try
            {
                proc.StartInfo.UseShellExecute = true;
                proc.StartInfo.FileName = "explorer.exe";
                proc.StartInfo.Arguments = "https://www.examplesoft.example/products/j2k-viewer.htm";
                proc.Start();
            }
            catch (Exception ex)
            {
                MessageBox.Show("ERROR: " + ex.Message);
            }
        }

        private void metreToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetUnits(Units.Meters);
        }

        private void sexagesimalDegreesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetUnits(Units.SexagesimalDegrees);
        }

        private void decimalDegreesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetUnits(Units.DecimalDegrees);
        }

        private void showCoordinateSystemToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Shows the coordinate system text from the geo file, or the stored geolocation error
            // when no geo file is open.
            if (decoder.Geo != null && decoder.Geo.Filename != null)
                MessageBox.Show(decoder.Geo.GetWKT());
            else if (decoder.GeoException != null)
                MessageBox.Show(string.Format("{0}: {1}", decoder.GeoException.Operation, decoder.GeoException.Message), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Decodes the bounding region of the requested tiles in one call, then cuts it into one
        /// bitmap per tile. All tiles are decoded at the first tile's resolution; the bounds
        /// MinX..MaxX and MinY..MaxY are in full-resolution pixels.
        /// </summary>
        private void v_image_TilesRequested(object sender, TilesRequestedEventArgs e)
        {
            // AppStarting stays until RequestedTilesReceived restores the default cursor.
            SetCursor(Cursors.AppStarting);
            int resolution = e.Tiles.First().Resolution;
            float milliseconds;
            Bitmap bitmap;
            milliseconds = decoder.Transform((uint)resolution, e.MinX, e.MinY, e.MaxX - e.MinX, e.MaxY - e.MinY, out bitmap, out report);
            // The status says "part" unless the whole image was decoded at full resolution.
            if (resolution < j2k_info.resolutionLevels || e.MaxX - e.MinX < j2k_info.width || e.MaxY - e.MinY < j2k_info.height)
                SetStatus(null, string.Format("Image part decoded in {0}: ", Time(milliseconds)) + ShortImageInfo);
            else
                SetStatus(null, string.Format("Image decoded in {0}: ", Time(milliseconds)) + ShortImageInfo);

            // Size of the image at the decoded level: one halving per level below the top, never
            // below 1. Example: 8000x6000 with 5 levels decoded at level 2 gives 1000x750, so
            // zoomX = zoomY = 8.
            int W = v_image.Size.Width, H = v_image.Size.Height;
            int rl;
            for (rl = v_image.ResolutionLevels; rl > resolution; rl--)
            {
                W /= 2;
                if (W < 1) W = 1;
                H /= 2;
                if (H < 1) H = 1;
            }
            float zoomX = (float)v_image.Size.Width / W;
            float zoomY = (float)v_image.Size.Height / H;
            foreach (RequestedTileResolution tile in e.Tiles)
            {
                // Maps tile bounds into the decoded bitmap. With zoom 8, MinX 2048 and a tile at
                // X0 4096 that is 1024 wide, x = floor(2048 / 8) = 256 and width = round(1024 / 8)
                // = 128.
                int x = (int)Math.Floor((tile.X0 - (int)e.MinX) / zoomX);
                int y = (int)Math.Floor((tile.Y0 - (int)e.MinY) / zoomY);
                int width  = (int)Math.Round(tile.Width / zoomX);
                int height = (int)Math.Round(tile.Height / zoomY);
                try
                {
                    // Each tile receives its own bitmap in the image's pixel format, copied pixel
                    // for pixel from the region bitmap without smoothing.
                    Bitmap new_bitmap = new Bitmap(width, height, v_image.Format);
                    using (Graphics g = Graphics.FromImage(new_bitmap))
                    {
                        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
                        g.DrawImage(bitmap, new Rectangle(0, 0, width, height), new Rectangle(x, y, width, height), GraphicsUnit.Pixel);
                    }
                    tile.Tile.SetImage(new_bitmap);
                }
                catch (ArgumentException)
                {
                    // A zero or negative width or height makes Bitmap throw ArgumentException; the
                    // sizes and decode window are shown and the remaining tiles are not filled.
                    MessageBox.Show(String.Format("w {0} h {1}", width, height));
                    MessageBox.Show(String.Format("decode resolution {0} window {1}, {2}, {3}, {4}", e.Tiles.First().Resolution, e.MinX, e.MinY, e.MaxX - e.MinX, e.MaxY - e.MinY));
                    return;
                }
            }
        }

        /// <summary>
        /// Fires after the requested tiles have arrived; redraws the back buffer with the chosen
        /// interpolation and clears the busy cursor set in TilesRequested.
        /// </summary>
        private void v_image_RequestedTilesReceived(object sender, EventArgs e)
        {
            v_buffer.RedrawBuffer(v_image, interpolation);
            SetCursor(Cursors.Default);
        }

        /// <summary>
        /// Invalidating the box after a buffer redraw makes VirtualDraw paint the new contents.
        /// </summary>
        private void v_buffer_BackBufferRedrawn(object sender, EventArgs e)
        {
            imageBox.Invalidate();
        }
    }
}
