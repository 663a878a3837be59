/*
 * Turns a TokenizedDocument tree back into mutable Document DOM objects, the reverse direction of
 * DocumentMapper.Map. MapDocument descends through pages, sections, word groups and words. Each
 * level builds its children with the next private method and collects them with ToArray, so every
 * collection in the result is a fresh array rather than the immutable input array. Other property
 * values are assigned as read, without conversion or validation.
 */
using System.Linq;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;

namespace UiPath.TorvaVio.Data.DocumentModel
{
    internal static class DocumentModelMapper
    {
        /// <summary>
        /// Length, id, content type and metadata are copied straight across. Pages are materialized
        /// eagerly, and an empty page list becomes an empty array.
        /// </summary>
        public static Document MapDocument(TokenizedDocument document)
        {
            return new Document()
            {
                Length = document.Length, 
                Pages = document.Pages.Select(MapPage).ToArray(),
                DocumentId = document.DocumentId,
                ContentType = document.ContentType,
                DocumentMetadata = document.DocumentMetadata
            };
        }

        /// <summary>
        /// Page size, processing source, text position and skew are copied directly. Only Sections
        /// needs recursive mapping into a new array.
        /// </summary>
        private static Page MapPage(TokenizedPage page)
        {
            return new Page()
            {
                Size = page.Size,
                ProcessingSource = page.ProcessingSource,
                Sections = page.Sections.Select(MapPageSection).ToArray(),
                IndexInText = page.IndexInText,
                PageIndex = page.PageIndex,
                TextLength = page.TextLength,
                SkewAngle = page.SkewAngle,
                PageMetadata = page.PageMetadata
            };
        }

        /// <summary>
        /// Section language, type, rotation and skew are taken over unchanged. Word groups are
        /// mapped one by one into a new array in their original order.
        /// </summary>
        private static PageSection MapPageSection(TokenizedPageSection pageSection)
        {
            return new PageSection()
            {
                Length = pageSection.Length,
                SkewAngle = pageSection.SkewAngle,
                Rotation = pageSection.Rotation,
                IndexInText = pageSection.IndexInText,
                Language = pageSection.Language,
                Type = pageSection.Type,
                WordGroups = pageSection.WordGroups.Select(MapWordGroup).ToArray()
            };
        }

        /// <summary>
        /// A word group keeps its length, text index and type. Its words are mapped in order
        /// through MapWord.
        /// </summary>
        private static WordGroup MapWordGroup(TokenizedWordGroup wg)
        {
            return new WordGroup()
            {
                Length = wg.Length,
                IndexInText = wg.IndexInText,
                Type = wg.Type,
                Words = wg.Words.Select(MapWord).ToArray()
            };
        }

        /// <summary>
        /// Only the six properties listed in the initializer are set on the new Word. Any other
        /// Word property keeps its default value.
        /// </summary>
        private static Word MapWord(TokenizedWord word)
        {
            return new Word()
            {
                Box = word.Box,
                Polygon = word.Polygon,
                IndexInText = word.IndexInText,
                Text = word.Text,
                OcrConfidence = word.OcrConfidence,
                VisualLineNumber = word.VisualLineNumber
            };
        }
    }
}
