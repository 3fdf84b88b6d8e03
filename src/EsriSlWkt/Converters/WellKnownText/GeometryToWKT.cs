/*
 * Turns ESRI geometries into well-known text by type. Points and multipoints are written directly,
 * polylines as one or several line strings, and envelopes as a closed rectangle. Polygons have
 * their flat ring list regrouped into one or more polygons by ring direction. Coordinates use the
 * round-trip format in the invariant culture, so text read back gives the same doubles.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ESRI.ArcGIS.Client.Geometry;

namespace EsriSlWkt.Converters.WellKnownText
{
    /// <summary>
    /// Writes ESRI geometries as WKT, in the invariant culture with round-trip numbers.
    /// </summary>
    public static class GeometryToWKT
    {
        public static string Write(Geometry geometry)
        {
            if (geometry == null)
            {
                throw new ArgumentNullException("geometry");
            }
            if (geometry is MapPoint)
            {
                return string.Format("POINT ({0})", Coordinate((MapPoint)geometry));
            }
            if (geometry is MultiPoint)
            {
                return string.Format("MULTIPOINT ({0})", string.Join(", ", ((MultiPoint)geometry).Points.Select(p => string.Format("({0})", Coordinate(p)))));
            }
            if (geometry is Polyline)
            {
                var paths = ((Polyline)geometry).Paths;
                // Any count other than one, zero included, is written as a MULTILINESTRING.
                if (paths.Count == 1)
                {
                    return string.Format("LINESTRING {0}", Points(paths[0]));
                }
                return string.Format("MULTILINESTRING ({0})", string.Join(", ", paths.Select(Points)));
            }
            if (geometry is Envelope)
            {
                var e = (Envelope)geometry;
                // The first corner is repeated at the end ({0} twice) to close the ring.
                return string.Format("POLYGON (({0}, {1}, {2}, {3}, {0}))",
                                     Coordinate(new MapPoint(e.XMin, e.YMin)), Coordinate(new MapPoint(e.XMax, e.YMin)),
                                     Coordinate(new MapPoint(e.XMax, e.YMax)), Coordinate(new MapPoint(e.XMin, e.YMax)));
            }
            if (geometry is Polygon)
            {
                var polygons = GroupRings(((Polygon)geometry).Rings);
                if (polygons.Count == 1)
                {
                    return string.Format("POLYGON {0}", polygons[0]);
                }
                return string.Format("MULTIPOLYGON ({0})", string.Join(", ", polygons));
            }
            throw new ArgumentException("Unknown geometry type: " + geometry.GetType().FullName, "geometry");
        }

        /// <summary>
        /// ESRI keeps outer rings clockwise and holes counter-clockwise in one list: a clockwise ring
        /// starts a polygon, and a counter-clockwise one is a hole of the polygon before it.
        /// </summary>
        private static List<string> GroupRings(IEnumerable<PointCollection> rings)
        {
            var polygons = new List<List<PointCollection>>();
            foreach (var ring in rings)
            {
                // The first ring always opens a polygon, even if it is counter-clockwise. After
                // that, a ring with negative area opens a new polygon, and any other ring joins
                // the last one as a hole.
                if (SignedArea(ring) < 0 || !polygons.Any())
                {
                    polygons.Add(new List<PointCollection>());
                }
                polygons.Last().Add(ring);
            }
            return polygons.Select(p => string.Format("({0})", string.Join(", ", p.Select(Points)))).ToList();
        }

        /// <summary>
        /// Negative for a clockwise ring.
        /// </summary>
        private static double SignedArea(PointCollection ring)
        {
            double area = 0;
            // Shoelace sum over consecutive points. It relies on the ring being closed, with the
            // last point equal to the first, so the closing edge is counted.
            for (int i = 0; i < ring.Count - 1; i++)
            {
                area += ring[i].X * ring[i + 1].Y - ring[i + 1].X * ring[i].Y;
            }
            return area / 2;
        }

        private static string Points(PointCollection points)
        {
            return string.Format("({0})", string.Join(", ", points.Select(Coordinate)));
        }

        private static string Coordinate(MapPoint p)
        {
            // With "R" and the invariant culture, 1.25 is written as 1.25 and -4 as -4, never with
            // a comma as the decimal mark.
            return string.Format("{0} {1}", p.X.ToString("R", CultureInfo.InvariantCulture), p.Y.ToString("R", CultureInfo.InvariantCulture));
        }
    }
}
