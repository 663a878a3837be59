/*
 * Resolves a target UI element, then repeatedly screenshots it and runs a pluggable OCR child
 * activity until the requested occurrence of a text is found. The result is a clone of the element
 * clipped to that text. BeginExecute starts the asynchronous element lookup. EndExecute stores the
 * element and a started Stopwatch in implementation variables, then hands off to a loop of
 * ScheduleScrapeEngine, OnScrapeCompleted and OnScrapeFaulted: screenshot, OCR, search, retry. One
 * CancellationTokenSource, kept in CancellationToken, is shared by every step. It is canceled by
 * Cancel, or by CheckTimeout when ContinueOnError is set, and each step checks it before
 * scheduling more work.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using UiPath.Vision.OCR;

namespace UiPath.Core.Activities
{
    public class FindOCRText : AsyncNativeActivity<UiElement>, ITargetActivity
    {
        /// <summary>
        /// Holds the element found in EndExecute so the later OCR callbacks, which run in separate
        /// workflow turns, can read it.
        /// </summary>
        Variable<UiElement> _targetElement;
        /// <summary>
        /// Started once the element is found, so element lookup time does not count toward the OCR
        /// timeout checked in CheckTimeout.
        /// </summary>
        Variable<Stopwatch> _waitTextTimer;

        [Category("Input")]
        public Target Target { get; set; }

        /// <summary>
        /// Gets or sets the searched for text
        /// </summary>
        [Category("Input")]
        [RequiredArgument]
        public InArgument<string> Text { get; set; }

        /// <summary>
        /// Gets or sets the occurrence of the text
        /// </summary>
        [Category("Input")]
        [RequiredArgument]
        public InArgument<int> Occurrence { get; set; }

        /// <summary>
        /// Gets or sets the new relative UiElement object
        /// </summary>
        [Category("Output")]
        public OutArgument<UiElement> Element { get; set; }

        /// <summary>
        /// Takes a screenshot and yields rectangle/text pairs. CacheMetadata reports a validation
        /// error when its Handler is null.
        /// </summary>
        [Browsable(false)]
        public ActivityFunc<System.Drawing.Image, IEnumerable<KeyValuePair<Rectangle, string>>> OCREngine { get; set; }

        /// <summary>
        /// Each argument is bound to a RuntimeArgument by hand so the runtime evaluates it for this
        /// native activity.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            _targetElement = new Variable<UiElement>();
            metadata.AddImplementationVariable(_targetElement);

            _waitTextTimer = new Variable<Stopwatch>();
            metadata.AddImplementationVariable(_waitTextTimer);

            var textArgument = new RuntimeArgument("Text", typeof(string), ArgumentDirection.In);
            metadata.Bind(Text, textArgument);
            metadata.AddArgument(textArgument);

            var occurenceArgument = new RuntimeArgument("Occurence", typeof(int), ArgumentDirection.In);
            metadata.Bind(Occurrence, occurenceArgument);
            metadata.AddArgument(occurenceArgument);

            var continueOnErrorArgument = new RuntimeArgument("ContinueOnError", typeof(bool), ArgumentDirection.In);
            metadata.Bind(ContinueOnError, continueOnErrorArgument);
            metadata.AddArgument(continueOnErrorArgument);

            var outElementArgument = new RuntimeArgument("OutElement", typeof(UiElement), ArgumentDirection.Out);
            metadata.Bind(Element, outElementArgument);
            metadata.AddArgument(outElementArgument);

            // Registering the delegate here is what allows ScheduleFunc to run it later as a
            // child.
            metadata.AddImplementationDelegate(OCREngine);
            if (OCREngine.Handler == null)
            {
                metadata.AddValidationError(new PropertyNotSetException("OCREngine"));
            }

            if (Target == null)
            {
                metadata.AddValidationError(new PropertyNotSetException("Target"));
            }
            else
            {
                // Lets the target register its own arguments, such as TimeoutMS read in
                // CheckTimeout.
                Target.CacheMetadata(metadata);
            }

            CacheOwnMetadata(metadata);
        }

        public FindOCRText()
        {
            OCREngine = new ActivityFunc<System.Drawing.Image, IEnumerable<KeyValuePair<Rectangle, string>>>();
            Target = new Target();
            // Occurrence 1 means the first match; FindText turns it into index 0.
            Occurrence = 1;
        }

        protected override IAsyncResult BeginExecute(NativeActivityContext context, AsyncCallback callback, object state)
        {
            var cancellationSource = new CancellationTokenSource();
            // Stored in the workflow context so EndExecute, the scrape callbacks and Cancel all
            // reach the same source.
            CancellationToken.Set(context, cancellationSource);

            // Ensures GetElementAsync is never called on a null Target.
            if (this.Target == null)
            {
                this.Target = new Target();
            }

            var elementTask = this.Target.GetElementAsync(context, cancellationSource.Token);
            var tcs = new TaskCompletionSource<UiElement>(state);
            // tcs carries the caller's state, and its Task is the IAsyncResult returned;
            // EndExecute casts it back to Task<UiElement>.
            elementTask.Unwrap(tcs, callback, cancellationSource);
            return tcs.Task;
        }

        protected override void EndExecute(NativeActivityContext context, IAsyncResult result)
        {
            var asyncTask = (Task<UiElement>)result;

            try
            {
                // Faults are unwrapped to their inner exception: an uninitialized node becomes
                // ElementNotSetException, and anything else is rethrown. The outer catch then
                // swallows it when ContinueOnError is true.
                if (asyncTask.IsFaulted)
                {
                    if (asyncTask.Exception.InnerException is UninitializedNodeException)
                    {
                        throw new ElementNotSetException(asyncTask.Exception.InnerException);
                    }
                    else
                    {
                        throw asyncTask.Exception.InnerException;
                    }
                }
                else if (asyncTask.IsCanceled)
                {
                    context.MarkCanceled();
                    return;
                }

                _targetElement.Set(context, asyncTask.Result);

                // The OCR loop begins here, so the timeout window starts at this point.
                var timer = new Stopwatch();
                timer.Start();
                _waitTextTimer.Set(context, timer);

                // Runs inside the try, so a timeout thrown by CheckTimeout during the first
                // attempt is also subject to ContinueOnError.
                ScheduleScrapeEngine(context);
            }
            catch (OperationCanceledException)
            {
                // Cancellation raised as an exception ends the activity as canceled rather than
                // faulted.
                context.MarkCanceled();
            }
            catch
            {
                if (!context.GetValueOrDefault(ContinueOnError, false))
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Takes one screenshot and schedules OCR on it. If no image is obtained, it waits 500 ms
        /// and calls itself again. Every attempt is timed by CheckTimeout, so the loop ends by
        /// timeout, cancellation, or a successful schedule.
        /// </summary>
        private void ScheduleScrapeEngine(NativeActivityContext context)
        {
            Image image = null;
            try
            {
                // On cancellation nothing is scheduled; the finally block still checks the
                // timeout.
                if (CancellationToken.Get(context).IsCancellationRequested)
                {
                    return;
                }

                var element = _targetElement.Get(context);
                image = GetNodeScreenshot(element);
            }
            catch
            {
                // Spaces out retries when the screenshot fails.
                System.Threading.Thread.Sleep(500);
            }
            finally
            {
                // Runs on every path, including early return and failure, so each attempt counts
                // against the limit. If it throws, the method exits before scheduling anything.
                CheckTimeout(context);
            }

            // When no image was taken the screenshot is tried again until cancellation or
            // timeout.
            if (OCREngine != null
                && OCREngine.Handler != null
                && image != null
                && !CancellationToken.Get(context).IsCancellationRequested)
            {
                // Either callback continues the loop: a found region completes the activity, and
                // otherwise another screenshot is taken.
                context.ScheduleFunc(OCREngine, (System.Drawing.Image)image, OnScrapeCompleted, OnScrapeFaulted);
            }
            else if (image == null && !CancellationToken.Get(context).IsCancellationRequested)
            {
                ScheduleScrapeEngine(context);
            }
        }

        /// <summary>
        /// Not finding the text triggers a 500 ms wait, a timeout check and a new screenshot.
        /// Finding it sets the outputs and ends the loop.
        /// </summary>
        private void OnScrapeCompleted(NativeActivityContext context, ActivityInstance completedInstance, IEnumerable<KeyValuePair<Rectangle, string>> result)
        {
            var resultRegion = this.FindText(context, result);
            if (resultRegion == null)
            {
                if (CancellationToken.Get(context).IsCancellationRequested)
                {
                    return;
                }

                System.Threading.Thread.Sleep(500);
                CheckTimeout(context);
                ScheduleScrapeEngine(context);
            }
            else
            {
                // Clipping a clone leaves the stored element's own clipping region unchanged.
                var targetElement = _targetElement.Get(context).Clone();
                Task.Factory.StartNew(() =>
                {
                    // The found region is treated as relative to the existing clipping area. A
                    // clipping rectangle at (100, 50) with text at (10, 5) gives (110, 55).
                    if (targetElement.ClippingRegion != null
                        && !targetElement.ClippingRegion.IsEmpty())
                    {
                        resultRegion =
                            resultRegion.Offset(targetElement.ClippingRegion.Rectangle.Value.Location);
                    }

                    targetElement.ClippingRegion = resultRegion;
                }).Wait();

                // Element and Result receive the same clipped clone.
                context.SetValue(this.Element, targetElement);
                this.Result.Set(context, targetElement);
            }
        }

        /// <summary>
        /// HandleFault absorbs the OCR child's failure so the activity keeps running. Unless
        /// canceled, the failure becomes a retry: passing a null result makes FindText return null,
        /// which OnScrapeCompleted handles as not found.
        /// </summary>
        private void OnScrapeFaulted(NativeActivityFaultContext faultContext, Exception propagatedException, ActivityInstance propagatedFrom)
        {
            faultContext.HandleFault();
            if (CancellationToken.Get(faultContext).IsCancellationRequested)
            {
                return;
            }

            System.Threading.Thread.Sleep(500);
            OnScrapeCompleted(faultContext, propagatedFrom, null);
        }

        private Region FindText(NativeActivityContext context, IEnumerable<KeyValuePair<Rectangle, string>> result)
        {
            // Null or empty OCR output, as after a fault, counts as not found.
            if (result == null || result.Count() == 0)
            {
                return null;
            }

            var rects = result.ToList().ConvertAll(pair => new TextInfo(pair.Value, pair.Key)).ToArray();
            var text = OCRHelper.FormatText(result);

            var textToFind = Text.Get(context);
            int textOccurrence = Occurrence.Get(context);
            // Converts the one-based Occurrence to an index: 1 gives 0, 3 gives 2, and 0 or
            // negative values clamp to 0.
            textOccurrence = textOccurrence <= 0 ? 0 : textOccurrence - 1;

            var scrapeResult = new ScrapeResult(text, rects);
            // The returned region, or null when there is no match, decides in OnScrapeCompleted
            // whether the loop repeats.
            return scrapeResult.GetTextRegion(textToFind, textOccurrence, CancellationToken.Get(context).Token);
        }

        private Image GetNodeScreenshot(UiElement element)
        {
            // Brings the element to the foreground so the capture shows it.
            UiElement.BringToForeground(element, 400);

            Image image = null;
            Rectangle rect;

            // For a MicrosoftOCR engine, the image is captured from the screen around the
            // element's absolute position instead of using the element's own screenshot. The
            // captured rectangle is then handed to the engine as its FilterRegion.
            if (OCREngine != null && OCREngine.Handler is MicrosoftOCR)
            {
                image = Image.CreateFromScreen(element.GetAbsolutePosition(), new Size(40, 40), Color.White, out rect);
                ((MicrosoftOCR)(OCREngine.Handler)).FilterRegion = new Region() { Rectangle = rect };
            }
            else
            {
                image = element.Screenshot();
            }

            return image;
        }

        private void CheckTimeout(NativeActivityContext context)
        {
            // With no TimeoutMS set, the limit is 30 seconds. When ContinueOnError is true no
            // timeout is raised; the search stops quietly once the limit passes.
            int timeoutMS = context.GetValueOrDefault(Target.TimeoutMS, 30000);
            // Elapsed time is measured from the start of the OCR loop in EndExecute, not from the
            // element lookup.
            if (_waitTextTimer.Get(context).ElapsedMilliseconds > timeoutMS)
            {
                if (!context.GetValueOrDefault(ContinueOnError, false))
                {
                    throw new ActivityTimeoutException();
                }

                // Canceling makes the loop's cancellation checks stop scheduling, so the activity
                // ends without setting Element or Result.
                CancellationToken.Get(context).Cancel();
            }
        }

        protected override void Cancel(NativeActivityContext context)
        {
            // The token is canceled before base cancellation so any pending loop step sees the
            // request and stops.
            CancellationToken.Get(context).Cancel();
            base.Cancel(context);
        }
    }
}
