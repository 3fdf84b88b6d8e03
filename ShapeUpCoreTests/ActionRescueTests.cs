/*
 * Checks that an exception from an action, whether thrown directly or reported by a coroutine's
 * result, reaches the Rescue(Exception) method of that action's own target, and passes on when the
 * target has none. Each test builds a target and runs a named method through
 * ActionMessage.InvokeAction after SetUp has called ActionRescue.Initialize. It then reads what
 * Rescue recorded in Rescued and RescueCount.
 */
using System;
using System.Collections.Generic;
using Caliburn.Micro;
using NUnit.Framework;
using SMART.GeometryExtractor.Extensions;

namespace ShapeUp.CoreTests
{
    public class ActionRescueTests
    {
        public class Target
        {
            public Exception Rescued;
            public int RescueCount;
            /// <summary>
            /// FailWhenTold hands this out, so a test can end that coroutine with an error only
            /// after other actions have run.
            /// </summary>
            public PendingResult Pending = new PendingResult();

            public void Succeed()
            {
            }

            public void Throw()
            {
                throw new InvalidOperationException("now");
            }

            public IEnumerable<IResult> FailLater()
            {
                yield return new FailingResult();
            }

            public IEnumerable<IResult> FailWhenTold()
            {
                yield return Pending;
            }

            public bool Rescue(Exception ex)
            {
                Rescued = ex;
                RescueCount++;
                return true;
            }
        }

        public class TargetWithoutRescue
        {
            public void Throw()
            {
                throw new InvalidOperationException("now");
            }
        }

        private class FailingResult : IResult
        {
            public event EventHandler<ResultCompletionEventArgs> Completed = delegate { };

            public void Execute(ActionExecutionContext context)
            {
                // Raises Completed with an error during Execute itself, so the test can assert
                // right after the invoke returns.
                Completed(this, new ResultCompletionEventArgs { Error = new InvalidOperationException("later") });
            }
        }

        public class PendingResult : IResult
        {
            public event EventHandler<ResultCompletionEventArgs> Completed = delegate { };

            /// <summary>
            /// Does nothing, so a coroutine that yields this result stays waiting until Fail raises
            /// Completed.
            /// </summary>
            public void Execute(ActionExecutionContext context)
            {
            }

            public void Fail()
            {
                Completed(this, new ResultCompletionEventArgs { Error = new InvalidOperationException("told") });
            }
        }

        private static void Invoke(object target, string method)
        {
            ActionMessage.InvokeAction(new ActionExecutionContext { Target = target, Method = target.GetType().GetMethod(method) });
        }

        [SetUp]
        public void Initialize()
        {
            ActionRescue.Initialize();
        }

        [Test]
        public void ThrowingAction_ReachesRescue()
        {
            var target = new Target();

            Invoke(target, "Throw");

            // GetBaseException unwraps a wrapper such as the TargetInvocationException that
            // reflection's Invoke puts around the thrown exception.
            Assert.AreEqual("now", target.Rescued.GetBaseException().Message);
        }

        [Test]
        public void CoroutineError_ReachesRescueOnce()
        {
            var target = new Target();

            Invoke(target, "Succeed");
            Invoke(target, "FailLater");

            Assert.AreEqual("later", target.Rescued.Message);
            // A count of one shows that the Succeed call reached no rescue and that the
            // coroutine's error was delivered once.
            Assert.AreEqual(1, target.RescueCount);
        }

        [Test]
        public void ConcurrentCoroutines_EachErrorReachesItsOwnTarget()
        {
            var waiting = new Target();
            var failing = new Target();

            Invoke(waiting, "FailWhenTold");
            Invoke(failing, "FailLater");
            // The failing coroutine has finished while this one still waits, and its error must
            // not land on the waiting target.
            Assert.AreEqual(0, waiting.RescueCount);

            waiting.Pending.Fail();
            Assert.AreEqual("told", waiting.Rescued.Message);
            Assert.AreEqual(1, failing.RescueCount);
        }

        [Test]
        public void WithoutRescue_ExceptionIsThrownOn()
        {
            var ex = Assert.Catch(() => Invoke(new TargetWithoutRescue(), "Throw"));

            Assert.AreEqual("now", ex.GetBaseException().Message);
        }
    }
}
