// Stand-in for ESRI's ArcGIS map control for WPF (assembly ESRI.ArcGIS.Client): the symbols the
// program gives its graphics, kept and never drawn.
using System.Windows.Media;

namespace ESRI.ArcGIS.Client.Symbols
{
    public abstract class Symbol
    {
    }

    public abstract class FillSymbol : Symbol
    {
    }

    public abstract class LineSymbol : Symbol
    {
    }

    public abstract class MarkerSymbol : Symbol
    {
    }

    public class SimpleFillSymbol : FillSymbol
    {
        public Brush Fill { get; set; }

        public Brush BorderBrush { get; set; }

        public double BorderThickness { get; set; }
    }

    public class SimpleLineSymbol : LineSymbol
    {
        public enum LineStyle
        {
            Solid
        }

        public Brush Color { get; set; }

        public LineStyle Style { get; set; }

        public double Width { get; set; }
    }

    public class SimpleMarkerSymbol : MarkerSymbol
    {
        public Brush Color { get; set; }
    }
}
