using System;
using Caliburn.Micro;

using SMART.GeometryExtractor.Views;
using Xceed.Wpf.Toolkit;

// http://stackoverflow.com/questions/7555532/caliburn-micro-show-busyindicator-while-calling-the-models-method
// results return objects hosted in VisualTreeHierarchy need to implement execute method
namespace SMART.GeometryExtractor.Helpers {
    /// <summary>
    /// Coroutine result that shows or hides the busy indicator of the enclosing ShellView.
    /// </summary>
    public class Loader : IResult {
        private readonly String message;
        private readonly Boolean hide;
        public event EventHandler<ResultCompletionEventArgs> Completed = delegate { };
        public Loader(String message) {
            this.message = message;
        }

        public Loader(Boolean hide) {
            this.hide = hide;
        }

        public void Execute(ActionExecutionContext context) {
            // the model's view could be within or even be the child of the root busy indicator
            // like this: BusyIndicatorControl->Grid(Parent)->LayoutRoot->ShellView->BusyIndicator
            for (System.Windows.FrameworkElement parent = context.View as System.Windows.FrameworkElement; parent != null; parent = parent.Parent as System.Windows.FrameworkElement) {
                // the root view is the shell view (as model is hosted in IShell.ActiveItem)
                if (parent is ShellView) {
                    BusyIndicator busy = (parent as ShellView).busyIndicator;
                    if (busy != null) {
                        // A null or empty message keeps the text shown before.
                        if (!string.IsNullOrEmpty(message))
                            busy.BusyContent = this.message;

                        // Hide() sets hide to true, which turns the indicator off; Show() leaves
                        // it false, which turns it on.
                        busy.IsBusy = !this.hide;
                        break;
                    }
                }
            }

            // Completion is always raised, even when no ShellView is found, so the coroutine never
            // stalls.
            Completed(this, new ResultCompletionEventArgs());
        }

         public static IResult Show(String message = null) {
             return new Loader(message);
         }

         public static IResult Hide() {
             return new Loader(true);
         }
    }
}
