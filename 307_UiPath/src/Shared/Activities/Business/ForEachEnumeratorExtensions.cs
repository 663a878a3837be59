/*
 * Advances an enumerator kept in a workflow variable by one step per call and decides whether the
 * loop goes on. If `MoveNext` yields an item and no exit or cancellation is pending, `doAction`
 * receives the positioned enumerator. Otherwise the activity is marked canceled where needed,
 * `completedAction` or `exitAction` runs, and the enumerator is disposed. `MoveNext` is called
 * before the exit check, so a requested exit consumes one more item. If that call finds nothing
 * left, the completed path runs instead of the exit path.
 */
using System;
using System.Activities;
using System.Collections;

namespace UiPath.Shared.Activities.Business {
    public static class ForEachEnumeratorExtensions {
        public static void Iterate<T>(
                this Variable<T> enumeratorVariable,
                NativeActivityContext context,
                ActivityInstance completedInstance,
                Action<T> doAction
                ) where T : IEnumerator, IDisposable
                => Iterate(enumeratorVariable, context, completedInstance, false, doAction);

        public static void Iterate<T>(
                this Variable<T> enumeratorVariable,
                NativeActivityContext context,
                ActivityInstance completedInstance,
                bool exitLoop,
                Action<T> doAction
                ) where T : IEnumerator, IDisposable
                => Iterate(enumeratorVariable, context, completedInstance, exitLoop, doAction, null, null);

        public static void Iterate<T>(
                this Variable<T> enumeratorVariable,
                NativeActivityContext context,
                ActivityInstance completedInstance,
                bool exitLoop,
                Action<T> doAction,
                 Action<T> completedAction,
                 Action<T> exitAction
                 ) where T : IEnumerator, IDisposable {
            var enumerator = enumeratorVariable.Get(context);

            // Exhausted enumerator: this is the normal end of the loop.
            if (!enumerator.MoveNext()) {
                if (completedInstance != null) {
                    // The loop is marked canceled if the last child was canceled, or if it faulted
                    // while cancellation of this activity was pending.
                    if (completedInstance.State == ActivityInstanceState.Canceled ||
                        context.IsCancellationRequested && completedInstance.State == ActivityInstanceState.Faulted) {
                        context.MarkCanceledIfNeeded(completedInstance);
                    }
                }
                completedAction?.Invoke(enumerator);
                enumerator.Dispose();
                return;
            }

            if (exitLoop || context.IsCancellationRequested) {
                // `completedInstance` may be null here. The null check in
                // `IsCancellationRequested` then returns false, so `MarkCanceled` is called.
                context.MarkCanceledIfNeeded(completedInstance);
                exitAction?.Invoke(enumerator);
                enumerator.Dispose();
                return;
            }

            doAction.Invoke(enumerator);
        }

        private static void MarkCanceledIfNeeded(
            this NativeActivityContext context,
            ActivityInstance completedInstance) {

            // Skips `MarkCanceled` when the completed child itself has a pending cancellation
            // request.
            if (!completedInstance.IsCancellationRequested())
                context.MarkCanceled();
        }

        /// <summary>
        /// Reads a non-public instance property through reflection. A null instance counts as no
        /// request.
        /// </summary>
        private static bool IsCancellationRequested(this ActivityInstance instance) {
            if (instance == null)
                return false;

            return (bool)instance
                .GetType()
                .GetProperty("IsCancellationRequested", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .GetValue(instance);
        }
    }
}
