/*
 * Searches a UI element for the n-th occurrence of a text using fast OCR scraping, and returns a
 * clone of the element clipped to the text's region. BeginExecute creates a cancellation source,
 * starts ExecuteAsyncWithResult and bridges its task to the workflow's begin/end pattern.
 * EndExecute then writes the element to both UiElement and Result, or marks the activity
 * cancelled. On any other error it rethrows unless ContinueOnError is set.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Core.Activities
{
    public class FindText : AsyncNativeActivity<UiElement>, ITargetActivity
    {
        #region Properties

        [Category("Input")]
        [RequiredArgument]
        public InArgument<string> Text { get; set; }

        [Category("Input")]
        [RequiredArgument]
        public InArgument<int> Occurrence { get; set; }

        [Category("Output")]
        public OutArgument<UiElement> UiElement { get; set; }

        [Category("Options")]
        public bool FormattedText { get; set; }

        [Category("Input")]
        public Target Target { get; set; }

        #endregion

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Target is required. When it is present, its own arguments are registered.
            if (Target == null)
                metadata.AddValidationError(new PropertyNotSetException("Target"));
            else
                Target.CacheMetadata(metadata);
        }

        #region Constructors

        public FindText() : base()
        {
            Occurrence = new InArgument<int>(1);
            Target = new Target();
        }
        #endregion

        private Task<UiElement> ExecuteAsyncWithResult(NativeActivityContext context,
            CancellationToken cancellationToken)
        {
            var scrapeOptions = new ScrapeOptions()
            {
                ScrapingMethod = ScrapingMethod.OCRFast,
                FormattedText = FormattedText
            };

            var text = Text.Get(context);
            var occ = Occurrence.Get(context);
            // Converts the 1-based occurrence to a zero-based index. For example, 1 becomes 0 and
            // 3 becomes 2. Zero or negative values clamp to 0, which is the first match.
            occ = occ <= 0 ? 0 : occ - 1;
            // Falls back to 30000 ms when no timeout is available.
            var timeout = context.GetValueOrDefault(Target.TimeoutMS, 30000);

            // When an explicit element is supplied, a new Anchor is stored as a context item under
            // the anchor resource name before the lookup.
            if (Target.Element != null && Target.Element.Get(context) != null)
            {
                context.SetContextItemValue(UiPath.Core.Activities.Properties.Resources.AnchorName, new Anchor());
            }
            return Target.GetElementAsync(context, cancellationToken).Then((element) =>
            {
                // WaitText receives the timeout and the token and returns null when the text is
                // not found.
                var region = element.WaitText(text, occ, scrapeOptions, timeout, cancellationToken);
                // Checked after the wait, so a cancelled search ends as a cancellation rather than
                // as TextNotFoundException.
                if (cancellationToken.IsCancellationRequested)
                    throw new OperationCanceledException();
                if (region == null)
                    throw new TextNotFoundException();
                // Only the clone gets the clipping region, so the element returned by the lookup
                // is left unchanged.
                var ui = element.Clone();
                ui.ClippingRegion = region;
                return ui;
            });
        }

        protected override IAsyncResult BeginExecute(NativeActivityContext context, AsyncCallback callback, object state)
        {
            var task = new CancellationTokenSource();
            // The token passed to the search comes from this source, which is stored in the
            // context.
            CancellationToken.Set(context, task);
            if (Target == null)
                Target = new Target();
            Task<UiElement> innerTask = ExecuteAsyncWithResult(context, task.Token);
            var tcs = new TaskCompletionSource<UiElement>(state);
            // tcs is created with the caller's state, so the returned IAsyncResult reports it.
            // Unwrap completes tcs from the inner task and involves the callback.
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
                    // Rethrows the first inner exception instead of the AggregateException
                    // wrapper, so the catch blocks below see its real type.
                    throw task.Exception.InnerException;
                }
                else if (task.IsCanceled)
                {
                    context.MarkCanceled();
                }
                else
                {
                    UiElement.Set(context, task.Result);
                    Result.Set(context, task.Result);
                }
            }
            catch (OperationCanceledException)
            {
                // A cancellation that surfaces as an exception is reported as a cancelled
                // activity, not as a failure.
                context.MarkCanceled();
            }
            catch
            {
                // Other errors are swallowed when ContinueOnError is true. In that case UiElement
                // and Result stay unset.
                if (!ContinueOnError.Get(context))
                    throw;
            }
        }
    }
}
