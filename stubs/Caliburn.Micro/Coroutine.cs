// Stand-in for Caliburn.Micro 1.x, which no registry serves: results, coroutines and action
// invocation. No type here names a PresentationCore or PresentationFramework type.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace Caliburn.Micro
{
    public interface IResult
    {
        void Execute(ActionExecutionContext context);

        event EventHandler<ResultCompletionEventArgs> Completed;
    }

    public class ResultCompletionEventArgs : EventArgs
    {
        public Exception Error { get; set; }

        public bool WasCancelled { get; set; }
    }

    public class ActionExecutionContext
    {
        public object Target { get; set; }

        public MethodInfo Method { get; set; }

        public DependencyObject View { get; set; }

        public object EventArgs { get; set; }

        /// <summary>
        /// The action's parameters as written in the view, such as $eventArgs.
        /// </summary>
        public string[] Parameters { get; set; }
    }

    public static class Coroutine
    {
        public static event EventHandler<ResultCompletionEventArgs> Completed = delegate { };

        /// <summary>
        /// Runs the results one after another; an exception from the enumerator, or a result that
        /// completes with an error or cancelled, ends the run.
        /// </summary>
        public static void BeginExecute(IEnumerator<IResult> coroutine, ActionExecutionContext context = null, EventHandler<ResultCompletionEventArgs> callback = null)
        {
            ExecuteNext(coroutine, context ?? new ActionExecutionContext(), callback);
        }

        private static void ExecuteNext(IEnumerator<IResult> coroutine, ActionExecutionContext context, EventHandler<ResultCompletionEventArgs> callback)
        {
            bool moved;
            try
            {
                moved = coroutine.MoveNext();
            }
            catch (Exception ex)
            {
                Finish(coroutine, callback, new ResultCompletionEventArgs { Error = ex });
                return;
            }

            if (!moved)
            {
                Finish(coroutine, callback, new ResultCompletionEventArgs());
                return;
            }

            var result = coroutine.Current;
            EventHandler<ResultCompletionEventArgs> onCompleted = null;
            onCompleted = (s, e) =>
            {
                result.Completed -= onCompleted;
                if (e.Error != null || e.WasCancelled)
                    Finish(coroutine, callback, e);
                else
                    ExecuteNext(coroutine, context, callback);
            };
            result.Completed += onCompleted;
            result.Execute(context);
        }

        private static void Finish(IEnumerator<IResult> coroutine, EventHandler<ResultCompletionEventArgs> callback, ResultCompletionEventArgs args)
        {
            coroutine.Dispose();
            if (callback != null)
            {
                callback(coroutine, args);
            }
            Completed(coroutine, args);
        }
    }

    public static class ActionMessage
    {
        /// <summary>
        /// Invokes an action from the view; replace it to change how actions run.
        /// </summary>
        public static Action<ActionExecutionContext> InvokeAction = context =>
        {
            context.Method.Invoke(context.Target, MessageBinder.DetermineParameters(context, context.Method.GetParameters()));
        };
    }

    public static class MessageBinder
    {
        /// <summary>
        /// $eventArgs gives the event's args; any other parameter text is converted to the
        /// parameter's type, and a missing one gives its default.
        /// </summary>
        public static object[] DetermineParameters(ActionExecutionContext context, ParameterInfo[] requiredParameters)
        {
            var written = context.Parameters ?? new string[0];
            return requiredParameters.Select((p, i) =>
            {
                if (i >= written.Length)
                    return p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null;
                if (written[i] == "$eventArgs")
                    return context.EventArgs;
                return Convert.ChangeType(written[i], p.ParameterType);
            }).ToArray();
        }
    }
}
