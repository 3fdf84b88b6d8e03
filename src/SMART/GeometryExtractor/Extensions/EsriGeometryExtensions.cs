/*
 * Breaks ArcGIS geometries into their point collections and checks them for validity. The typed
 * Parts overloads and the Geometry dispatcher give a list of parts per shape, and the part counts
 * and vertex totals are built on them. RemoveShortParts drops polygon rings and polyline paths
 * that have fewer points than GetMinVerticesPerPart allows. The private ShortPartValidity compares
 * that result with the original to word a message. ValidDetail joins that message with a SQL
 * geometry validity check of the remaining parts, and returns ValidMessage when neither finds a
 * problem.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ESRI.ArcGIS.Client.Geometry;

namespace SMART.GeometryExtractor.Extensions
{
	public static class EsriGeometryExtensions
	{
		/// <summary>
		/// IsValid compares against this exact string, so ValidDetail must return it unchanged
		/// whenever no message is collected.
		/// </summary>
		public static readonly string ValidMessage = "Valid";

		/// <summary>
		/// Converts an Envelope type to a sequence of coordinates
		/// </summary>
		/// <param name="g"></param>
		/// <returns></returns>
		public static IEnumerable<PointCollection> Parts(this Envelope g)
		{
			if (null == g)
			{
				throw new ArgumentNullException("g");
			}

			var l = new List<PointCollection>(1);
			// Closed ring traced from the lower-left corner: XMin,YMin to XMin,YMax to XMax,YMax
			// to XMax,YMin and back to the start. That is five points in all, which clears the
			// four-point minimum for envelopes.
			l.Add(new PointCollection{
				new MapPoint(g.XMin, g.YMin),
				new MapPoint(g.XMin, g.YMax),
				new MapPoint(g.XMax, g.YMax),
				new MapPoint(g.XMax, g.YMin),
				new MapPoint(g.XMin, g.YMin)});
			return l;
		}

		public static IEnumerable<PointCollection> Parts(this MapPoint g)
		{
			if (null == g)
			{
				throw new ArgumentNullException("g");
			}

			var l = new List<PointCollection>(1);
			l.Add(new PointCollection { g }); //a MapPoint is basically just a coordinate
			return l;
		}

		public static IEnumerable<PointCollection> Parts(this MultiPoint g)
		{
			if (null == g)
			{
				throw new ArgumentNullException("g");
			}

			var l = new List<PointCollection>(1);
			l.Add(g.Points);
			return l;
		}

		public static IEnumerable<PointCollection> Parts(this Polyline g)
		{
			if (null == g)
			{
				throw new ArgumentNullException("g");
			}

			return g.Paths;
		}

		public static IEnumerable<PointCollection> Parts(this Polygon g)
		{
			if (null == g)
			{
				throw new ArgumentNullException("g");
			}

			return g.Rings;
		}

		/// <summary>
		/// Chooses the typed overload by runtime type. A geometry held in a Geometry-typed variable
		/// reaches this one, and any type other than the five listed throws.
		/// </summary>
		public static IEnumerable<PointCollection> Parts(this Geometry g)
		{
			if (null == g)
			{
				throw new ArgumentNullException("g");
			}

			if (g is Envelope)
			{
				return Parts((Envelope) g);
			}
			if (g is MapPoint)
			{
				return Parts((MapPoint) g);
			}
			if (g is MultiPoint)
			{
				return Parts((MultiPoint) g);
			}
			if (g is Polyline)
			{
				return Parts((Polyline) g);
			}
			if (g is Polygon)
			{
				return Parts((Polygon) g);
			}

			throw new ArgumentException("Unknown geometry type: " + g.GetType().FullName, "g");
		}

		/// <summary>
		/// Sums the point counts of every part, so a polygon with rings of 5 and 4 points gives 9
		/// and an envelope always gives 5. A null geometry throws from Parts.
		/// </summary>
		public static int NumVerticies(this Geometry g)
		{
			return g.Parts().Select(p => p.Count).Sum();
		}


		/// <summary>
		/// Filters once in the constructor and derives every count from the original and the
		/// filtered geometry.
		/// </summary>
		class ShortPartValidity
		{
			public Geometry Original { get; private set; }
			public Geometry NoShortGeom { get; private set; }

			public bool AllPartsShort
			{
				get { return null == NoShortGeom; }
			}

			/// <summary>
			/// For a polyline with three paths of 1, 4 and 6 points, the filtered copy keeps two
			/// paths, so this gives 3 - 2 = 1. When every part was dropped, it gives the full
			/// original count.
			/// </summary>
			public int ShortCount
			{
				get
				{
					int origCount = Original.Parts().Count();
					if (AllPartsShort) return origCount;
					return origCount - NoShortGeom.Parts().Count();
				}
			}

			public bool AnyPartsShort
			{
				get { return 0 < ShortCount; }
			}

			public static string GetPartName(Geometry g, bool plural)
			{
				if (null == g)
				{
					throw new ArgumentNullException("g");
				}

				string partName;
				if (g is MapPoint || g is MultiPoint)
				{
					partName = "point";
				} else if (g is Polyline)
				{
					partName = "path";
				} else if (g is Envelope || g is Polygon)
				{
					partName = "ring";
				} else
				{
					throw new ArgumentException("Unknown geometry type: " + g.GetType().FullName, "g");
				}

				if (plural)
				{
					partName += "s";
				}
				return partName;
			}

			public ShortPartValidity(Geometry g)
			{
				if (null == g)
				{
					throw new ArgumentNullException("g");
				}

				Original = g;
				NoShortGeom = g.RemoveShortParts();
			}

			/// <summary>
			/// Returns an empty string when no part is short. A lone short part, such as a
			/// one-point polyline path, yields "Not enough points (minimum 2, actual 1)".
			/// </summary>
			public string GetMessage()
			{
				if (AllPartsShort)
				{
					if (1 == Original.Parts().Count())
					{
						return string.Format("Not enough points (minimum {0}, actual {1})",
						                     GetMinVerticesPerPart(Original),
						                     Original.NumVerticies());
					}

					return string.Format("All {0} {1} have less than the mininum number of points ({2})",
					                     Original.Parts().Count(),
					                     GetPartName(Original, true),
					                     GetMinVerticesPerPart(Original));
				}

				if (AnyPartsShort)
				{
					return string.Format("{0} {1} have less than {2} points",
					                     ShortCount,
					                     GetPartName(Original, (1 < ShortCount)),
					                     GetMinVerticesPerPart(Original));
				}

				return string.Empty;
			}
		}

		public static int GetMinVerticesPerPart(Geometry g)
		{
			if (null == g)
			{
				throw new ArgumentNullException("g");
			}
			//esri point can have one or more coordinate
			if (g is MapPoint || g is MultiPoint)
			{
				return 1;
			}

			if (g is Polyline)
			{
				return 2;
			}

			if (g is Envelope || g is Polygon)
			{
				return 4;
			}

			throw new ArgumentException("Unknown geometry type: " + g.GetType().FullName, "g");
		}

		/// <summary>
		/// Returns null when every part is short and the same instance when none is. Otherwise it
		/// returns a new Polygon or Polyline holding only the parts that are long enough, with the
		/// original spatial reference. For example, a polygon with rings of 5 and 3 points comes
		/// back with just the 5-point ring.
		/// </summary>
		public static Geometry RemoveShortParts(this Geometry g)
		{
			if (null == g)
			{
				throw new ArgumentNullException("g");
			}

			if (g is Polygon || g is Polyline)
			{
				int minPartVerticies = GetMinVerticesPerPart(g);
				var parts = new ObservableCollection<PointCollection>(
					from p in g.Parts()
					where minPartVerticies <= p.Count //enough verticies to create a valid part
					select p);
				if (!parts.Any()) //all the parts are too small, return nothing
				{
					return null;
				}

				if (parts.Count == g.Parts().Count()) //all parts are valid: return the same geometry 
				{
					return g;
				}

				Geometry retVal;
				if (g is Polygon)
				{
					retVal = new Polygon {Rings = parts};
				} else if (g is Polyline)
				{
					retVal = new Polyline {Paths = parts};
				} else
				{
					//this clause should be unreachable, but it's here to make a boneheaded mistake difficult 
					throw new Exception("Unhandled geometry type for short part removal: " + g.GetType().FullName);
				}
				retVal.SpatialReference = g.SpatialReference;
				return retVal;
			}

			//could have one part with a single point - so no change, just give it back
			if (g is MapPoint || g is MultiPoint || g is Envelope)
			{
			    return g;
			}

		    throw new ArgumentException("Unknown geometry type: " + g.GetType().FullName, "g");
		}

		public static IEnumerable<Geometry> RemoveShortParts(this IEnumerable<Geometry> geoms)
		{
			if (null == geoms)
			{
				throw new ArgumentNullException("geoms");
			}
			// This is a deferred query: each geometry is filtered as the result is enumerated.
			// Geometries whose parts were all short are dropped rather than yielded as null.
			return from g in geoms
			       select g.RemoveShortParts() into shortRemovedGeom
			       where null != shortRemovedGeom
			       select shortRemovedGeom;
		}

		public static string ValidDetail(this Geometry g)
		{
			if (null == g)
			{
				throw new ArgumentNullException("g");
			}

			var messages = new List<string>();

			var shortPartValidity = new ShortPartValidity(g);
			if (shortPartValidity.AnyPartsShort)
			{
				messages.Add(shortPartValidity.GetMessage());
			}

			// When every part was short there is nothing left to convert, so only the short-part
			// message is reported.
			if (null != shortPartValidity.NoShortGeom)
			{
				var sqlGeom = shortPartValidity.NoShortGeom.ToMSSql();
				if (false == sqlGeom.STIsValid())
				{
					messages.Add(sqlGeom.IsValidDetailed());
				}
			}

			return messages.Any() ? string.Join(", ", messages) : ValidMessage;
		}

		public static bool IsValid(this Geometry g)
		{
			return ValidMessage == g.ValidDetail();
		}
	}
}
