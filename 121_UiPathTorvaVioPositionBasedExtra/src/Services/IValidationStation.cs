/*
 * Defines a single call that opens validation for one document, given its file path, raw text,
 * DOM, taxonomy and extraction result, and returns an ExtractionResult.
 */
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.TorvaVio.WPF.Theme;

namespace UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Services
{
    interface IValidationStation
    {
        /// <summary>
        /// The theme and the native owner window handle are passed to the opened view.
        /// </summary>
        ExtractionResult Open(string documentId, string filePath, string rawText, Document dom,
            DocumentTaxonomy taxonomy, ExtractionResult result, ApplicationTheme theme, nint ownerWindowHandle);
    }
}
