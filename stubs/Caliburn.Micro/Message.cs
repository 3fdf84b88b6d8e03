// Stand-in for Caliburn.Micro 1.x, which no registry serves: Message.Attach, in the forms
// "Method" (the element's Click) and "[Event Name] = [Action Method(parameters)]".
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;

namespace Caliburn.Micro
{
    public static class Message
    {
        /// <summary>
        /// Matches a single message only; Caliburn.Micro also accepts several, separated by
        /// semicolons.
        /// </summary>
        private static readonly Regex Syntax = new Regex(@"^\s*(?:\[Event\s+(\w+)\]\s*=\s*\[Action\s+)?(\w+)(?:\((.*)\))?\]?\s*$");

        public static readonly DependencyProperty AttachProperty =
            DependencyProperty.RegisterAttached("Attach", typeof(string), typeof(Message), new PropertyMetadata(OnAttachChanged));

        public static string GetAttach(DependencyObject d)
        {
            return (string)d.GetValue(AttachProperty);
        }

        public static void SetAttach(DependencyObject d, string value)
        {
            d.SetValue(AttachProperty, value);
        }

        private static void OnAttachChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var match = Syntax.Match((string)e.NewValue);
            if (!match.Success)
                throw new ArgumentException(string.Format("Cannot parse message: {0}", e.NewValue));

            // Without [Event ...], this stub always uses Click, while Caliburn.Micro picks the
            // default event by element type, such as TextChanged for a TextBox.
            string eventName = match.Groups[1].Success ? match.Groups[1].Value : "Click";
            var evt = d.GetType().GetEvent(eventName);
            if (evt == null)
                throw new ArgumentException(string.Format("{0} has no event {1}", d.GetType().FullName, eventName));

            var trigger = new Trigger {
                Element = (FrameworkElement)d,
                MethodName = match.Groups[2].Value,
                Parameters = match.Groups[3].Value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Trim()).ToArray()
            };
            evt.AddEventHandler(d, Delegate.CreateDelegate(evt.EventHandlerType, trigger, typeof(Trigger).GetMethod("Fire")));
        }

        private class Trigger
        {
            public FrameworkElement Element;
            public string MethodName;
            public string[] Parameters;

            public void Fire(object sender, EventArgs args)
            {
                var target = Element.DataContext;
                ActionMessage.InvokeAction(new ActionExecutionContext {
                    Target = target,
                    Method = target.GetType().GetMethod(MethodName),
                    View = Element,
                    EventArgs = args,
                    Parameters = Parameters
                });
            }
        }
    }
}
