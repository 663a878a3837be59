/*
 * Turns tokenized pages into the DOM and gives each word, group, section and page a start offset
 * and a length in the document's flat text. One DomIndexer is passed down through the page,
 * section, group and word builders. Words advance it by their text length. Each level advances it
 * by a separator after every child: a space between words, and a blank line between sections and
 * between pages. Each level then drops the last separator, so its length excludes the trailing
 * one. A word's confidence is the lowest OCR confidence among its tokens.
 */
using System;
using System.Collections.Immutable;
using System.Globalization;
using System.Linq;

using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Digitization.Tokenization.Data;

namespace UiPath.TorvaVio.Digitization.Tokenization.Sections
{
    internal static class DomBuilder
    {
        public static TokenizedDocument BuildDom(TokenizedContent tokenizedContent)
        {
            return BuildDocument(tokenizedContent.DocumentId, tokenizedContent.Tokenized);
        }

        public static TokenizedDocument BuildDocument(string documentId, TokenDocument tokenizedDocument)
        {
            var index = new DomIndexer();

            var pagesBuilder = ImmutableArray.CreateBuilder<TokenizedPage>(tokenizedDocument.Pages.Length);
            foreach (var page in tokenizedDocument.Pages)
            {
                var domPage = BuildDomPage(page, index);
                pagesBuilder.Add(domPage);

                // A blank-line separator follows every page, including the last; the last one is
                // removed below.
                index.MoveIndexInText("\n\n");
            }

            // Worked example: pages of text length 10 and 5 move the index 10, 12, 17, 19.
            // Dropping the final "\n\n" leaves 17, which is 10 + 2 + 5.
            var textLength = index.DropLastSeparatorAndGetLength(0, "\n\n");
            return new TokenizedDocument(documentId, tokenizedDocument.ContentType, textLength, pagesBuilder.MoveToImmutable());
        }

        internal static TokenizedPage BuildDomPage(TokenPage page, DomIndexer index)
        {
            // The start is captured before any section is built, so the page's offset and length
            // span all of its sections.
            var startIndex = index.CurrentIndexInText;

            var sectionsBuilder = ImmutableArray.CreateBuilder<TokenizedPageSection>(page.Sections.Length);
            foreach (var section in page.Sections)
            {
                var domSection = BuildDomSections(section, index);
                sectionsBuilder.Add(domSection);

                index.MoveIndexInText("\n\n");
            }

            // This subtracts the separator added after the last section, so the page length ends
            // at its last character.
            var pageTextLength = index.DropLastSeparatorAndGetLength(startIndex, "\n\n");
            return new TokenizedPage(
                page.PageNumber,
                page.PageSize,
                sectionsBuilder.MoveToImmutable(),
                page.Context.ProcessingSource,
                pageTextLength,
                startIndex,
                page.Context.SkewAngle);
        }

        /// <summary>
        /// Paragraph, preformatted paragraph and the header, footer and headline sections found in
        /// them share one builder, as they share one rendering. Any other section type throws.
        /// </summary>
        internal static TokenizedPageSection BuildDomSections(TokenSection section, DomIndexer index)
        {
            switch (section.Type)
            {
                case SectionType.Paragraph:
                case SectionType.PreformattedParagraph:
                case SectionType.Header:
                case SectionType.Footer:
                case SectionType.Headline:
                    return ParagraphSection.BuildDomParagraphSection(section, index);
                case SectionType.Table:
                    return TableSection.BuildDomTableSection(section, index);
                default:
                    // Any other section type throws instead of being skipped, so no text offsets
                    // are silently lost.
                    throw new ArgumentOutOfRangeException("section", string.Format(CultureInfo.InvariantCulture, "section.Type has an unexpected section type {0}", section.Type));
            }
        }

        internal static TokenizedWordGroup BuildDomGroups(TokenWordGroup group, DomIndexer index)
        {
            // The group's offset is read before its first word advances the index.
            var startIndex = index.CurrentIndexInText;

            var wordsBuilder = ImmutableArray.CreateBuilder<TokenizedWord>(group.Words.Length);
            foreach (var word in group.Words)
            {
                wordsBuilder.Add(BuildDomWord(word, index));

                index.MoveIndexInText(" ");
            }

            // Worked example: "Net" starts at 0 and the index moves 3, 4; "total" starts at 4 and
            // the index moves 9, 10. Dropping the last space leaves 9, the length of "Net total".
            var groupTextLength = index.DropLastSeparatorAndGetLength(startIndex, " ");

            return new TokenizedWordGroup(wordsBuilder.MoveToImmutable(), group.Type, groupTextLength, startIndex);
        }

        internal static TokenizedWord BuildDomWord(TokenWord word, DomIndexer index)
        {
            var box = FastBoxUnion.Union(word.Tokens);
            var characters = new char[word.Tokens.Length];

            for (var i = 0; i < characters.Length; ++i)
            {
                characters[i] = word.Tokens[i].Char;
            }

            var text = new string(characters);
            var confidence = ComputeOcrConfidenceForWord(word.Tokens);

            // MoveIndexInText returns the position before advancing, which becomes the word's
            // start offset.
            return new TokenizedWord(box, word.Polygon, text, index.MoveIndexInText(text.Length), confidence, word.LineNumber);
        }

        private static float ComputeOcrConfidenceForWord(ImmutableArray<Token> tokensInWord)
        {
            // The weakest character sets the word's confidence, so token confidences 0.9, 0.6 and
            // 0.95 give 0.6.
            return tokensInWord.Min(_ => _.OcrConfidence);
        }
    }
}
