using System.Collections.Generic;
using Caliburn.Micro;
using ESRI.ArcGIS.Client;
using OSGeo.OGR;
using OSGeo.OSR;
using SMART.GeometryExtractor.Extensions;
using System;
using System.Threading;
using System.Threading.Tasks;


namespace SMART.GeometryExtractor.Helpers
{
	/// <summary>
	/// Caliburn.Micro result that reads the shapefile on a background task and raises Completed on
	/// the UI context that called Execute.
	/// </summary>
	public class ShapefileLoader : IResult
	{
		private readonly string _path;
		private IEnumerable<Graphic> _graphics;
		private CancellationTokenSource _ctSource;

		public event EventHandler<ResultCompletionEventArgs> Completed = (c, d) => { };

		private const int NoUpdate = 0;
		private const int NoForce = 0;
		
		public ShapefileLoader(string filepath)
		{
			_path = filepath;
		}

		public IEnumerable<Graphic> Graphics
		{
			get { return _graphics; }
		}

		/// <summary>
		/// Lazy iterator: the data source, layer and spatial reference stay open only while the
		/// sequence is being enumerated, so the file is read when Graphics is first walked, not
		/// inside the background task.
		/// </summary>
		IEnumerable<Graphic> ReadShapeFileAsGraphics(CancellationToken ct)
		{
			if (string.IsNullOrEmpty(_path)) throw new ArgumentNullException();

			// The data source is opened read-only; only the first layer is read.
			using (var ds = Ogr.Open(_path, NoUpdate))
			using (var layer = ds.GetLayerByIndex(0))
			{
				bool hasFeatures = true;

				using (var destSpatRef = new SpatialReference(""))
				{
					// Every shape is reprojected to EPSG:3857, the web-map coordinate system the
					// map displays.
					destSpatRef.ImportFromEPSG(3857);

					while (hasFeatures)
					{
						using (var f = layer.GetNextFeature())
						{
							if (null == f)
							{
								hasFeatures = false;
								continue;
							}

							// A record with no shape is left out.
							if (null == f.GetGeometryRef()) continue;

							// The geometry is cloned because the reference belongs to the feature,
							// which is disposed at the end of this block; the clone is transformed
							// so the feature itself is left unchanged.
							using (var g = f.GetGeometryRef().Clone())
							{
								OgrException.Check(g.TransformTo(destSpatRef));
								yield return new Graphic {Geometry = g.ToEsri()};
							}
						}
					}
				}
			}
		}

		public void Execute(ActionExecutionContext context)
		{
			_ctSource = new CancellationTokenSource();
			CancellationToken ct = _ctSource.Token;
			// The token passed here only stops the task from starting; the reading loop never
			// checks it.
			Task.Factory.StartNew(() => ReadShapeFileAsGraphics(ct), ct)
			    .ContinueWith(result =>
			                  	{
									if(result != null)
									{
										// Hands over the unenumerated sequence, so read errors
										// surface later, where Graphics is enumerated.
										_graphics = result.Result;
										Completed.Invoke(this, new ResultCompletionEventArgs());
									}
									else
									{
										Completed.Invoke(this, new ResultCompletionEventArgs{Error = new Exception("Error processing request-invalid shapefile"), WasCancelled = false});
									}
			                  	}, TaskScheduler.FromCurrentSynchronizationContext()); //UI thread of MainVM

			// Runs CancelNotification when CancelTask is called.
			ct.Register(CancelNotification);
		}

		void CancelNotification()
		{
			//this space intentionally left blank
			//event generated in response to cancel request: may be useful for timing out requests or other miscellany
		}

		/// <summary>
		/// Does nothing until Execute has created the token source.
		/// </summary>
		public void CancelTask()
		{
			//The actual cancel method called by service consumer
			if(null != _ctSource) _ctSource.Cancel();
		}
	}
}
