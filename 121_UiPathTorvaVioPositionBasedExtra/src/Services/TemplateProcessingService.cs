/*
 * Turns a document file into a position-based form template, and edits or removes stored
 * templates. A new template goes through these steps: load the file, digitize it with the chosen
 * OCR engine, confirm skewed pages or stop on rotated ones, build a taxonomy narrowed to one
 * document type and the page count, and let the user mark fields in the validation station. The
 * user's result is then mapped to template pages and saved. Editing repeats the validation step
 * from the stored document and replaces only the pages. Storage, taxonomy loading, dialogs and the
 * validation station all come in through the constructor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.IntelligentOCR.Digitization;
using UiPath.OCR.Contracts;
using UiPath.OCR.Contracts.Scrape;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Data.Taxonomy;
using DocumentTaxonomy = UiPath.DocumentProcessing.Contracts.Taxonomy.DocumentTaxonomy;
using DocumentType = UiPath.DocumentProcessing.Contracts.Taxonomy.DocumentType;
using Field = UiPath.DocumentProcessing.Contracts.Taxonomy.Field;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.Digitization;
using UiPath.TorvaVio.Digitization.Tokenization.PlainText;
using UiPath.TorvaVio.PositionBasedExtraction.Storage;
using UiPath.TorvaVio.PositionBasedExtraction.Storage.Model;
using UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Properties;
using UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.VSIntegration;
using UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.VSIntegration.Mappers;
using UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.ViewModels;
using UiPath.TorvaVio.TaxonomyManager.Storage.Local;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.WPF.Dialog;
using UiPath.TorvaVio.WPF.Theme;

namespace UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Services
{
    internal class TemplateProcessingService
    {
        /// <summary>
        /// Digitization uses one worker fewer than the processor count, but never fewer than one: 8
        /// processors give 7, and a single processor gives 1.
        /// </summary>
        private static readonly int s_degreeOfParallelism = Math.Max(1, Environment.ProcessorCount - 1);

        /// <summary>
        /// Any page whose absolute skew angle exceeds this value makes the user confirm before
        /// continuing; the same value is shown in the warning text.
        /// </summary>
        private const double MaximumSafeSkewAngle = 1.0;

        private readonly IFormTemplatesStorage _storage;
        private readonly IFileTaxonomyProvider _taxonomyProvider;
        private readonly IDialogService _dialogService;
        private readonly IValidationStation _validationStation;
        private readonly ApplicationThemeService _applicationThemeService;
        private readonly IReadOnlyCollection<ScrapeEngineBase> _ocrEngines;
        private readonly IScrapeEngineFilter _scrapeEngineFilter;
        /// <summary>
        /// Name of the filter's default document engine. It is read once when the service is built,
        /// together with the engine list.
        /// </summary>
        public readonly string DefaultEngine;

        public TemplateProcessingService(
            IFormTemplatesStorage storage,
            IFileTaxonomyProvider taxonomyProvider,
            IDialogService dialogService,
            IValidationStation validationStation,
            IScrapeEngineFilter scrapeEngineFilter)
        {
            Check.NotNull(storage, nameof(storage));
            Check.NotNull(taxonomyProvider, nameof(taxonomyProvider));
            Check.NotNull(dialogService, nameof(dialogService));
            Check.NotNull(validationStation, nameof(validationStation));
            _storage = storage;
            _taxonomyProvider = taxonomyProvider;
            _dialogService = dialogService;
            _validationStation = validationStation;
            _applicationThemeService = new ApplicationThemeService();
            _scrapeEngineFilter = scrapeEngineFilter;
            _ocrEngines = _scrapeEngineFilter.DocumentEngines;
            DefaultEngine = _scrapeEngineFilter.DefaultDocumentEngine;
        }

        public ScrapeEngineBase GetEngineByName(string engine)
        {
            return _scrapeEngineFilter.GetEngineByName(engine);
        }

        /// <summary>
        /// Yields one view model per engine, named after it, or an empty array when the filter
        /// offers no engines.
        /// </summary>
        public IReadOnlyCollection<EngineViewModel> GetAvailableEnginesForDigitization()
        {
            if (!_ocrEngines.Any())
            {
                return Array.Empty<EngineViewModel>();
            }
            else
            {
                return _ocrEngines.Select(e => new EngineViewModel(e.Name)).ToArray();
            }
        }

        /// <summary>
        /// Returns true only when a template was saved. It returns false on cancellation, when the
        /// user declines a skewed document, when a page is rotated, or when the validation station
        /// closes without a result. An unknown engine name or a file that cannot be loaded ends in
        /// an ArgumentException instead.
        /// </summary>
        public async Task<bool> ProcessNewTemplateAsync(
            string filePath,
            string engine,
            bool forceApplyOcr,
            string documentTypeId,
            string formId,
            string formName,
            IntPtr ownerWindowHandle,
            CancellationToken cancellationToken,
            Action onDigitizeComplete)
        {
            var ocrEngine = GetEngineByName(engine);

            // This check sits outside the try block, so the exception is not turned into a false
            // result.
            if (ocrEngine == null)
            {
                throw new ArgumentException(nameof(engine));
            }

            try
            {
                var scrapeControl = ocrEngine.GetScrapeControl();
                // Engines that expose a scrape control are asked for word-level information before
                // digitization starts.
                if (scrapeControl != null)
                {
                    scrapeControl.ExtractWordsInfo = true;
                }

                var content = await GetContent(filePath, cancellationToken).ConfigureAwait(false);
                var digitizationOutput = await DigitizeAsync(content, ocrEngine, forceApplyOcr, cancellationToken).ConfigureAwait(false);

                // The callback fires before the cancellation check, so it also runs when the
                // operation is cancelled right after digitizing.
                onDigitizeComplete?.Invoke();

                if (cancellationToken.IsCancellationRequested)
                {
                    return false;
                }

                var actualDom = DocumentModelMapper.MapDocument(digitizationOutput.tokenized);

                // One page is enough to trigger the prompt: a skew of -1.5 has an absolute value
                // of 1.5, which is greater than 1.0, so the user is asked, while exactly 1.0
                // passes silently.
                if (actualDom.Pages.Any(p => Math.Abs(p.SkewAngle) > MaximumSafeSkewAngle))
                {
                    var continueExecution =
                        _dialogService.ShowYesNo(TemplateManager.Properties.TemplateManager.Warning,
                            string.Format(TemplateManager.Properties.TemplateManager.DocumentIsSkewed, MaximumSafeSkewAngle),
                            yesAction: () => { },
                            noAction: null);

                    // The yes action does nothing; only the returned answer decides whether to go
                    // on.
                    if (!continueExecution)
                    {
                        return false;
                    }
                }

                // Rotation is checked after the skew prompt, so a document that is both skewed and
                // rotated first asks about the skew and then stops with the rotation message.
                var pagesAreNotRotated = EnsurePagesAreNotRotated(digitizationOutput.tokenized);

                if (!pagesAreNotRotated)
                {
                    return false;
                }

                var modifiedTaxonomy = await CreateModifiedTaxonomy(documentTypeId, actualDom.Pages.Length, cancellationToken).ConfigureAwait(false);
                // Single throws unless the narrowed taxonomy holds exactly one document type.
                var docType = modifiedTaxonomy.DocumentTypes.Single();
                var extractionResult = CreateEmptyExtractionResult(documentTypeId, actualDom, docType);
                // The validation station starts from an empty result; a null return means the user
                // submitted nothing.
                var extractionResultFromTheUser = this._validationStation.Open(formName, filePath, digitizationOutput.simpleText, actualDom, modifiedTaxonomy, extractionResult, _applicationThemeService.ComputeTheme(), ownerWindowHandle);

                if (extractionResultFromTheUser == null)
                {
                    return false;
                }

                // The tokenized pages supply the field positions for the template, while the
                // document model, plain text and source file go to storage along with it.
                await CreateAndSaveTemplate(documentTypeId, formId, formName, filePath, digitizationOutput.simpleText, actualDom, digitizationOutput.tokenized, extractionResultFromTheUser).ConfigureAwait(false);

                return true;
            }
            catch (OperationCanceledException)
            {
                // Cancellation after the engine lookup ends as false rather than as an exception.
                // A cancellation raised while loading the file has already been wrapped by
                // GetContent as an ArgumentException, so it is not caught here.
                return false;
            }
        }

        /// <summary>
        /// Builds the starting result for a new template: no fields, bounds covering every page and
        /// the full document length, and the document type marked as set manually. Its name,
        /// category and group are taken from the taxonomy.
        /// </summary>
        private static ExtractionResult CreateEmptyExtractionResult(string documentTypeId, Document actualDom, DocumentType docType)
        {
            return new ExtractionResult
            {
                DocumentId = actualDom.DocumentId,
                ResultsVersion = 0,
                ResultsDocument = new ResultsDocument
                {
                    DocumentTypeId = documentTypeId,
                    Bounds = new ResultsDocumentBounds(actualDom.Pages.Length, actualDom.Length),
                    DocumentTypeName = docType.Name,
                    DocumentTypeSource = ResultsDataSource.Manual,
                    DocumentTypeField = new ResultsValue(docType.Name, new ResultsContentReference(0, 0, Array.Empty<ResultsValueTokens>()), 1f, -1f),
                    DocumentCategory = docType.Category,
                    DocumentGroup = docType.Group,
                    Language = "",
                    Fields = Array.Empty<ResultsDataPoint>()
                }
            };
        }

        /// <summary>
        /// Loads the stored template with its original document model and raw text, rebuilds the
        /// taxonomy for its type and page count, and prefills the validation station with the
        /// template's current fields. This path cannot be cancelled, and nothing is written when
        /// the user closes the station without a result.
        /// </summary>
        public async Task EditExistingTemplate(string formId, IntPtr ownerWindowHandle)
        {
            var template = await _storage.GetTemplate(formId).ConfigureAwait(false);
            var documentTypeId = template.DocumentTypeId;

            var originalDocumentFileName = _storage.GetOriginalDocumentFileName(template);
            var originalDom = _storage.GetOriginalDocumentDom(template);
            // The stored document model is converted to the tokenized form that both the template
            // mapper and UpdateTemplate work on.
            var dom = DocumentMapper.Map(originalDom);
            var rawText = _storage.GetOriginalDocumentRawText(template);

            var modifiedTaxonomy = await CreateModifiedTaxonomy(documentTypeId, originalDom.Pages.Length, CancellationToken.None).ConfigureAwait(false);
            var extractionResult = TemplateMapper.MapTemplateToExtractionResult(template, dom, modifiedTaxonomy);
            var extractionResultFromTheUser = this._validationStation.Open(template.FormName, originalDocumentFileName, rawText, originalDom, modifiedTaxonomy, extractionResult, _applicationThemeService.ComputeTheme(), ownerWindowHandle);

            if (extractionResultFromTheUser == null)
            {
                return;
            }

            await UpdateTemplate(formId, dom, extractionResultFromTheUser).ConfigureAwait(false);
        }

        public Task RemoveTemplate(string formId)
        {
            return this._storage.DeleteTemplate(formId);
        }

        /// <summary>
        /// Stops at the first page whose most common rotation is not None and reports it with a
        /// 1-based number, so PageIndex 2 is shown as page 3.
        /// </summary>
        private bool EnsurePagesAreNotRotated(TokenizedDocument dom)
        {
            foreach (TokenizedPage page in dom.Pages)
            {
                var rotation = page.GetMostCommonRotation();
                if (rotation != Rotation.None)
                {
                    _dialogService.ShowMessage(string.Format(TemplateManager.Properties.TemplateManager.DocumentIsRotated, page.PageIndex + 1, rotation.GetRotationAngle()));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Maps the user's result to new pages and rebuilds the template from the stored one.
        /// Document type, form id, name and file extension stay unchanged, and only the pages are
        /// replaced.
        /// </summary>
        private async Task UpdateTemplate(
            string formId,
            TokenizedDocument tokenizedDocument,
            ExtractionResult extractionResultFromTheUser)
        {
            var pages = ExtractionResultsMapper.MapExtractionResultToTemplatePages(
                tokenizedDocument,
                extractionResultFromTheUser);

            var originalFormTemplate = await this._storage.GetTemplate(formId).ConfigureAwait(false);
            // The template is read again here, independently of the caller, and a missing one
            // stops the update with an ArgumentException.
            if (originalFormTemplate == null)
            {
                throw new ArgumentException("Template with id " + formId + " not found!");
            }

            var newFormTemplate = new FormTemplate(originalFormTemplate.DocumentTypeId, originalFormTemplate.FormId,
                originalFormTemplate.FormName, originalFormTemplate.OriginalFileExtension, pages);
            await this._storage.UpdateTemplate(newFormTemplate).ConfigureAwait(false);
        }

        private async Task CreateAndSaveTemplate(
            string documentTypeId,
            string formId,
            string formName,
            string originalFilePath,
            string rawText,
            Document dom,
            TokenizedDocument tokenizedDocument,
            ExtractionResult extractionResultFromTheUser)
        {
            var pages = ExtractionResultsMapper.MapExtractionResultToTemplatePages(
                tokenizedDocument,
                extractionResultFromTheUser);
            // Only the extension of the source path is kept in the template, for example .pdf for
            // invoice.pdf.
            var formTemplate = new FormTemplate(documentTypeId, formId, formName, Path.GetExtension(originalFilePath), pages);
            await this._storage.CreateTemplate(formTemplate, originalFilePath, dom, rawText).ConfigureAwait(false);
        }

        /// <summary>
        /// Loads the whole taxonomy on every call and maps it to the contracts model.
        /// TaxonomyHelper then builds the template-manager variant for the given document type and
        /// number of pages.
        /// </summary>
        private async Task<DocumentTaxonomy> CreateModifiedTaxonomy(
            string documentTypeId,
            int numberOfPages,
            CancellationToken cancellationToken)
        {
            var taxonomyModel = await this._taxonomyProvider.LoadDocumentTaxonomyAsync(cancellationToken).ConfigureAwait(false);
            var taxonomy = TaxonomyModelMapper.Map(taxonomyModel);
            var modifiedTaxonomy = TaxonomyHelper.CreateTemplateManagerTaxonomy(taxonomy, documentTypeId, numberOfPages);
            return modifiedTaxonomy;
        }

        /// <summary>
        /// Returns the tokenized document together with its plain-text rendering.
        /// </summary>
        private async Task<(TokenizedDocument tokenized, string simpleText)> DigitizeAsync(Content content, ScrapeEngineBase engine, bool forceApplyOcr, CancellationToken cancellationToken)
        {
            DocumentDigitizer digitizer = null;
            // The callback captures the digitizer variable, which is assigned in the using
            // statement below. Each call after that assignment reaches the live digitizer and
            // reports one more processed page.
            var scrapeWrapper = new ExtendedOcrEngineActivityWrapper(async (Image image, CancellationToken token) =>
            {
                token.ThrowIfCancellationRequested();
                // The clone gives the engine its own bitmap and is disposed as soon as the scrape
                // of that page completes.
                using (var bitmap = (Bitmap)image.Clone())
                {
                    var result = await engine
                        .ScrapeOCRAsync(bitmap, ScrapeEngineUsages.Document, token)
                        .ConfigureAwait(false);
                    digitizer.ProcessNextPage();
                    return result;
                }
            });

            // The degree of parallelism, the force-OCR flag and the cancellation token are handed
            // to the digitizer, which is disposed once the text has been rendered.
            using (digitizer = new DocumentDigitizer(content, scrapeWrapper, s_degreeOfParallelism, forceApplyOcr, cancellationToken))
            {
                var digitized = await digitizer.DigitizeAsync().ConfigureAwait(false);
                var simpleText = PlainTextRender.Render(digitized);

                return (digitized, simpleText);
            }
        }

        /// <summary>
        /// Every failure while loading, cancellation included, is rethrown as an ArgumentException
        /// naming the file, and a null content gets the same exception. The operation context is
        /// named after the file without its extension, for example invoice for invoice.pdf.
        /// </summary>
        private async Task<Content> GetContent(string filePath, CancellationToken cancellationToken)
        {
            Content content = null;

            try
            {
                content = await Content.GetContentFromDiskAsync(
                    new OperationContext(Path.GetFileNameWithoutExtension(filePath), cancellationToken),
                        filePath).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                throw new ArgumentException(string.Format(TemplateManager.Properties.TemplateManager.UnableToLoadDocument, filePath), e);
            }

            if (content == null)
            {
                throw new ArgumentException(string.Format(TemplateManager.Properties.TemplateManager.UnableToLoadDocument, filePath));
            }

            return content;
        }

        /// <summary>
        /// The three save methods pass their arguments straight to storage for the given document
        /// type; for boolean synonyms, the flag chooses which value the list belongs to.
        /// </summary>
        public void SaveSignatureFields(string documentTypeId, SignatureField[] signatureFields)
        {
            this._storage.SaveSignatureFields(documentTypeId, signatureFields);
        }

        public void SaveHandwritingFields(string documentTypeId, HandwritingField[] handwritingFields)
        {
            this._storage.SaveHandwritingFields(documentTypeId, handwritingFields);
        }

        public void SaveBooleanSynonyms(string documentTypeId, bool valueToDefineSynonymsFor, string[] synonyms)
        {
            this._storage.SaveBooleanSynonyms(documentTypeId, valueToDefineSynonymsFor, synonyms);
        }

    }
}
