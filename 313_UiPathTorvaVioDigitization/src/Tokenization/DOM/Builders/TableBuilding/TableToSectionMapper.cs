/*
 * Converts a WordTable into a table TokenSection. Rows are flattened row by row into one word
 * group per cell. Each cell is tagged TableCellEnd except the last cell of a row, which is tagged
 * TableRowEnd. This is the layout that TokenSection.Table validates. The language is detected over
 * all groups together. Empty cells become a single placeholder space word, so every group stays
 * non-empty as TokenWordGroup requires.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.Digitization.Tokenization.Data;
using UiPath.TorvaVio.Digitization.Utils;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM.Builders.TableBuilding
{
    internal static class TableToSectionMapper
    {
        public static TokenSection Map(WordTable table, Rotation rotation)
        {
            var wordGroups = table.Rows.SelectMany(Map).ToImmutableArray();
            var language = LanguageHelper.Detect(wordGroups);

            return TokenSection.Table(wordGroups, language, rotation);
        }

        private static IEnumerable<TokenWordGroup> Map(WordTable.Row row)
        {
            // MoveToImmutable needs the count to equal the capacity exactly. That holds because
            // each cell adds exactly one group.
            var builder = ImmutableArray.CreateBuilder<TokenWordGroup>(row.Cells.Length);

            // Every cell but the last is a cell end. Last throws on a row with no cells.
            foreach (var cell in row.Cells.Take(row.Cells.Length - 1)) {
                builder.Add(Map(cell, WordGroupType.TableCellEnd));
            }

            builder.Add(Map(row.Cells.Last(), WordGroupType.TableRowEnd));

            return builder.MoveToImmutable();
        }

        private static TokenWordGroup Map(WordTable.Cell cell, WordGroupType type)
        {
            if (cell.Words.IsEmpty) {
                return CreateEmptyWordGroup(cell, type);
            }

            return new TokenWordGroup(
                cell.Words.Select(w => new TokenWord(w.Tokens, w.Polygon, w.VisualLineNumber)).ToImmutableArray(),
                type
            );
        }

        private static TokenWordGroup CreateEmptyWordGroup(WordTable.Cell cell, WordGroupType type)
        {
            // The placeholder space token keeps the cell's top coordinate, with near-zero left,
            // width and height. This lets an empty cell still fill its grid slot.
            var cellTokens = ImmutableArray.Create(Token.Space.WithBox(Box.CreateUnchecked(cell.Box.Top, double.Epsilon, double.Epsilon, double.Epsilon)));

            // No polygon and line number -1, matching the empty word used by TokenPage.
            var cellWord = new TokenWord(cellTokens, null, -1);
            
            return new TokenWordGroup(ImmutableArray.Create(cellWord), type);
        }
    }
}
