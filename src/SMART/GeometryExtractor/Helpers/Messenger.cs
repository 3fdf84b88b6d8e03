/*
 * Shows a modal message box as a Caliburn.Micro coroutine step, so view-model coroutines can yield
 * it and read the chosen button afterwards. Callers set Message, Caption, button set and image
 * before yielding it. Execute shows the box, stores the choice in Result and then raises
 * Completed.
 */
using System;
using Caliburn.Micro;

using System.Windows;
using Xceed.Wpf.Toolkit;

namespace SMART.GeometryExtractor.Helpers {
    public class Messenger : IResult {
        private MessageBoxResult _result;
        public event EventHandler<ResultCompletionEventArgs> Completed = delegate { };

        public MessageBoxResult Result {
            get { return _result; }
        }

        public String Message {
            get;
            set;
        }

        public String Caption {
            get;
            set;
        }

        public MessageBoxTypes MessageBoxType {
            get;
            set;
        }

        public MessageBoxImage MessageBoxImageType {
            get;
            set;
        }

        public void Execute(ActionExecutionContext context) {
            // Walks up the logical parents from the action's view; the box is shown only once a
            // Window ancestor is found, otherwise Result keeps its default value.
            for (FrameworkElement parent = context.View as FrameworkElement; parent != null; parent = parent.Parent as FrameworkElement) {
                if (parent is Window) {
                    // OK is the fallback when MessageBoxType matches none of the cases below.
                    MessageBoxButton buttons = MessageBoxButton.OK;
                    switch (MessageBoxType) {
                        case MessageBoxTypes.OK :
                            buttons = MessageBoxButton.OK;
                            break;
                        case MessageBoxTypes.OKCancel:
                            buttons = MessageBoxButton.OKCancel;
                            break;
                        case MessageBoxTypes.YesNo:
                            buttons = MessageBoxButton.YesNo;
                            break;
                        case MessageBoxTypes.YesNoCancel:
                            buttons = MessageBoxButton.YesNoCancel;
                            break;
                        
                    }

                    _result = Xceed.Wpf.Toolkit.MessageBox.Show(this.Message, this.Caption, buttons, MessageBoxImageType);
                    break;
                }
            }

            // Completed is raised even when no Window was found, so the coroutine moves on either
            // way.
            Completed(this, new ResultCompletionEventArgs());
        }
    }
}
