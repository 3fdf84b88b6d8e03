/*
 * Attached property that zooms a Map whenever a geometry is assigned to it. Each change runs
 * OnMapZoomGeometryChanged. If the map has no extent yet, the extent is set directly to the
 * geometry's extent. Otherwise a point is framed by a window sized from the map's ActualWidth and
 * ActualHeight. Any other geometry is framed by its extent grown by 30% in each dimension.
 */
using System;

using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using System.Windows;

namespace SMART.GeometryExtractor.Extensions
{
    public static class MapExtentHelper
    {
        /// <summary>
        /// The change callback only fires when the value differs, so assigning the same geometry
        /// again does not zoom again.
        /// </summary>
        public static readonly DependencyProperty MapZoomGeometryProperty =
            DependencyProperty.RegisterAttached("MapZoomGeometry", typeof(Geometry), typeof(MapExtentHelper),
            new PropertyMetadata(OnMapZoomGeometryChanged));

        public static Geometry GetMapZoomGeometry(DependencyObject d)
        {
            return (Geometry)d.GetValue(MapZoomGeometryProperty);
        }

        public static void SetMapZoomGeometry(DependencyObject d, Geometry value)
        {
            d.SetValue(MapZoomGeometryProperty, value);
        }

        private static Envelope GetDisplayExtent(Envelope envelope, double mapHeight, double mapWidth)
        {
            // Each side is pushed out by the constant times half the map size; for mapWidth 800,
            // deltaX is about 119.43.
            double deltaX = 0.2985821417389691*mapWidth/2;
            double deltaY = 0.2985821417389691*mapHeight/2;
            return new Envelope(envelope.XMin - deltaX, envelope.YMin - deltaY, envelope.XMax + deltaX, envelope.YMax + deltaY);
        }

        private static Envelope GetDisplayExtent(MapPoint point, double mapHeight, double mapWidth)
        {
            double deltaX = 0.2985821417389691 * mapWidth / 2;
            double deltaY = 0.2985821417389691 * mapHeight / 2;
            // Builds a box centred on the point; for mapWidth 800 the half-width is about 119.43,
            // giving a total width of about 238.87.
            return new Envelope(point.X - deltaX, point.Y - deltaY, point.X + deltaX, point.Y + deltaY);
        }

        private static void OnMapZoomGeometryChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Map map = d as Map;
            // The property is only meaningful on a Map, so any other owner throws.
            if (map == null)
                throw new ArgumentException("DependencyObject must be of type ESRI.ArcGIS.Client.Map");

            Geometry g = GetMapZoomGeometry(map);
            if (map.Extent == null)
            {
                map.Extent = g.Extent;
            }
            else
            {
                // Assigning null leaves the map where it is.
                if (g != null)
                {
                    if (g is MapPoint)
                        map.ZoomTo(GetDisplayExtent((MapPoint)g, map.ActualHeight, map.ActualWidth));
                    else
                    {
                        // Example: a 100 by 50 extent gives deltaX 30 and deltaY 15. Each side
                        // moves out by 15 and 7.5, giving 130 by 65.
                        double deltaX = g.Extent.Width * 0.3;
                        double deltaY = g.Extent.Height * 0.3;
                        Envelope displayExtent = new Envelope(g.Extent.XMin - deltaX / 2, g.Extent.YMin - deltaY / 2, g.Extent.XMax + deltaX / 2,
                            g.Extent.YMax + deltaY / 2);
                        map.ZoomTo(displayExtent);
                    }
                }
            }
        }
    }
}
