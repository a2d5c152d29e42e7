// Stand-in for the GDAL C# bindings (namespace OSGeo.GDAL): only the members the viewer calls,
// as a thin P/Invoke layer over Debian's libgdal (GDAL's C API).
using System;
using System.Runtime.InteropServices;

namespace OSGeo.GDAL
{
    public enum Access
    {
        GA_ReadOnly = 0,
        GA_Update = 1
    }

    public static class Gdal
    {
        internal const string Library = "gdal";

        [DllImport(Library)] private static extern void GDALAllRegister();
        [DllImport(Library)] private static extern IntPtr GDALOpen(byte[] filename, Access access);
        [DllImport(Library)] private static extern void GDALApplyGeoTransform(double[] transform, double pixel, double line, out double x, out double y);

        public static void AllRegister()
        {
            GDALAllRegister();
        }

        /// <summary> Opens a raster; null when GDAL cannot open it </summary>
        public static Dataset Open(string utf8_path, Access eAccess)
        {
            IntPtr handle = GDALOpen(Utf8(utf8_path), eAccess);
            return handle == IntPtr.Zero ? null : new Dataset(handle);
        }

        public static void ApplyGeoTransform(double[] padfGeoTransform, double dfPixel, double dfLine, out double pdfGeoX, out double pdfGeoY)
        {
            GDALApplyGeoTransform(padfGeoTransform, dfPixel, dfLine, out pdfGeoX, out pdfGeoY);
        }

        internal static byte[] Utf8(string text)
        {
            return System.Text.Encoding.UTF8.GetBytes((text ?? string.Empty) + "\0");
        }

        internal static string FromUtf8(IntPtr text)
        {
            if (text == IntPtr.Zero)
                return null;
            int length = 0;
            while (Marshal.ReadByte(text, length) != 0)
                length++;
            byte[] bytes = new byte[length];
            Marshal.Copy(text, bytes, 0, length);
            return System.Text.Encoding.UTF8.GetString(bytes);
        }
    }

    public class Dataset : IDisposable
    {
        [DllImport(Gdal.Library)] private static extern void GDALClose(IntPtr dataset);
        [DllImport(Gdal.Library)] private static extern IntPtr GDALGetProjectionRef(IntPtr dataset);
        [DllImport(Gdal.Library)] private static extern IntPtr GDALGetDatasetDriver(IntPtr dataset);
        [DllImport(Gdal.Library)] private static extern int GDALGetGeoTransform(IntPtr dataset, double[] transform);

        private IntPtr handle;

        internal Dataset(IntPtr handle)
        {
            this.handle = handle;
        }

        ~Dataset()
        {
            Dispose();
        }

        /// <summary> Closes the file; the finalizer does it where nobody calls this </summary>
        public void Dispose()
        {
            if (handle != IntPtr.Zero)
                GDALClose(handle);
            handle = IntPtr.Zero;
            GC.SuppressFinalize(this);
        }

        public string GetProjectionRef()
        {
            return Gdal.FromUtf8(GDALGetProjectionRef(handle)) ?? string.Empty;
        }

        public string GetProjection()
        {
            return GetProjectionRef();
        }

        public Driver GetDriver()
        {
            IntPtr driver = GDALGetDatasetDriver(handle);
            return driver == IntPtr.Zero ? null : new Driver(driver);
        }

        /// <summary> Fills the affine transform; GDAL leaves the identity transform where the file has none </summary>
        public void GetGeoTransform(double[] argout)
        {
            GDALGetGeoTransform(handle, argout);
        }
    }

    public class Driver
    {
        [DllImport(Gdal.Library)] private static extern IntPtr GDALGetDriverLongName(IntPtr driver);

        internal Driver(IntPtr handle)
        {
            LongName = Gdal.FromUtf8(GDALGetDriverLongName(handle));
        }

        public string LongName { get; private set; }
    }
}
