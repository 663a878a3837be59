/*
 * Decides whether a PDF page should be sent to OCR instead of using its extracted text tokens.
 * PageNeedsOcr runs its checks in a fixed order and returns true at the first one that fires: the
 * page is fully empty, painted images cover at least 15% of the page area, the tokens are not
 * readable text, or every token box has an extreme aspect ratio. The extracted text layer is kept
 * only when all four checks pass.
 */
using System.Collections.Immutable;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using BitMiracle.Docotic.Pdf;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.Digitization.Tokenization.Raw;

namespace UiPath.TorvaVio.Digitization.PDF
{
    internal static class PdfPageImageProcessor
    {
        public static bool PageNeedsOcr(string correlationId, PdfPage page, ImmutableArray<RawToken> tokens)
        {
            // A page with no images, no controls and no tokens has nothing to extract, so OCR is
            // requested.
            if (!page.GetImages().Any() && page.ControlCount == 0 && tokens.Length == 0) {
                return true;
            }

            if (HasImageContent(correlationId, page)) {
                return true;
            }

            if (!HasReadableText(tokens)) {
                return true;
            }

            if (HasInflatedBoxes(tokens)) {
                return true;
            }

            return false;
        }

        private static bool HasInflatedBoxes(ImmutableArray<RawToken> tokens)
        {
            // All is true only when every token's box is inflated, so one normal box makes this
            // false. An empty token list never gets here, because HasReadableText has already
            // rejected it.
            return tokens.Select(t => t.Token.Box).All(IsBoxInflated);
        }

        private static bool IsBoxInflated(DocumentProcessing.Contracts.Box box)
        {
            // A box is inflated when one side is more than 100 times the other. For example, width
            // 1 and height 150 counts as inflated. A zero width with any positive height also
            // counts as inflated.
            return box.Height > 100 * box.Width || box.Width > 100 * box.Height;
        }

        private static bool HasReadableText(ImmutableArray<RawToken> tokens)
        {
            if (tokens.Length == 0) {
                return false;
            }

            // A single character with no assigned Unicode category is enough to treat the whole
            // page as unreadable.
            if (tokens.Any(t => char.GetUnicodeCategory(t.Token.Char) == UnicodeCategory.OtherNotAssigned)) {
                return false;
            }

            return NonAlphaNumericContentIsInsignificant(tokens) && OtherPunctuationContentIsInsignificant(tokens);
        }

        private static bool NonAlphaNumericContentIsInsignificant(ImmutableArray<RawToken> tokens)
        {
            // '_' and '.' are accepted alongside letters and digits. With 10 tokens of which 5 are
            // other symbols, the ratio is 0.5, which is not below 0.5, so the text counts as
            // unreadable.
            return tokens.Count(t => !IsAcceptedNonAlphaNumCharacter(t.Token.Char) && !char.IsLetterOrDigit(t.Token.Char)) / (float)tokens.Length < 0.5f;
        }
        private static bool OtherPunctuationContentIsInsignificant(ImmutableArray<RawToken> tokens)
        {
            // '.' is excluded by IsOtherPunctuation. With 10 tokens including 3 commas, the ratio
            // is 0.3, which fails the strict below-0.3 test.
            return tokens.Count(t => IsOtherPunctuation(t.Token.Char)) / (float)tokens.Length < 0.3f;
        }

        private static bool HasImageContent(string correlationId, PdfPage page)
        {
            var images = page.GetPaintedImages();
            if (images.Count == 0) {
                return false;
            }

            // Images covering less than 15% of the page are treated as decoration rather than
            // scanned content.
            if (ComputeImageCoverage(images, page) < 0.15f) {
                return false;
            }

            return true;
        }

        private static bool IsOtherPunctuation(char c)
        {
            return c != '.' && (char.GetUnicodeCategory(c) == UnicodeCategory.OtherPunctuation);
        }

        private static bool IsAcceptedNonAlphaNumCharacter(char c)
        {
            return c == '_' || c == '.';
        }

        private static float ComputeImageCoverage(PdfCollection<PdfPaintedImage> images, PdfPage page)
        {
            // The image bounds are unioned into a Region so overlapping images count once.
            // images[0] can be read here because HasImageContent returns early when the collection
            // is empty.
            using var region = new Region(images[0].Bounds.ToRectangleF());

            for (int i = 1; i < images.Count; i++) {
                region.Union(images[i].Bounds.ToRectangleF());
            }

            float coverage = 0;
            using (var matrix = new Matrix()) {
                // With an identity matrix, the region scans are non-overlapping rectangles, and
                // summing their areas gives the union area. For example, two 100x100 images
                // overlapping by 50 horizontally give 15000, which is 0.03125 of a 600x800 page.
                foreach (var scan in region.GetRegionScans(matrix)) {
                    coverage += scan.Width * scan.Height;
                }
            }

            return coverage / (float)(page.Width * page.Height);
        }
    }
}
