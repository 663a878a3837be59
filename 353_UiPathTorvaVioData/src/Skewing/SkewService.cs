/*
 * Straightens skewed pages and later maps results back to each page's original geometry.
 * DeskewPages must run first, and only once per instance. For each page it computes a
 * rotation-plus-translation matrix, stores it by page index, rotates the page to its most common
 * rotation and then transforms every word. The Reskew overloads and GetOriginalPageSize look up
 * the stored details by page index, apply the inverse matrix and then undo the rotation. Dispose
 * releases every stored matrix.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Drawing2D;
using System.Linq;
using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Data.Utils;

namespace UiPath.TorvaVio.Data.Skewing
{
    internal class SkewService : IDisposable
    {
        /// <summary>
        /// The skew angle goes to Matrix.Rotate, which takes degrees, so a page skewed by less than
        /// 0.05 degrees either way gets an identity matrix and is left untouched by TransformPage.
        /// </summary>
        private const float MinSkewAngle = 0.05f;

        /// <summary>
        /// Stays null until DeskewPages runs; a non-null value is how the other methods check call
        /// order. The dictionary is keyed by PageIndex, so a repeated index overwrites the earlier
        /// entry.
        /// </summary>
        private Dictionary<int, SkewDetails>? _skewDetails;


        public SkewDetails GetSkewDetails(int page)
        {
            // There is no order check here: before DeskewPages the null-forgiving access throws
            // NullReferenceException, and an unknown page index throws KeyNotFoundException.
            return _skewDetails![page];
        }

        public TokenizedPage[] DeskewPages(IEnumerable<TokenizedPage> pages)
        {
            if (_skewDetails != null)
            {
                throw new InvalidOperationException("You cannot call DeskewPages twice on the same service");
            }

            List<TokenizedPage> unskewedPages = new List<TokenizedPage>();
            // The dictionary is set before the loop, so a second call throws even if the first one
            // failed part-way through.
            _skewDetails = new Dictionary<int, SkewDetails>();
            foreach (var page in pages)
            {
                var pageSkewDetails = CalculateTransformationDetails(page);

                _skewDetails[page.PageIndex] = pageSkewDetails;
                // The rotation is applied first and the matrix second; Reskew undoes them in
                // reverse order, inverse matrix first, then de-rotation.
                var unskewedPage = TransformPage(page.Rotate(pageSkewDetails.Rotation),
                    pageSkewDetails.TransformationMatrix);

                unskewedPages.Add(unskewedPage);
            }

            return unskewedPages.ToArray();
        }

        public TokenizedWord[] Reskew(IEnumerable<TokenizedWord> skewedWords, int pageIndex)
        {
            if (_skewDetails == null)
            {
                throw new InvalidOperationException("You must call DeskewPages before calling ReskewTokens");
            }

            var pageSkewDetails = _skewDetails[pageIndex];
            // DeRotate needs the frame the page was in after rotation, so the original size is
            // rotated by the page's own rotation before being passed in.
            var rotatedOriginalSize = pageSkewDetails.OriginalSize.Rotate(pageSkewDetails.Rotation,
                pageSkewDetails.OriginalSize.Width, pageSkewDetails.OriginalSize.Height);

            return skewedWords
                .Select(w => TransformWord(w, pageSkewDetails.InvertedTransformationMatrix))
                .Select(w => w.DeRotate(pageSkewDetails.Rotation, rotatedOriginalSize)).ToArray();
        }

        /// <summary>
        /// Does the same mapping as the word overload, but for a single box, with the rotated
        /// frame's width and height passed separately.
        /// </summary>
        public Box Reskew(Box box, int pageIndex)
        {
            if (_skewDetails == null)
            {
                throw new InvalidOperationException("You must call DeskewPages before calling ReskewTokens");
            }

            var pageSkewDetails = _skewDetails[pageIndex];
            var rotatedOriginalSize = pageSkewDetails.OriginalSize.Rotate(pageSkewDetails.Rotation,
                pageSkewDetails.OriginalSize.Width, pageSkewDetails.OriginalSize.Height);

            return box.Transform(pageSkewDetails.InvertedTransformationMatrix)
                .DeRotate(pageSkewDetails.Rotation, rotatedOriginalSize.Width, rotatedOriginalSize.Height);
        }

        public Box GetOriginalPageSize(int pageIndex)
        {
            if (_skewDetails == null)
            {
                throw new InvalidOperationException(
                    $"You must call {nameof(DeskewPages)} before calling {nameof(GetOriginalPageSize)}");
            }

            return _skewDetails[pageIndex].OriginalSize;
        }

        public void Dispose()
        {
            if (_skewDetails == null)
            {
                return;
            }

            // Only the matrices are disposed; the dictionary stays set, so DeskewPages still
            // throws if it is called afterwards.
            foreach (var skewDetails in _skewDetails)
            {
                skewDetails.Value.Dispose();
            }
        }

        private static TokenizedPage TransformPage(TokenizedPage page, Matrix matrix)
        {
            // An identity matrix means the skew was below MinSkewAngle, so the already-rotated
            // page is returned without rebuilding its sections.
            if (matrix.IsIdentity)
            {
                return page;
            }

            var transformedSections =
                page.Sections.Select(s => TransformSection(s, matrix)).ToImmutableArray();
            var transformedSize = page.Size.Transform(matrix);

            return new TokenizedPage(page.PageIndex, transformedSize, transformedSections, page.ProcessingSource,
                page.TextLength, page.IndexInText, 0, page.PageMetadata);
        }

        private static TokenizedPageSection TransformSection(TokenizedPageSection section, Matrix matrix)
        {
            return new TokenizedPageSection(section.WordGroups
                    .Select(wordGroup => TransformWordGroups(wordGroup, matrix)).ToImmutableArray(), section.Type,
                section.Language, section.Length, section.IndexInText, section.Rotation, 0);
        }

        private static TokenizedWordGroup TransformWordGroups(TokenizedWordGroup wordGroup,
            Matrix matrix)
        {
            return new TokenizedWordGroup(
                wordGroup.Words.Select(
                    w => TransformWord(w, matrix)
                ).ToImmutableArray(), wordGroup.Type, wordGroup.Length, wordGroup.IndexInText);
        }

        private static TokenizedWord TransformWord(TokenizedWord word, Matrix matrix)
        {
            // A word without a polygon has only its box transformed. With a polygon, the box is
            // recomputed as the bounding box of the transformed polygon, because a rotated
            // rectangle is no longer axis-aligned.
            if (word.Polygon == null)
            {
                return new TokenizedWord(word.Box.Transform(matrix), null, word.Text, word.IndexInText,
                    word.OcrConfidence,
                    word.VisualLineNumber, word.TextType);
            }

            var transformedPolygon = word.Polygon.Transform(matrix);
            return new TokenizedWord(transformedPolygon.GetBoundingBox(), transformedPolygon, word.Text,
                word.IndexInText, word.OcrConfidence, word.VisualLineNumber, word.TextType);
        }

        private static SkewDetails CalculateTransformationDetails(TokenizedPage page)
        {
            // The rotation is computed before the skew test, so even unskewed pages keep their
            // dominant rotation.
            var mostCommonRotation = page.GetMostCommonRotation();
            if (Math.Abs(page.SkewAngle) < MinSkewAngle)
            {
                return new SkewDetails(new Matrix(), mostCommonRotation, page.Size);
            }

            var matrix = new Matrix();
            try
            {
                matrix.Rotate(page.SkewAngle);

                var transformedSize = page.Size.Transform(matrix);

                // Rotation can move part of the page to negative coordinates. The appended
                // translation shifts it back so that the left and top edges are at least 0; e.g. a
                // rotated box with Left = -12 and Top = 5 gives xOffset 12 and yOffset 0.
                var xOffset = Math.Abs(Math.Min(0, transformedSize.Left));
                var yOffset = Math.Abs(Math.Min(0, transformedSize.Top));

                matrix.Translate((float)xOffset, (float)yOffset, MatrixOrder.Append);
                return new SkewDetails(matrix, mostCommonRotation, page.Size);
            }
            catch
            {
                // No SkewDetails has taken ownership of the matrix yet, so it is disposed here
                // before the exception propagates.
                matrix?.Dispose();

                throw;
            }
        }
    }
}
