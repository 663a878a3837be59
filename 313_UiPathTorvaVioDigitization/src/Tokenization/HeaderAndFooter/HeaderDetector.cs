/*
 * Header variant: a section qualifies by position when the top of the box around its word groups
 * lies within the top 7% of the page height.
 */
using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.Digitization.Tokenization.Data;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Digitization.Tokenization.HeaderAndFooter
{
    class HeaderDetector : BaseHeaderAndFooterDetection
    {
        public HeaderDetector(TokenDocument document) : base(document)
        {
        }

        protected override bool HasProperPosition(TokenSection section, TokenPage page)
        {
            Box wordGroupBoundingBox = FastBoxUnion.Union(section.WordGroups);

            // Example: on a page 1000 units high, a top of 70 or less qualifies.
            return PrecisionComparer.LessOrEqual(
                wordGroupBoundingBox.Top,
                page.PageSize.Height * 0.07f);
        }
    }
}
