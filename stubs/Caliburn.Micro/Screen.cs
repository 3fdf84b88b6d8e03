// Stand-in for Caliburn.Micro 1.x, which no registry serves: the screens, window manager and event
// aggregator the program's start and view model use, doing the real work in a few lines each.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;

namespace Caliburn.Micro
{
    public class PropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        /// <summary>
        /// Raises on the calling thread; Caliburn.Micro marshals this to the UI thread.
        /// </summary>
        public void NotifyOfPropertyChange(string propertyName)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public void NotifyOfPropertyChange<TProperty>(Expression<Func<TProperty>> property)
        {
            NotifyOfPropertyChange(((MemberExpression)property.Body).Member.Name);
        }
    }

    public interface IScreen
    {
        string DisplayName { get; set; }
    }

    public class Screen : PropertyChangedBase, IScreen
    {
        private string _displayName;

        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                _displayName = value;
                NotifyOfPropertyChange("DisplayName");
            }
        }

        /// <summary>
        /// Called by the window manager once the view has loaded.
        /// </summary>
        protected virtual void OnViewLoaded(object view)
        {
        }

        internal void ViewLoaded(object view)
        {
            OnViewLoaded(view);
        }
    }

    public class Conductor<T> where T : class
    {
        public class Collection
        {
            /// <summary>
            /// Empty here; Caliburn.Micro's OneActive holds Items and activates one at a time.
            /// </summary>
            public class OneActive : Screen
            {
            }
        }
    }

    public interface IWindowManager
    {
        void ShowWindow(object rootModel);
    }

    public class WindowManager : IWindowManager
    {
        /// <summary>
        /// Shows the view named after the model: ...ViewModels.XViewModel gives ...Views.XView.
        /// </summary>
        public void ShowWindow(object rootModel)
        {
            var modelType = rootModel.GetType();
            string viewName = modelType.FullName.Replace(".ViewModels.", ".Views.");
            viewName = viewName.Substring(0, viewName.Length - "Model".Length);
            var view = (Window)Activator.CreateInstance(modelType.Assembly.GetType(viewName, true));
            view.DataContext = rootModel;
            var screen = rootModel as Screen;
            if (screen != null)
            {
                view.Loaded += (s, e) => screen.ViewLoaded(view);
            }
            view.Show();
        }
    }

    public interface IEventAggregator
    {
        void Subscribe(object subscriber);
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly List<WeakReference> _subscribers = new List<WeakReference>();

        /// <summary>
        /// Only stores the subscriber; Caliburn.Micro's aggregator also publishes messages to
        /// IHandle&lt;T&gt; subscribers.
        /// </summary>
        public void Subscribe(object subscriber)
        {
            _subscribers.Add(new WeakReference(subscriber));
        }
    }
}
