using EsriSlWkt.Converters.WellKnownBinary;
using ESRI.ArcGIS.Client.Geometry;

namespace EsriSlWkt.Converters.WellKnownBinary
{
}
