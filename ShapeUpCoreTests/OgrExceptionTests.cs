/*
 * Checks three things: OgrException.Check throws only for an error code, carrying the code and its
 * constant's name as the message; constructing one for OGRERR_NONE is refused; and an unknown code
 * is described by its number.
 */
using System;
using NUnit.Framework;
using OSGeo.OGR;
using SMART.GeometryExtractor.Helpers;

namespace ShapeUp.CoreTests
{
    public class OgrExceptionTests
    {
        [Test]
        public void Check_ThrowsOnlyForAnError()
        {
            Assert.DoesNotThrow(() => OgrException.Check(Ogr.OGRERR_NONE));

            var ex = Assert.Throws<OgrException>(() => OgrException.Check(Ogr.OGRERR_CORRUPT_DATA));
            Assert.AreEqual(Ogr.OGRERR_CORRUPT_DATA, ex.Code);
            Assert.AreEqual("OGRERR_CORRUPT_DATA", ex.Message);
            Assert.Throws<ArgumentException>(() => new OgrException(Ogr.OGRERR_NONE));
        }

        [Test]
        public void Describe_OfUnknownCode_GivesTheNumber()
        {
            Assert.AreEqual("Unknown OGR error code: 42", OgrException.Describe(42));
        }
    }
}
