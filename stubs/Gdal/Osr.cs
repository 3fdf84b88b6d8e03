// Stand-in for GDAL's C# bindings (OSGeo.OSR), which no registry serves here: each member hands
// the call on to GDAL's own C API through DllImport("gdal").
using System;
using System.Runtime.InteropServices;

namespace OSGeo.OSR
{
    /// <summary>
    /// Without a finalizer, an owned reference that is never disposed is never released, unlike in
    /// GDAL's own binding, whose finalizer releases it.
    /// </summary>
    public class SpatialReference : IDisposable
    {
        private IntPtr _handle;
        private readonly bool _owned;

        [DllImport("gdal")]
        private static extern IntPtr OSRNewSpatialReference(string wkt);

        [DllImport("gdal")]
        private static extern int OSRImportFromEPSG(IntPtr srs, int code);

        [DllImport("gdal")]
        private static extern int OSRExportToWkt(IntPtr srs, out IntPtr wkt);

        [DllImport("gdal")]
        private static extern int OSRMorphToESRI(IntPtr srs);

        [DllImport("gdal")]
        private static extern IntPtr OSRClone(IntPtr srs);

        [DllImport("gdal")]
        private static extern void OSRRelease(IntPtr srs);

        [DllImport("gdal")]
        private static extern void VSIFree(IntPtr data);

        /// <summary>
        /// An empty wkt makes an empty spatial reference.
        /// </summary>
        public SpatialReference(string wkt) : this(OSRNewSpatialReference(wkt), true)
        {
        }

        internal SpatialReference(IntPtr handle, bool owned)
        {
            _handle = handle;
            _owned = owned;
        }

        internal IntPtr Handle
        {
            get { return _handle; }
        }

        public int ImportFromEPSG(int code)
        {
            return OSRImportFromEPSG(_handle, code);
        }

        public int ExportToWkt(out string wkt)
        {
            IntPtr text;
            int err = OSRExportToWkt(_handle, out text);
            wkt = Marshal.PtrToStringAnsi(text);
            VSIFree(text);
            return err;
        }

        public int MorphToESRI()
        {
            return OSRMorphToESRI(_handle);
        }

        public SpatialReference Clone()
        {
            return new SpatialReference(OSRClone(_handle), true);
        }

        public void Dispose()
        {
            if (_owned && _handle != IntPtr.Zero)
            {
                OSRRelease(_handle);
            }
            _handle = IntPtr.Zero;
        }
    }
}
