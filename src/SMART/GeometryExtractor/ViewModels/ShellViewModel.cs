/*
 * Drives the main window: it loads a shapefile onto the map, lets the user toggle feature
 * selection by clicking, and turns the union of the selected shapes into WKT for the clipboard.
 * Files arrive by drag-and-drop or a file dialog and are read by a coroutine that shows the busy
 * indicator, runs a ShapefileLoader and hides the indicator again. Each selection change rebuilds
 * the WKT unless the selection is large; then a placeholder is shown and the union is built on
 * Copy. A tiled base map layer follows network availability, and Rescue cancels loading and shows
 * errors.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Diagnostics;
using System.Net;

using Caliburn.Micro;
using StructureMap;
using Microsoft.Win32;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;

using SMART.GeometryExtractor.Helpers;
using SMART.GeometryExtractor.Views;
using SMART.GeometryExtractor.Interfaces;

using SMART.GeometryExtractor.Extensions;

using Microsoft.SqlServer.Types;

namespace SMART.GeometryExtractor.ViewModels {
    /// <summary>
    /// Map and GraphicLayer are set only in OnViewLoaded, so the view must load before any
    /// shapefile action runs.
    /// </summary>
    public class ShellViewModel : Conductor<IScreen>.Collection.OneActive, IShell {
        private const String BaseMapLayerName = "arcgisBaseMap";
        /// <summary>
        /// A selection with more vertices than this skips the immediate union: 12,000 vertices
        /// shows the placeholder, while exactly 10,000 still builds the union at once.
        /// </summary>
        private const Int32 DelayGenerationPointCutoff = 10000;
        /// <summary>
        /// Copy compares WKT with this exact text to tell that the union is still pending, so the
        /// same string drives both the display and that check.
        /// </summary>
        private const String DelayGenerationWktPlaceholder = "Complex shape detected. Click Copy Shape to view & copy coordinates to clipboard";
        private ShellView _view;
        private readonly IWindowManager windowManager;
        /// <summary>
        /// Kept so that CancelDrop can cancel the most recent load.
        /// </summary>
        private ShapefileLoader _shpLoader;
        private Boolean _invalidSelected;
        private IEnumerable<Graphic> _innerGraphics;
        private Boolean _isBusy = false;
        private Geometry _zoomGeometry = null;
        private String _wkt = String.Empty;
        private Int32? _unionedVertexCount = null;

        /// <summary>
        /// The Graphics setter rejects null, so the constructor starts it as an empty sequence;
        /// this lets SelectAll and ClearSelection run before any file loads.
        /// </summary>
        [DefaultConstructor]
        public ShellViewModel(IWindowManager windowManager, IEventAggregator events) {
            this.Events = events;
            this.Events.Subscribe(this);

            this.windowManager = windowManager;

            var info = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            this.DisplayName = "ForMAP ShapeUp " + info.ProductVersion;

            // Sets TLS 1.2 process-wide for the .NET web requests made by this application.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            NetworkChange.NetworkAvailabilityChanged += NetworkChange_NetworkAvailabilityChanged;

            // Set through the properties so that change notifications go out and bindings start in
            // a known state.
            WKT = String.Empty;
            InvalidSelected = false;
            Graphics = Enumerable.Empty<Graphic>();
        }

        public IContainer Container {
            get;
            private set;
        }

        internal IEventAggregator Events {
            get;
            private set;
        }

        public String WKT {
            get { return _wkt; }
            set {
                _wkt = value;
                NotifyOfPropertyChange(() => WKT);
            }
        }

        public Int32? UnionedVertexCount {
            get { return _unionedVertexCount; }
            set {
                _unionedVertexCount = value;
                NotifyOfPropertyChange("UnionedVertexCount");
            }
        }

        public Boolean InvalidSelected {
            get { return _invalidSelected; }
            private set {
                _invalidSelected = value;
                NotifyOfPropertyChange("InvalidSelected");
            }
        }

        public Map Map {
            get;
            private set;
        } 

        public GraphicsLayer GraphicLayer {
            get;
            private set;
        }

        /// <summary>
        /// Holds the loaded features; selection changes, WKT generation and SetSelectedAll all read
        /// from it.
        /// </summary>
        private IEnumerable<Graphic> Graphics {
            get { return _innerGraphics; }
            set {
                if (value == null)
                    throw new ArgumentNullException("value");

                _innerGraphics = value;
            }
        }

        // Is the window in it's busy state?
        public Boolean IsBusy {
            get { return _isBusy; }
            set {
                _isBusy = value;
                NotifyOfPropertyChange(() => IsBusy);
            }
        }

        public Geometry ZoomGeometry {
            get { return _zoomGeometry; }
            set {
                _zoomGeometry = value;
                NotifyOfPropertyChange(() => ZoomGeometry);
            }
        } 

        /// <summary>
        /// Builds the union from the selected geometries: short parts are dropped, each shape is
        /// converted to SqlGeometry and made valid, and the results are merged into one. An empty
        /// selection clears WKT and the vertex count.
        /// </summary>
        private void GenerateWkt() {
            SqlGeometry sqlUnion;
            if (Graphics.Selection().Any())
                sqlUnion = Graphics.Selection().Geometries().RemoveShortParts().Select(g => g.ToMSSql().MakeValid()).UnionGeoms();
            else
                sqlUnion = null;

            if (sqlUnion != null) {
                WKT = sqlUnion.AsWkt();
                UnionedVertexCount = (int)sqlUnion.STNumPoints();
            }
            else {
                WKT = string.Empty;
                UnionedVertexCount = null;
            }

            // Check invalids
            InvalidSelected = Graphics.Selection().Geometries().Any(g => !g.IsValid());
        }
           
        /// <summary>
        /// The vertex count is summed over the whole selection, so two shapes of 6,000 vertices
        /// each (12,000 in total) take the placeholder branch.
        /// </summary>
        private void OnSelectionChanged() {
            if (Graphics.Selection().NumVertices() > DelayGenerationPointCutoff)
            {
                WKT = DelayGenerationWktPlaceholder;
                UnionedVertexCount = null;
                // Validity is still refreshed on this path, so the invalid-shape flag stays
                // current while the WKT is deferred.
                InvalidSelected = Graphics.Selection().Geometries().Any(g => !g.IsValid());
            }
            else
                GenerateWkt();
        }

        private void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs args) {
            // The event comes on a background thread, so the map's layers are changed on the UI thread.
            Application.Current.Dispatcher.BeginInvoke(new System.Action(() => {
                if (args.IsAvailable)
                    AddBasemapLayer();
                else
                    RemoveBasemapLayer();
            }));
        }

        /// <summary>
        /// Does nothing before the view has loaded, while Map is null. The name check keeps
        /// repeated availability events from inserting a second base map.
        /// </summary>
        private void AddBasemapLayer() {
            if (Map != null) {
                // Always add a base map as the first layer when we have the ability to do so
                if (Config.HasBaseMapUrl && Map.Layers[BaseMapLayerName] == null) {
                    ArcGISTiledMapServiceLayer baseMap = new ArcGISTiledMapServiceLayer {
                            ID = BaseMapLayerName,
                            Url = Config.BaseMapURL
                    };
                    // Index 0 places the base map beneath the shapefile graphics layer.
                    Map.Layers.Insert(0, baseMap);
                }
            }
        }

        private void RemoveBasemapLayer() {
            if (Map != null) {
                // Remove the base map (since we can't access it)
                Layer baseMap = Map.Layers[BaseMapLayerName];
                if (baseMap != null) {
                    Map.Layers.Remove(baseMap);
                }
            }
        }

        /// <summary>
        /// Wraps a single Messenger in an enumerable so that Coroutine.BeginExecute can run it, as
        /// Rescue does.
        /// </summary>
        private IEnumerable<IResult> ShowMessageBox(String message, String caption, MessageBoxImage img, MessageBoxTypes messageboxType) {
            Messenger messenger = new Messenger {
                MessageBoxImageType = img,
                MessageBoxType = messageboxType,
                Caption = caption,
                Message = message
            };

            yield return messenger;
        }

        private void OnGraphicsLayerMouseDown(object sender, GraphicMouseButtonEventArgs args) {
            // Toggle selection
            args.Graphic.ToggleSelected();
            // Marks the click as handled before the selection-dependent state is refreshed.
            args.Handled = true;

            OnSelectionChanged();
        }

        /// <summary>
        /// Clears the layer and the selection first, so a missing file or an empty result leaves an
        /// empty map. Each yield waits for that result's Completed, so the loader has finished
        /// before its Graphics are read.
        /// </summary>
        private IEnumerable<IResult> ReadShapeFile(String path) {
            GraphicLayer.GraphicsSource = null;
            this.ClearSelection();
            yield return Loader.Show("Loading....");

            if (File.Exists(path)) {
                _shpLoader = new ShapefileLoader(path);

                yield return _shpLoader;
                if (_shpLoader.Graphics.Count() > 0) {
                    // Materialized once, so the reset loop, the Graphics field and the layer all
                    // share the same Graphic instances.
                    var graphics = _shpLoader.Graphics.ToList();
                    foreach (Graphic g in graphics) {
                        // Reset the selectection state & apply the shapeup symbol
                        g.SetSelected(false);
                        g.SetShapeUpSymbol();
                    }

                    Graphics = graphics;
                    GraphicLayer.GraphicsSource = graphics;
                    // Zooms to the combined extent of all features, expanded by 1.2 to leave a
                    // margin.
                    ZoomGeometry = graphics.CombinedExtent().Expand(1.2);
                }
            }

            // Hide busy animation
            yield return Loader.Hide();
        }

        /// <summary>
        /// The view supplies Map and the layer named ShapefileGraphic; without that layer, clicks
        /// never toggle selection.
        /// </summary>
        protected override void OnViewLoaded(Object view) {
            base.OnViewLoaded(view);
            _view = view as ShellView;

            if (_view == null) return;
            Map = _view.SMARTMap;

            GraphicLayer = Map.Layers["ShapefileGraphic"] as GraphicsLayer;
            if (GraphicLayer != null)
                GraphicLayer.MouseLeftButtonDown += OnGraphicsLayerMouseDown;

            // The first base map depends on availability at load time; later changes arrive
            // through the network event.
            if (NetworkInterface.GetIsNetworkAvailable()) AddBasemapLayer();
        }

        /// <summary>
        /// A selection deferred as too large is unioned now, before copying; an empty WKT copies
        /// nothing.
        /// </summary>
        public void Copy() {
            if (WKT == DelayGenerationWktPlaceholder) {
                GenerateWkt();
            }

            if (!String.IsNullOrEmpty(WKT)) {
                // Set Clipboard
                Clipboard.SetData(DataFormats.Text, WKT);
            }
        }

        /// <summary>
        /// Changes every loaded feature and then refreshes the WKT once, not once per feature.
        /// </summary>
        private void SetSelectedAll(Boolean selected) {
            foreach (Graphic g in Graphics) {
                g.SetSelected(selected);
            }

            // Update 
            OnSelectionChanged();
        }

        // Selects all
        public void SelectAll() {
            SetSelectedAll(true);
        }

        public void ClearSelection() {
            SetSelectedAll(false);
        }

        /// <summary>
        /// Runs two separate coroutines with the shell view as context, so Loader and Messenger can
        /// find the busy indicator and the window. One cancels any shapefile load and hides the
        /// indicator; the other shows the exception message.
        /// </summary>
        public Boolean Rescue(Exception ex) {
            ActionExecutionContext ctx = new ActionExecutionContext();
            ctx.View = _view;

            Coroutine.BeginExecute(CancelDrop().GetEnumerator(), ctx);

            ctx = new ActionExecutionContext();
            ctx.View = _view;
            Coroutine.BeginExecute(ShowMessageBox(ex.Message, "Error", MessageBoxImage.Error, MessageBoxTypes.OK).GetEnumerator(), ctx);

            return true;
        }

        // Allow a coroutine to be executed, converts drop event to an enumerable
        public IEnumerable<IResult> OnDrop(DragEventArgs args) {
            // Only file drops are handled, and only the first dropped path is read; any other drop
            // returns null.
            if (args.Data.GetDataPresent(DataFormats.FileDrop)) {
                String[] elements = args.Data.GetData(DataFormats.FileDrop, true) as string[];

                return ReadShapeFile(elements[0]);
            }

            return null;
        }

        /// <summary>
        /// Cancels only the most recently created loader, then hides the busy indicator.
        /// </summary>
        public IEnumerable<IResult> CancelDrop() {
            if (_shpLoader != null)
                _shpLoader.CancelTask();

            yield return Loader.Hide();
        }

        // Provide dialog for selecting a shapefile
        public IEnumerable<IResult> OpenFileBrowser() {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Shapefiles (*.shp)|*.shp";
            dialog.ShowDialog();

            // A cancelled dialog leaves FileName empty, which returns null instead of a load
            // coroutine.
            if (!String.IsNullOrEmpty(dialog.FileName))
                return ReadShapeFile(dialog.FileName);

            return null;
        }
    }
}
