/*
 * Turns detected table grids into word tables and returns the tokens that no table kept. For each
 * grid above a confidence threshold, the tokens overlapping its area are taken out of a shared
 * pool. They are then split into the grid's rows, grouped into lines and words, and spread across
 * the column boundaries cell by cell; a cell may span several columns when its words run past a
 * boundary. Columns that are empty in every row are dropped, and a table with fewer than two rows
 * or columns is discarded, its tokens going back to the pool. Whatever is left in the pool after
 * all grids is returned as paragraph tokens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Data.Tables;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.Digitization.Tokenization.Data;
using UiPath.TorvaVio.Digitization.Tokenization.DOM.Builders.TableBuilding;
using UiPath.TorvaVio.Digitization.Tokenization.Raw;
using UiPath.TorvaVio.PDF;
using UiPath.TorvaVio.Utils;
using Box = UiPath.DocumentProcessing.Contracts.Box;
using ProcessingSource = UiPath.DocumentProcessing.Contracts.Dom.ProcessingSource;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM.Builders.TableGridMapping;

internal static class TableGridMapper
{
    /// <summary>
    /// Grids are handled in array order against one shrinking pool, so a token claimed by an
    /// earlier grid is never offered to a later one; the rows use -1 as line index for LineBuilder.
    /// </summary>
    public static ImmutableArray<WordTable> BuildTablesFromGrids(ImmutableArray<RawToken> tokens,
                                                                 ImmutableArray<OriginalWord> originalWordsFromSource,
                                                                 ImmutableArray<TableProcessingResult> tableGrids,
                                                                 TokenizationContext context,
                                                                 RawPage page,
                                                                 bool useWordIndex,
                                                                 HashSet<LineWord> wordsWithBaseLineNumber,
                                                                 out ImmutableArray<RawToken> paragraphTokens)
    {
        var tables = ImmutableArray.CreateBuilder<WordTable>();
        var allTokens = tokens;

        foreach (var tableGrid in tableGrids)
        {
            if (ShouldBuildSection(tableGrid))
            {
                var tableArea = tableGrid.TableArea;
                // OCR boxes get a looser threshold: 0.22 instead of 0.1 is passed as the overlap
                // fraction a token needs to count as inside the table area.
                var overlapPercent = context.ProcessingSource == ProcessingSource.Ocr ? 0.22f : 0.1f;
                var tokensInTable = TableOverlapDetector.GetTokensInArea(tableArea, allTokens, overlapPercent, out var outsideTokens);

                // Tokens are removed from the pool before the table is built, so they must be
                // added back below if the table is rejected; otherwise they would be lost from the
                // paragraph output too.
                allTokens = outsideTokens;
                if (!tokensInTable.IsEmpty)
                {
                    var table = GetTable(tokensInTable, originalWordsFromSource, tableGrid, context, useWordIndex, wordsWithBaseLineNumber);
                    if (IsValidTable(table))
                    {
                        tables.AddRange(table);
                    }
                    else
                    {
                        // Rejected tokens are appended at the end of the pool, so the returned
                        // paragraph tokens are not necessarily in their input order.
                        allTokens = allTokens.AddRange(tokensInTable);
                    }
                }
            }
        }

        paragraphTokens = allTokens;
        return tables.ToImmutable();
    }

    /// <summary>
    /// A single row or a single column (counted after empty columns are removed) is not treated as
    /// a table.
    /// </summary>
    private static bool IsValidTable(WordTable table)
    {
        return table.NumberOfColumns > 1 &&
               table.NumberOfRows > 1;
    }

    private static bool ShouldBuildSection(TableProcessingResult tableGrid)
    {
        return tableGrid.Confidence > 0.2f;
    }
    /// <summary>
    /// Rows holds boundary positions, so N+1 entries describe N rows and row i spans Rows[i] to
    /// Rows[i+1]; rows that received no tokens are skipped entirely rather than kept as blank rows.
    /// </summary>
    private static WordTable GetTable(ImmutableArray<RawToken> tokensInTable, ImmutableArray<OriginalWord> originalWordsFromSource, TableProcessingResult tableGrid, TokenizationContext context, bool useWordIndex, HashSet<LineWord> wordsWithBaseLineNumber)
    {
        var rowBuilders = ImmutableArray.CreateBuilder<WordTable.Row>();
        var tokensInRows = TableOverlapDetector.GetTokensInRows(tableGrid.Rows, tokensInTable);

        for (var i = 0; i < tableGrid.Rows.Length-1; ++i)
        {
            if (!tokensInRows[i].IsEmpty)
            {
                var wordsInRow = GetWords(tokensInRows[i], originalWordsFromSource, context, useWordIndex, -1, wordsWithBaseLineNumber);
                var currentRow = BuildRow(tableGrid, originalWordsFromSource, context, tableGrid.Rows[i], tableGrid.Rows[i + 1], wordsInRow, useWordIndex, -1, wordsWithBaseLineNumber);
                rowBuilders.Add(currentRow);
            }
        }

        EliminateEmptyColumns(rowBuilders);

        var table = new WordTable(rowBuilders.ToImmutable());
        return table;
    }

    /// <summary>
    /// Expects at least one row, since First() throws on an empty sequence, and takes its column
    /// count from the first row, which holds because BuildRow always emits one cell per grid
    /// column.
    /// </summary>
    private static void EliminateEmptyColumns(ImmutableArray<WordTable.Row>.Builder rows)
    {
        var columnCount = rows.First().Cells.Length;
        var empties = new BitArray(columnCount, true);
        foreach (var row in rows)
        {
            for (int i = 0; i < columnCount; ++i)
            {
                if (row.Cells[i].Words.Length != 0)
                {
                    empties[i] = false;
                }
            }
        }

        for (int i = 0; i < rows.Count; i++)
        {
            // Columns are removed from the highest index down so earlier indices stay valid; with
            // columns 1 and 3 empty out of 5, index 3 is removed first, then 1, leaving 3 cells.
            for (int j = columnCount - 1; j >= 0; --j)
            {
                if (empties[j])
                {
                    rows[i] = new WordTable.Row(rows[i].Cells.RemoveAt(j));
                }
            }
        }
    }

    /// <summary>
    /// Walks the column boundaries left to right, consuming the remaining row words for each cell
    /// and dropping each cell's words from the pool before the next column is tried.
    /// </summary>
    private static WordTable.Row BuildRow(TableProcessingResult tableGrid,
                                          ImmutableArray<OriginalWord> originalWordsFromSource,
                                          TokenizationContext context,
                                          int currentLine, int nextLine,
                                          ImmutableArray<WordWithLine> wordsInRow,
                                          bool useWordIndex,
                                          int lineIndex,
                                          HashSet<LineWord> wordsWithBaseLineNumber)
    {
        var cells = new List<WordTable.Cell>();

        var currentColumnIndex = 0;
        var words = wordsInRow;

        // Refinement rebuilds cell text from raw tokens; it is chosen when some word is 25 or more
        // characters long or when a word's characters do not sit on one line, both hinting that
        // line building merged text that the columns should split.
        var shouldRefineWords = wordsInRow.Any(w => w.Word.Text.Length >= 25) || IsNotSingleLine(wordsInRow);
        while (currentColumnIndex < tableGrid.Columns.Length - 1)
        {
            var overlap = false;
            var columnSpan = 0;
            var currentWordsInCell = ImmutableArray.CreateBuilder<WordWithLine>();
            // The cell box covers only the starting column, even if the cell later extends over
            // more columns.
            var cellBox = Box.CreateUnchecked(currentLine, tableGrid.Columns[currentColumnIndex], tableGrid.Columns[currentColumnIndex + 1] - tableGrid.Columns[currentColumnIndex], nextLine - currentLine);
            do
            {
                var left = tableGrid.Columns[currentColumnIndex];
                var right = tableGrid.Columns[currentColumnIndex + 1];
                // The left edge of the column after next is passed when it exists, so the detector
                // can look one column beyond the current right edge.
                int? secondNextsLeft = currentColumnIndex < tableGrid.Columns.Length - 2 ? tableGrid.Columns[currentColumnIndex + 2] : null;

                var previousOverlap = overlap;
                var wordsInCell = TableOverlapDetector.FindWordsInCell(words, left, right, secondNextsLeft, out overlap);

                // After an overlapping column, the span continues only if the new words share a
                // line with the cell's words; breaking here leaves currentColumnIndex unchanged,
                // so the next outer pass starts a fresh cell at this column.
                if (previousOverlap && !IsIndeedMultiColumn(currentWordsInCell, wordsInCell))
                {
                    break;
                }

                ++columnSpan;
                currentWordsInCell.AddRange(wordsInCell);

                if (wordsInCell.Any())
                {
                    var maxLeft = wordsInCell.Max(w => w.Word.Box.Left);
                    // Any word whose left edge is at or before the rightmost word just placed is
                    // dropped as well, so words are never assigned twice.
                    words = words.Where(w => w.Word.Box.Left > maxLeft).ToImmutableArray();
                }

                ++currentColumnIndex;

                if (!overlap)
                {
                    break; //This cell doesn't span multiple columns
                }

            } while (currentColumnIndex < tableGrid.Columns.Length - 1);

            var wordsInCellBuilt = BuildWordsInCell(currentWordsInCell.ToImmutable(),
                                                    originalWordsFromSource,
                                                    shouldRefineWords,
                                                    context,
                                                    useWordIndex,
                                                    lineIndex,
                                                    wordsWithBaseLineNumber);
            var cell = new WordTable.Cell(cellBox, wordsInCellBuilt);
            cells.Add(cell);

            if (columnSpan > 1)
            {
                // Filler cells keep each row at one cell per grid column, which
                // EliminateEmptyColumns relies on when indexing cells by column.
                cells.AddRange(MultiColumnCompensatingCells(columnSpan, tableGrid, currentLine, currentColumnIndex));
            }
        }

        // Every word in the row must have been placed in some cell by now.
        Check.Condition(words.IsEmpty, "Error while organizing words into cells");

        // Sorting by left edge puts the filler cells right after the spanning cell they belong to.
        return new WordTable.Row(cells.OrderBy(c => c.Box.Left).ToImmutableArray());
    }

    private static IEnumerable<WordTable.Cell> MultiColumnCompensatingCells(int columnSpan, TableProcessingResult tableGrid, int currentLine, int currentColumnIndex)
    {
        // currentColumnIndex is already one past the last spanned column; for a span of 3 starting
        // at column 2 it is 5, so fillers are made for columns 3 and 4.
        for (int i = currentColumnIndex - columnSpan + 1; i < currentColumnIndex; ++i)
        {
            // Epsilon-sized boxes at the column's left edge carry no area and serve only to place
            // the filler in column order.
            var box = Box.CreateUnchecked(currentLine, tableGrid.Columns[i], double.Epsilon, double.Epsilon);
            yield return new WordTable.Cell(box, ImmutableArray<LineWord>.Empty);
        }
    }

    /// <summary>
    /// Only the first pair of words sharing a line index decides the result, by whether their boxes
    /// overlap vertically at the 0.8 threshold; if no pair shares a line, including when the cell
    /// so far is empty, the span stops.
    /// </summary>
    private static bool IsIndeedMultiColumn(ImmutableArray<WordWithLine>.Builder currentWordsInCell, ImmutableArray<WordWithLine> newWords)
    {
        //An empty cell can be disregarded
        if (newWords.IsEmpty)
        {
            return true;
        }

        foreach (var wordInCell in currentWordsInCell)
        {
            foreach (var newWord in newWords)
            {
                if (wordInCell.LineIndex == newWord.LineIndex)
                {
                    if (wordInCell.Word.Box.HasVerticalOverlapPercent(newWord.Word.Box, 0.8f))
                    {
                        return true;
                    }
                    return false;
                }
            }
        }

        return false;
    }

    private static ImmutableArray<LineWord> BuildWordsInCell(ImmutableArray<WordWithLine> wordsInCell,
                                                             ImmutableArray<OriginalWord> originalWordsFromSource,
                                                             bool shouldRefineWords,
                                                             TokenizationContext context,
                                                             bool useWordIndex,
                                                             int lineIndex,
                                                             HashSet<LineWord> wordsWithBaseLineNumber)
    {
        if (wordsInCell.IsEmpty)
        {
            return ImmutableArray<LineWord>.Empty;
        }

        if (shouldRefineWords)
        {
            return BuildWords(wordsInCell,
                              originalWordsFromSource,
                              context,
                              useWordIndex,
                              lineIndex,
                              wordsWithBaseLineNumber);
        }

        // Without refinement, words keep their row-level lines and are laid out in reading order:
        // lines by index, then words left to right within each line.
        return wordsInCell.GroupBy(w => w.LineIndex).OrderBy(g => g.Key).Select(g => g.OrderBy(w => w.Word.Box.Left)).SelectMany(g => g.Select(w => w.Word)).ToImmutableArray();
    }

    private static ImmutableArray<LineWord> BuildWords(ImmutableArray<WordWithLine> words,
                                                       ImmutableArray<OriginalWord> originalWordsFromSource,
                                                       TokenizationContext context,
                                                       bool useWordIndex,
                                                       int lineIndex,
                                                       HashSet<LineWord> wordsWithBaseLineNumber)
    {
        // Each word is split back into its tokens, each tagged with its word's context, and spaces
        // are dropped so LineBuilder can regroup the characters of this cell alone.
        var lines = words.SelectMany(w => w.Word.Tokens.Select(t => new RawToken(t, w.Word.Context))).Where(t => !t.Token.IsSpace()).ToImmutableArray();
        var tokens = LineBuilder.BuildHorizontalLines(lines,
                                                      originalWordsFromSource,
                                                      context,
                                                      useWordIndex,
                                                      lineIndex,
                                                      wordsWithBaseLineNumber);
        return tokens.SelectMany(l => l.Words).ToImmutableArray();
    }

    private static ImmutableArray<WordWithLine> GetWords(ImmutableArray<RawToken> tokensInRow,
                                                   ImmutableArray<OriginalWord> originalWordsFromSource,
                                                   TokenizationContext context,
                                                   bool useWordIndex,
                                                   int rowNumber,
                                                   HashSet<LineWord> wordsWithBaseLineNumber)
    {
        var lines = LineBuilder.BuildHorizontalLines(tokensInRow,
                                              originalWordsFromSource,
                                              context,
                                              useWordIndex,
                                              rowNumber,
                                              wordsWithBaseLineNumber)
                               .SelectMany((line, index) => line.Words.Select(w => new WordWithLine(w, index)));
        return lines.ToImmutableArray();
    }

    /// <summary>
    /// Reports whether some word has two adjacent letter or digit tokens that barely overlap
    /// vertically; with two tokens of height 10 and tops 0 and 9, the overlap is 10 - 9 = 1, below
    /// 0.2 × 10 = 2, so this returns true.
    /// </summary>
    private static bool IsNotSingleLine(ImmutableArray<WordWithLine> wordsInRow)
    {
        foreach (var tokens in wordsInRow.Select(w => w.Word.Tokens))
        {
            for (var i = 0; i < tokens.Length-1; i++)
            {
                if (char.IsLetterOrDigit(tokens[i].Char) && char.IsLetterOrDigit(tokens[i+1].Char))
                {
                    var overlapMin = Math.Min(tokens[i].Box.Bottom, tokens[i+1].Box.Bottom);
                    var overlapMax = Math.Max(tokens[i].Box.Top, tokens[i + 1].Box.Top);
                    // Disjoint boxes give a negative difference, which is clamped to zero and so
                    // always counts as being on separate lines.
                    var overlap = Math.Max(0.0, overlapMin - overlapMax);

                    if (overlap < Math.Min(tokens[i].Box.Height, tokens[i+1].Box.Height) * 0.2f)
                        return true;
                }
            }
        }

        return false;
    }
}
