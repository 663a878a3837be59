/*
 * Workflow activity that finds a UI element through its Target and writes it to the UiElement out
 * argument. BeginExecute puts a new token source into CancellationToken and starts the search from
 * Target.GetElementAsync, wiring its task into the returned TaskCompletionSource task. EndExecute
 * then reads that finished task to set the element, mark the activity canceled, or rethrow unless
 * ContinueOnError is set.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

using UiPath.Core;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Retrieves the target element
    /// </summary>
    [Browsable(false)]
    public class GetElementActivity : AsyncNativeActivity
    {
        /// <summary>
        /// The located Element
        /// </summary>
        public OutArgument<UiElement> UiElement { get; set; }

        /// <summary>
        /// The target to find (API Mode) or control (Simulate Mode)
        /// </summary>
        public Target Target { get; set; }

        /// <summary>
        /// Time to wait in milliseconds before search or control
        /// </summary>
        public InArgument<int> DelayBefore { get; set; }

        /// <summary>
        /// Target's Selector, Element and TimeoutMS arguments are registered with this activity's
        /// metadata; an unregistered argument cannot be read from the context during execution.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            if (Target != null)
            {
                Target.CacheMetadata(metadata);
            }
        }

        protected override IAsyncResult BeginExecute(NativeActivityContext context, AsyncCallback callback, object state)
        {
            var tokenSource = new CancellationTokenSource();
            // A token source is created and stored for each execution, and its token goes into the
            // search.
            CancellationToken.Set(context, tokenSource);

            // A missing Target is replaced by a default one, so the search falls back to the
            // context item or a default root element and runs with an empty selector.
            if (Target == null)
                Target = new Target();

            // DelayBefore falls back to 0 here, so GetElement always receives a value and sleeps 0
            // ms when none is set.
            var delay = context.GetValueOrDefault(DelayBefore, 0);
            var getTask = Target.GetElementAsync(context, tokenSource.Token, delay);
            // The completion source carries state as its AsyncState, which the caller of
            // BeginExecute gets back through the returned IAsyncResult.
            var output = new TaskCompletionSource<UiElement>(state);
            getTask.Unwrap(output, callback, tokenSource);
            return output.Task;
        }

        protected override void EndExecute(NativeActivityContext context, IAsyncResult result)
        {
            var resultTask = (Task<UiElement>)result;

            try
            {
                // The inner exception is rethrown instead of the AggregateException, so the catch
                // clauses below see its real type and a cancellation during the search ends as
                // MarkCanceled.
                if (resultTask.IsFaulted)
                    throw resultTask.Exception.InnerException;

                if (resultTask.IsCanceled)
                {
                    context.MarkCanceled();
                    return;
                }

                UiElement.Set(context, resultTask.Result);
            }
            catch (OperationCanceledException)
            {
                context.MarkCanceled();
            }
            catch
            {
                // Any other failure is swallowed only when ContinueOnError is true, and then
                // UiElement is left unset.
                if (!ContinueOnError.Get(context))
                    throw;
            }
        }
    }
}
