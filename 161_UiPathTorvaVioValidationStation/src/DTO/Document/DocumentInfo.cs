/*
 * Describes a document's content size, type and pages, and carries one page's tokenized words
 * together with the document's total page count.
 */
using System.Collections.Immutable;
using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Data.DocumentModel;

namespace UiPath.TorvaVio.ValidationStation.DTO.Document
{
    internal class DocumentInfo
    {
        public long ContentLength { get; set; }
        public string ContentType { get; set; }
        public int TotalPages { get; set; }
        /// <summary>
        /// If never assigned, this holds default(ImmutableArray&lt;PageInfo&gt;), whose IsDefault
        /// is true; enumerating it or reading its Length then throws.
        /// </summary>
        public ImmutableArray<PageInfo> PageInfo { get; set; }
    }
    internal class PageInfo
    { 
        public int PageIndex { get; set; }
        public Box Size { get; set; }
        public int IndexInText { get; set; }
        public int Length { get; set; }
    }

    internal class PageTokens
    {
        public int TotalPages { get; set; }
        /// <summary>
        /// Holds the tokens of a single page, so a caller reading several pages receives one of
        /// these per page.
        /// </summary>
        public WordTokens Page { get; set; }
    }

    internal class WordTokens
    {
        public int PageIndex { get; set; }
        public ImmutableArray<TokenizedWord> PageTokens { get; set; }
    }
}
