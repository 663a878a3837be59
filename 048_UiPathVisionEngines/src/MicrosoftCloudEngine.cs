/*
 * Performs OCR by sending the working image as PNG to an external cloud engine and turning its
 * region, line and word results into an OCROutput. Initialize reads the API key from the
 * serialized engine options and must succeed before recognition, because that is where the
 * external engine is configured. RecognizeAsync maps the preprocessed language to the engine's
 * language id and awaits the engine. It then walks regions, lines and words to build the full text
 * and, when word extraction is on, word boxes and characters mapped back through the reported
 * orientation and text angle.
 */
using Microsoft.ProjectOxford.Vision.Contract;
using NLog;
using UiPath.OCR.Core;
using UiPath.Vision.Helpers;
using UiPath.Vision.OCR;
using UiPath.Vision.OCR.Engine;
using Region = Microsoft.ProjectOxford.Vision.Contract.Region;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Vision.Engines
{
    public class MicrosoftCloudEngine : CloudEngine
    {
        private readonly IMicrosoftCloudExternalEngine _externalEngine;
        /// <summary>
        /// Kept with its concrete type so GetLanguageId can be called; the same instance is also
        /// exposed through the base LanguageProvider.
        /// </summary>
        private readonly MicrosoftCloudEngineLanguageProvider _languageProvider;
        private const string Space = " ";

        #region Constructors

        public MicrosoftCloudEngine() : this(new MicrosoftCloudExternalEngine()) { }

        /// <summary>
        /// Accepts any IMicrosoftCloudExternalEngine, so a substitute can be passed instead of the
        /// real client wrapper.
        /// </summary>
        internal MicrosoftCloudEngine(IMicrosoftCloudExternalEngine externalEngine)
        {
            _externalEngine = externalEngine;
            _languageProvider = new MicrosoftCloudEngineLanguageProvider();
            LanguageProvider = _languageProvider;
        }
        #endregion Constructors

        protected override OCRResultCode InternalErrorCode => OCRResultCode.MicrosoftCloudEngineError;

        #region Protected Methods

        /// <summary>
        /// Any failure, including bad options JSON, is logged and rethrown as an initialization
        /// error; base.Initialize runs only after success and outside the try, so its own
        /// exceptions are not wrapped.
        /// </summary>
        protected override void Initialize()
        {
            try
            {
                var options = EngineOptionsHelper.Deserialize<MicrosoftCloudOptions>(Options.EngineOptions);
                _externalEngine.Initialize(options.ApiKey);
            }
            catch (Exception e)
            {
                LogManager.GetCurrentClassLogger().Error(e, "Error initializing MicrosoftCloudEngine");
                throw new OCRException(OCRResultCode.MicrosoftCloudEngineInitializationError, e);
            }
            base.Initialize();
        }

        protected override async Task<OCROutput> RecognizeAsync(CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();

            var ocrResult = await RecognizeInternalAsync(ct);

            return ProcessResult(ocrResult, ct);
        }

        #endregion Protected Methods

        #region Private Methods

        private async Task<OcrResults> RecognizeInternalAsync(CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var engineLanguage = _languageProvider.GetLanguageId(PreprocessedLanguage);

            // The await sits inside the using, so the stream stays open until the request
            // completes.
            using (var ms = new MemoryStream(ImagePng))
            {
                var ocrResult = await _externalEngine.RecognizeTextAsync(ms, engineLanguage);
                return ocrResult;
            }
        }

        private OCROutput ProcessResult(OcrResults ocrResult, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            // A null result or missing regions yields an empty output instead of an exception.
            if (ocrResult?.Regions == null)
            {
                return new OCROutput();
            }

            var textInfos = new List<TextInfo>();
            var characters = new List<VisionCharacter>();
            var rotation = GetCharacterRotation(ocrResult.Orientation);
            // The engine reports the angle in radians; for example 0.0873 rad becomes about 5
            // degrees, and a missing angle becomes 0. It is passed negated below to undo the skew.
            var outputAngle = (float)(ocrResult.TextAngle.GetValueOrDefault() * 180 / Math.PI);
            var sb = new StringBuilder();
            int wordOrder = 0;
            var center = WorkingImage.GetCenter();

            foreach (Region region in ocrResult.Regions)
            {
                foreach (Line line in region.Lines)
                {
                    foreach (Word word in line.Words)
                    {
                        // Geometry and characters are built only when ExtractWords is set, but
                        // every word still goes into the text.
                        if (Options.ExtractWords)
                        {
                            var nonRotatedRect = new Rectangle(word.Rectangle.Left, word.Rectangle.Top, word.Rectangle.Width, word.Rectangle.Height);
                            // The polygon and the axis-aligned rectangle come from the same box,
                            // rotation, image size and center, and TextInfo stores both.
                            var wordRect = nonRotatedRect.GetRotatedAndSkewedPolygon(rotation, WorkingImage.Width, WorkingImage.Height, center, -outputAngle);
                            var nonRotatedWordRect = nonRotatedRect.GetRotatedAndSkewedRectangle(rotation, WorkingImage.Width, WorkingImage.Height, center, -outputAngle);
                            textInfos.Add(new TextInfo(word.Text, nonRotatedWordRect, wordRect, 0));
                            var chars = CharacterExtractionUtils.GetCharactersFromWordAndRectangle(word.Text, nonRotatedWordRect, wordOrder, rotation, true);
                            characters.AddRange(chars);
                        }
                        
                        // Each word is followed by a space, each line ends with a newline and each
                        // region adds a blank line, so "a b" then "c" gives "a b ", newline, "c ",
                        // newline, newline.
                        sb.Append(word.Text).Append(" ");
                        wordOrder++;
                    }
                    sb.AppendLine();
                }
                sb.AppendLine();
            }

            // Every character gets the single page-level rotation.
            characters.ForEach(c => c.Rotation = rotation);

            return new OCROutput(sb.ToString(), textInfos, characters, 0);
        }

        /// <summary>
        /// Matching ignores case; any value other than down, right or left, including null or
        /// whitespace, maps to Rotate0.
        /// </summary>
        private OCRRotation GetCharacterRotation(string orientation)
        {
            if (!string.IsNullOrWhiteSpace(orientation))
            {
                switch (orientation.ToLower())
                {
                    case "down":
                        return OCRRotation.Rotate180;
                    case "right":
                        return OCRRotation.Rotate270;
                    case "left":
                        return OCRRotation.Rotate90;
                }
            }

            return OCRRotation.Rotate0;
        }
        #endregion Private Methods
    }
}
