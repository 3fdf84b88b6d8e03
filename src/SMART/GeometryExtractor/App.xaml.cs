/*
 * Starts the program by registering OGR's drivers and calling ActionRescue.Initialize before any
 * window exists. It then builds the StructureMap container and shows the resolved IShell, whose
 * view WindowManager finds by name.
 */
using System.Windows;
using Caliburn.Micro;
using OSGeo.OGR;
using StructureMap;
using SMART.GeometryExtractor.Extensions;
using SMART.GeometryExtractor.Interfaces;
using SMART.GeometryExtractor.ViewModels;

namespace SMART.GeometryExtractor
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            Ogr.RegisterAll();
            ActionRescue.Initialize();

            var container = new Container(x =>
            {
                x.For<IWindowManager>().Use<WindowManager>();
                // Singleton, so every consumer of IEventAggregator shares one instance.
                x.For<IEventAggregator>().Use<EventAggregator>().Singleton();
                x.For<IShell>().Use<ShellViewModel>();
            });
            container.GetInstance<IWindowManager>().ShowWindow(container.GetInstance<IShell>());
        }
    }
}
