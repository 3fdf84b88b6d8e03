/*
 * Builds ArcGIS map symbols for shapes according to a display state. SymbolForType picks a marker,
 * line or fill symbol by geometry type and colours it from the state's entry in SymbolColors.
 * Fills reuse the state colour at low opacity under a fully opaque border of the shared line
 * width.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Symbols;
using System.Windows;
using System.Windows.Media;
using Geometry = ESRI.ArcGIS.Client.Geometry.Geometry;

namespace SMART.GeometryExtractor.Helpers
{
    public static class ShapeUpSymbols
    {
        /// <summary>
        /// Used both as the line width and as the fill border thickness, so outlines of lines and
        /// polygons have the same weight.
        /// </summary>
        private const int LineWidth = 2;

        /// <summary>
        /// Only Default and Selected have colours. StateColor throws KeyNotFoundException for any
        /// state missing here.
        /// </summary>
        private static readonly IDictionary<ShapeUpDisplayState, Color> SymbolColors
            = new Dictionary<ShapeUpDisplayState, Color> {
                {ShapeUpDisplayState.Default, Colors.Yellow},
                {ShapeUpDisplayState.Selected, Colors.Red}
            };

        /// <summary>
        /// adds an alpha channel to an existing color - useful for filling in polygon areas
        /// </summary>
        /// <param name="c"></param>
        /// <param name="alpha">Alpha channel byte value - 0 is transparent and 255 is opaque</param>
        /// <returns></returns>
        private static Color WithAlpha(this Color c, byte alpha)
        {
            return Color.FromArgb(alpha, c.R, c.G, c.B);
        }

        /// <summary>
        /// An alpha of 64 out of 255 makes the fill about a quarter opaque, so the map shows
        /// through the shape while the border stays solid.
        /// </summary>
        private static FillSymbol MakePolygonSymbol(Color c)
        {
            return new SimpleFillSymbol
            {
                Fill = new SolidColorBrush(WithAlpha(c, 64)),
                BorderBrush = new SolidColorBrush(c),
                BorderThickness = LineWidth
            };
        }

        private static LineSymbol MakeLineSymbol(Color c)
        {
            return new SimpleLineSymbol
            {
                Color = new SolidColorBrush(c),
                Style = SimpleLineSymbol.LineStyle.Solid,
                Width = LineWidth
            };
        }

        private static MarkerSymbol MakePointSymbol(Color c)
        {
            return new SimpleMarkerSymbol { Color = new SolidColorBrush(c) };
        }

        /// <summary>
        /// Same layout as MakePolygonSymbol but always orange, independent of any display state.
        /// </summary>
        private static Symbol InvalidPolygonSymbol()
        {
            return new SimpleFillSymbol
            {
                Fill = new SolidColorBrush(Color.FromArgb(64, Colors.Orange.R, Colors.Orange.G, Colors.Orange.B)),
                BorderBrush = new SolidColorBrush(Colors.Orange),
                BorderThickness = LineWidth
            };
        }

        public static Color StateColor(this ShapeUpDisplayState s)
        {
            return SymbolColors[s];
        }

        /// <summary>
        /// Each call returns a new symbol object. Types are compared for exact equality, so a class
        /// derived from Polygon passes the Geometry check but matches no branch and reaches the
        /// final throw.
        /// </summary>
        public static Symbol SymbolForType(this ShapeUpDisplayState s, Type geomType)
        {
            if (null == geomType)
            {
                throw new ArgumentNullException("geomType");
            }

            if (!typeof (Geometry).IsAssignableFrom(geomType))
            {
                throw new ArgumentException(geomType.FullName + " does not inheret from " + typeof(Geometry).FullName, "geomType");
            }

            if (geomType == typeof (MapPoint) || geomType == typeof (MultiPoint))
            {
                return MakePointSymbol(s.StateColor());
            }

            if (geomType == typeof (Polyline))
            {
                return MakeLineSymbol(s.StateColor());
            }

            if (geomType == typeof (Envelope) || geomType == typeof (Polygon))
            {
                return MakePolygonSymbol(s.StateColor());
            }

            throw new ArgumentException("Unknown geometry type: " + geomType.FullName, "geomType");
        }
    }
}
