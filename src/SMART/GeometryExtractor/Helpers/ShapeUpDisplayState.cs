/*
 * Selection display state of a graphic, passed to ShapeUpSymbols to choose its symbol.
 */
using ESRI.ArcGIS.Client.Symbols;
using ESRI.ArcGIS.Client.Geometry;

namespace SMART.GeometryExtractor.Helpers
{
    public enum ShapeUpDisplayState
    {
        Default,
        Selected
    }
}
