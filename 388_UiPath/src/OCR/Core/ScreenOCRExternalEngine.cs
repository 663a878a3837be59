/*
 * Runs text recognition through a remote annotation service and turns its reply into OCR output.
 * ScreenOCREngine reads the endpoint and key from its engine options. It passes the PNG image, its
 * size in megapixels and an optional language hint to the external engine, which wraps them in a
 * one-image batch request with text detection. From the first response, the first text annotation
 * becomes the full text and confidence, and the remaining annotations become words and characters
 * when word extraction is on. A missing response, or one that carries an error, raises an
 * OCRException.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using UiPath.OCR.Core.Core;
using UiPath.OCR.Core.Model;
using UiPath.Vision.OCR;
using UiPath.Vision.OCR.Engine;

namespace UiPath.OCR.Core
{
    /// <summary>
    /// Lets the engine be built with another implementation through the internal constructor.
    /// </summary>
    internal interface IScreenOCRExternalEngine
    {
        Task<IEnumerable<AnnotateImageResponse>> RecognizeAsync(byte[] rawImage, float imageMegaPixels, string endpoint, string apiKey, string languageId, CancellationToken ct);
    }

    internal class ScreenOCRExternalEngine : IScreenOCRExternalEngine
    {
        public async Task<IEnumerable<AnnotateImageResponse>> RecognizeAsync(byte[] rawImage, float imageMegaPixels, string endpoint, string apiKey, string languageId, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();

            var imageRequest = CreateImageRequest(rawImage, languageId);
            var batchRequest = new BatchAnnotateImagesRequest
            {
                Requests = new RepeatedField<AnnotateImageRequest> { imageRequest }
            };

            // A new service object is built for each call with the caller's endpoint, key and
            // megapixel count.
            var service = new ImageAnnotatorService(endpoint, apiKey, imageMegaPixels);
            return await service.BatchAnnotateImagesAsync(batchRequest, ct);
        }

        private static AnnotateImageRequest CreateImageRequest(byte[] rawImage, string languageId)
        {
            var base64Image = Convert.ToBase64String(rawImage);
            var request = new AnnotateImageRequest
            {
                Image = new Model.Image { Content = ByteString.FromBase64(base64Image) },
                Features = new RepeatedField<Feature> { new Feature { Type = Model.Type.TextDetection } }
            };

            // Without a language id no ImageContext is set, so the request carries no language
            // hint.
            if (!string.IsNullOrWhiteSpace(languageId))
            {
                request.ImageContext = new ImageContext
                {
                    LanguageHints = new RepeatedField<string> { languageId }
                };
            }

            return request;
        }
    }

    public class ScreenOCREngine : CloudEngine
    {
        private readonly IScreenOCRExternalEngine _externalEngine;
        private readonly ScreenOCREngineLanguageProvider _languageProvider = new ScreenOCREngineLanguageProvider();

        internal ScreenOCREngine(IScreenOCRExternalEngine externalEngine)
        {
            _externalEngine = externalEngine;
            LanguageProvider = _languageProvider;
        }

        public ScreenOCREngine()
            : this(new ScreenOCRExternalEngine())
        {
        }

        protected override OCRResultCode InternalErrorCode => OCRResultCode.UiPathOCRErrorRunningEngine;

        protected override async Task<OCROutput> RecognizeAsync(CancellationToken ct)
        {
            var opts = EngineOptionsHelper.Deserialize<ScreenOCROptions>(Options.EngineOptions);

            var endpoint = opts.Endpoint;
            var apiKey = opts.ApiKey;
            // Casting Width to float makes the product a float, so the multiplication cannot
            // overflow int; a 1920×1080 image gives 2.0736.
            var imageMegaPixels = (float)WorkingImage.Width * WorkingImage.Height / 1000000.0f;
            var responses = await _externalEngine.RecognizeAsync(ImagePng, imageMegaPixels, endpoint, apiKey, GetLanguageId(), ct);
            var result = ExtractResultFromResponse(responses);

            return ProcessResult(result.ToList(), ct);
        }

        private OCROutput ProcessResult(List<EntityAnnotation> result, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            // A null or empty annotation list yields an empty OCROutput rather than an error.
            if (result == null || !result.Any())
            {
                return new OCROutput();
            }

            // The first annotation covers the whole text; the rest, from index 1 on, are handed to
            // word extraction.
            var allTextInfo = CloudWordExtractor.MapAnnotation(result.ElementAt(0));

            ICollection<TextInfo> wordsInfo = null;
            ICollection<VisionCharacter> characters = null;

            // When word extraction is off, words and characters stay null in the output.
            if (Options.ExtractWords)
            {
                (wordsInfo, characters) = CloudWordExtractor.Extract(result.Skip(1).ToList());
            }

            return new OCROutput(allTextInfo.Text, wordsInfo, characters, allTextInfo.Confidence);
        }

        private static IEnumerable<EntityAnnotation> ExtractResultFromResponse(IEnumerable<AnnotateImageResponse> annotateImageResponses)
        {
            // Only the first response is read, matching the single-image batch built by the
            // external engine.
            var response = annotateImageResponses?.FirstOrDefault();

            if (response == null)
            {
                LogManager.GetCurrentClassLogger().Error("Invalid/missing response from UiPath Screen OCR API");

                throw new OCRException(OCRResultCode.UiPathOCRErrorInvalidResponse);
            }

            if (response.Error != null)
            {
                LogManager.GetCurrentClassLogger().Error("Invalid/missing response from UiPath Screen OCR API: " + response.Error.Message);
                throw new OCRException(OCRResultCode.UiPathOCRErrorInvalidResponse, response.Error.Message);
            }

            return response.TextAnnotations;
        }

        private string GetLanguageId()
        {
            return _languageProvider.GetLanguageId(PreprocessedLanguage);
        }
    }
}
