// Stand-in for the GDAL C# bindings (namespace OSGeo.OSR): only the members the viewer calls,
// as a thin P/Invoke layer over Debian's libgdal (OGR spatial reference C API).
using System;
using System.Runtime.InteropServices;
using OSGeo.GDAL;

namespace OSGeo.OSR
{
    public enum AxisMappingStrategy
    {
        OAMS_TRADITIONAL_GIS_ORDER = 0,
        OAMS_AUTHORITY_COMPLIANT = 1,
        OAMS_CUSTOM = 2
    }

    /// <summary>
    /// This stub offers no Dispose and frees the native object only in its finalizer, unlike the
    /// GDAL bindings' SpatialReference, which is IDisposable.
    /// </summary>
    public class SpatialReference
    {
        [DllImport(Gdal.Library)] private static extern IntPtr OSRNewSpatialReference(byte[] wkt);
        [DllImport(Gdal.Library)] private static extern void OSRDestroySpatialReference(IntPtr srs);
        [DllImport(Gdal.Library)] private static extern int OSRImportFromEPSG(IntPtr srs, int code);
        [DllImport(Gdal.Library)] private static extern void OSRSetAxisMappingStrategy(IntPtr srs, AxisMappingStrategy strategy);
        [DllImport(Gdal.Library)] private static extern IntPtr OSRGetAttrValue(IntPtr srs, byte[] name, int child);
        [DllImport(Gdal.Library)] private static extern int OSRExportToPrettyWkt(IntPtr srs, out IntPtr wkt, int simplify);
        [DllImport(Gdal.Library)] private static extern void VSIFree(IntPtr memory);

        internal IntPtr Handle { get; private set; }

        /// <summary> A spatial reference from WKT; null or empty text gives an empty one </summary>
        public SpatialReference(string wkt)
        {
            Handle = OSRNewSpatialReference(string.IsNullOrEmpty(wkt) ? null : Gdal.Utf8(wkt));
            if (Handle == IntPtr.Zero)
                throw new ApplicationException("OSRNewSpatialReference failed: the coordinate system cannot be read");
        }

        ~SpatialReference()
        {
            OSRDestroySpatialReference(Handle);
        }

        public int ImportFromEPSG(int arg)
        {
            int err = OSRImportFromEPSG(Handle, arg);
            if (err != 0)
                throw new ApplicationException("OSRImportFromEPSG failed for EPSG:" + arg);
            return err;
        }

        public void SetAxisMappingStrategy(AxisMappingStrategy strategy)
        {
            OSRSetAxisMappingStrategy(Handle, strategy);
        }

        public string GetAttrValue(string name, int child)
        {
            return Gdal.FromUtf8(OSRGetAttrValue(Handle, Gdal.Utf8(name), child));
        }

        public int ExportToPrettyWkt(out string argout, int simplify)
        {
            IntPtr wkt;
            int err = OSRExportToPrettyWkt(Handle, out wkt, simplify);
            argout = Gdal.FromUtf8(wkt);
            VSIFree(wkt);
            if (err != 0)
                throw new ApplicationException("OSRExportToPrettyWkt failed");
            return err;
        }
    }

    public class CoordinateTransformation
    {
        [DllImport(Gdal.Library)] private static extern IntPtr OCTNewCoordinateTransformation(IntPtr source, IntPtr target);
        [DllImport(Gdal.Library)] private static extern void OCTDestroyCoordinateTransformation(IntPtr transformation);
        [DllImport(Gdal.Library)] private static extern int OCTTransform(IntPtr transformation, int count, double[] x, double[] y, double[] z);

        private IntPtr handle;
        // Kept so that the spatial references outlive the transformation that uses them
        private SpatialReference source, target;

        public CoordinateTransformation(SpatialReference src, SpatialReference dst)
        {
            source = src;
            target = dst;
            handle = OCTNewCoordinateTransformation(src.Handle, dst.Handle);
            if (handle == IntPtr.Zero)
                throw new ApplicationException("OCTNewCoordinateTransformation failed: no transformation between these coordinate systems");
        }

        ~CoordinateTransformation()
        {
            OCTDestroyCoordinateTransformation(handle);
        }

        /// <summary> Transforms the point {x, y, z} in place </summary>
        public void TransformPoint(double[] inout)
        {
            double[] x = { inout[0] }, y = { inout[1] }, z = { inout[2] };
            if (OCTTransform(handle, 1, x, y, z) == 0)
                throw new ApplicationException("OCTTransform failed");
            inout[0] = x[0];
            inout[1] = y[0];
            inout[2] = z[0];
        }
    }
}
