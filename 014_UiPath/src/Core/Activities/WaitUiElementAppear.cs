/*
 * Polls for a target element until it is found, valid, and optionally visible or in a foreground
 * window. Polling also ends on timeout or cancellation. BeginExecute creates a cancellation
 * source, starts the polling task and bridges it into an IAsyncResult. EndExecute turns the task's
 * outcome into the workflow's result. A fault is rethrown unless ContinueOnError is set,
 * cancellation marks the activity canceled, and success sets both FoundElement and Result.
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
    ///     Wait for a UiElement to be identified on the screen.
    /// </summary>
    public class WaitUiElementAppear : AsyncNativeActivity<UiElement>, ITargetActivity
    {
        /// <summary>
        ///     The UiElement that was identified following the search performed by this activity.
        /// </summary>
        [Category("Output")]
        public OutArgument<UiElement> FoundElement { get; set; }


        /// <summary>
        ///     Wait the UiElement to be visibile after being found.
        /// </summary>
        [Category("Options")]
        public bool WaitVisible { get; set; }


        /// <summary>
        ///     Wait for the parent window to be active (in focus) after the UiElement was identified.
        /// </summary>
        [Category("Options")]
        public bool WaitActive { get; set; }


        /// <summary>
        ///     The UiElement or the UiElement container of the target.
        /// </summary>
        [Category("Input")]
        public Target Target { get; set; }


        /// <summary>
        /// A cleared Target becomes a validation error; otherwise Target registers its own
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

        public WaitUiElementAppear()
        {
            Target = new Target();
        }

        /// <summary>
        /// All context reads happen here, before the task starts; the background loop uses only
        /// these captured values.
        /// </summary>
        private Task<UiElement> ExecuteAsyncWithResult(NativeActivityContext context, CancellationToken cancellationToken)
        {
            var timeout = Target.TimeoutMS.GetValueOrDefault(context, 30000);
            // An unset selector expression gives an empty string instead of evaluating the
            // argument.
            var selectorString = Target.Selector?.Expression == null ? string.Empty : Target.Selector.Get(context);
            var node = Target.GetBaseElement(context, cancellationToken);
            var findFunc = Target.GetFindMethod(context, cancellationToken, node, selectorString, 300);

            return Task.Factory.StartNew(() =>
            {
                var baseElementTimeout = default(int);
                try
                {
                    baseElementTimeout = node.Timeout;
                    // The base element's timeout is zeroed while polling and restored in finally,
                    // whether the loop returns, throws or times out.
                    node.Timeout = 0;
                    Stopwatch sw = new Stopwatch();
                    UiElement element;
                    var count = 0;
                    var sleep = 50;
                    // A timeout of -1 never starts the stopwatch. The loop then ends only on
                    // success, an invalid selector or cancellation.
                    if (timeout != -1)
                    {
                        sw.Start();
                    }
                    while (!cancellationToken.IsCancellationRequested)
                    {
                        count++;
                        try
                        {
                            element = Target.GetElement(findFunc);
                            var found = true;
                            if (element == null || !element.IsValid()) found = false;
                            if (found && WaitVisible && !element.IsVisible()) found = false;
                            // The element must be non-null and valid. With WaitVisible it must
                            // also be visible, and with WaitActive its top parent must report
                            // foreground as true.
                            if (found && WaitActive && !(bool)element.TopParent().Get("foreground")) found = false;
                            if (found)
                            {
                                // The found element gets the activity timeout, with a negative
                                // value such as -1 becoming 0.
                                element.Timeout = timeout < 0 ? 0 : timeout;
                                return element;
                            }
                        }
                        catch (Exception e)
                        {
                            // Only an invalid selector stops polling; any other error counts as
                            // not found yet and is retried.
                            if (e is InvalidSelectorException)
                            {
                                throw;
                            }
                        }

                        // Checked only after a failed attempt. With the default of 30000, the
                        // attempt that passes 30000 ms ends with ActivityTimeoutException.
                        if (sw.IsRunning && sw.ElapsedMilliseconds > timeout)
                        {
                            throw new ActivityTimeoutException();
                        }

                        // Backoff: attempts 1–6 sleep 50 ms and attempts 7–19 sleep 200 ms.
                        // Attempt 20 keeps the previous 200 ms, and attempt 21 onward sleeps 1000
                        // ms.
                        if (count > 6 && count < 20) sleep = 200;
                        if (count > 20) sleep = 1000;
                        
                        Thread.Sleep(sleep);
                    }

                    // Reached only after cancellation is requested; the task then completes with a
                    // null element.
                    return null;
                }
                finally
                {
                    node.Timeout = baseElementTimeout;
                }
            });
        }

        protected override IAsyncResult BeginExecute(NativeActivityContext context, AsyncCallback callback, object state)
        {
            // A new source is made per execution and stored in the CancellationToken variable. Its
            // token is the one the polling loop watches.
            var cancellationSource = new CancellationTokenSource();
            CancellationToken.Set(context, cancellationSource);

            if (Target == null)
            {
                Target = new Target();
            }

            var task = ExecuteAsyncWithResult(context, cancellationSource.Token);
            // The completion source carries the caller's state. Its Task is returned as the
            // IAsyncResult and cast back to Task<UiElement> in EndExecute.
            var result = new TaskCompletionSource<UiElement>(state);
            task.Unwrap(result, callback, cancellationSource);
            return result.Task;
        }

        protected override void EndExecute(NativeActivityContext context, IAsyncResult result)
        {
            var task = (Task<UiElement>)result;
            try
            {
                if (task.IsFaulted)
                {
                    // Rethrowing the inner exception lets the catches below see the real type,
                    // such as ActivityTimeoutException, instead of an AggregateException.
                    throw task.Exception.InnerException;
                }
                if (task.IsCanceled)
                {
                    context.MarkCanceled();
                    return;
                }

                FoundElement.Set(context, task.Result);
                Result.Set(context, task.Result);
            }
            catch (OperationCanceledException)
            {
                context.MarkCanceled();
            }
            catch (Exception)
            {
                // With ContinueOnError true, the error is swallowed and FoundElement and Result
                // stay unset.
                if (!ContinueOnError.Get(context))
                {
                    throw;
                }
            }
        }
    }
}
