/*
 * Installs a replacement for Caliburn.Micro's action invoker that sends errors to a public method
 * named Rescue on the action's target. The action is invoked by reflection. A synchronous failure
 * is offered to Rescue and rethrown unless Rescue exists and returns true. Any returned IResult,
 * sequence or enumerator of results runs as a coroutine whose errors also reach Rescue.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Caliburn.Micro;

namespace SMART.GeometryExtractor.Extensions
{
    public static class ActionRescue
    {
        public static void Initialize()
        {
            ActionMessage.InvokeAction = context =>
            {
                var parameters = MessageBinder.DetermineParameters(context, context.Method.GetParameters());
                object actionResult = null;
                try
                {
                    // MethodInfo.Invoke wraps the action's exception in a
                    // TargetInvocationException, and that wrapper is what Rescue receives.
                    actionResult = context.Method.Invoke(context.Target, parameters);
                }
                catch(Exception ex)
                {
                    if (!TryInvokeRescue(context.Target, ex)) throw;
                }

                if(actionResult is IResult) actionResult = new[] {actionResult as IResult};

                // Catch async errors to use the Rescue 
                // The handler is handed to this coroutine alone, as Coroutine.Completed is static and
                // fires for every coroutine.
                EventHandler<ResultCompletionEventArgs> completionHandler = (o, e) => {
                    if (e.Error != null) TryInvokeRescue(context.Target, e.Error);
                };

                if (actionResult is IEnumerable<IResult>) Coroutine.BeginExecute(((IEnumerable<IResult>)actionResult).GetEnumerator(), context, completionHandler);
                else if (actionResult is IEnumerator<IResult>) Coroutine.BeginExecute((IEnumerator<IResult>)actionResult, context, completionHandler);
            };

        }

        private static bool TryInvokeRescue(object target, Exception ex)
        {
            var rescue = target.GetType().GetMethod("Rescue");
            if (rescue == null) return false;

            // Rescue must take one parameter that accepts an Exception and must return bool, or
            // the invoke or the cast throws.
            return (bool)rescue.Invoke(target, new object[] { ex });
        }
    }

}
