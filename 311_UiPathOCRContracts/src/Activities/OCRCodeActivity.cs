/*
 * Runs an abstract async OCR call synchronously inside a workflow code activity and returns the
 * words it found as rectangle-text pairs. Execute merges the subclass options with Language and
 * ExtractWords, blocks on PerformOCRAsync through PerformOCR, stores the converted result, sets
 * Output and Text, then calls OnSuccess. The last options and result stay in fields that
 * GetOptions and GetOCROutput read. The explicit engine members let the activity serve as a plain
 * OCR engine, with BeforeExecute given a null context.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using UiPath.OCR.Contracts.Extensions;

namespace UiPath.OCR.Contracts.Activities
{
    public abstract class OCRCodeActivity : CodeActivity<IEnumerable<KeyValuePair<Rectangle, string>>>,
        IOCREngineActivity,
        IOCREngineWithOptions,
        IOCRActivity,
        ITrackingActivity
    {
        private Dictionary<string, object> _options = new Dictionary<string, object>();
        private OcrActivityResult _ocrResult = null;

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

        protected sealed override IEnumerable<KeyValuePair<Rectangle, string>> Execute(CodeActivityContext context)
        {
            // Language and ExtractWords are written after the subclass options, so they replace
            // any keys with the same names. A null return becomes an empty dictionary.
            var options = BeforeExecute(context) ?? new Dictionary<string, object>();
            options["Language"] = Language.Get(context);
            options["ExtractWords"] = ExtractWords;
            _options = options;

            // An exception from the engine leaves Execute here, before _ocrResult or any output is
            // updated.
            var results = PerformOCR(Image.Get(context), options);
            _ocrResult = OcrActivityResult.FromOCRResult(results);

            Output.Set(context, _ocrResult);
            Text.Set(context, results.Text);
            // OnSuccess runs after both Output and Text are assigned.
            OnSuccess(context, results);

            return results.ToWordsCollection();
        }

        protected virtual Dictionary<string, object> BeforeExecute(CodeActivityContext context)
        {
            return new Dictionary<string, object>();
        }

        protected virtual void OnSuccess(CodeActivityContext context, DataContracts.OCRResult result)
        {
        }

        Task<OcrActivityResult> IOCREngineActivity.ExecuteOCRAsync(Image image, CancellationToken ct)
        {
            // BeforeExecute receives null here, so overrides must handle a missing context.
            // Language and ExtractWords are not added on this path.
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

        OcrActivityResult IOCREngineActivity.GetOCROutput() => _ocrResult;

        OutArgument<IEnumerable<KeyValuePair<Rectangle, string>>> IOCREngineActivity.Result => Result;

        private DataContracts.OCRResult PerformOCR(Image image, Dictionary<string, object> options)
        {
            // Task.Run moves the call off the workflow thread's synchronization context, and
            // GetAwaiter().GetResult() blocks until it finishes, rethrowing the first exception
            // rather than an AggregateException.
            return Task.Run(async () => await PerformOCRAsync(image, options, CancellationToken.None)).GetAwaiter().GetResult();
        }
    }
}
