/*
 * Carries the outcome of table detection, meaning the tokens left for paragraphs plus the
 * processed tables, and slots table sections into an ordered section list by vertical position.
 */
using System.Collections.Immutable;
using System.Linq;
using UiPath.TorvaVio.Digitization.Tokenization.Data;
using UiPath.TorvaVio.Digitization.Tokenization.Raw;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM.Builders
{
    internal readonly struct TableBuildingResult
    {
        /// <summary>
        /// Tokens not taken by any table, left for paragraph building.
        /// </summary>
        public readonly ImmutableArray<RawToken> ParagraphTokens;
        public readonly ImmutableArray<ProcessedTable> TableSections;

        public TableBuildingResult(
            ImmutableArray<RawToken> paragraphTokens,
            ImmutableArray<ProcessedTable> tableSections)
        {
            ParagraphTokens = paragraphTokens;
            TableSections = tableSections;
        }

        /// <summary>
        /// Each table section goes before the first section, scanning from index 0, whose first
        /// token's top is greater than the top of the table's last token; if none is found, the
        /// table is appended. For example, existing tops 100, 300 and 500 with a table whose last
        /// token top is 250 give index 1. Inserted tables stay in the builder and take part in
        /// later comparisons, and every section needs at least one group, word and token.
        /// </summary>
        public static void MergeWithSections(
            ImmutableArray<TokenSection> tableSections,
            ImmutableArray<TokenSection>.Builder sections
        )
        {
            foreach (var tableSection in tableSections)
            {
                double bottomY = tableSection.WordGroups
                    .Last().Words
                    .Last().Tokens
                    .Last().Box.Top;

                int trueIndex = -1;

                for (var i = 0; i < sections.Count; ++i)
                {
                    var section = sections[i];
                    double topY = section.WordGroups
                        .First().Words
                        .First().Tokens.First().Box.Top;

                    if (topY > bottomY)
                    {
                        trueIndex = i;
                        break;
                    }
                }

                if (trueIndex >= 0)
                {
                    sections.Insert(trueIndex, tableSection);
                }
                else
                {
                    sections.Add(tableSection);
                }
            }
        }

        /// <summary>
        /// Used when no tables were found, so every token goes to paragraphs.
        /// </summary>
        public static TableBuildingResult NoTables(ImmutableArray<RawToken> tokens)
            => new TableBuildingResult(tokens, ImmutableArray<ProcessedTable>.Empty);
    }
}
