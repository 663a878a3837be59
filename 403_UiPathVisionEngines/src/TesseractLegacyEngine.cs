/*
 * Adapts the Tesseract wrapper to the BaseEngine OCR pipeline. Initialize tries each tessdata
 * folder from the language provider in turn and keeps the first one where the wrapper loads the
 * preprocessed language. Preprocess passes deserialized GoogleOptions character filters to the
 * wrapper and can invert the working image. RecognizeAsync may grayscale the image, runs the
 * wrapper synchronously and hands the raw result to TesseractLegacyResultProcessor. The wrapper is
 * state shared by all these overrides, and Preprocess and Recognize rely on its Initialize having
 * succeeded.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using UiPath.Vision.OCR;
using UiPath.Vision.OCR.Engine;
using UiPath.Vision.OCR.Preprocess;

namespace UiPath.Vision.Engines
{
    public class TesseractLegacyEngine : BaseEngine
    {
        private readonly ITesseractLegacyExternalEngine _externalEngine;

        /// <summary>
        /// Uses the real native wrapper; the internal overload accepts any
        /// ITesseractLegacyExternalEngine.
        /// </summary>
        public TesseractLegacyEngine() : this(new TesseractLegacyExternalEngine())
        { }

        internal TesseractLegacyEngine(ITesseractLegacyExternalEngine externalEngine)
        {
            _externalEngine = externalEngine;
            // The field initializer for _languageProvider runs before any constructor body, so it
            // is already set when it is published here.
            LanguageProvider = _languageProvider;
        }

        private readonly TesseractLegacyEngineLanguageProvider _languageProvider = new TesseractLegacyEngineLanguageProvider();
        protected override OCRResultCode InternalErrorCode => OCRResultCode.CAN_NOT_LOAD_NATIVE_OCR;

        protected override void Initialize()
        {
            base.Initialize();

            try
            {
                // Folders are tried in provider order (command-line argument, content folder, base
                // directory), and the first successful load returns at once.
                foreach (string path in _languageProvider.SearchPaths)
                {
                    try
                    {
                        LogManager.GetCurrentClassLogger().Info("Getting tesseract language for " + path + " and language " + PreprocessedLanguage);
                        _externalEngine.Initialize(path, PreprocessedLanguage, Options.ExtractWords);
                        return;
                    }
                    catch (Exception ex)
                    {
                        // A failure on one folder is only logged, so the loop goes on to the next
                        // folder.
                        LogManager.GetCurrentClassLogger().Warn(ex, "Cannot initialize TesseractEngine with provided path " + path + " and language " + PreprocessedLanguage);
                    }
                }

                // Reached when no folder worked, including when the list is empty; the outer catch
                // logs it and wraps it again as ENGINE_INITIALIZE_FAILED with this exception as
                // the inner one.
                throw new OCRException(OCRResultCode.ENGINE_INITIALIZE_FAILED);
            }
            catch (Exception ex)
            {
                LogManager.GetCurrentClassLogger().Error(ex, "Error initializing Tesseract Engine.");
                throw new OCRException(OCRResultCode.ENGINE_INITIALIZE_FAILED, ex);
            }
        }

        protected override void Preprocess()
        {
            try
            {
                // Without engine options, no character filters are set and no inversion happens.
                if (!string.IsNullOrEmpty(Options.EngineOptions))
                {
                    var engineOptions = EngineOptionsHelper.Deserialize<GoogleOptions>(Options.EngineOptions);
                    _externalEngine.Preprocess(engineOptions);

                    if (engineOptions.Invert)
                    {
                        // The CharacterMatrix profile inverts with OpenCv; every other profile
                        // uses Aforge.
                        using (var processor = ImageProcessorProvider.GetProcessor(Options.Profile == OCRProfile.CharacterMatrix ? ImageEngine.OpenCv : ImageEngine.Aforge))
                        {
                            processor.Attach(WorkingImage);
                            processor.Apply(new GenericAlgorithm(AlgorithmType.InvertImage));

                            // The detached image replaces WorkingImage, so later steps and
                            // recognition see the inverted pixels.
                            WorkingImage = processor.Detach();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.GetCurrentClassLogger().Error(ex, "Error performing Tesseract preprocessing.");
                throw new OCRException(OCRResultCode.CAN_NOT_PROPERLY_PROCESS_TESSERACT_RESULT, ex);
            }
            // The base preprocessing runs after the Tesseract-specific steps, and only if they did
            // not throw.
            base.Preprocess();
        }

        protected override Task<OCROutput> RecognizeAsync(CancellationToken ct)
        {
            // Recognition and conversion run synchronously, so the returned task is already
            // completed.
            var tesseractResult = RecognizeInternal(ct);
            var convert = TesseractLegacyResultProcessor.Process(Options, tesseractResult, ct);
            return Task.FromResult(convert);
        }

        private TesseractLegacyResult RecognizeInternal(CancellationToken ct)
        {
            // The token is checked only here and inside result processing; the native recognition
            // call itself does not receive it.
            ct.ThrowIfCancellationRequested();

            // Only the Default profile converts the image to grayscale before recognition.
            if (Options.Profile == OCRProfile.Default)
            {
                using (var processor = ImageProcessorProvider.GetProcessor(ImageEngine.Aforge))
                {
                    processor.Attach(WorkingImage);
                    processor.Grayscale();
                    WorkingImage = processor.Detach();
                }
            }

            var result = _externalEngine.Recognize(WorkingImage);
            return result;
        }

        protected override void Dispose(bool disposing)
        {
            // The wrapper is disposed only after a completed Initialize; if the native constructor
            // threw, Initialized stays false and disposal is skipped.
            if (disposing && _externalEngine != null && _externalEngine.Initialized)
            {
                _externalEngine?.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
