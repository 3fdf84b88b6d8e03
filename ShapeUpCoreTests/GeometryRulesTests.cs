/*
 * Tests the WKB reader and WKT writer by round trips through NetTopologySuite. It also tests the
 * validity rules and short-part removal from the extensions on ESRI geometries, using helpers that
 * build rings from flat x,y pairs and polygons from rings.
 */
using System;
using System.Linq;
using ESRI.ArcGIS.Client.Geometry;
using EsriSlWkt.Converters.WellKnownBinary;
using EsriSlWkt.Converters.WellKnownText;
using NetTopologySuite.IO;
using NUnit.Framework;
using SMART.GeometryExtractor.Extensions;

namespace ShapeUp.CoreTests
{
    public class GeometryRulesTests
    {
        private static PointCollection Ring(params double[] xy)
        {
            var ring = new PointCollection();
            // Takes the values two at a time as x then y; an odd count would index past the end.
            for (int i = 0; i < xy.Length; i += 2)
            {
                ring.Add(new MapPoint(xy[i], xy[i + 1]));
            }
            return ring;
        }

        private static Polygon Polygon(params PointCollection[] rings)
        {
            var polygon = new Polygon { SpatialReference = new SpatialReference("") };
            foreach (var ring in rings)
            {
                polygon.Rings.Add(ring);
            }
            return polygon;
        }

        /// <summary>
        /// A closed unit square drawn clockwise. Its signed area is (0 - 1 - 1 + 0) / 2 = -1, so
        /// the WKT writer treats it as an outer ring.
        /// </summary>
        private static readonly PointCollection[] Square = { Ring(0, 0, 0, 1, 1, 1, 1, 0, 0, 0) };

        /// <summary>
        /// The output must match the input text exactly, so the cases write numbers as the
        /// round-trip format does. In the polygon case the outer ring is clockwise and the hole
        /// counter-clockwise, which is how the writer groups them back into one polygon.
        /// </summary>
        [TestCase("POINT (1 2)")]
        [TestCase("MULTIPOINT ((1 2), (3.5 -4))")]
        [TestCase("LINESTRING (0 0, 1 1.25)")]
        [TestCase("MULTILINESTRING ((0 0, 1 1), (2 2, 3 3))")]
        [TestCase("POLYGON ((0 0, 0 10, 10 10, 10 0, 0 0), (2 2, 8 2, 8 8, 2 8, 2 2))")]
        [TestCase("MULTIPOLYGON (((0 0, 0 1, 1 1, 1 0, 0 0)), ((5 5, 5 6, 6 6, 6 5, 5 5)))")]
        public void Wkb_InBothByteOrders_WritesBackTheSameWkt(string wkt)
        {
            var geometry = new WKTReader().Read(wkt);
            foreach (var order in new[] { ByteOrder.BigEndian, ByteOrder.LittleEndian })
            {
                var esri = GeometryFromWKB.Parse(new WKBWriter(order).Write(geometry));

                Assert.AreEqual(wkt, GeometryToWKT.Write(esri));
            }
        }

        [Test]
        public void Wkb_OfUnsupportedType_NamesIt()
        {
            var wkb = new WKBWriter().Write(new WKTReader().Read("GEOMETRYCOLLECTION (POINT (1 2))"));

            var ex = Assert.Throws<ArgumentException>(() => GeometryFromWKB.Parse(wkb));
            // 7 is the standard WKB type code for a geometry collection, and the reader puts that
            // code in its message.
            StringAssert.Contains("7", ex.Message);
        }

        [Test]
        public void Validity_OfGoodShape_IsValid()
        {
            var polygon = Polygon(Square);

            Assert.AreEqual(EsriGeometryExtensions.ValidMessage, polygon.ValidDetail());
            Assert.IsTrue(polygon.IsValid());
        }

        [Test]
        public void Validity_OfSelfIntersectingShape_GivesSqlDetail()
        {
            var bowtie = Polygon(Ring(0, 0, 1, 1, 1, 0, 0, 1, 0, 0));

            StringAssert.StartsWith("Self-intersection", bowtie.ValidDetail());
            Assert.IsFalse(bowtie.IsValid());
        }

        [Test]
        public void Validity_OfShortParts_CountsThem()
        {
            // Ring(5, 5, 5, 6, 5, 5) has three points, one fewer than the four a polygon ring
            // needs.
            var oneShort = Polygon(Square[0], Ring(5, 5, 5, 6, 5, 5));
            var allShort = Polygon(Ring(5, 5, 5, 6, 5, 5), Ring(7, 7, 7, 8, 7, 7));
            var line = new Polyline { SpatialReference = new SpatialReference("") };
            line.Paths.Add(Ring(1, 1));

            Assert.AreEqual("1 ring have less than 4 points", oneShort.ValidDetail());
            Assert.AreEqual("All 2 rings have less than the mininum number of points (4)", allShort.ValidDetail());
            Assert.AreEqual("Not enough points (minimum 2, actual 1)", line.ValidDetail());
            // The all-short polygon is expected to drop out entirely, and the other to keep only
            // its square.
            Assert.AreEqual(1, new[] { oneShort, allShort }.RemoveShortParts().Single().Parts().Count());
        }
    }
}
