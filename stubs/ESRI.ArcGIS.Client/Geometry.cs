// Stand-in for ESRI's ArcGIS map control for WPF (assembly ESRI.ArcGIS.Client): the geometry model
// the program reads and writes, as plain classes with no WPF type in them.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace ESRI.ArcGIS.Client.Geometry
{
    public abstract class Geometry
    {
        public SpatialReference SpatialReference { get; set; }

        /// <summary>
        /// The bounding box of the geometry's points, or null when it has none.
        /// </summary>
        public Envelope Extent
        {
            get
            {
                var points = GetPoints().ToList();
                if (!points.Any())
                {
                    return null;
                }
                return new Envelope(points.Min(p => p.X), points.Min(p => p.Y), points.Max(p => p.X), points.Max(p => p.Y));
            }
        }

        internal abstract IEnumerable<MapPoint> GetPoints();
    }

    public class SpatialReference
    {
        public SpatialReference(string wkt)
        {
            WKT = wkt;
        }

        public string WKT { get; private set; }

        /// <summary>
        /// No member sets WKID, so it is always 0 in this stub, unlike the ArcGIS class, where WKID
        /// can be set.
        /// </summary>
        public int WKID { get; private set; }
    }

    public class MapPoint : Geometry
    {
        public MapPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }

        internal override IEnumerable<MapPoint> GetPoints()
        {
            return new[] { this };
        }
    }

    public class PointCollection : ObservableCollection<MapPoint>
    {
    }

    public class MultiPoint : Geometry
    {
        private PointCollection _points = new PointCollection();

        public PointCollection Points
        {
            get { return _points; }
            set { _points = value; }
        }

        internal override IEnumerable<MapPoint> GetPoints()
        {
            return Points;
        }
    }

    public class Polyline : Geometry
    {
        private ObservableCollection<PointCollection> _paths = new ObservableCollection<PointCollection>();

        public ObservableCollection<PointCollection> Paths
        {
            get { return _paths; }
            set { _paths = value; }
        }

        internal override IEnumerable<MapPoint> GetPoints()
        {
            return Paths.SelectMany(p => p);
        }
    }

    public class Polygon : Geometry
    {
        private ObservableCollection<PointCollection> _rings = new ObservableCollection<PointCollection>();

        public ObservableCollection<PointCollection> Rings
        {
            get { return _rings; }
            set { _rings = value; }
        }

        internal override IEnumerable<MapPoint> GetPoints()
        {
            return Rings.SelectMany(r => r);
        }
    }

    public class Envelope : Geometry
    {
        public Envelope(double xmin, double ymin, double xmax, double ymax)
        {
            XMin = xmin;
            YMin = ymin;
            XMax = xmax;
            YMax = ymax;
        }

        public double XMin { get; set; }

        public double YMin { get; set; }

        public double XMax { get; set; }

        public double YMax { get; set; }

        public double Width
        {
            get { return XMax - XMin; }
        }

        public double Height
        {
            get { return YMax - YMin; }
        }

        public Envelope Union(Envelope other)
        {
            return new Envelope(Math.Min(XMin, other.XMin), Math.Min(YMin, other.YMin), Math.Max(XMax, other.XMax), Math.Max(YMax, other.YMax));
        }

        /// <summary>
        /// The same centre, with width and height multiplied by factor.
        /// </summary>
        public Envelope Expand(double factor)
        {
            double halfWidth = Width * factor / 2;
            double halfHeight = Height * factor / 2;
            double centreX = (XMin + XMax) / 2;
            double centreY = (YMin + YMax) / 2;
            return new Envelope(centreX - halfWidth, centreY - halfHeight, centreX + halfWidth, centreY + halfHeight);
        }

        internal override IEnumerable<MapPoint> GetPoints()
        {
            return new[] { new MapPoint(XMin, YMin), new MapPoint(XMax, YMax) };
        }
    }
}
