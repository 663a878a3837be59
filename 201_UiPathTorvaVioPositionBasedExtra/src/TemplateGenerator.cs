/*
 * Builds a new form template from a tokenized document. After checking the required identifiers
 * and the document, it asks the evidence generator for each page's evidence. It wraps that
 * evidence in a page template carrying the page's index, size and skew angle. Field and table
 * lists start empty, so the result holds only evidence, with pages in the document's order.
 */
using System.Collections.Immutable;
using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.PositionBasedExtraction.Storage.Model;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.PositionBasedExtraction
{
    internal class TemplateGenerator
    {
        private readonly IEvidenceGenerator _evidenceGenerator;

        public TemplateGenerator(IEvidenceGenerator evidenceGenerator)
        {
            Check.NotNull(evidenceGenerator, nameof(evidenceGenerator));
            _evidenceGenerator = evidenceGenerator;
        }


        /// <summary>
        /// documentTypeId, formId and formName must be non-empty and tokenizedDocument non-null;
        /// originalFileExtension is stored as given.
        /// </summary>
        public FormTemplate GenerateNewTemplate(string documentTypeId, string formId, string formName, TokenizedDocument tokenizedDocument, string originalFileExtension)
        {
            Check.NotEmpty(documentTypeId, nameof(documentTypeId));
            Check.NotEmpty(formId, nameof(formId));
            Check.NotEmpty(formName, nameof(formName));
            Check.NotNull(tokenizedDocument, nameof(tokenizedDocument));
            

            var pageTemplates = ImmutableArray.CreateBuilder<PageTemplate>();
            foreach (var tokenizedPage in tokenizedDocument.Pages)
            {
                // Every page gets evidence generated with no excluded boxes.
                var evidence = _evidenceGenerator.GenerateEvidence(tokenizedPage, ImmutableArray<Box>.Empty);
                var pageTemplate = new PageTemplate(evidence, 
                                                    ImmutableArray<FieldTemplate>.Empty,
                                                    ImmutableArray<TableTemplate>.Empty,
                                                    tokenizedPage.PageIndex, tokenizedPage.Size,
                                                    tokenizedPage.SkewAngle);

                pageTemplates.Add(pageTemplate);
            }

            // The builder's pages are frozen into an immutable array owned by the new template.
            return new FormTemplate(documentTypeId, formId, formName, originalFileExtension, pageTemplates.ToImmutable());
        }
    }
}
