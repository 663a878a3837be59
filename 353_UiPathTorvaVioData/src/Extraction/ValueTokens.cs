/*
 * Records where an extracted value sits in a document: a span of the document text, the page
 * number with that page's width and height, one or more boxes on the page, and any base64 images.
 * Instances are immutable. WithBoxes and DeRotate return new copies, and MergeTokensOnSamePage
 * combines several values from one page into a single covering span. Empty uses zero for every
 * number and a single Box.None as its only box.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Data.Extraction
{
    internal class ValueTokens
    {
        public static readonly ValueTokens Empty = new(0, 0, 0, 0, 0, ImmutableArray.Create(Box.None), Array.Empty<string>());

        public readonly int TextStartIndex;
        public readonly int TextLength;
        public readonly int Page;
        public readonly float PageWidth;
        public readonly float PageHeight;
        public readonly ImmutableArray<Box> Boxes;
        public readonly string[] Base64Images;

        /// <summary>
        /// Same as the full constructor with an empty image array.
        /// </summary>
        public ValueTokens(int textStartIndex, int textLength, int page, float pageWidth, float pageHeight, ImmutableArray<Box> boxes) : 
            this(textStartIndex, textLength, page, pageWidth, pageHeight, boxes, Array.Empty<string>())
        {
        }
        
        public ValueTokens(int textStartIndex, int textLength, int page, float pageWidth, float pageHeight, ImmutableArray<Box> boxes, string[] base64Images)
        {
            Check.Positive(textStartIndex, nameof(textStartIndex));
            Check.Positive(textLength, nameof(textLength));
            Check.Positive(pageWidth, nameof(pageWidth));
            Check.Positive(pageHeight, nameof(pageHeight));
            
            // At least one box is required. The image array may be empty but not null.
            Check.NotEmpty(boxes, nameof(boxes));
            Check.NotNull(base64Images, nameof(base64Images));

            TextStartIndex = textStartIndex;
            TextLength = textLength;
            Page = page;
            PageWidth = pageWidth;
            PageHeight = pageHeight;
            Boxes = boxes;
            Base64Images = base64Images;
        }

        /// <summary>
        /// Replaces only the boxes. The text span, page, page size and image array are passed on as
        /// they are.
        /// </summary>
        public ValueTokens WithBoxes(ImmutableArray<Box> boxes) => new(TextStartIndex, TextLength, Page, PageWidth, PageHeight, boxes, Base64Images);

        /// <summary>
        /// Both the page size and each box go through Box.DeRotate with the original page width and
        /// height. The new size becomes PageWidth and PageHeight, while the text span, page and
        /// images are kept.
        /// </summary>
        public ValueTokens DeRotate(Rotation rotation, Box pageSize)
        {
            var size = pageSize.DeRotate(rotation, pageSize.Width, pageSize.Height);
            return new ValueTokens(TextStartIndex, TextLength, Page, (float)size.Width, (float)size.Height, Boxes.Select(b => b.DeRotate(rotation, pageSize.Width, pageSize.Height)).ToImmutableArray(), Base64Images);
        }

        /// <summary>
        /// Tokens are first sorted by TextStartIndex, so the page size comes from the earliest
        /// token. Boxes and images are concatenated in that sorted order.
        /// </summary>
        public static ValueTokens MergeTokensOnSamePage(IEnumerable<ValueTokens> tokens)
        {
            Check.NotNull(tokens, nameof(tokens));

            var allTokens = tokens.OrderBy(t => t.TextStartIndex).ToArray();
            
            // An empty sequence fails this check, so callers must pass at least one token.
            Check.Condition(allTokens.Length > 0, "No tokens to merge");

            // A single token is returned as the same instance, without the page check.
            if (allTokens.Length == 1)
            {
                return allTokens[0];
            }
            
            Check.Condition(allTokens.Select(t => t.Page).Distinct().Count() == 1, "Cannot merge tokens on different pages");

            var page = allTokens[0].Page;
            var pageWidth = allTokens[0].PageWidth;
            var pageHeight = allTokens[0].PageHeight;
            
            var textStartIndex = allTokens[0].TextStartIndex;
            var textEndIndex = allTokens[0].TextStartIndex + allTokens[0].TextLength;
            var partBoxesBuilder = allTokens[0].Boxes.ToBuilder();
            foreach (var token in allTokens.Skip(1))
            {
                textStartIndex = Math.Min(textStartIndex, token.TextStartIndex);
                textEndIndex = Math.Max(textEndIndex, token.TextStartIndex + token.TextLength);
                
                partBoxesBuilder.AddRange(token.Boxes);
            }

            // The merged span runs from the smallest start to the largest end, covering any gaps
            // between the parts. Example: start 10, length 5 and start 20, length 3 merge into
            // start 10, length 13.
            var length = textEndIndex - textStartIndex;
            return new ValueTokens(textStartIndex, length, page, pageWidth, pageHeight, partBoxesBuilder.ToImmutable(), allTokens.SelectMany(t => t.Base64Images).ToArray());
        }
    }
}
