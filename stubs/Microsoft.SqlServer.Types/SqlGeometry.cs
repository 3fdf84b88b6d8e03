// Stand-in for Microsoft.SqlServer.Types' SqlGeometry, whose native spatial library exists only
// for Windows: the members the program calls, handed on to NetTopologySuite.
using System.Data.SqlTypes;
using NetTopologySuite.Geometries;
using NetTopologySuite.Geometries.Utilities;
using NetTopologySuite.IO;
using NetTopologySuite.Operation.Valid;

namespace Microsoft.SqlServer.Types
{
    public class SqlGeometry
    {
        private readonly Geometry _geometry;

        private SqlGeometry(Geometry geometry)
        {
            _geometry = geometry;
        }

        public static SqlGeometry STGeomFromText(SqlChars geometryTaggedText, int srid)
        {
            // Bad text throws NetTopologySuite's ParseException here, not SqlGeometry's
            // FormatException.
            var geometry = new WKTReader().Read(new string(geometryTaggedText.Value));
            geometry.SRID = srid;
            return new SqlGeometry(geometry);
        }

        public SqlGeometry MakeValid()
        {
            return new SqlGeometry(GeometryFixer.Fix(_geometry));
        }

        public SqlGeometry STUnion(SqlGeometry other)
        {
            return new SqlGeometry(_geometry.Union(other._geometry));
        }

        /// <summary>
        /// Every point, closing points of rings included.
        /// </summary>
        public SqlInt32 STNumPoints()
        {
            return new SqlInt32(_geometry.NumPoints);
        }

        public SqlChars STAsText()
        {
            return new SqlChars(new WKTWriter().Write(_geometry).ToCharArray());
        }

        public SqlBoolean STIsValid()
        {
            return new SqlBoolean(_geometry.IsValid);
        }

        public string IsValidDetailed()
        {
            var error = new IsValidOp(_geometry).ValidationError;
            // SqlGeometry puts a numbered code before its text; here a valid shape gives just
            // "Valid".
            return error == null ? "Valid" : error.ToString();
        }
    }
}
