/*
 * Turns a document file on disk into a tokenized document and exposes it both as a document object
 * model and as plain text. ExecuteAsync validates the inputs and gives a DocumentDigitizer an
 * IOcrEngine. Calls to that engine are not run directly; each one is scheduled as the child
 * OCREngine activity and gets a TaskCompletionSource, keyed by its instance id in one of two
 * shared dictionaries. The completion and fault callbacks resolve that source, store the
 * callback's context and tell the digitizer to process the next page. Engines implementing
 * IOCREngineActivity take the contract path; others are probed by reflection for an extended or a
 * basic result.
 */
using System;
using System.Activities;
using System.Activities.Validation;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.IntelligentOCR.Activities.Properties;
using UiPath.IntelligentOCR.Digitization;
using UiPath.OCR.Contracts;
using UiPath.Robot.Activities.Api;
using UiPath.Shared.Activities;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Digitization;
using UiPath.TorvaVio.Digitization.Tokenization.PlainText;
using UiPath.TorvaVio.OCR;
using UiPath.TorvaVio.Telemetry;

namespace UiPath.IntelligentOCR.Activities.Digitization
{
    [Browsable(false)]
    [LocalizedDisplayName(nameof(UiPath_IntelligentOCR_Activities.DigitizeDocumentActivityName))]
    [LocalizedDescription(nameof(UiPath_IntelligentOCR_Activities.DigitizeDocumentActivityDescription))]
    public class DigitizeDocument : AsyncTaskNativeActivity
    {
        private const int DefaultDegreeOfParallelism = 1;
        /// <summary>
        /// Sentinel meaning as many workers as ValidateDegreeOfParallelism allows: ProcessorCount
        /// minus one, and at least 1. DigitizeDocumentFactory assigns it to new instances, while
        /// direct construction keeps the default of one.
        /// </summary>
        internal const int MaxDegreeOfParallelism = -1;

        /// <summary>
        /// Must name an existing file whose name maps to a valid content type; ValidateArguments
        /// checks both before any OCR work starts and reports failures as ArgumentException.
        /// </summary>
        [RequiredArgument]
        [LocalizedCategory(nameof(UiPath_IntelligentOCR_Activities.Input))]
        [LocalizedDisplayName(nameof(UiPath_IntelligentOCR_Activities.DocumentPathDisplayName))]
        [LocalizedDescription(nameof(UiPath_IntelligentOCR_Activities.DocumentPathDescription))]
        public InArgument<string> DocumentPath { get; set; }

        /// <summary>
        /// This output and DocumentObjectModel are set together from the same tokenized document,
        /// and only after digitization succeeds.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_IntelligentOCR_Activities.Output))]
        [LocalizedDisplayName(nameof(UiPath_IntelligentOCR_Activities.DocumentTextDisplayName))]
        [LocalizedDescription(nameof(UiPath_IntelligentOCR_Activities.DocumentTextDescription))]
        public OutArgument<string> DocumentText { get; set; }

        [LocalizedCategory(nameof(UiPath_IntelligentOCR_Activities.Output))]
        [LocalizedDisplayName(nameof(UiPath_IntelligentOCR_Activities.DocumentObjectModelDisplayName))]
        [LocalizedDescription(nameof(UiPath_IntelligentOCR_Activities.DocumentObjectModelDescription))]
        public OutArgument<Document> DocumentObjectModel { get; set; }

        /// <summary>
        /// Clamped by ValidateDegreeOfParallelism before it reaches DocumentDigitizer; 0 and any
        /// negative value other than -1 fail at run time.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_IntelligentOCR_Activities.Input))]
        [LocalizedDisplayName(nameof(UiPath_IntelligentOCR_Activities.DegreeOfParallelismDisplayName))]
        [LocalizedDescription(nameof(UiPath_IntelligentOCR_Activities.DegreeOfParallelismDescription))]
        [RequiredArgument]
        public InArgument<int> DegreeOfParallelism { get; set; } = DefaultDegreeOfParallelism;

        [LocalizedCategory(nameof(UiPath_IntelligentOCR_Activities.Input))]
        [LocalizedDisplayName(nameof(UiPath_IntelligentOCR_Activities.ForceApplyOcrDisplayName))]
        [LocalizedDescription(nameof(UiPath_IntelligentOCR_Activities.ForceApplyOcrDescription))]
        [RequiredArgument]
        public InArgument<bool> ForceApplyOCR { get; set; } = false;

        /// <summary>
        /// Child OCR activity scheduled once per image the digitizer requests; the runtime type of
        /// its Handler selects the contract, extended or basic result path.
        /// </summary>
        [Browsable(false)]
        public ActivityFunc<Image, IEnumerable<KeyValuePair<Rectangle, string>>> OCREngine { get; set; }

        public DigitizeDocument()
        {
            // Only the input argument is created and Handler stays null, so CacheMetadata reports
            // a validation error until an engine activity is assigned to it.
            this.OCREngine = new ActivityFunc<Image, IEnumerable<KeyValuePair<Rectangle, string>>> { Argument = new DelegateInArgument<Image>("Image") };
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // Registering the delegate is what allows ScheduleFunc to run OCREngine as a child of
            // this activity.
            metadata.AddDelegate(this.OCREngine);
            base.CacheMetadata(metadata);

            // Implementation variables must be declared here before ExecuteAsync and the callbacks
            // can Get or Set them; they carry per-execution state shared between the async task
            // and the scheduling callbacks.
            metadata.AddImplementationVariable(this._continuationContext);
            metadata.AddImplementationVariable(this._tcsBasic);
            metadata.AddImplementationVariable(this._tcsExtended);
            metadata.AddImplementationVariable(this._digitizer);
            metadata.AddImplementationVariable(this._ocrOutputMethod);

            if (this.OCREngine?.Handler == null)
            {
                metadata.AddValidationError(UiPath_IntelligentOCR_Activities.NoOCREngineException);
            }

            if (UiAutomationTooOld())
            {
                // Passing true reports this as a warning rather than an error.
                metadata.AddValidationError(new ValidationError(UiPath_IntelligentOCR_Activities.UiAutomationTooOld, true));
            }
        }

        private bool UiAutomationTooOld()
        {
            var uiaDesignAssembly = AppDomain.CurrentDomain
                .GetAssemblies()
                .FirstOrDefault(a => a.FullName.StartsWith("UiPath.UIAutomation.Activities.Design,"));

            if (uiaDesignAssembly == null)
            {
                return false;
            }

            var versionStr = FileVersionInfo.GetVersionInfo(uiaDesignAssembly.Location).FileVersion;
            var splitVersion = versionStr.Split('.');
            var major = int.Parse(splitVersion[0]);
            var minor = int.Parse(splitVersion[1]);

            return major <= 19 && minor <= 8;
        }

        /// <summary>
        /// Pending basic OCR calls, keyed by the scheduled ActivityInstance.Id and completed with
        /// raw rectangle/text pairs.
        /// </summary>
        private readonly Variable<Dictionary<String, TaskCompletionSource<IEnumerable<KeyValuePair<Rectangle, String>>>>> _tcsBasic = new        Variable<Dictionary<string, TaskCompletionSource<IEnumerable<KeyValuePair<Rectangle, string>>>>>();
        /// <summary>
        /// Pending calls that expect an OcrActivityResult, from either the contract path or the
        /// extended legacy path, keyed the same way.
        /// </summary>
        private readonly Variable<Dictionary<String, TaskCompletionSource<OcrActivityResult>>> _tcsExtended = new Variable<Dictionary<string, TaskCompletionSource<OcrActivityResult>>>();
        /// <summary>
        /// GetOCRResult method found by reflection on a legacy handler; null selects the basic
        /// path.
        /// </summary>
        private readonly Variable<System.Reflection.MethodInfo> _ocrOutputMethod = new Variable<System.Reflection.MethodInfo>();
        /// <summary>
        /// Latest context usable for scheduling. It is set at the start of ExecuteAsync, replaced
        /// by each completion callback, and read by the engine wrappers every time they schedule an
        /// OCR call.
        /// </summary>
        private readonly Variable<NativeActivityContext> _continuationContext = new Variable<NativeActivityContext>();
        /// <summary>
        /// Lets the completion callbacks reach the running digitizer so it can continue with the
        /// next page.
        /// </summary>
        private readonly Variable<DocumentDigitizer> _digitizer = new Variable<DocumentDigitizer>();
        /// <summary>
        /// Measures the time from validation through digitization for telemetry, then returns a
        /// callback that maps the tokenized document into both outputs.
        /// </summary>
        protected override async Task<Action<NativeActivityContext>> ExecuteAsync(NativeActivityContext context, CancellationToken cancellationToken)
        {
            var telemetryService = TelemetryService.GetInstance(context);
            var stopWatch = Stopwatch.StartNew();
            // Validation runs outside the try block, so its ArgumentException reaches the caller
            // as is instead of being wrapped as an unexpected error.
            String inputFilePath = this.ValidateArguments(context, out string fileName);
            int dop = this.ValidateDegreeOfParallelism(context);
            bool forceOCR = this.ForceApplyOCR.Get(context);

            try
            {
                // The dictionaries are recreated for each execution and must exist before the
                // first OCR call registers its completion source.
                this.InitializeCompletionSources(context);
                this._continuationContext.Set(context, context);
                // The wrapper receives a lambda rather than a context, so each OCR call is
                // scheduled through whatever context _continuationContext holds at that moment.
                IOcrEngine engine = this.GetOCREngineWrapper(context, (c) => this._continuationContext.Get(c));

                var content = Content.GetContentFromDisk(fileName, inputFilePath);

                TokenizedDocument document;
                // The digitizer is disposed once DigitizeAsync returns; the tokenized document it
                // produced is still used afterwards for telemetry and output mapping.
                using (var digitizer = new DocumentDigitizer(content, engine, dop, forceOCR, cancellationToken))
                {
                    this._digitizer.Set(context, digitizer);
                    document = await digitizer.DigitizeAsync();
                }

                stopWatch.Stop();
                Metrics.DigitizeTelemetryService.TrackTelemetry(telemetryService, document, stopWatch.ElapsedMilliseconds, this.OCREngine);

                return ctx =>
                {
                    this.DocumentObjectModel.Set(ctx, DocumentModelMapper.MapDocument(document));
                    this.DocumentText.Set(ctx, PlainTextRender.Render(document));
                };
            }
            catch (InvalidContentTypeException ex)
            {
                // Rewrites a content type rejected during digitization as an ArgumentException
                // that names the type found, the input path and the comma-separated list of
                // accepted types.
                throw new ArgumentException(string.Format(UiPath_IntelligentOCR_Activities.InvalidContentTypException, ex.ContentType, inputFilePath, string.Join(", ", ex.ValidContentTypes)));
            }
            catch (Exception ex)
            {
                // Any other failure is traced in full and rethrown as a generic unexpected error,
                // with the original kept as the inner exception.
                Trace.TraceError(ex.ToString());
                throw new Exception(UiPath_IntelligentOCR_Activities.UnexpectedError, ex);
            }
        }


        private void InitializeCompletionSources(ActivityContext context)
        {
            this._tcsBasic.Set(context, new Dictionary<string, TaskCompletionSource<IEnumerable<KeyValuePair<Rectangle, string>>>>());
            this._tcsExtended.Set(context, new Dictionary<string, TaskCompletionSource<OcrActivityResult>>());
        }

        /// <summary>
        /// Returns the full path and outputs only its file name; the content-type check uses the
        /// name, and Content.GetContentFromDisk later receives both.
        /// </summary>
        private string ValidateArguments(NativeActivityContext context, out string fileName)
        {
            string documentPath = this.DocumentPath.Get(context);
            fileName = Path.GetFileName(documentPath);

            if (!File.Exists(documentPath))
            {
                throw new ArgumentException(UiPath_IntelligentOCR_Activities.InputDocumentNotFoundException);
            }

            if (!ValidateContentType(fileName))
            {
                Trace.TraceError("Input file has invalid content type");
                throw new ArgumentException(UiPath_IntelligentOCR_Activities.InvalidInputDocumentException);
            }

            return documentPath;
        }

        /// <summary>
        /// With 8 processors the cap is 7: -1 or 12 become 7, 3 stays 3, and 0 or -5 throw. With a
        /// single processor the cap is still 1, because ProcessorCount minus one would be 0.
        /// </summary>
        private int ValidateDegreeOfParallelism(NativeActivityContext context)
        {
            int dop = this.DegreeOfParallelism.Get(context);
            var maxAvailableWorkers = Math.Max(1, Environment.ProcessorCount - 1);

            if (dop == -1 || dop > maxAvailableWorkers)
            {
                dop = maxAvailableWorkers;
            }

            if (dop <= 0)
            {
                throw new ArgumentException(string.Format(UiPath_IntelligentOCR_Activities.InvalidDegreeOfParallelismException, dop));
            }

            return dop;
        }

        /// <summary>
        /// The content type is derived from the file name alone, not from the file's bytes.
        /// </summary>
        private static bool ValidateContentType(string fileName)
        {
            return ContentTypeUtilities.IsValidContentType(ContentTypeUtilities.GetContentTypeFromFileName(fileName));
        }

        /// <summary>
        /// Handlers implementing IOCREngineActivity get the contract wrapper; any other handler
        /// falls back to the reflection-based legacy wrapper. Each call returns a task that stays
        /// pending until a callback resolves the entry registered under the scheduled instance id.
        /// </summary>
        private IOcrEngine GetOCREngineWrapper(ActivityContext context, Func<ActivityContext, NativeActivityContext> getContinuationContext)
        {
            if (this.OCREngine.Handler is IOCREngineActivity ocr)
            {
                Trace.TraceInformation($"Using 'Contracts' OCR processing [words, positions, character metadata]");

                return new ExtendedOcrEngineActivityWrapper((image, token) =>
                {
                    token.ThrowIfCancellationRequested();

                    // These flags are set on the handler before every scheduled call, not once at
                    // setup.
                    ocr.ExtractWords = true;

                    if (ocr is IOCREngineWithComputeSkewAngle skewEngine)
                    {
                        Trace.TraceInformation($"Detected SkewAngle detection capability in {skewEngine.GetType()}");
                        skewEngine.ComputeSkewAngle = true;
                    }

                    // The OCREngine child is scheduled, not run; its outcome arrives later in
                    // OnContractActivityCompleted or OnFaulted.
                    var ocrInstance = getContinuationContext.Invoke(context).ScheduleFunc(this.OCREngine, image, this.OnContractActivityCompleted, this.OnFaulted);

                    var completionSource = new TaskCompletionSource<UiPath.OCR.Contracts.OcrActivityResult>();
                    // The callbacks look up this source by the instance id; Add throws if that id
                    // is already present.
                    this._tcsExtended.Get(context).Add(ocrInstance.Id, completionSource);

                    return completionSource.Task;
                });
            }
            else
            {
                return GetLegacyEngineWrapper(context, getContinuationContext);
            }
        }

        /// <summary>
        /// Probes the legacy handler by reflection. It stores a public GetOCRResult method whose
        /// return type passes ImplementsIOCROutput, and calls SetComputeSkewAngle(true) and sets
        /// ExtractWords to true when they exist. A reflection failure is only traced, leaving
        /// whatever was stored so far.
        /// </summary>
        [Obsolete]
        private void SetEngineActivityProperties(ActivityContext context)
        {
            try
            {
                var ocrHandlerType = this.OCREngine.Handler.GetType();

                System.Reflection.MethodInfo[] methods = ocrHandlerType.GetMethods(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);

                var ocrOutputMethod = methods.FirstOrDefault(p => p.Name == "GetOCRResult" && p.ReturnType.ImplementsIOCROutput());
                this._ocrOutputMethod.Set(context, ocrOutputMethod);

                var computeSkewAngleSetterMethod = methods.FirstOrDefault(p => p.Name == "SetComputeSkewAngle");
                computeSkewAngleSetterMethod?.Invoke(this.OCREngine.Handler, new object[] { true });

                var extractWordsProperty = ocrHandlerType.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance).FirstOrDefault(p => p.Name == "ExtractWords");
                extractWordsProperty?.SetValue(this.OCREngine.Handler, true);
            }
            catch (Exception e)
            {
                Trace.TraceError($"Error retrieving OCR handler properties: {e}");
            }
        }

        /// <summary>
        /// Configures the handler through SetEngineActivityProperties, then returns a basic wrapper
        /// if no GetOCRResult method was stored, or an extended one otherwise; OnCompleted
        /// completes both.
        /// </summary>
        [Obsolete]
        private IOcrEngine GetLegacyEngineWrapper(ActivityContext context, Func<ActivityContext, NativeActivityContext> getContinuationContext)
        {
            this.SetEngineActivityProperties(context);

            if (this._ocrOutputMethod.Get(context) == null)
            {
                Trace.TraceInformation($"Using 'Basic' OCR processing [only words and positions]");
                return new BasicOcrEngineActivityWrapper((image, token) =>
                {
                    token.ThrowIfCancellationRequested();

                    var completionSource = new TaskCompletionSource<IEnumerable<KeyValuePair<Rectangle, string>>>();
                    var ocrInstance = getContinuationContext.Invoke(context).ScheduleFunc(this.OCREngine, image, this.OnCompleted, this.OnFaulted);

                    this._tcsBasic.Get(context).Add(ocrInstance.Id, completionSource);

                    return completionSource.Task;
                });
            }

            Trace.TraceInformation($"Using 'Extended' OCR processing [words, positions, skew angle and character metadata]");
            return new ExtendedOcrEngineActivityWrapper((image, token) =>
            {
                token.ThrowIfCancellationRequested();
                var completionSource = new TaskCompletionSource<UiPath.OCR.Contracts.OcrActivityResult>();
                var ocrInstance = getContinuationContext.Invoke(context).ScheduleFunc(this.OCREngine, image, this.OnCompleted, this.OnFaulted);

                this._tcsExtended.Get(context).Add(ocrInstance.Id, completionSource);

                return completionSource.Task;
            });
        }

        /// <summary>
        /// Resolves the pending task for the faulted child, then marks the fault as handled so it
        /// does not propagate further, and cancels that child.
        /// </summary>
        private void OnFaulted(NativeActivityFaultContext faultContext, Exception exception, ActivityInstance faultedInstance)
        {
            this.HandleFaultedProcess(faultContext, faultedInstance.Id, exception);

            faultContext.HandleFault();
            faultContext.CancelChild(faultedInstance);
        }

        /// <summary>
        /// The callback's own result value is ignored; the contract activity's GetOCROutput
        /// supplies the full OcrActivityResult. Any exception here, including the type check, fails
        /// only this call's task through HandleError.
        /// </summary>
        private void OnContractActivityCompleted(NativeActivityContext context, ActivityInstance completedInstance, IEnumerable<KeyValuePair<Rectangle, string>> result)
        {
            try
            {
                if (!(completedInstance.Activity is IOCREngineActivity completedFunc))
                {
                    throw new InvalidOperationException("Contract Activity callback used for non-contract activity");
                }

                OcrActivityResult ocrResult = completedFunc.GetOCROutput();
                this._tcsExtended.Get(context)[completedInstance.Id].TrySetResult(ocrResult);

                // The context handed to this callback replaces the stored one before the digitizer
                // continues, so any OCR call scheduled during ProcessNextPage uses it.
                this._continuationContext.Set(context, context);
                this._digitizer.Get(context).ProcessNextPage();
            }
            catch (Exception ex)
            {
                HandleError(context, completedInstance.Id, ex);
            }
        }

        /// <summary>
        /// Routes the result by what the reflected GetOCRResult returns. Null, or a value that is
        /// not an IOCROutput, resolves the basic entry with the raw pairs; otherwise AsNew converts
        /// it into the extended entry's OcrActivityResult.
        /// </summary>
        [Obsolete]
        private void OnCompleted(NativeActivityContext context, ActivityInstance completedInstance, IEnumerable<KeyValuePair<Rectangle, string>> result)
        {
            try
            {
                // OnFaulted has already resolved a faulted instance, so only the context refresh
                // and the next-page step run for it.
                if (completedInstance.State != ActivityInstanceState.Faulted)
                {
                    object ocrOutput = this._ocrOutputMethod.Get(context)?.Invoke(completedInstance.Activity, new object[] { });

                    if (ocrOutput == null || !ocrOutput.GetType().ImplementsIOCROutput())
                    {
                        this._tcsBasic.Get(context)[completedInstance.Id].TrySetResult(result);                       
                    }
                    else
                    {
                        var legacyOutput = (OcrActivityResult) ocrOutput.AsNew();
                        this._tcsExtended.Get(context)[completedInstance.Id].TrySetResult(legacyOutput);
                    }
                }

                this._continuationContext.Set(context, context);
                this._digitizer.Get(context).ProcessNextPage();
            }
            catch (Exception ex)
            {
                HandleError(context, completedInstance.Id, ex);
            }
        }

        /// <summary>
        /// An exception whose message is exactly "Scrape returned empty text." counts as an empty
        /// page and is resolved with an empty result; every other fault fails the call.
        /// </summary>
        private void HandleFaultedProcess(ActivityContext context, string faultedInstanceId, Exception exception)
        {
            Trace.TraceError($"Error during OCR processing: {exception}");

            if (exception.Message == "Scrape returned empty text.")
            {
                this.HandleEmptyResult(context, faultedInstanceId);
            }
            else
            {
                this.HandleError(context, faultedInstanceId, exception);
            }
        }

        /// <summary>
        /// Checks the basic dictionary first and then the extended one, and fails only a task that
        /// is not yet completed, because SetException on a finished task throws. An unknown id is
        /// ignored.
        /// </summary>
        private void HandleError(ActivityContext context, string instanceId, Exception exception)
        {
            var tcsBasicRes = this._tcsBasic.Get(context);
            var tcsExtendedRes = this._tcsExtended.Get(context);
            if (tcsBasicRes.ContainsKey(instanceId) && !tcsBasicRes[instanceId].Task.IsCompleted)
            {
                tcsBasicRes[instanceId].SetException(exception);
            }
            else if (tcsExtendedRes.ContainsKey(instanceId) && !tcsExtendedRes[instanceId].Task.IsCompleted)
            {
                tcsExtendedRes[instanceId].SetException(exception);
            }
        }

        /// <summary>
        /// Resolves with an empty list for a basic call or with OcrActivityResult.Empty for an
        /// extended one, using the same lookup order and completion check as HandleError.
        /// </summary>
        private void HandleEmptyResult(ActivityContext context, string faultedInstanceId)
        {
            var tcsBasicRes = this._tcsBasic.Get(context);
            var tcsExtendedRes = this._tcsExtended.Get(context);

            if (tcsBasicRes.ContainsKey(faultedInstanceId) && !tcsBasicRes[faultedInstanceId].Task.IsCompleted)
            {
                tcsBasicRes[faultedInstanceId].SetResult(new List<KeyValuePair<Rectangle, string>>());
            }
            else if (tcsExtendedRes.ContainsKey(faultedInstanceId) && !tcsExtendedRes[faultedInstanceId].Task.IsCompleted)
            {
                tcsExtendedRes[faultedInstanceId].SetResult(OcrActivityResult.Empty);
            }
        }
    }
}
