/*
 * Converts geometries and spatial references between SQL Server SqlGeometry, GDAL's OGR/OSR
 * objects and ArcGIS client geometry. Esri geometry reaches SQL Server as WKT from GeometryToWKT,
 * parsed by STGeomFromText with the Esri reference's WKID as SRID, and SqlGeometry returns as WKT
 * via STAsText. OGR geometry becomes Esri geometry through a WKB byte buffer read by
 * GeometryFromWKB. Its OSR reference is cloned, morphed to the ESRI dialect and re-exported as
 * WKT. Every OGR status code is passed through OgrException.Check.
 */
using System;
using Microsoft.SqlServer.Types;
using OSGeo.OGR;
using OSGeo.OSR;
using EsriSlWkt.Converters.WellKnownBinary;
using EsriGeometry = ESRI.ArcGIS.Client.Geometry.Geometry;
using System.Data.SqlTypes;
using EsriSlWkt.Converters.WellKnownText;
using EsriSlWkt.Converters;
using SMART.GeometryExtractor.Helpers;

namespace SMART.GeometryExtractor.Extensions
{
    public static class GeometryConverters
    {
        #region Parse to MS SQL
        public static SqlGeometry ParseToMSSql(string wkt, int srid)
        {
            return SqlGeometry.STGeomFromText(new SqlChars(wkt.ToCharArray()), srid);
        }
        #endregion Parse to MS SQL

        #region To MS SQL
        /// <summary>
        /// Uses WKT format
        /// </summary>
        public static SqlGeometry ToMSSql(this EsriGeometry g)
        {
            if (g == null)
            {
                throw new ArgumentNullException("g");
            }
            // g.SpatialReference is dereferenced here, so a geometry without a spatial reference
            // throws NullReferenceException rather than getting a default SRID.
            return ParseToMSSql(GeometryToWKT.Write(g), g.SpatialReference.WKID);
        }
        #endregion To MS SQL

        #region From MS SQL
        /// <summary>
        /// Returns WKT format
        /// </summary>
        public static string AsWkt(this SqlGeometry g)
        {
            if (g == null)
            {
                throw new ArgumentNullException("g");
            }
            return g.STAsText().ToSqlString().Value;
        }
        #endregion From MS SQL

        #region To ESRI
        /// <summary>
        /// Gives WKT format
        /// </summary>
        public static string ToWkt(this OSGeo.OSR.SpatialReference sr)
        {
            string wkt;
            OgrException.Check(sr.ExportToWkt(out wkt));
            return wkt;
        }

        public static ESRI.ArcGIS.Client.Geometry.SpatialReference ToEsri(this OSGeo.OSR.SpatialReference sr)
        {
            // Returns null instead of throwing, so an OGR geometry with no spatial reference
            // yields an Esri geometry whose SpatialReference is null.
            if (sr == null)
            {
                return null;
            }
            // MorphToESRI rewrites the reference in place, so it runs on a clone to leave the
            // caller's object untouched; the clone is disposed once its WKT has been read.
            using (var esrisr = sr.Clone())
            {
                OgrException.Check(esrisr.MorphToESRI());
                return new ESRI.ArcGIS.Client.Geometry.SpatialReference(esrisr.ToWkt());
            }
        }
        public static EsriGeometry ToEsri(this OSGeo.OGR.Geometry g)
        {
            if (g == null)
            {
                throw new ArgumentNullException("g");
            }
            // The buffer is sized exactly to WkbSize so ExportToWkb can fill it completely.
            var wkb = new byte[g.WkbSize()];
            OgrException.Check(g.ExportToWkb(wkb));
            var p = GeometryFromWKB.Parse(wkb);
            p.SpatialReference = g.GetSpatialReference().ToEsri();
            return p;
        }
        #endregion To ESRI
    }
}
