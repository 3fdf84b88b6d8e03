/*
 * Loads a test shapefile through ShapefileLoader and checks the graphics it yields and the errors
 * that surface only when they are enumerated. It also checks the union of picked shapes as SQL
 * Server geometry. Load runs the loader and blocks until its Completed event fires or a 30 second
 * limit passes.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using ESRI.ArcGIS.Client.Geometry;
using Microsoft.SqlServer.Types;
using NUnit.Framework;
using OSGeo.OGR;
using SMART.GeometryExtractor.Extensions;
using SMART.GeometryExtractor.Helpers;

namespace ShapeUp.CoreTests
{
    /// <summary>
    /// NUnit runs this once before any test in the namespace, so OGR's drivers are registered
    /// before a shapefile is opened.
    /// </summary>
    [SetUpFixture]
    public class StartUp
    {
        [OneTimeSetUp]
        public void RegisterDrivers()
        {
            Ogr.RegisterAll();
        }
    }

    /// <summary>
    /// Two adjacent one-degree squares and a record with no shape in EPSG:4326, read and picked as
    /// ShellViewModel does.
    /// </summary>
    public class ShapefileTests
    {
        private static ShapefileLoader Load(string path)
        {
            // A plain SynchronizationContext posts work to the thread pool, so anything posted to
            // the current context can run while this thread blocks in Wait.
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            var loader = new ShapefileLoader(path);
            var completed = new ManualResetEventSlim();
            loader.Completed += (s, e) => completed.Set();
            loader.Execute(null);
            Assert.IsTrue(completed.Wait(TimeSpan.FromSeconds(30)));
            return loader;
        }

        private static string SquaresPath
        {
            get { return Path.Combine(TestContext.CurrentContext.TestDirectory, "Data", "squares.shp"); }
        }

        [Test]
        public void Load_GivesEveryShapeInWebMercator()
        {
            var graphics = Load(SquaresPath).Graphics.ToList();

            // The record with no shape is left out.
            Assert.AreEqual(2, graphics.Count);
            var square = (Polygon)graphics[0].Geometry;
            // One degree of longitude at the equator in Web Mercator is 6378137 × π / 180 ≈
            // 111319.49 metres.
            Assert.AreEqual(111319.49, square.Extent.XMax, 0.01);
            Assert.AreEqual(0, square.Extent.XMin, 0.01);
            StringAssert.StartsWith("PROJCS[\"WGS_1984_Web_Mercator_Auxiliary_Sphere\"", square.SpatialReference.WKT);
        }

        [Test]
        public void Load_EmptyPath_FailsWhenGraphicsAreRead()
        {
            var loader = Load("");

            // Load itself succeeds; the failure is expected only once Graphics is enumerated.
            Assert.Throws<ArgumentNullException>(() => loader.Graphics.ToList());
        }

        [Test]
        public void Load_WithoutProjection_FailsWhenGraphicsAreRead()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            // The .prj file is left out, so the copy has no projection.
            foreach (string extension in new[] { ".shp", ".shx", ".dbf" })
                File.Copy(Path.ChangeExtension(SquaresPath, extension), Path.Combine(folder, "squares" + extension));

            var loader = Load(Path.Combine(folder, "squares.shp"));

            Assert.Throws<OgrException>(() => loader.Graphics.ToList());
            Directory.Delete(folder, true);
        }

        [Test]
        public void Wkt_OfAdjacentPickedSquares_IsOnePolygon()
        {
            var graphics = Load(SquaresPath).Graphics.ToList();
            graphics.ForEach(g => g.Selected = true);

            var union = graphics.Selection().Geometries().RemoveShortParts().Select(g => g.ToMSSql().MakeValid()).UnionGeoms();

            StringAssert.StartsWith("POLYGON ((", union.AsWkt());
            // Two adjacent squares merge into one ring of 7 points: four outer corners, the two
            // ends of the shared edge kept as vertices, and the closing point.
            Assert.AreEqual(7, (int)union.STNumPoints());
            Assert.IsFalse(graphics.Selection().Geometries().Any(g => !g.IsValid()));
        }

        [Test]
        public void Wkt_OfNothingPicked_IsNothing()
        {
            var graphics = Load(SquaresPath).Graphics.ToList();

            // With nothing selected, the union of the empty sequence is expected to be null.
            Assert.IsNull(graphics.Selection().Geometries().RemoveShortParts().Select(g => g.ToMSSql().MakeValid()).UnionGeoms());
        }
    }
}
