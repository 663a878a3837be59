/*
 * Turns an abstract async OCR call into a workflow async activity whose result is a set of word
 * rectangles paired with their text. BeginExecute builds the options dictionary, starts
 * PerformOCRAsync and bridges its task into the begin/end pattern. EndExecute later reads that
 * task, fills Output and Text, calls OnSuccess and returns the word collection. The options and
 * the last converted result are kept in instance fields, so GetOptions and GetOCROutput reflect
 * the most recent run. The explicit engine interface members run OCR outside a workflow and call
 * BeforeExecute with null arguments.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.OCR.Contracts.Extensions;

namespace UiPath.OCR.Contracts.Activities 
{
    public abstract class OCRAsyncCodeActivity : AsyncCodeActivity<IEnumerable<KeyValuePair<Rectangle, string>>>, 
        IOCREngineActivity, 
        IOCREngineWithOptions,
        IOCRActivity,
        ITrackingActivity
    {
        /// <summary>
        /// Set only in EndExecute after a successful run, so it stays null until then, and
        /// GetOCROutput returns that null.
        /// </summary>
        private OcrActivityResult _ocrResult = null;
        /// <summary>
        /// Replaced on each BeginExecute; until the first run, GetOptions returns this empty
        /// dictionary.
        /// </summary>
        private Dictionary<string, object> _options = new Dictionary<string, object>();

        [Browsable(false)]
        public virtual InArgument<string> PredictionId { get; set; }

        public abstract Task<DataContracts.OCRResult> PerformOCRAsync(Image image, Dictionary<string, object> options, CancellationToken ct);

        [Browsable(false)]
        public virtual InArgument<Image> Image { get; set; }

        [Browsable(false)]
        public virtual InArgument<string> Language { get; set; }

        [Browsable(false)]
        public virtual OutArgument<string> Text { get; set; }

        [Browsable(false)]
        [Obsolete("Do not use. Legacy argument.")]
        public virtual OutArgument<OcrActivityResult> Output { get; set; }

        [Browsable(false)]
        public virtual bool ExtractWords { get; set;  }

        public virtual Dictionary<string, object> GetOptions() => _options;

        protected sealed override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state)
        {
            // Subclass options are collected first, and Language and ExtractWords are then written
            // over any keys with the same names, so an override cannot change those two here. A
            // null return is replaced by an empty dictionary.
            var options = BeforeExecute(context, callback, state) ?? new Dictionary<string, object>();
            options["Language"] = Language.Get(context);
            options["ExtractWords"] = ExtractWords;
            _options = options;

            // The state object is handed to the completion source, so the returned task carries it
            // as AsyncState, as the begin/end pattern expects.
            var taskCompletionSource = new TaskCompletionSource<DataContracts.OCRResult>(state);
            // The engine always receives CancellationToken.None. A workflow cancel request is
            // instead checked in EndExecute.
            PerformOCRAsync(Image.Get(context), options, CancellationToken.None)
                .ContinueWith(task =>
                {
                    if (task.IsFaulted)
                    {
                        // Passing the inner exceptions keeps the original AggregateException from
                        // being nested inside a second one.
                        taskCompletionSource.TrySetException(task.Exception!.InnerExceptions);
                    }
                    else if (task.IsCanceled)
                    {
                        taskCompletionSource.TrySetCanceled();
                    }
                    else
                    {
                        taskCompletionSource.TrySetResult(task.Result);
                    }
                    // The callback runs only after the completion source has been settled, so
                    // EndExecute always receives a finished task.
                    callback?.Invoke(taskCompletionSource.Task);
                });
            
            return taskCompletionSource.Task;
        }

        protected virtual Dictionary<string, object> BeforeExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state)
        {
            return new Dictionary<string, object>();
        }

        protected sealed override IEnumerable<KeyValuePair<Rectangle, string>> EndExecute(AsyncCodeActivityContext context, IAsyncResult result)
        {
            // The IAsyncResult passed in is the task returned by BeginExecute, and this cast
            // depends on that pairing.
            var task = result as Task<DataContracts.OCRResult>;
            if (task!.IsFaulted)
            {
                // The SynchronizationContext will re-wrap the exception as an AggregateException, so unwrap it here.
                throw task.Exception.InnerException!;
            }

            // Either a canceled engine task or a workflow cancel request marks the activity
            // canceled and returns an empty collection without reading the result.
            if (task.IsCanceled || context.IsCancellationRequested)
            {
                context.MarkCanceled();
                return Enumerable.Empty<KeyValuePair<Rectangle, string>>();
            }

            try
            {
                // An OperationCanceledException thrown while converting the result or inside
                // OnSuccess is caught below and treated as a cancel rather than a failure.
                var ocrResult = task.Result;

                _ocrResult = OcrActivityResult.FromOCRResult(ocrResult);
                // Output and Text are both assigned before OnSuccess, so an override sees them
                // already set.
                Output.Set(context, _ocrResult);
                Text.Set(context, ocrResult.Text);
                OnSuccess(context, ocrResult);

                return ocrResult.ToWordsCollection();
            }
            catch (OperationCanceledException)
            {
                context.MarkCanceled();
                return Enumerable.Empty<KeyValuePair<Rectangle, string>>();
            }
        }

        /// <summary>
        /// Hook for subclasses; it runs only on a successful, non-canceled run.
        /// </summary>
        protected virtual void OnSuccess(AsyncCodeActivityContext context, DataContracts.OCRResult result)
        {
        }

        async Task<OcrActivityResult> IOCREngineWithOptions.ExecuteOCRAsync(Image image, Dictionary<string, object> options, CancellationToken ct) =>
            OcrActivityResult.FromOCRResult(await PerformOCRAsync(image, options, ct));

        Task<OcrActivityResult> IOCREngineActivity.ExecuteOCRAsync(Image image, CancellationToken ct)
        {
            // BeforeExecute gets a null context, callback and state here, so overrides must
            // tolerate nulls. Unlike BeginExecute, this path does not add Language or
            // ExtractWords.
            var options = BeforeExecute(null, null, null);
            return ((IOCREngineWithOptions) this).ExecuteOCRAsync(image, options, ct);
        }

        OcrActivityResult IOCREngineActivity.ExecuteOCR(Image image)
        {
            var options = BeforeExecute(null, null, null);
            // Task.Run starts the call on the thread pool, away from the caller's synchronization
            // context, and GetAwaiter().GetResult() blocks and rethrows the first exception
            // unwrapped.
            return OcrActivityResult.FromOCRResult(Task.Run(async () => await PerformOCRAsync(image, options, CancellationToken.None)).GetAwaiter().GetResult());
        }

        OutArgument<IEnumerable<KeyValuePair<Rectangle, string>>> IOCREngineActivity.Result => Result;
        /// <summary>
        /// Returns null until a workflow run has completed successfully.
        /// </summary>
        OcrActivityResult IOCREngineActivity.GetOCROutput() => _ocrResult;
    }
}
