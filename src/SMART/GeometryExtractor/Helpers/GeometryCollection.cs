/*
 * Named list of ArcGIS Geometry objects; it adds no members of its own.
 */
using System.Collections.Generic;
using ESRI.ArcGIS.Client.Geometry;

namespace SMART.GeometryExtractor.Helpers {
    public class GeometryCollection : List<Geometry> {
    }
}
