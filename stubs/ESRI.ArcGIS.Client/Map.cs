// Stand-in for ESRI's ArcGIS map control for WPF (assembly ESRI.ArcGIS.Client): the map, its layers
// and graphics hold what the program gives them; it draws nothing and fetches no tiles.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Markup;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Symbols;

namespace ESRI.ArcGIS.Client
{
    public class Graphic
    {
        public ESRI.ArcGIS.Client.Geometry.Geometry Geometry { get; set; }

        public Symbol Symbol { get; set; }

        public bool Selected { get; set; }
    }

    public class GraphicMouseButtonEventArgs : EventArgs
    {
        public Graphic Graphic { get; set; }

        public bool Handled { get; set; }
    }

    public class Layer
    {
        public string ID { get; set; }
    }

    public class GraphicsLayer : Layer
    {
        public IEnumerable<Graphic> GraphicsSource { get; set; }

        public event EventHandler<GraphicMouseButtonEventArgs> MouseLeftButtonDown = delegate { };
    }

    public class ArcGISTiledMapServiceLayer : Layer
    {
        public string Url { get; set; }
    }

    public class LayerCollection : ObservableCollection<Layer>
    {
        /// <summary>
        /// The layer with this ID, or null when there is none.
        /// </summary>
        public Layer this[string id]
        {
            get { return this.FirstOrDefault(l => l.ID == id); }
        }
    }

    [ContentProperty("Layers")]
    public class Map : Control
    {
        private readonly LayerCollection _layers = new LayerCollection();

        public LayerCollection Layers
        {
            get { return _layers; }
        }

        public Envelope Extent { get; set; }

        public void ZoomTo(ESRI.ArcGIS.Client.Geometry.Geometry geometry)
        {
            Extent = geometry.Extent;
        }
    }
}
