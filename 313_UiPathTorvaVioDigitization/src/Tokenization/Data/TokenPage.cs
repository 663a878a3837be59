/*
 * Holds one tokenized page: its sections, size, page number and tokenization context. Empty or
 * default section arrays are replaced by a placeholder section that holds one space word in a
 * plain-text flowing section. A null context becomes NoContext. EmptyPage reuses that placeholder
 * with Box.None and page number 0.
 */
using System.Collections.Immutable;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Digitization.Tokenization.Data
{
    internal sealed class TokenPage
    {
        /// <summary>
        /// Static initializers run in textual order. Each placeholder builds on the one above it,
        /// and EmptyPage must come last. Reordering them would capture default values.
        /// </summary>
        private static readonly TokenWord s_emptyWord = new TokenWord(ImmutableArray.Create(Token.Space), null, -1);
        private static readonly TokenWordGroup s_emptyGroup = new TokenWordGroup(ImmutableArray.Create(s_emptyWord), WordGroupType.Regular);
        /// <summary>
        /// The placeholder section is plain text with language "und", rotation 0 and skew 0.
        /// </summary>
        private static readonly TokenSection s_emptySection = TokenSection.Flowing(ImmutableArray.Create(s_emptyGroup), SectionType.PlainText, "und", 0, 0);

        public static readonly TokenPage EmptyPage = new TokenPage(
            ImmutableArray.Create(s_emptySection),
            Box.None,
            0,
            TokenizationContext.NoContext);

        public readonly TokenizationContext Context;
        public readonly int PageNumber;
        public readonly Box PageSize;

        public readonly ImmutableArray<TokenSection> Sections;

        public TokenPage(ImmutableArray<TokenSection> sections, Box pageSize, int pageNumber, TokenizationContext context)
        {
            Check.NotNull(sections, nameof(sections));

            Sections = sections.IsDefaultOrEmpty
                ? ImmutableArray.Create(s_emptySection)
                : sections;

            PageSize = pageSize;
            PageNumber = pageNumber;
            // Keeps Context non-null, so readers need no null check.
            Context = context ?? TokenizationContext.NoContext;
        }
    }
}
