/*
 * Helpers for map graphics that keep each graphic's symbol in step with its selection state and
 * summarise collections: selected items, combined extent, vertex total and geometries. SetSelected
 * and ToggleSelected change Selected and then call SetShapeUpSymbol, which asks ShapeUpSymbols for
 * a symbol by display state and the runtime type of the geometry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using SMART.GeometryExtractor.Helpers;

namespace SMART.GeometryExtractor.Extensions
{
    public static class GraphicExtensions
    {
        /// <summary>
        /// Set the symbol for display based on the ShapeUp symbol mapping, using a mapping based on XGeometryType,
        /// Graphic.Selected, ...
        /// </summary>
        public static void SetShapeUpSymbol(this Graphic g)
        {
            ShapeUpDisplayState state = g.Selected ? ShapeUpDisplayState.Selected : ShapeUpDisplayState.Default;
            // g.Geometry must be non-null because its runtime type picks the symbol.
            g.Symbol = ShapeUpSymbols.SymbolForType(state, g.Geometry.GetType());
        }


        public static void SetSelected(this Graphic g, bool selected)
        {
            if (g == null)
            {
                throw new ArgumentNullException("g");
            }
            // The symbol is reassigned only when the state really changes, so setting the same
            // value twice does no work.
            if (g.Selected != selected)
            {
                g.Selected = selected;
                g.SetShapeUpSymbol();
            }
        }

        public static void ToggleSelected(this Graphic g)
        {
            g.SetSelected(!g.Selected);
        }

        public static Envelope CombinedExtent(this IEnumerable<Graphic> graphics)
        {
            if (graphics == null)
            {
                throw new ArgumentNullException("graphics");
            }
            // Aggregate has no seed, so an empty sequence throws InvalidOperationException; two
            // graphics are merged by a chain of Union calls.
            return graphics.Select(g => g.Geometry.Extent).Aggregate((e1, e2) => e1.Union(e2));
        }

        public static IEnumerable<Graphic> Selection(this IEnumerable<Graphic> graphics)
        {
            return graphics.Where(g => g.Selected);
        }

        public static int NumVertices(this IEnumerable<Graphic> graphics)
        {
            // An empty sequence sums to 0.
            return graphics.Select(g => g.Geometry.NumVerticies()).Sum();
        }

        public static IEnumerable<Geometry> Geometries(this IEnumerable<Graphic> graphics)
        {
            return graphics.Select(g => g.Geometry);
        }
    }
}
