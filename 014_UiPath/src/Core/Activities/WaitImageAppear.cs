/*
 * Polls a target element until an image shows up inside it, then returns a clone clipped to the
 * image's region. ExecuteAsyncWithResult reads all arguments on the workflow thread and runs the
 * loop on a background task. The wait between polls grows from 50 to 200 to 1000 ms, and a
 * stopwatch enforces the timeout, with -1 disabling it. On success EndExecute writes FoundElement
 * and Result. When no explicit element was given, it also sets the context item's clipping region
 * to the found area, shifted relative to that item.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Core.Activities
{
    public class WaitImageAppear : AsyncNativeActivity<UiElement>, ITargetActivity
    {
        [Category("Input")]
        public ImageTarget Image { get; set; }
        [Category("Output")]
        public OutArgument<UiElement> FoundElement { get; set; }
        [Category("Input")]
        public Target Target { get; set; }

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

        public WaitImageAppear() : base()
        {
            Target = new Target();
            Image = new ImageTarget();
        }

        protected Task<UiElement> ExecuteAsyncWithResult(NativeActivityContext context, CancellationToken cancellationToken)
        {
            // Falls back to 30000 ms, and -1 means wait without limit.
            var timeout = context.GetValueOrDefault(Target.TimeoutMS, 30000);
            // An unbound selector becomes the empty string.
            string selector = (Target.Selector == null || Target.Selector.Expression == null) ? string.Empty : Target.Selector.Get(context);

            var node = Target.GetBaseElement(context, cancellationToken);
            var image = Image.GetRuntimeImage(context);
            var acc = Image.Accuracy.Get(context);

            var findMethod = Target.GetFindMethod(context, cancellationToken, node, selector, 300);
            var anchor = context.GetContextAnchor();
            return Task.Factory.StartNew(() =>
            {
                var baseNode = node;
                // Saved so the finally block can restore the base element's timeout after polling
                // sets it to 0.
                var originalTimeout = baseNode.Timeout;
                try
                {
                    // Each poll runs with timeout 0, and the loop's stopwatch enforces the overall
                    // limit.
                    node.Timeout = 0;
                    Stopwatch sw = new Stopwatch();
                    // With timeout -1 the stopwatch never starts. sw.IsRunning then stays false,
                    // and only cancellation ends the loop.
                    if (timeout != -1)
                        sw.Start();
                    var count = 0;
                    var WaitTime = 50;
                    while (!cancellationToken.IsCancellationRequested)
                    {
                        count++;
                        try
                        {
                            // With an anchor in the context, the image is searched relative to it
                            // from the base node. Otherwise the target is resolved again on each
                            // pass.
                            if (anchor != null && anchor.Element != null)
                            {
                                var elm = anchor.FindElementByImage(node, image, acc);
                                if (elm != null) return elm;
                            }
                            else
                            {
                                node = Target.GetElement(findMethod).Clone();
                                if (node != null)
                                {
                                    // Lets FindImage observe cancellation of the activity through
                                    // the Cancel event.
                                    node.Cancel += (out bool cancel) => { cancel = cancellationToken.IsCancellationRequested; };
                                    var reg = node.FindImage(image, acc, true);
                                    if (reg != null)
                                    {
                                        node.ClippingRegion = reg;
                                        return node;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Only an invalid selector aborts. Other errors count as not found,
                            // and polling continues.
                            if (ex is InvalidSelectorException)
                                throw;
                        }

                        // Checked after each miss. For example, with timeout 3000 the loop throws
                        // on the first miss after 3000 ms have elapsed.
                        if (sw.IsRunning && sw.ElapsedMilliseconds > timeout)
                            throw new ActivityTimeoutException();

                        // Iterations 1–6 wait 50 ms and 7–19 wait 200 ms. At iteration 20 neither
                        // test matches, so the previous 200 stays. From 21 onward the wait is 1000
                        // ms.
                        if (count > 6 && count < 20)
                            WaitTime = 200;
                        if (count > 20)
                            WaitTime = 1000;
                        Thread.Sleep(WaitTime);
                    }
                    // Reached only when cancellation is requested.
                    return null;
                }
                finally
                {
                    // Restores the saved timeout on the base element and on whatever node holds
                    // now.
                    baseNode.Timeout = originalTimeout;
                    node.Timeout = originalTimeout;
                }
            });
        }

        protected override IAsyncResult BeginExecute(NativeActivityContext context, AsyncCallback callback, object state)
        {
            var task = new CancellationTokenSource();
            CancellationToken.Set(context, task);
            if (Target == null)
                Target = new Target();
            Task<UiElement> innerTask = ExecuteAsyncWithResult(context, task.Token);
            var tcs = new TaskCompletionSource<UiElement>(state);
            innerTask.Unwrap(tcs, callback, task);
            return tcs.Task;
        }

        protected override void EndExecute(NativeActivityContext context, IAsyncResult result)
        {
            var task = (Task<UiElement>)result;
            try
            {
                if (task.IsFaulted)
                {
                    throw task.Exception.InnerException;
                }
                else if (task.IsCanceled)
                {
                    context.MarkCanceled();
                }
                else
                {
                    FoundElement.Set(context, task.Result);
                    Result.Set(context, task.Result);
                    // The context-item update below happens only when no explicit element was
                    // supplied.
                    if (Target.Element == null || Target.Element.Get(context) == null)
                    {
                        var item = context.GetContextItem();
                        if (item != null)
                        {
                            // Runs on a separate task and is waited on synchronously before
                            // EndExecute returns. The item is either a Browser, whose Element is
                            // used, or a UiElement.
                            Task.Factory.StartNew(() =>
                            {
                                UiElement ui = null;
                                if (item is Browser)
                                    ui = (item as Browser).Element;
                                else
                                    ui = item as UiElement;
                                var region = task.Result.ClippingRegion;
                                var refRegion = ui.GetPosition();
                                var regionPart = task.Result.GetPosition();
                                // With no clip on the result, the result's own position is offset
                                // by the item's location. Otherwise the clip is shifted by the
                                // difference between the two positions. For example, a result at
                                // (300,250) and an item at (100,50) give an offset of (200,200).
                                if (region.IsEmpty())
                                    region = regionPart.Offset(refRegion.Rectangle.Value.Location);
                                else
                                {
                                    var diff = new Point(regionPart.Rectangle.Value.X - refRegion.Rectangle.Value.X, regionPart.Rectangle.Value.Y - refRegion.Rectangle.Value.Y);
                                    region = region.Offset(diff);
                                }
                                ui.ClippingRegion = region;
                                var r = ui.ClippingRegion;
                            }).Wait();
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // A cancellation that surfaces as an exception marks the activity cancelled.
                context.MarkCanceled();
            }
            catch
            {
                // Other errors are swallowed only when ContinueOnError is true.
                if (!ContinueOnError.Get(context))
                    throw;
            }
        }
    }
}
