/*
 * Footer variant: a section qualifies by position when the top of the box around its word groups
 * lies in the bottom 13% of the page height.
 */
using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Digitization.Tokenization.Data;

namespace UiPath.TorvaVio.Digitization.Tokenization.HeaderAndFooter
{
    class FooterDetector : BaseHeaderAndFooterDetection
    {
        public FooterDetector(TokenDocument document) : base(document)
        {
        }

        protected override bool HasProperPosition(TokenSection section, TokenPage page)
        {
            Box wordGroupBoundingBox = FastBoxUnion.Union(section.WordGroups);

            // Example: on a page 1000 units high, a top of 870 or more qualifies.
            return wordGroupBoundingBox.Top >= page.PageSize.Height * 0.87;
        }
    }
}
