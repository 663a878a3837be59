/*
 * Runs an OCR engine over a captured image of a target element and returns the text and per-word
 * boxes. BeginExecute resolves the element in the background and captures its image. EndExecute
 * schedules the OCREngine delegate on that image, and OnScrapeCompleted writes Text and WordsInfo.
 * A CancellationTokenSource kept in an implementation variable links these stages: Cancel signals
 * it, and OnScrapeFaulted checks it to tell cancellation from failure. A MicrosoftOCR handler
 * takes its own path: a screen capture whose reported rectangle becomes the handler's
 * FilterRegion, and text read from the handler's OCRResult.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Vision.OCR.Engine;

namespace UiPath.Core.Activities
{
    public class GetOCRText : AsyncNativeActivity, ITargetActivity
    {
        /// <summary>
        /// This is a workflow variable rather than a plain field, so each running instance has its
        /// own source. It is set in BeginExecute and read by OnScrapeFaulted and Cancel.
        /// </summary>
        private Variable<CancellationTokenSource> _cancellationToken;

        [Category("Output")] public OutArgument Text { get; set; }

        [Category("Output")] public OutArgument<IEnumerable<TextInfo>> WordsInfo { get; set; }

        [Category("Input")] public Target Target { get; set; }

        [Browsable(false)]
        public ActivityFunc<System.Drawing.Image, IEnumerable<KeyValuePair<System.Drawing.Rectangle, string>>> OCREngine { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // The variable is recreated on every metadata pass and registered as an implementation
            // variable, keeping it private to this activity.
            _cancellationToken = new Variable<CancellationTokenSource>();
            metadata.AddImplementationVariable(_cancellationToken);

            base.CacheMetadata(metadata);

            // A delegate with no handler is reported as a validation error, so a missing engine is
            // caught at design time.
            if (OCREngine.Handler == null)
            {
                metadata.AddValidationError(new PropertyNotSetException("OCREngine"));
            }

            if (Target != null)
            {
                Target.CacheMetadata(metadata);
            }
            else
            {
                metadata.AddValidationError(new PropertyNotSetException("Target"));
            }

            // Text is untyped, so its runtime argument takes the bound argument's type, or object
            // when Text is null, and is bound by hand.
            var type = typeof(object);
            if (Text != null)
            {
                type = Text.ArgumentType;
            }
            var runtimeArgument = new RuntimeArgument("Text", type, ArgumentDirection.Out);
            metadata.Bind(Text, runtimeArgument);
            metadata.AddArgument(runtimeArgument);
        }

        public GetOCRText()
        {
            OCREngine = new ActivityFunc<System.Drawing.Image, IEnumerable<KeyValuePair<System.Drawing.Rectangle, string>>>();
            Target = new Target();
        }

        protected override IAsyncResult BeginExecute(NativeActivityContext context, AsyncCallback callback, object state)
        {
            CancellationTokenSource source = new CancellationTokenSource();
            _cancellationToken.Set(context, source);

            // Target is checked again at run time because its setter is public and could have been
            // cleared after validation.
            if (Target == null)
            {
                Target = new Target();
            }

            var task = Target
                .GetElementAsync(context, source.Token)
                .Then(element =>
                {
                    return ExtractNodeImage(element);
                });

            // The TaskCompletionSource is created with the caller's state, so the returned task
            // serves as the IAsyncResult that EndExecute casts back to Task<Image>.
            var tcs = new TaskCompletionSource<Image>(state);
            task.Unwrap(tcs, callback, source);
            return tcs.Task;
        }

        private Image ExtractNodeImage(UiElement element)
        {
            // The element's window is brought to the foreground before any capture, so the
            // captured pixels show the element.
            UiElement.BringToForeground(element, 400);

            Image image = null;
            System.Drawing.Rectangle filterRectangle = new System.Drawing.Rectangle();

            if (OCREngine != null && OCREngine.Handler is MicrosoftOCR)
            {
                // CreateFromScreen captures around the element's absolute position and reports a
                // rectangle through filterRectangle. That rectangle is stored on the handler as
                // its FilterRegion before the engine runs.
                image = Image.CreateFromScreen(element.GetAbsolutePosition(), new System.Drawing.Size(40, 40), System.Drawing.Color.White,
                    out filterRectangle);

                (OCREngine.Handler as MicrosoftOCR).FilterRegion = new Region
                {
                    Rectangle = filterRectangle
                };
            }
            else
            {
                // Engines other than MicrosoftOCR receive a plain screenshot of the element.
                image = element.Screenshot();
            }

            return image;
        }

        protected override void EndExecute(NativeActivityContext context, IAsyncResult result)
        {
            var task = (Task<Image>)result;

            try
            {
                // Faults are rethrown inside the try so that the catch blocks below apply
                // cancellation and ContinueOnError handling to them. An UninitializedNodeException
                // is wrapped in ElementNotSetException.
                if (task.IsFaulted)
                {
                    if (task.Exception.InnerException is UninitializedNodeException)
                    {
                        throw new ElementNotSetException(task.Exception.InnerException);
                    }
                    else
                    {
                        throw task.Exception.InnerException;
                    }
                }
                else if (task.IsCanceled)
                {
                    context.MarkCanceled();
                }
                else
                {
                    // When no handler is set, nothing is scheduled and both outputs are left
                    // unset.
                    if (OCREngine != null && OCREngine.Handler != null)
                    {
                        context.ScheduleFunc(OCREngine, (System.Drawing.Image)task.Result, OnScrapeCompleted, OnScrapeFaulted);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // An OperationCanceledException rethrown from the background task also ends in
                // cancellation, not a fault.
                context.MarkCanceled();
            }
            catch
            {
                // Every other exception is swallowed when ContinueOnError is true.
                if (!ContinueOnError.Get(context))
                {
                    throw;
                }
            }
        }

        private void OnScrapeCompleted(NativeActivityContext context, ActivityInstance completedInstance,
            IEnumerable<KeyValuePair<System.Drawing.Rectangle, string>> result)
        {
            List<TextInfo> textInfo = null;
            string ocrText = string.Empty;
            // For MicrosoftOCR the text comes from the handler's OCRResult, and stays empty when
            // that result is null. Other engines get their rectangle/text pairs joined by
            // FormatText.
            if (OCREngine.Handler is MicrosoftOCR)
            {
                if ((OCREngine.Handler as MicrosoftOCR).OCRResult != null)
                {
                    ocrText = (OCREngine.Handler as MicrosoftOCR).OCRResult.Text;
                }
            }
            else
            {
                ocrText = UiPath.Vision.OCR.OCRHelper.FormatText(result);
            }

            // WordsInfo is set to null when the engine returns null or no pairs. For example,
            // three pairs become three TextInfo entries in the order the engine produced them.
            if (result != null && result.Count() > 0)
            {
                textInfo = new List<TextInfo>();

                foreach (var item in result)
                {
                    textInfo.Add(new TextInfo(item.Value, item.Key));
                }
            }

            context.SetOutArgument(Text, ocrText);
            WordsInfo.Set(context, textInfo);
        }

        private void OnScrapeFaulted(NativeActivityFaultContext faultContext, Exception propagatedException,
            ActivityInstance propagatedFrom)
        {
            // The fault is rethrown only when the token was not cancelled and ContinueOnError is
            // false. Otherwise the children are cancelled and the fault is marked handled, so the
            // activity completes without the OCR outputs.
            if (!_cancellationToken.Get(faultContext).IsCancellationRequested && !ContinueOnError.Get(faultContext))
            {
                throw propagatedException;
            }

            faultContext.CancelChildren();
            faultContext.HandleFault();
        }

        protected override void Cancel(NativeActivityContext context)
        {
            // The token source is signalled before base cancellation so that the background
            // element lookup, which holds its token, sees the request.
            _cancellationToken.Get(context).Cancel();
            base.Cancel(context);
        }
    }
}
