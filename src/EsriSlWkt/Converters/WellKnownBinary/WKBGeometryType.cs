/*
 * Numeric geometry type codes for well-known binary, one per kind from point through geometry
 * collection.
 */
using ESRI.ArcGIS.Client.Geometry;
using EsriSlWkt.Converters.WellKnownBinary; 

namespace EsriSlWkt.Converters.WellKnownBinary
{
    enum WKBGeometryType:uint
    {
        wkbPoint = 1, 
        wkbLineString = 2, 
        wkbPolygon = 3, 
        wkbMultiPoint = 4, 
        wkbMultiLineString = 5, 
        wkbMultiPolygon = 6, 
        wkbGeometryCollection = 7
    }
}
