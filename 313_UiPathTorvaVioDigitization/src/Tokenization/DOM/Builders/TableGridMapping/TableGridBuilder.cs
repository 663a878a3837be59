/*
 * Turns detected table grids into processed table sections for one page. When there are grids, it
 * first requires that no two grid areas overlap, then has TableGridMapper place the tokens into
 * word tables and return the tokens it did not use. Each table is split wherever the cell count
 * changes from one row to the next. Each piece is then mapped to a section that carries its box
 * and its column and row counts. The sections are returned together with the leftover words.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.Data.Tables;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.Digitization.Tokenization.Data;
using UiPath.TorvaVio.Digitization.Tokenization.DOM.Builders.TableBuilding;
using UiPath.TorvaVio.Digitization.Tokenization.Raw;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM.Builders.TableGridMapping
{
    internal static class TableGridBuilder
    {
        public static TableBuildingResult BuildTableGridSections(
            ImmutableArray<RawToken> tokens,
            ImmutableArray<OriginalWord> originalWordsFromSource,
            ImmutableArray<TableProcessingResult> tableGrids,
            TokenizationContext context,
            Rotation rotation,
            RawPage page,
            bool useWordIndex,
            HashSet<LineWord> wordsWithBaseLineNumber)
        {
            if (tableGrids.IsEmpty)
            {
                // With no grids, every token is handed back as a non-table word and no sections
                // are built.
                return TableBuildingResult.NoTables(tokens);
            }

            Check.Condition(AreNonOverlapping(tableGrids), "Table grids should be non-overlapping");

            var tables = TableGridMapper.BuildTablesFromGrids(
                    tokens,
                    originalWordsFromSource,
                    tableGrids,
                    context,
                    page,
                    useWordIndex,
                    wordsWithBaseLineNumber,
                    out var wordsLeft)
                .SelectMany(SplitTable);

            var tableSections = tables
                .Select(t => new ProcessedTable(
                    TableToSectionMapper.Map(t, rotation),
                    t.Box,
                    t.NumberOfColumns,
                    t.NumberOfRows))
                .ToImmutableArray();

            return new TableBuildingResult(wordsLeft, tableSections);
        }

        private static IEnumerable<WordTable> SplitTable(WordTable table)
        {
            var currentRows = ImmutableArray.CreateBuilder<WordTable.Row>();
            // The table must have at least one row, because First throws on an empty row set.
            currentRows.Add(table.Rows.First());

            for (var i = 1; i < table.Rows.Length; i++)
            {
                // Each row is compared with the row just before it, so a table whose rows have 3,
                // 3, 2, 2 and 3 cells becomes three tables: rows 0-1, rows 2-3 and row 4.
                if (currentRows.Last().Cells.Length != table.Rows[i].Cells.Length)
                {
                    yield return new WordTable(currentRows.ToImmutable());
                    currentRows.Clear();
                }

                currentRows.Add(table.Rows[i]);
            }

            yield return new WordTable(currentRows.ToImmutable());
        }

        private static bool AreNonOverlapping(ImmutableArray<TableProcessingResult> tableGrids)
        {
            // Each unordered pair is tested once, so n grids cost n(n-1)/2 overlap checks; a
            // single grid is always accepted.
            for (int i = 0; i < tableGrids.Length - 1; i++)
                for (int j = i + 1; j < tableGrids.Length; j++)
                    if (tableGrids[i].TableArea.IsOverlapping(tableGrids[j].TableArea))
                        return false;

            return true;
        }
    }
}
