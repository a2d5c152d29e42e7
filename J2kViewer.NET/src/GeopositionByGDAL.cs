using System;
using System.IO;
using OSGeo.GDAL;
using OSGeo.OSR;

namespace J2kViewer.NET
{
    /// <summary>
    /// GDAL container
    /// </summary>
    class GeopositionByGDAL
    {
        /// <summary>
        /// Dataset
        /// </summary>
        private Dataset ds = null;
        /// <summary>
        /// Affine transform of the image
        /// </summary>
        private double[] adfGeoTransform = null;
        /// <summary>
        /// Geographic coordinate system
        /// </summary>
        private SpatialReference src_srs = null, tar_srs = null;
        /// <summary>
        /// Transformation between coordinate systems
        /// </summary>
        private CoordinateTransformation ct = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public GeopositionByGDAL()
        {
            // set PROJ_LIB - important to avoid exception "proj_create: cannot find proj.db"
            string PROJ_LIB = Environment.GetEnvironmentVariable("PROJ_LIB");
            if (PROJ_LIB == null)
                throw new GeopositionException(
                    "The environment variable PROJ_LIB is not set. This path should point to a directory with file proj.db",
                    "Get PROJ_LIB");
            if (!Directory.Exists(PROJ_LIB))
                throw new GeopositionException(
                    $"Cannot find path PROJ_LIB={PROJ_LIB}, where file proj.db should reside. Please, check this environment variable",
                    "Get PROJ_LIB");

            try
            {
                Gdal.AllRegister();
            }
            catch (Exception exception)
            {
                throw new GeopositionException(exception.Message, "Gdal.AllRegister");
            }
        }

        /// <summary>
        /// Open dataset
        /// </summary>
        /// <param name="filename">File path name</param>
        public void Open(string filename)
        {
            try
            {
                Close();

                ds = Gdal.Open(filename, Access.GA_ReadOnly);
                Filename = filename;
                if (ds == null)
                    throw new GeopositionException("Cannot get dataset from file " + filename, "Gdal.Open");

                ProjectionRef = ds.GetProjectionRef();

                Driver driver = ds.GetDriver();
                if (driver == null)
                    throw new GeopositionException("Cannot get driver from dataset", "DataSet.GetDriver");

                DriverName = driver.LongName;

                adfGeoTransform = new double[6];
                ds.GetGeoTransform(adfGeoTransform);

                string raster_projection = ds.GetProjection();
                src_srs = new SpatialReference(raster_projection);

                tar_srs = new SpatialReference(null);
                tar_srs.ImportFromEPSG(4326);

                src_srs.SetAxisMappingStrategy(AxisMappingStrategy.OAMS_TRADITIONAL_GIS_ORDER);
                tar_srs.SetAxisMappingStrategy(AxisMappingStrategy.OAMS_TRADITIONAL_GIS_ORDER);

                ct = new CoordinateTransformation(src_srs, tar_srs);

            }
            catch (Exception exception)
            {
                Close();
                throw new GeopositionException(exception.Message, "GeopositionByGDAL.Open");
            }
        }

        /// <summary>
        /// Retrieve geoposition coordinates in metres from image point
        /// </summary>
        /// <param name="x">x coordinate in pixels</param>
        /// <param name="y">y coordinate in pixels</param>
        /// <returns>Data presented as a string</returns>
        public string GetPositionInMeters(double x, double y)
        {
            x += 0.5;
            y += 0.5;
            // validate positions
            if (ds == null || adfGeoTransform == null)
                return string.Empty;

            double geo_x, geo_y;

            Gdal.ApplyGeoTransform(adfGeoTransform, x, y, out geo_x, out geo_y);

            return $"{geo_x:F0}, {geo_y:F0}";
        }

        /// <summary>
        /// Retrieve geoposition coordinates in decimal degrees from image point
        /// </summary>
        /// <param name="x">x coordinate in pixels</param>
        /// <param name="y">y coordinate in pixels</param>
        /// <returns>Data presented as a string</returns>
        public string GetPositionInDecimalDegrees(double x, double y)
        {
            x += 0.5;
            y += 0.5;
            // validate positions
            if (ds == null || adfGeoTransform == null)
                return string.Empty;

            double geo_x, geo_y;
            Gdal.ApplyGeoTransform(adfGeoTransform, x, y, out geo_x, out geo_y);

            var points = new double[3];
            points[0] = geo_x;
            points[1] = geo_y;
            points[2] = 0;

            ct.TransformPoint(points);

            return points[1].ToString("F6") + ", " + points[0].ToString("F6");
        }

        /// <summary>
        /// Retrieve geoposition coordinates in sexagesimal degrees from image point
        /// </summary>
        /// <param name="x">x coordinate in pixels</param>
        /// <param name="y">y coordinate in pixels</param>
        /// <returns>Data presented as a string</returns>
        public string GetPositionInSexagesimalDegrees(double x, double y)
        {
            x += 0.5;
            y += 0.5;
            // validate positions
            if (ds == null || adfGeoTransform == null)
                return string.Empty;

            double geo_x, geo_y;
            Gdal.ApplyGeoTransform(adfGeoTransform, x, y, out geo_x, out geo_y);

            var points = new double[3];
            points[0] = geo_x;
            points[1] = geo_y;
            points[2] = 0;

            ct.TransformPoint(points);

            string Ns = points[1] > 0 ? "N" : "S";
            string Ew = points[0] > 0 ? "E" : "W";

            var lat = Math.Abs(points[1]);
            var lon = Math.Abs(points[0]);

            var lat_deg = (int)Math.Floor(lat);
            var lat_min = (int)Math.Floor((lat - lat_deg) * 60);
            var lat_sec = 3600 * (lat - lat_deg) - 60 * lat_min;

            var lon_deg = (int)Math.Floor(lon);
            var lon_min = (int)Math.Floor((lon - lon_deg) * 60);
            var lon_sec = 3600 * (lon - lon_deg) - 60 * lon_min;

            return $"{lat_deg}° {lat_min}′ {lat_sec:F4}″ {Ns} {lon_deg}° {lon_min}′ {lon_sec:F4}″ {Ew}";
        }

        /// <summary>
        /// Retrieve authority name and code as a space seprated string
        /// </summary>
        public string GetCoordinateSystem()
        {
            string auth_code = src_srs.GetAttrValue("AUTHORITY", 1);
            string auth_name = src_srs.GetAttrValue("AUTHORITY", 0);
            return auth_name + " " + auth_code;
        }

        /// <summary>
        /// Returns Well Known Text definition of coordinate system
        /// </summary>
        /// <returns>WKT definition</returns>
        public string GetWKT()
        {
            src_srs.ExportToPrettyWkt(out string wkt, 0);
            return wkt;
        }

        /// <summary>
        /// Returns unit names of coordinate system
        /// </summary>
        /// <returns>Unit name</returns>
        public string GetUnits() => src_srs.GetAttrValue("UNIT", 0);

        /// <summary>
        /// Clean container
        /// </summary>
        public void Close()
        {
            Filename = null;
            ds?.Dispose();
            ds = null;
            ProjectionRef = null;
            DriverName = null;
        }

        /// <summary>
        /// Geopostion file name with full path
        /// </summary>
        public string Filename { get; private set; } = null;
        /// <summary>
        /// Geodetic data string
        /// </summary>
        private string ProjectionRef { get; set; } = null;
        /// <summary>
        /// Driver name
        /// </summary>
        private string DriverName { get; set; } = null;
    }

    /// <summary>
    /// geoposition exceptions
    /// </summary>
    class GeopositionException : ApplicationException
    {
        /// <summary>
        /// Name of operation of geoposition
        /// </summary>
        public string Operation { get; set; }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="operation">Name of operation of geoposition</param>
        /// <param name="inner">Inner exception</param>
        public GeopositionException(string message, string operation, Exception inner = null) : base(message, inner)
        {
            Operation = operation;
        }
    }
}
