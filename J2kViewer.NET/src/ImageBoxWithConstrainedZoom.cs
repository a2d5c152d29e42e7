using System;
using System.Linq;

namespace J2kViewer.NET
{
    /// <summary>
    /// ImageBox whose zoom stays within the lowest and the highest of its zoom levels
    /// </summary>
    public class ImageBoxWithConstrainedZoom : Cyotek.Windows.Forms.ImageBox
    {
        public override int Zoom
        {
            get { return base.Zoom; }
            set { base.Zoom = Math.Max(ZoomLevels.First(), Math.Min(ZoomLevels.Last(), value)); }
        }
    }
}
