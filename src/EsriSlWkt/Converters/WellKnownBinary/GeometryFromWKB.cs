/*
 * Decodes well-known binary into ESRI geometries by recursive descent over a BinaryReader. Each
 * geometry starts with its own byte-order byte and type code, and ReadGeometry dispatches on the
 * type. Multi types read a count and then call ReadGeometry again for each part, so a part may use
 * a different byte order from its parent. Every number passes through ReadBytes, which reverses
 * the bytes when the data's order differs from this machine's.
 */
using System;
using System.IO;
using ESRI.ArcGIS.Client.Geometry;

namespace EsriSlWkt.Converters.WellKnownBinary
{
    /// <summary>
    /// Reads WKB into ESRI geometries; every geometry, nested ones included, carries its own byte
    /// order.
    /// </summary>
    public static class GeometryFromWKB
    {
        public static Geometry Parse(byte[] bytes)
        {
            // Any bytes left after the first geometry are not read.
            using (var reader = new BinaryReader(new MemoryStream(bytes)))
            {
                return ReadGeometry(reader);
            }
        }

        private static Geometry ReadGeometry(BinaryReader reader)
        {
            var byteOrder = (WkbByteOrder)reader.ReadByte();
            // The type is decoded in the order just read; any code other than the six cases below
            // reaches the default and throws.
            var type = (WKBGeometryType)ReadUInt32(reader, byteOrder);
            switch (type)
            {
                case WKBGeometryType.wkbPoint:
                    return ReadPoint(reader, byteOrder);
                case WKBGeometryType.wkbLineString:
                    var line = new Polyline();
                    line.Paths.Add(ReadPoints(reader, byteOrder));
                    return line;
                case WKBGeometryType.wkbPolygon:
                    var polygon = new Polygon();
                    ReadRings(reader, byteOrder, polygon);
                    return polygon;
                case WKBGeometryType.wkbMultiPoint:
                    var multiPoint = new MultiPoint();
                    foreach (var part in ReadParts(reader, byteOrder))
                    {
                        multiPoint.Points.Add((MapPoint)part);
                    }
                    return multiPoint;
                case WKBGeometryType.wkbMultiLineString:
                    var multiLine = new Polyline();
                    foreach (var part in ReadParts(reader, byteOrder))
                    {
                        // A LINESTRING part decodes to a Polyline with one path, so Paths[0] is
                        // all of it; a part of another type makes the cast throw.
                        multiLine.Paths.Add(((Polyline)part).Paths[0]);
                    }
                    return multiLine;
                case WKBGeometryType.wkbMultiPolygon:
                    var multiPolygon = new Polygon();
                    // All rings of all parts go into one Polygon's ring list; GeometryToWKT later
                    // splits them into polygons again by ring direction.
                    foreach (var part in ReadParts(reader, byteOrder))
                    {
                        foreach (var ring in ((Polygon)part).Rings)
                        {
                            multiPolygon.Rings.Add(ring);
                        }
                    }
                    return multiPolygon;
                default:
                    throw new ArgumentException(string.Format("Unsupported WKB geometry type: {0}", (uint)type), "bytes");
            }
        }

        private static Geometry[] ReadParts(BinaryReader reader, WkbByteOrder byteOrder)
        {
            // The part count is read in the parent's byte order; each part then reads its own.
            var parts = new Geometry[ReadUInt32(reader, byteOrder)];
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i] = ReadGeometry(reader);
            }
            return parts;
        }

        private static void ReadRings(BinaryReader reader, WkbByteOrder byteOrder, Polygon polygon)
        {
            // Rings inside a polygon have no header of their own, just a point count and the
            // points, in the polygon's byte order.
            uint count = ReadUInt32(reader, byteOrder);
            for (uint i = 0; i < count; i++)
            {
                polygon.Rings.Add(ReadPoints(reader, byteOrder));
            }
        }

        private static PointCollection ReadPoints(BinaryReader reader, WkbByteOrder byteOrder)
        {
            var points = new PointCollection();
            uint count = ReadUInt32(reader, byteOrder);
            for (uint i = 0; i < count; i++)
            {
                points.Add(ReadPoint(reader, byteOrder));
            }
            return points;
        }

        private static MapPoint ReadPoint(BinaryReader reader, WkbByteOrder byteOrder)
        {
            double x = ReadDouble(reader, byteOrder);
            return new MapPoint(x, ReadDouble(reader, byteOrder));
        }

        private static uint ReadUInt32(BinaryReader reader, WkbByteOrder byteOrder)
        {
            return BitConverter.ToUInt32(ReadBytes(reader, 4, byteOrder), 0);
        }

        private static double ReadDouble(BinaryReader reader, WkbByteOrder byteOrder)
        {
            return BitConverter.ToDouble(ReadBytes(reader, 8, byteOrder), 0);
        }

        /// <summary>
        /// Reads count bytes and puts them in this machine's order.
        /// </summary>
        private static byte[] ReadBytes(BinaryReader reader, int count, WkbByteOrder byteOrder)
        {
            var bytes = reader.ReadBytes(count);
            // BinaryReader.ReadBytes returns fewer bytes at the end of the stream instead of
            // throwing, so a short read is turned into an EndOfStreamException here.
            if (bytes.Length < count)
            {
                throw new EndOfStreamException();
            }
            // For example, a big-endian count 00 00 00 02 read on a little-endian machine is
            // reversed to 02 00 00 00, which BitConverter reads as 2.
            if ((byteOrder == WkbByteOrder.Ndr) != BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }
            return bytes;
        }
    }
}
