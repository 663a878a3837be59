/*
 * Runs an abstract async OCR call synchronously inside a workflow native activity. Execute builds
 * options from BeforeExecute plus Language and ExtractWords, blocks on PerformOCRAsync, and
 * assigns Output, Text and Result itself because this Execute returns nothing. The options and the
 * converted result stay in fields that GetOptions and GetOCROutput read. The explicit engine
 * members run OCR outside a workflow and call BeforeExecute with a null context.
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
    public abstract class OCRNativeActivity : NativeActivity<IEnumerable<KeyValuePair<Rectangle, string>>>, 
        IOCREngineActivity, 
        IOCREngineWithOptions,
        IOCRActivity,
        ITrackingActivity
    {
        private OcrActivityResult _ocrResult = null;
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
        public OutArgument<OcrActivityResult> Output { get; set; }

        [Browsable(false)]
        public virtual bool ExtractWords { get; set;  }

        public virtual Dictionary<string, object> GetOptions() => _options;

        protected sealed override void Execute(NativeActivityContext context)
        {
            // The subclass options come first, and the two fixed keys then overwrite any entries
            // with the same names. A null return becomes an empty dictionary.
            var options = BeforeExecute(context) ?? new Dictionary<string, object>();
            options["Language"] = Language.Get(context);
            options["ExtractWords"] = ExtractWords;
            _options = options;

            // If the engine throws, the exception propagates from here and no field or output is
            // changed.
            var results = PerformOCR(Image.Get(context), options);
            _ocrResult = OcrActivityResult.FromOCRResult(results);

            Output.Set(context, _ocrResult);
            Text.Set(context, results.Text);
            // With a void Execute, the word collection has to be assigned to Result explicitly.
            // ToList stores a materialized list rather than the enumerable itself.
            Result.Set(context, results.ToWordsCollection().ToList());
            // All three outputs are set before this hook runs.
            OnSuccess(context, results);
        }

        protected virtual Dictionary<string, object> BeforeExecute(NativeActivityContext context)
        {
            return new Dictionary<string, object>();
        }

        protected virtual void OnSuccess(NativeActivityContext context, DataContracts.OCRResult result)
        {
        }

        Task<OcrActivityResult> IOCREngineActivity.ExecuteOCRAsync(Image image, CancellationToken ct)
        {
            // The context is null on this path, so BeforeExecute overrides must not rely on it.
            // Language and ExtractWords are not added here.
            var options = BeforeExecute(null);
            return ((IOCREngineWithOptions) this).ExecuteOCRAsync(image, options, ct);
        }

        async Task<OcrActivityResult> IOCREngineWithOptions.ExecuteOCRAsync(Image image, Dictionary<string, object> options, CancellationToken ct) =>
            OcrActivityResult.FromOCRResult(await PerformOCRAsync(image, options, ct));

        
        OcrActivityResult IOCREngineActivity.ExecuteOCR(Image image)
        {
            var options = BeforeExecute(null);
            return OcrActivityResult.FromOCRResult(PerformOCR(image, options));
        }

        OutArgument<IEnumerable<KeyValuePair<Rectangle, string>>> IOCREngineActivity.Result => Result;
        OcrActivityResult IOCREngineActivity.GetOCROutput() => _ocrResult;

        private DataContracts.OCRResult PerformOCR(Image image, Dictionary<string, object> options)
        {
            // The call runs on a thread-pool thread, outside the workflow's synchronization
            // context, and the caller blocks until it completes. The first exception is rethrown
            // unwrapped.
            return Task.Run(async () => await PerformOCRAsync(image, options, CancellationToken.None)).GetAwaiter().GetResult();
        }
    }
}
