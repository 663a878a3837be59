/*
 * Post-processing step that relabels sections of a tokenized document as footers or headers. It
 * builds one footer detector and one header detector over the original document, then maps every
 * section of every page through GetSectionWithHeaderAndFooter. Each page is rebuilt with its size,
 * number and context unchanged, and the new document keeps the content type and is wrapped with
 * the same document id. The work is synchronous, so the returned task is already complete.
 */
using System.Collections.Immutable;
using System.Threading;
using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Digitization.Tokenization.Data;

namespace UiPath.TorvaVio.Digitization.Tokenization.HeaderAndFooter
{
    class HeaderAndFooterProcessor : IPostProcessor
    {
        public Task<TokenizedContent> PostProcess(TokenizedContent document, Content content, CancellationToken token)
        {

            TokenDocument render = ExtractHeaderAndFooter(document);

            return Task.FromResult(new TokenizedContent(document.DocumentId, render));
        }

        private static TokenDocument ExtractHeaderAndFooter(TokenizedContent document)
        {
            ImmutableArray<TokenPage>.Builder newPages = ImmutableArray.CreateBuilder<TokenPage>(document.Tokenized.Pages.Length);

            // One detector of each kind per document, so their match caches carry from page to
            // page; both read the original sections, not the relabeled ones.
            var footerDetector = new FooterDetector(document.Tokenized);
            var headerDetector = new HeaderDetector(document.Tokenized);
            foreach (TokenPage page in document.Tokenized.Pages)
            {
                ImmutableArray<TokenSection> newSections = ImmutableArray.CreateRange(
                    page.Sections,
                    s => GetSectionWithHeaderAndFooter(s, page, footerDetector, headerDetector));


                newPages.Add(new TokenPage(
                    newSections,
                    page.PageSize,
                    page.PageNumber,
                    page.Context));
            }

            return new TokenDocument(newPages.MoveToImmutable(), document.Tokenized.ContentType);
        }

        private static TokenSection GetSectionWithHeaderAndFooter(
            TokenSection pageSection,
            TokenPage page,
            FooterDetector footerDetector,
            HeaderDetector headerDetector)
        {
            // The footer test runs first, so a section passing both tests becomes a footer.
            if (footerDetector.IsMatch(pageSection, page.PageNumber))
            {
                // Rebuilt as a flowing section that keeps word groups, language, rotation and
                // skew; only the section type is set to Footer.
                return TokenSection.Flowing(
                    pageSection.WordGroups,
                    SectionType.Footer,
                    pageSection.Language,
                    pageSection.Rotation,
                    pageSection.SkewAngle);
            }

            if (headerDetector.IsMatch(pageSection, page.PageNumber))
            {
                return TokenSection.Flowing(
                    pageSection.WordGroups,
                    SectionType.Header,
                    pageSection.Language,
                    pageSection.Rotation,
                    pageSection.SkewAngle);
            }

            // Sections matching neither test are returned as the same instance.
            return pageSection;
        }
    }
}
