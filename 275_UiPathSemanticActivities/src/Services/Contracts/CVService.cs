/*
 * Contracts for image-based services: one builds a schema and OCR words from computer vision
 * requests, one classifies the source type of an indicated element, and one returns analyses, OCR
 * results for base64 images and image updates for indicated data.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Models;
using UiPath.Shared.Text;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Models.CV;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    internal interface ICVExtractorService
    {
        Task<Schema> GetSchemaAsync(ComputerVisionRequest request, CancellationToken token);

        Task<IWordInfo[]> GetWordsAsync(ComputerVisionOCRRequest request, CancellationToken token);
    }

    internal interface IClassifierService
    {
        Task<ClassifierSourceType> GetSourceType(IndicateElementData data, CancellationToken token);
    }

    internal interface IComputerVisionService
    {
        Task<ICvAnalysisResponse> GetAnalysisAsync(
            IndicateElementData indicateElementData, CvAnalysisType analysisType, CancellationToken token);

        /// <summary>
        /// The result is a sequence of word arrays rather than one flat array of words.
        /// </summary>
        Task<IEnumerable<IWordInfo[]>> GetOCRAsync(string[] imagesBase64, CancellationToken token);

        Task TryUpdateImageAsync(IndicateElementData data, CancellationToken token);
    }
}
