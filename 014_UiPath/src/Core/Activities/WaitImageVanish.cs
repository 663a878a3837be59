/*
 * Polls a target element until an image can no longer be found in it, completing without a value.
 * The arguments and the find method are prepared on the workflow thread. The loop then runs on a
 * background task, resolving the target again on each pass with growing waits of 50, 200 and 1000
 * ms. It throws ActivityTimeoutException once the timeout passes, and -1 disables that check.
 * BeginExecute and EndExecute bridge the task to the workflow, handling only cancellation and
 * errors.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Core.Activities
{
    public class WaitImageVanish : AsyncNativeActivity, ITargetActivity
    {
        [Category("Input")]
        public ImageTarget Image { get; set; }
        [Category("Input")]
        public Target Target { get; set; }

        public WaitImageVanish() : base()
        {
            Target = new Target();
            Image = new ImageTarget();
        }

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
            // The image counts as set when either the Image or the Base64 string is present.
            // Otherwise a validation error is added and registration stops.
            if (Image == null || (Image.Image == null && Image.TargetImageBase64 == null))
            {
                metadata.AddValidationError(new PropertyNotSetException("Image"));
                return;
            }
            Image.CacheMetadata(metadata);
        }

        protected Task ExecuteAsync(NativeActivityContext context, CancellationToken cancellationToken)
        {
            // All context reads happen here, before the task starts. A missing timeout falls back
            // to 30000 ms, and an unbound selector becomes empty.
            var timeout = context.GetValueOrDefault(Target.TimeoutMS, 30000);
            var image = Image.GetRuntimeImage(context);
            var acc = Image.Accuracy.Get(context);
            string selector = (Target.Selector == null || Target.Selector.Expression == null) ? string.Empty : Target.Selector.Get(context);
            var node = Target.GetBaseElement(context, cancellationToken);
            var findMethod = Target.GetFindMethod(context, cancellationToken, node, selector, 300);
            return Task.Factory.StartNew(() =>
            {
                var baseNode = node;
                var originalTimeout = baseNode.Timeout;
                try
                {
                    // Each poll runs with timeout 0, and the stopwatch enforces the overall limit.
                    // With timeout -1 the stopwatch never starts, so only cancellation stops the
                    // loop.
                    node.Timeout = 0;
                    Stopwatch sw = new Stopwatch();
                    if (timeout != -1)
                        sw.Start();
                    var count = 0;
                    var WaitTime = 50;
                    while (!cancellationToken.IsCancellationRequested)
                    {
                        count++;
                        try
                        {
                            // Resolved again on every pass, so each check sees the current state
                            // of the screen.
                            node = Target.GetElement(findMethod).Clone();
                            if (node != null)
                            {
                                node.Cancel += (out bool cancel) => { cancel = cancellationToken.IsCancellationRequested; };
                                // No match means the image has vanished, and the task completes
                                // successfully.
                                if (node.FindImage(image, acc, true) == null)
                                    return;
                            }
                        }
                        catch (Exception ex)
                        {
                            // An invalid selector fails the activity. Any other lookup error is
                            // also treated as vanished.
                            if (ex is InvalidSelectorException)
                                throw;
                            return;
                        }


                        // Checked after each pass in which the image was still found.
                        if (sw.IsRunning && sw.ElapsedMilliseconds > timeout)
                            throw new ActivityTimeoutException();

                        // Iterations 1–6 wait 50 ms and 7–19 wait 200 ms. At iteration 20 the
                        // previous 200 stays, and from 21 onward the wait is 1000 ms.
                        if (count > 6 && count < 20)
                            WaitTime = 200;
                        if (count > 20)
                            WaitTime = 1000;
                        Thread.Sleep(WaitTime);
                    }
                }
                finally
                {
                    // Restores the timeout of the base element that was set to 0 for polling.
                    baseNode.Timeout = originalTimeout;
                }
            });
        }

        protected override IAsyncResult BeginExecute(NativeActivityContext context, AsyncCallback callback, object state)
        {
            var task = new CancellationTokenSource();
            CancellationToken.Set(context, task);
            if (Target == null)
                Target = new Target();
            Task innerTask = ExecuteAsync(context, task.Token);
            // The task has no result, so an object-typed completion source carries its outcome and
            // the caller's state.
            var tcs = new TaskCompletionSource<object>(state);
            innerTask.Unwrap(tcs, callback, task);
            return tcs.Task;
        }

        protected override void EndExecute(NativeActivityContext context, IAsyncResult result)
        {
            var task = (Task)result;
            try
            {
                if (task.IsFaulted)
                {
                    // Rethrows the first inner exception, so the catch blocks below see its real
                    // type.
                    throw task.Exception.InnerException;
                }
                else if (task.IsCanceled)
                {
                    context.MarkCanceled();
                }
            }
            catch (OperationCanceledException)
            {
                context.MarkCanceled();
            }
            catch
            {
                // There is no output to write. Errors other than cancellation are swallowed only
                // when ContinueOnError is true.
                if (!ContinueOnError.Get(context))
                    throw;
            }
        }
    }
}
