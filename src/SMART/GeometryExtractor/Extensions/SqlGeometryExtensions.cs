/*
 * Unions a sequence of SQL Server geometries into one. No items gives null and a single item is
 * returned unchanged, without MakeValid. Otherwise every item is made valid and merged pairwise
 * from left to right with STUnion.
 */
using System;
using System.Linq;
using Microsoft.SqlServer.Types;

namespace SMART.GeometryExtractor.Extensions
{
    public static class SqlGeometryExtensions
    {
        public static SqlGeometry UnionGeoms(this System.Collections.Generic.IEnumerable<SqlGeometry> geoms)
        {
            if (geoms == null) throw new ArgumentNullException("geoms");
            int count = geoms.Count();
            if (count == 0)
            {
                return null;
            }
            if (count == 1)
            {
                return geoms.Single();
            }
            return geoms.Select(g => g.MakeValid()).Aggregate((g1, g2) => g1.STUnion(g2));
        }
    }
}
