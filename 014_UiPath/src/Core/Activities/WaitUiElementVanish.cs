/*
 * Polls a target element until it disappears or becomes invalid. With WaitNotVisible, polling also
 * ends once the element is hidden, and with WaitNotActive once its top window is not in the
 * foreground. It also stops on timeout or cancellation. BeginExecute creates the cancellation
 * source and starts the polling task; EndExecute marks cancellation and rethrows faults unless
 * ContinueOnError is set. The task has no result, so a normal completion simply ends the activity.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Core.Activities
{
    /// <summary>
    ///     Wait for a UiElement to vanish from the screen.
    /// </summary>
    public class WaitUiElementVanish : AsyncNativeActivity, ITargetActivity
    {
        /// <summary>
        ///     Wait for the element not to be visible (it has either been closed or hidden) before the activity ends.
        /// </summary>
        [Category("Options")]
        public bool WaitNotVisible { get; set; }


        /// <summary>
        ///     Wait for the element's window not to be in focus (active) before the activity ends.
        /// </summary>
        [Category("Options")]
        public bool WaitNotActive { get; set; }



        /// <summary>
        ///     Targeted UIElement.
        /// </summary>
        [Category("Input")]
        public Target Target { get; set; }

        /// <summary>
        /// A missing Target becomes a validation error; otherwise Target registers its own
        /// arguments.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            if (Target == null)
            {
                metadata.AddValidationError(new PropertyNotSetException("Target"));
            }
            else
            {
                Target.CacheMetadata(metadata);
            }
        }

        public WaitUiElementVanish()
        {
            Target = new Target();
        }

        protected Task ExecuteAsync(NativeActivityContext context, CancellationToken cancellationToken)
        {

            // Timeout, selector, base element and find function are all read from the context
            // before the task starts.
            var timeout = Target.TimeoutMS.GetValueOrDefault(context, 30000);
            var selectorString = Target.Selector?.Expression == null ? string.Empty : Target.Selector.Get(context);
            var node = Target.GetBaseElement(context, cancellationToken);
            var findFunc = Target.GetFindMethod(context, cancellationToken, node, selectorString, 300);

            return Task.Factory.StartNew(() =>
            {
                var baseElementTimeout = default(int);
                // The original base element is kept because node is reassigned to each found
                // element. The finally block must restore the timeout on the element whose timeout
                // was zeroed.
                var baseElement = node;
                try
                {
                    baseElementTimeout = node.Timeout;
                    node.Timeout = 0;
                    Stopwatch sw = new Stopwatch();
                    var count = 0;
                    var sleep = 50;

                    // With -1 the stopwatch never starts, so only vanishing, an invalid selector
                    // or cancellation ends the loop.
                    if (timeout != -1)
                    {
                        sw.Start();
                    }

                    // Cancellation exits the loop and the task completes without error, the same
                    // as when the element vanishes.
                    while (!cancellationToken.IsCancellationRequested)
                    {
                        count++;
                        try
                        {
                            node = Target.GetElement(findFunc);
                            // An element that is no longer found or no longer valid counts as
                            // vanished and ends the task successfully.
                            if (node == null || !node.IsValid())
                            {
                                return;
                            }
                            var found = true;
                            // With neither option set, a present element never satisfies the wait,
                            // so only its disappearance ends polling.
                            if (!WaitNotActive && !WaitNotVisible) found = false;
                            // With both options set, the element must be hidden and its top window
                            // must also not be in the foreground.
                            if (found && WaitNotVisible && node.IsVisible())
                            {
                                found = false;
                            }
                            if (found && WaitNotActive && (bool)node.TopParent().Get("foreground"))
                            {
                                found = false;
                            }
                            if (found)
                            {
                                return;
                            }
                        }
                        catch (Exception e)
                        {
                            // An invalid selector stops polling, and other errors fall through to
                            // the recheck below.
                            if (e is InvalidSelectorException)
                            {
                                throw;
                            }
                            // If GetElement threw, node still holds the previous element, or the
                            // base element on the first attempt. This rechecks whether that
                            // element has become invalid.
                            if (node == null || !node.IsValid())
                            {
                                return;
                            }
                        }


                        // Checked only after an attempt that did not end the wait. With the
                        // default of 30000, the first check past 30000 ms throws
                        // ActivityTimeoutException.
                        if (sw.IsRunning && sw.ElapsedMilliseconds > timeout)
                        {
                            throw new ActivityTimeoutException();
                        }

                        // Same backoff as the appear loop: 50 ms for attempts 1–6 and 200 ms for
                        // attempts 7–20, then 1000 ms from attempt 21.
                        if (count > 6 && count < 20) sleep = 200;
                        if (count > 20) sleep = 1000;
                        
                        Thread.Sleep(sleep);
                    }
                }
                finally
                {
                    baseElement.Timeout = baseElementTimeout;
                }
            });
        }

        protected override IAsyncResult BeginExecute(NativeActivityContext context, AsyncCallback callback, object state)
        {
            var cancellationSource = new CancellationTokenSource();
            CancellationToken.Set(context, cancellationSource);

            if (Target == null)
            {
                Target = new Target();
            }

            var task = ExecuteAsync(context, cancellationSource.Token);

            // The completion source is typed object because the polling task returns no value.
            // Only its completion state matters to EndExecute.
            var completionSource = new TaskCompletionSource<object>(state);
            task.Unwrap(completionSource, callback, cancellationSource);
            return completionSource.Task;
        }

        protected override void EndExecute(NativeActivityContext context, IAsyncResult result)
        {
            var task = (Task)result;
            try
            {
                // Cancellation is checked before a fault. A task is never both, so the order does
                // not change the outcome.
                if (task.IsCanceled)
                {
                    context.MarkCanceled();
                    return;
                }

                if (task.IsFaulted)
                {
                    // The inner exception is rethrown so that OperationCanceledException and
                    // ActivityTimeoutException reach the catches by their real type.
                    throw task.Exception.InnerException;
                }
            }
            catch (OperationCanceledException)
            {
                context.MarkCanceled();
            }
            catch (Exception)
            {
                // With ContinueOnError true, any failure, including a timeout, is swallowed and
                // the activity completes.
                if (!ContinueOnError.Get(context))
                {
                    throw;
                }
            }
        }
    }
}
