// Stand-in for GDAL's C# bindings (OSGeo.OGR), which no registry serves here: each member hands
// the call on to GDAL's own C API through DllImport("gdal").
using System;
using System.Runtime.InteropServices;

namespace OSGeo.OGR
{
    public static class Ogr
    {
        public const int OGRERR_NONE = 0;
        public const int OGRERR_NOT_ENOUGH_DATA = 1;
        public const int OGRERR_NOT_ENOUGH_MEMORY = 2;
        public const int OGRERR_UNSUPPORTED_GEOMETRY_TYPE = 3;
        public const int OGRERR_UNSUPPORTED_OPERATION = 4;
        public const int OGRERR_CORRUPT_DATA = 5;
        /// <summary>
        /// OGRERR_FAILURE (6) has no constant here, unlike in GDAL's bindings, so a general failure
        /// from the calls below matches none of these names.
        /// </summary>
        public const int OGRERR_UNSUPPORTED_SRS = 7;

        [DllImport("gdal")]
        private static extern void OGRRegisterAll();

        [DllImport("gdal")]
        private static extern IntPtr OGROpen(string path, int update, IntPtr driver);

        public static void RegisterAll()
        {
            OGRRegisterAll();
        }

        /// <summary>
        /// Null when GDAL cannot open the file.
        /// </summary>
        public static DataSource Open(string path, int update)
        {
            // The path goes through DllImport's default ANSI marshalling, which on Windows uses
            // the system code page, while GDAL's own bindings pass it as UTF-8, so a path with
            // non-ASCII characters may not open here.
            IntPtr handle = OGROpen(path, update, IntPtr.Zero);
            return handle == IntPtr.Zero ? null : new DataSource(handle);
        }
    }

    /// <summary>
    /// Nothing here frees a DataSource that is never disposed, whereas GDAL's SWIG-made classes
    /// free their handle in a finalizer; the same holds for owned Feature and Geometry handles
    /// below.
    /// </summary>
    public class DataSource : IDisposable
    {
        private IntPtr _handle;

        [DllImport("gdal")]
        private static extern IntPtr OGR_DS_GetLayer(IntPtr ds, int index);

        [DllImport("gdal")]
        private static extern void OGR_DS_Destroy(IntPtr ds);

        internal DataSource(IntPtr handle)
        {
            _handle = handle;
        }

        public Layer GetLayerByIndex(int index)
        {
            IntPtr layer = OGR_DS_GetLayer(_handle, index);
            return layer == IntPtr.Zero ? null : new Layer(layer);
        }

        public void Dispose()
        {
            if (_handle != IntPtr.Zero)
            {
                OGR_DS_Destroy(_handle);
                _handle = IntPtr.Zero;
            }
        }
    }

    /// <summary>
    /// Belongs to its data source, which frees it.
    /// </summary>
    public class Layer : IDisposable
    {
        private readonly IntPtr _handle;

        [DllImport("gdal")]
        private static extern IntPtr OGR_L_GetNextFeature(IntPtr layer);

        internal Layer(IntPtr handle)
        {
            _handle = handle;
        }

        /// <summary>
        /// Null after the last feature.
        /// </summary>
        public Feature GetNextFeature()
        {
            IntPtr feature = OGR_L_GetNextFeature(_handle);
            return feature == IntPtr.Zero ? null : new Feature(feature);
        }

        public void Dispose()
        {
        }
    }

    public class Feature : IDisposable
    {
        private IntPtr _handle;

        [DllImport("gdal")]
        private static extern IntPtr OGR_F_GetGeometryRef(IntPtr feature);

        [DllImport("gdal")]
        private static extern void OGR_F_Destroy(IntPtr feature);

        internal Feature(IntPtr handle)
        {
            _handle = handle;
        }

        /// <summary>
        /// The feature's own geometry, freed with the feature.
        /// </summary>
        public Geometry GetGeometryRef()
        {
            IntPtr geometry = OGR_F_GetGeometryRef(_handle);
            return geometry == IntPtr.Zero ? null : new Geometry(geometry, false);
        }

        public void Dispose()
        {
            if (_handle != IntPtr.Zero)
            {
                OGR_F_Destroy(_handle);
                _handle = IntPtr.Zero;
            }
        }
    }

    public class Geometry : IDisposable
    {
        private IntPtr _handle;
        private readonly bool _owned;

        [DllImport("gdal")]
        private static extern IntPtr OGR_G_Clone(IntPtr geometry);

        [DllImport("gdal")]
        private static extern int OGR_G_TransformTo(IntPtr geometry, IntPtr srs);

        [DllImport("gdal")]
        private static extern int OGR_G_WkbSize(IntPtr geometry);

        [DllImport("gdal")]
        private static extern int OGR_G_ExportToWkb(IntPtr geometry, int byteOrder, byte[] buffer);

        [DllImport("gdal")]
        private static extern IntPtr OGR_G_GetSpatialReference(IntPtr geometry);

        [DllImport("gdal")]
        private static extern void OGR_G_DestroyGeometry(IntPtr geometry);

        internal Geometry(IntPtr handle, bool owned)
        {
            _handle = handle;
            _owned = owned;
        }

        public Geometry Clone()
        {
            return new Geometry(OGR_G_Clone(_handle), true);
        }

        public int TransformTo(OSGeo.OSR.SpatialReference reference)
        {
            return OGR_G_TransformTo(_handle, reference.Handle);
        }

        public int WkbSize()
        {
            return OGR_G_WkbSize(_handle);
        }

        /// <summary>
        /// Writes big-endian (XDR) WKB into buffer, which must hold WkbSize() bytes.
        /// </summary>
        public int ExportToWkb(byte[] buffer)
        {
            return OGR_G_ExportToWkb(_handle, 0, buffer);
        }

        /// <summary>
        /// The geometry's own spatial reference, or null when it has none.
        /// </summary>
        public OSGeo.OSR.SpatialReference GetSpatialReference()
        {
            IntPtr srs = OGR_G_GetSpatialReference(_handle);
            return srs == IntPtr.Zero ? null : new OSGeo.OSR.SpatialReference(srs, false);
        }

        public void Dispose()
        {
            if (_owned && _handle != IntPtr.Zero)
            {
                OGR_G_DestroyGeometry(_handle);
            }
            _handle = IntPtr.Zero;
        }
    }
}
