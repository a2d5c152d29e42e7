using System.Drawing;
using System.IO;
using J2kViewer.NET.Properties;

namespace J2kViewer.NET
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.imageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.informationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showGMLInfoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportGMLInfoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showCoordinateSystemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.interpolationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.nearestNeighborToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.bilinearToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.bicubicToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.unitsForCoordinatesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.metreToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sexagesimalDegreesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.decimalDegreesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.originalSizeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.zoomInToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.zoomOutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemPrevious = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemNext = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabelMessage = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabelGeoposition = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabelCoordinates = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabelZoom = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabelLevel = new System.Windows.Forms.ToolStripStatusLabel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.imageBox = new ImageBoxWithConstrainedZoom();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.refreshImageTimer = new System.Windows.Forms.Timer(this.components);
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.copyGeolocationCoordinatesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.menuStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.imageToolStripMenuItem,
            this.viewToolStripMenuItem,
            this.toolStripMenuItemPrevious,
            this.toolStripMenuItemNext,
            this.toolStripMenuItemHelp});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.ShowItemToolTips = true;
            this.menuStrip1.Size = new System.Drawing.Size(784, 24);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openToolStripMenuItem,
            this.toolStripSeparator1,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // openToolStripMenuItem
            // 
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            this.openToolStripMenuItem.Size = new System.Drawing.Size(112, 22);
            this.openToolStripMenuItem.Text = "Open...";
            this.openToolStripMenuItem.Click += new System.EventHandler(this.openToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(109, 6);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(112, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // imageToolStripMenuItem
            // 
            this.imageToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.informationToolStripMenuItem,
            this.showGMLInfoToolStripMenuItem,
            this.exportGMLInfoToolStripMenuItem,
            this.showCoordinateSystemToolStripMenuItem});
            this.imageToolStripMenuItem.Name = "imageToolStripMenuItem";
            this.imageToolStripMenuItem.Size = new System.Drawing.Size(52, 20);
            this.imageToolStripMenuItem.Text = "Image";
            // 
            // informationToolStripMenuItem
            // 
            this.informationToolStripMenuItem.Name = "informationToolStripMenuItem";
            this.informationToolStripMenuItem.Size = new System.Drawing.Size(205, 22);
            this.informationToolStripMenuItem.Text = "Information";
            this.informationToolStripMenuItem.Click += new System.EventHandler(this.informationToolStripMenuItem_Click);
            // 
            // showGMLInfoToolStripMenuItem
            // 
            this.showGMLInfoToolStripMenuItem.Enabled = false;
            this.showGMLInfoToolStripMenuItem.Name = "showGMLInfoToolStripMenuItem";
            this.showGMLInfoToolStripMenuItem.Size = new System.Drawing.Size(205, 22);
            this.showGMLInfoToolStripMenuItem.Text = "Show GML info";
            this.showGMLInfoToolStripMenuItem.Click += new System.EventHandler(this.showGMLInfoToolStripMenuItem_Click);
            // 
            // exportGMLInfoToolStripMenuItem
            // 
            this.exportGMLInfoToolStripMenuItem.Enabled = false;
            this.exportGMLInfoToolStripMenuItem.Name = "exportGMLInfoToolStripMenuItem";
            this.exportGMLInfoToolStripMenuItem.Size = new System.Drawing.Size(205, 22);
            this.exportGMLInfoToolStripMenuItem.Text = "Export GML info...";
            this.exportGMLInfoToolStripMenuItem.Click += new System.EventHandler(this.exportGMLInfoToolStripMenuItem_Click);
            // 
            // showCoordinateSystemToolStripMenuItem
            // 
            this.showCoordinateSystemToolStripMenuItem.Name = "showCoordinateSystemToolStripMenuItem";
            this.showCoordinateSystemToolStripMenuItem.Size = new System.Drawing.Size(205, 22);
            this.showCoordinateSystemToolStripMenuItem.Text = "Show Coordinate system";
            this.showCoordinateSystemToolStripMenuItem.Click += new System.EventHandler(this.showCoordinateSystemToolStripMenuItem_Click);
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.interpolationToolStripMenuItem,
            this.unitsForCoordinatesToolStripMenuItem,
            this.originalSizeToolStripMenuItem,
            this.zoomInToolStripMenuItem,
            this.zoomOutToolStripMenuItem});
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.viewToolStripMenuItem.Text = "View";
            // 
            // interpolationToolStripMenuItem
            // 
            this.interpolationToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.nearestNeighborToolStripMenuItem,
            this.bilinearToolStripMenuItem,
            this.bicubicToolStripMenuItem});
            this.interpolationToolStripMenuItem.Name = "interpolationToolStripMenuItem";
            this.interpolationToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.interpolationToolStripMenuItem.Text = "Interpolation";
            // 
            // nearestNeighborToolStripMenuItem
            // 
            this.nearestNeighborToolStripMenuItem.Name = "nearestNeighborToolStripMenuItem";
            this.nearestNeighborToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.nearestNeighborToolStripMenuItem.Text = "Nearest Neighbor";
            this.nearestNeighborToolStripMenuItem.Click += new System.EventHandler(this.nearestNeighborToolStripMenuItem_Click);
            // 
            // bilinearToolStripMenuItem
            // 
            this.bilinearToolStripMenuItem.Name = "bilinearToolStripMenuItem";
            this.bilinearToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.bilinearToolStripMenuItem.Text = "Bilinear";
            this.bilinearToolStripMenuItem.Click += new System.EventHandler(this.bilinearToolStripMenuItem_Click);
            // 
            // bicubicToolStripMenuItem
            // 
            this.bicubicToolStripMenuItem.Name = "bicubicToolStripMenuItem";
            this.bicubicToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.bicubicToolStripMenuItem.Text = "Bicubic";
            this.bicubicToolStripMenuItem.Click += new System.EventHandler(this.bicubicToolStripMenuItem_Click);
            // 
            // unitsForCoordinatesToolStripMenuItem
            // 
            this.unitsForCoordinatesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.metreToolStripMenuItem,
            this.sexagesimalDegreesToolStripMenuItem,
            this.decimalDegreesToolStripMenuItem});
            this.unitsForCoordinatesToolStripMenuItem.Name = "unitsForCoordinatesToolStripMenuItem";
            this.unitsForCoordinatesToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.unitsForCoordinatesToolStripMenuItem.Text = "Units for coordinates";
            // 
            // metreToolStripMenuItem
            // 
            this.metreToolStripMenuItem.Name = "metreToolStripMenuItem";
            this.metreToolStripMenuItem.Size = new System.Drawing.Size(183, 22);
            this.metreToolStripMenuItem.Text = "Metres";
            this.metreToolStripMenuItem.Click += new System.EventHandler(this.metreToolStripMenuItem_Click);
            // 
            // sexagesimalDegreesToolStripMenuItem
            // 
            this.sexagesimalDegreesToolStripMenuItem.Name = "sexagesimalDegreesToolStripMenuItem";
            this.sexagesimalDegreesToolStripMenuItem.Size = new System.Drawing.Size(183, 22);
            this.sexagesimalDegreesToolStripMenuItem.Text = "Sexagesimal degrees";
            this.sexagesimalDegreesToolStripMenuItem.Click += new System.EventHandler(this.sexagesimalDegreesToolStripMenuItem_Click);
            // 
            // decimalDegreesToolStripMenuItem
            // 
            this.decimalDegreesToolStripMenuItem.Name = "decimalDegreesToolStripMenuItem";
            this.decimalDegreesToolStripMenuItem.Size = new System.Drawing.Size(183, 22);
            this.decimalDegreesToolStripMenuItem.Text = "Decimal degrees";
            this.decimalDegreesToolStripMenuItem.Click += new System.EventHandler(this.decimalDegreesToolStripMenuItem_Click);
            // 
            // originalSizeToolStripMenuItem
            // 
            this.originalSizeToolStripMenuItem.Name = "originalSizeToolStripMenuItem";
            this.originalSizeToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.originalSizeToolStripMenuItem.Text = "Original Size";
            this.originalSizeToolStripMenuItem.Click += new System.EventHandler(this.originalSizeToolStripMenuItem_Click);
            // 
            // zoomInToolStripMenuItem
            // 
            this.zoomInToolStripMenuItem.Name = "zoomInToolStripMenuItem";
            this.zoomInToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.zoomInToolStripMenuItem.Text = "Zoom In            +";
            this.zoomInToolStripMenuItem.Click += new System.EventHandler(this.zoomInToolStripMenuItem_Click);
            // 
            // zoomOutToolStripMenuItem
            // 
            this.zoomOutToolStripMenuItem.Name = "zoomOutToolStripMenuItem";
            this.zoomOutToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.zoomOutToolStripMenuItem.Text = "Zoom Out         -";
            this.zoomOutToolStripMenuItem.Click += new System.EventHandler(this.zoomOutToolStripMenuItem_Click);
            // 
            // toolStripMenuItemPrevious
            // 
            this.toolStripMenuItemPrevious.Font = new System.Drawing.Font("Calibri", 9F, System.Drawing.FontStyle.Bold);
            this.toolStripMenuItemPrevious.Name = "toolStripMenuItemPrevious";
            this.toolStripMenuItemPrevious.Size = new System.Drawing.Size(30, 20);
            this.toolStripMenuItemPrevious.Text = "←";
            this.toolStripMenuItemPrevious.ToolTipText = "View previous image";
            this.toolStripMenuItemPrevious.Click += new System.EventHandler(this.toolStripMenuItemPrevious_Click);
            // 
            // toolStripMenuItemNext
            // 
            this.toolStripMenuItemNext.Font = new System.Drawing.Font("Calibri", 9F, System.Drawing.FontStyle.Bold);
            this.toolStripMenuItemNext.Name = "toolStripMenuItemNext";
            this.toolStripMenuItemNext.Size = new System.Drawing.Size(30, 20);
            this.toolStripMenuItemNext.Text = "→";
            this.toolStripMenuItemNext.ToolTipText = "View next image";
            this.toolStripMenuItemNext.Click += new System.EventHandler(this.toolStripMenuItemNext_Click);
            // 
            // toolStripMenuItemHelp
            // 
            this.toolStripMenuItemHelp.Image = global::J2kViewer.NET.Properties.Resources.Help;
            this.toolStripMenuItemHelp.Name = "toolStripMenuItemHelp";
            this.toolStripMenuItemHelp.Size = new System.Drawing.Size(28, 20);
            this.toolStripMenuItemHelp.ToolTipText = "Open J2KViewer.NET page on Examplesoft website";
            this.toolStripMenuItemHelp.Click += new System.EventHandler(this.toolStripMenuItemHelp_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabelMessage,
            this.toolStripStatusLabelGeoposition,
            this.toolStripStatusLabelCoordinates,
            this.toolStripStatusLabelZoom,
            this.toolStripStatusLabelLevel});
            this.statusStrip1.Location = new System.Drawing.Point(0, 539);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.ShowItemToolTips = true;
            this.statusStrip1.Size = new System.Drawing.Size(784, 22);
            this.statusStrip1.TabIndex = 1;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabelMessage
            // 
            this.toolStripStatusLabelMessage.Name = "toolStripStatusLabelMessage";
            this.toolStripStatusLabelMessage.Size = new System.Drawing.Size(614, 17);
            this.toolStripStatusLabelMessage.Spring = true;
            this.toolStripStatusLabelMessage.Text = "Loading...";
            // 
            // toolStripStatusLabelGeoposition
            // 
            this.toolStripStatusLabelGeoposition.Image = global::J2kViewer.NET.Properties.Resources.Earth;
            this.toolStripStatusLabelGeoposition.Name = "toolStripStatusLabelGeoposition";
            this.toolStripStatusLabelGeoposition.Size = new System.Drawing.Size(16, 17);
            this.toolStripStatusLabelGeoposition.ToolTipText = "Geoposition coordinates";
            // 
            // toolStripStatusLabelCoordinates
            // 
            this.toolStripStatusLabelCoordinates.Image = global::J2kViewer.NET.Properties.Resources.Cursor;
            this.toolStripStatusLabelCoordinates.Name = "toolStripStatusLabelCoordinates";
            this.toolStripStatusLabelCoordinates.Size = new System.Drawing.Size(41, 17);
            this.toolStripStatusLabelCoordinates.Text = "0, 0";
            this.toolStripStatusLabelCoordinates.ToolTipText = "Cursor position";
            // 
            // toolStripStatusLabelZoom
            // 
            this.toolStripStatusLabelZoom.Image = global::J2kViewer.NET.Properties.Resources.Magnifier;
            this.toolStripStatusLabelZoom.Name = "toolStripStatusLabelZoom";
            this.toolStripStatusLabelZoom.Size = new System.Drawing.Size(51, 17);
            this.toolStripStatusLabelZoom.Text = "100%";
            this.toolStripStatusLabelZoom.ToolTipText = "Current zoom level";
            // 
            // toolStripStatusLabelLevel
            // 
            this.toolStripStatusLabelLevel.Name = "toolStripStatusLabelLevel";
            this.toolStripStatusLabelLevel.Size = new System.Drawing.Size(47, 17);
            this.toolStripStatusLabelLevel.Text = "Full Res";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.imageBox);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 24);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(784, 515);
            this.panel1.TabIndex = 2;
            // 
            // imageBox
            // 
            this.imageBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.imageBox.Location = new System.Drawing.Point(0, 0);
            this.imageBox.Name = "imageBox";
            this.imageBox.Size = new System.Drawing.Size(784, 515);
            this.imageBox.TabIndex = 0;
            this.imageBox.VirtualDraw += new System.Windows.Forms.PaintEventHandler(this.imageBox_VirtualDraw);
            this.imageBox.ZoomChanged += new System.EventHandler(this.imageBox_ZoomChanged);
            this.imageBox.Zoomed += new System.EventHandler<Cyotek.Windows.Forms.ImageBoxZoomEventArgs>(this.imageBox_Zoomed);
            this.imageBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.imageBox_KeyDown);
            this.imageBox.MouseClick += new System.Windows.Forms.MouseEventHandler(this.imageBox_MouseClick);
            this.imageBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.imageBox_MouseMove);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.DefaultExt = "jp2";
            this.openFileDialog1.Filter = "All JPEG2000 files|*.jp2;*.j2k;*.jpx|JP2 files|*.jp2|J2K files|*.j2k|JPX files|*." +
    "jpx|All files|*.*";
            // 
            // refreshImageTimer
            // 
            this.refreshImageTimer.Interval = 10;
            this.refreshImageTimer.Tick += new System.EventHandler(this.refreshImageTimer_Tick);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyGeolocationCoordinatesToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(234, 26);
            this.contextMenuStrip1.VisibleChanged += new System.EventHandler(this.contextMenuStrip1_VisibleChanged);
            // 
            // copyGeolocationCoordinatesToolStripMenuItem
            // 
            this.copyGeolocationCoordinatesToolStripMenuItem.Name = "copyGeolocationCoordinatesToolStripMenuItem";
            this.copyGeolocationCoordinatesToolStripMenuItem.Size = new System.Drawing.Size(233, 22);
            this.copyGeolocationCoordinatesToolStripMenuItem.Text = "Copy geolocation coordinates";
            this.copyGeolocationCoordinatesToolStripMenuItem.Click += new System.EventHandler(this.copyGeolocationCoordinatesToolStripMenuItem_Click);
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.DefaultExt = "xml";
            this.saveFileDialog1.Filter = "XML files|*.xml";
            this.saveFileDialog1.Title = "Export GML info as...";
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(784, 561);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.menuStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.MinimumSize = new System.Drawing.Size(64, 64);
            this.Name = "MainForm";
            this.Text = "Examplesoft J2KViewer.NET";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainForm_FormClosed);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.MainForm_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.MainForm_DragEnter);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private ImageBoxWithConstrainedZoom imageBox;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelMessage;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem interpolationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem nearestNeighborToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem bilinearToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem bicubicToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem originalSizeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemPrevious;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemNext;
        private System.Windows.Forms.ToolStripMenuItem imageToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem informationToolStripMenuItem;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelCoordinates;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelZoom;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelLevel;
        private System.Windows.Forms.Timer refreshImageTimer;
        private System.Windows.Forms.ToolStripMenuItem zoomInToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem zoomOutToolStripMenuItem;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelGeoposition;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem copyGeolocationCoordinatesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showGMLInfoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exportGMLInfoToolStripMenuItem;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemHelp;
        private System.Windows.Forms.ToolStripMenuItem unitsForCoordinatesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem metreToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sexagesimalDegreesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem decimalDegreesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showCoordinateSystemToolStripMenuItem;
    }
}
