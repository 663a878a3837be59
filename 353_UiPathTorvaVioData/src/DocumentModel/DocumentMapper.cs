/*
 * Converts a Document DOM tree into an immutable TokenizedDocument tree, walking pages, sections,
 * word groups and words. Each level copies its own fields into the matching Tokenized type and
 * maps its children through the next private method. The public entry point is the Map extension
 * method.
 */
using System.Collections.Immutable;
using System.Linq;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;

namespace UiPath.TorvaVio.Data.DocumentModel {
    internal static class DocumentMapper
    {
        public static TokenizedDocument Map(this Document document)
        {
            // ToImmutableArray forces the lazy Select, so every page, and through it every word,
            // is mapped before the document is constructed; an empty Pages collection gives an
            // empty array.
            var pages = document.Pages.Select(MapPage).ToImmutableArray();
            return new TokenizedDocument(document.DocumentId, document.ContentType, document.Length, pages, document.DocumentMetadata);
        }

        private static TokenizedPage MapPage(Page page)
        {
            var size = page.Size;
            var pageSections = page.Sections.Select(MapPageSection).ToImmutableArray();
            // Every page property, including size, skew angle and metadata, is passed on
            // unchanged; only the sections are rebuilt.
            return new TokenizedPage(page.PageIndex, size, pageSections, page.ProcessingSource, page.TextLength, page.IndexInText, page.SkewAngle, page.PageMetadata);
        }

        private static TokenizedPageSection MapPageSection(PageSection pageSection)
        {
            var wordGroups = pageSection.WordGroups.Select(MapWordGroup).ToImmutableArray();
            return new TokenizedPageSection(
                wordGroups, pageSection.Type, pageSection.Language, pageSection.Length, pageSection.IndexInText, pageSection.Rotation, pageSection.SkewAngle);
        }

        private static TokenizedWordGroup MapWordGroup(WordGroup wordGroup)
        {
            return new TokenizedWordGroup(wordGroup.Words.Select(MapWord).ToImmutableArray(), wordGroup.Type, wordGroup.Length, wordGroup.IndexInText);
        }

        private static TokenizedWord MapWord(Word word)
        {
            // The word's box, polygon, OCR confidence, visual line number and text type are
            // carried over as read.
            return new TokenizedWord(word.Box, word.Polygon, word.Text, word.IndexInText, word.OcrConfidence, word.VisualLineNumber, word.TextType);
        }
    }
}
