/*
 * Holds one page's raw extraction result: its size, its tokens with their font contexts, the
 * detected tables and the original words. Every field is read-only and set through the
 * constructor, which Newtonsoft uses when deserializing. Empty is a shared instance with zero size
 * and empty arrays. WithPageNumber renumbers a page without touching its content.
 */
using System.Collections.Immutable;

using Newtonsoft.Json;

using UiPath.TorvaVio.Data.Tables;
using UiPath.TorvaVio.Digitization.Tokenization.Data;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Digitization.Tokenization.Raw
{
    internal sealed class RawPage
    {
        public static readonly RawPage Empty = new RawPage(
            pageNumber: 0,
            width: 0,
            height: 0,
            tokens: ImmutableArray<RawToken>.Empty,
            context: TokenizationContext.NoContext,
            tables: ImmutableArray<TableProcessingResult>.Empty,
            originalWords: ImmutableArray<OriginalWord>.Empty);

        public readonly TokenizationContext Context;
        public readonly float Height;
        public readonly int PageNumber;
        public readonly ImmutableArray<TableProcessingResult> Tables;
        public readonly ImmutableArray<RawToken> Tokens;
        public readonly float Width;
        public readonly ImmutableArray<OriginalWord> OriginalWords;

        /// <summary>
        /// This attribute makes Newtonsoft call this constructor, matching its parameter names to
        /// the JSON properties.
        /// </summary>
        [JsonConstructor]
        public RawPage(
            int pageNumber,
            float width,
            float height,
            ImmutableArray<RawToken> tokens,
            TokenizationContext context,
            ImmutableArray<TableProcessingResult> tables,
            ImmutableArray<OriginalWord> originalWords)
        {
            // The page number is checked before any field is assigned.
            Check.Positive(pageNumber, nameof(pageNumber));

            this.PageNumber = pageNumber;
            this.Width = width;
            this.Height = height;
            this.Tokens = tokens;
            this.Context = context;
            this.Tables = tables;
            this.OriginalWords = originalWords;
        }

        public RawPage WithPageNumber(int pageNumber)
        {
            // The same instance is returned when the number does not change. Otherwise the new
            // page shares the same immutable arrays, because copying an ImmutableArray copies only
            // its reference.
            return pageNumber != this.PageNumber ? new RawPage(pageNumber, this.Width, this.Height, this.Tokens, this.Context, this.Tables, this.OriginalWords) : this;
        }
    }
}
