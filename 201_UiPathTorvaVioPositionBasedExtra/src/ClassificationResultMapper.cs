/*
 * Turns a successful fixed-form template match into a ClassificationResult, or null when nothing
 * matched or the matched template's document type is not among the given types. Map resolves the
 * type, computes bounds from the first matched page to the end of the document, and builds a text
 * reference whose span and tokens come from the matched words.
 */
using System;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;
using UiPath.DocumentProcessing.Contracts.Classification;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.PositionBasedExtraction.OutCome;

namespace UiPath.TorvaVio.PositionBasedExtraction
{
    internal static class ClassificationResultMapper
    {
        private const string ClassifierName = "Fixed Form Classifier";

        public static ClassificationResult Map(DocumentMatchingOutcome matchingResults,
            ImmutableArray<ClassifierDocumentType> documentTypes,
            TokenizedDocument document, Content content)
        {
            if (!matchingResults.IsMatchSuccessful)
            {
                return null;
            }

            var taxonomyDocumentType = MapToTaxonomyDataType(documentTypes, matchingResults);

            if (taxonomyDocumentType == null)
            {
                Trace.TraceError(
                    $"The fixed forms classifier determined '{content.ContentId}' is a '{matchingResults.Template.DocumentTypeId}' but there is no such document type in the taxonomy");
                return null;
            }

            var documentBounds = GetDocumentBounds(document, matchingResults);
            
            // The span runs from the earliest matched word to the end of the latest one: words at
            // 10 (length 4) and 30 (length 5) give start 10 and length 25. Min and Max throw on an
            // empty MatchedWords, so a successful match must carry at least one word.
            var firstIndex = matchingResults.MatchedWords.Min(m => m.MatchedWord.IndexInText);
            var lastIndex = matchingResults.MatchedWords.Max(m => m.MatchedWord.IndexInText + m.MatchedWord.Text.Length);
            // Every token takes the size of the first matched page. Single throws unless exactly
            // one page has that index.
            var page = document.Pages.Single(p => p.PageIndex == matchingResults.FirstPageIndex);
            var matchedWords = matchingResults.MatchedWords.Select(m => m.MatchedWord).OrderBy(m => m.IndexInText);
            var tokens = matchedWords.Select(m => new ResultsValueTokens(m.IndexInText, m.Text.Length, matchingResults.FirstPageIndex, (float)page.Size.Width, (float)page.Size.Height, new[]{m.Box})).ToList();

            var valueReference = new ResultsContentReference
            {
                TextStartIndex = firstIndex,
                TextLength = lastIndex - firstIndex,
                Tokens = tokens.ToArray()
            };
            // The OCR confidence reported is the weakest among the matched words.
            return new ClassificationResult(taxonomyDocumentType.DocumentTypeId, content.ContentId, matchingResults.Confidence,
                matchedWords.Min(m => m.OcrConfidence), valueReference, documentBounds, ClassifierName);
        }

        private static ClassifierDocumentType MapToTaxonomyDataType(ImmutableArray<ClassifierDocumentType> documentTypes,
            DocumentMatchingOutcome matchingOutcome)
        {
            // Ids are compared ignoring case, and two types whose ids differ only in case make
            // ToDictionary throw.
            var names = documentTypes.ToDictionary(t => t.DocumentTypeId, t => t,
                StringComparer.OrdinalIgnoreCase);

            if (!names.ContainsKey(matchingOutcome.Template.DocumentTypeId))
            {
                return null;
            }

            return names[matchingOutcome.Template.DocumentTypeId];
        }

        private static ResultsDocumentBounds GetDocumentBounds(TokenizedDocument tokenizedDocument,
            DocumentMatchingOutcome matchingOutcome)
        {
            var offsetIndex = tokenizedDocument.Pages
                .Single(p => p.PageIndex == matchingOutcome.FirstPageIndex)
                .IndexInText;
            var pageIndex = matchingOutcome.FirstPageIndex;
            // With 5 pages and FirstPageIndex 2, pageCount is 3, and the text range starts at page
            // 2's IndexInText and takes the rest of the document's text.
            var pageCount = tokenizedDocument.Pages.Length - matchingOutcome.FirstPageIndex;
            return new ResultsDocumentBounds(pageIndex, pageCount, offsetIndex, tokenizedDocument.Length - offsetIndex);
        }
    }
}
