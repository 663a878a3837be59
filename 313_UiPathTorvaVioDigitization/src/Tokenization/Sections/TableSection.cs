/*
 * Lays out a table section as a fixed-width text grid. Word groups are cells in row-major order,
 * and the first TableRowEnd group fixes the column count. Each column's width is its longest cell;
 * every cell is padded with spaces to that width, cells in a row are joined by three spaces and
 * rows by a newline. BuildDomTableSection advances the DomIndexer by this layout to record
 * offsets, and Write emits the same text, so the paired helpers for TokenWordGroup and
 * TokenizedWordGroup must measure groups the same way.
 */
using System;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;
using System.Text;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Digitization.Tokenization.Data;
using UiPath.TorvaVio.Digitization.Tokenization.PlainText;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Digitization.Tokenization.Sections
{
    static class TableSection
    {
        /// <summary>
        /// Three spaces join cells within a row.
        /// </summary>
        private const string CellSeparator = "   ";
        private const string RowSeparator = "\n";

        internal static TokenizedPageSection BuildDomTableSection(TokenSection section, DomIndexer index)
        {
            // Throws InvalidOperationException when no group is a TableRowEnd.
            int numberOfColumns = GetNumberOfColumns(section.WordGroups);
            var columnWidths = GetColumnWidths(section.WordGroups, numberOfColumns);

            int startPosition = index.CurrentIndexInText;
            var newGroups = ImmutableArray.CreateBuilder<TokenizedWordGroup>(section.WordGroups.Length);

            for (int i = 0; i < section.WordGroups.Length; i++)
            {
                TokenWordGroup group = section.WordGroups[i];
                // The separator is chosen by the previous group: after a row end comes a newline,
                // otherwise the cell separator. With two columns and groups A, B(end), C, D(end)
                // the text is A, spaces, B, newline, C, spaces, D.
                if (i > 0)
                {
                    // Only write separator if this is not the first group
                    var separator = section.WordGroups[i - 1].Type == WordGroupType.TableRowEnd ? RowSeparator : CellSeparator;
                    index.MoveIndexInText(separator);
                }

                newGroups.Add(DomBuilder.BuildDomGroups(group, index));

                // Groups are row-major with a fixed column count, so i modulo the column count is
                // the column. With widths [5, 2], a 3-character cell in column 0 gets 2 spaces;
                // padding also follows the last cell of a row, before the newline.
                var paddingNeeded = columnWidths[i % columnWidths.Length] - GetGroupLength(group);
                if (paddingNeeded > 0)
                {
                    index.MoveIndexInText(paddingNeeded);
                }
            }

            // Separators go only before groups, so the length ends with the last cell's padding.
            int length = index.GetLength(startPosition);

            return new TokenizedPageSection(
                newGroups.MoveToImmutable(),
                section.Type,
                section.Language,
                length,
                startPosition,
                section.Rotation,
                section.SkewAngle);
        }

        internal static void Write(TokenizedPageSection section, StringBuilder builder)
        {
            int numberOfColumns = GetNumberOfColumns(section.WordGroups);
            var columnWidths = GetColumnWidths(section.WordGroups, numberOfColumns);

            for (int i = 0; i < section.WordGroups.Length; i++)
            {
                TokenizedWordGroup group = section.WordGroups[i];
                if (i > 0)
                {
                    // Only write separator if this is not the first group
                    var separator = section.WordGroups[i - 1].Type == WordGroupType.TableRowEnd ? RowSeparator : CellSeparator;
                    builder.Append(separator);
                }

                PlainTextRender.Write(group, builder);

                // Widths are per-column maxima of the same lengths, so paddingNeeded is at least
                // zero; Append with a count of zero adds nothing, while a negative count would
                // throw.
                var paddingNeeded = columnWidths[i % columnWidths.Length] - group.Length;
                builder.Append(' ', paddingNeeded);
            }
        }

        /// <summary>
        /// Column count is the position of the first row end plus one: a row end at index 2 means
        /// three columns.
        /// </summary>
        private static int GetNumberOfColumns(ImmutableArray<TokenWordGroup> groups)
        {
            for (int i = 0; i < groups.Length; i++)
            {
                if (groups[i].Type == WordGroupType.TableRowEnd)
                {
                    return i + 1;
                }
            }

            throw new InvalidOperationException("groups must contain at least one end row group");
        }

        /// <summary>
        /// Same rule for the tokenized groups measured by Write.
        /// </summary>
        private static int GetNumberOfColumns(ImmutableArray<TokenizedWordGroup> groups)
        {
            for (int i = 0; i < groups.Length; i++)
            {
                if (groups[i].Type == WordGroupType.TableRowEnd)
                {
                    return i + 1;
                }
            }

            throw new InvalidOperationException("groups must contain at least one end row group");
        }

        /// <summary>
        /// The first row seeds the widths and later rows raise them with Math.Max: two columns with
        /// lengths 3, 5, 7, 2 give widths [7, 5]. The first numberOfColumns groups always exist
        /// because GetNumberOfColumns found a row end at or after them, so the builder is full and
        /// MoveToImmutable succeeds.
        /// </summary>
        private static ImmutableArray<int> GetColumnWidths(ImmutableArray<TokenWordGroup> groups, int numberOfColumns)
        {
            var widths = ImmutableArray.CreateBuilder<int>(numberOfColumns);
            for (var i = 0; i < groups.Length; i++)
            {
                if (i < numberOfColumns)
                {
                    widths.Add(GetGroupLength(groups[i]));
                }
                else
                {
                    var columnIndex = i % numberOfColumns;
                    widths[columnIndex] = Math.Max(widths[columnIndex], GetGroupLength(groups[i]));
                }
            }

            return widths.MoveToImmutable();
        }

        /// <summary>
        /// Mirror of the overload above, using the tokenized group's Length, so Write pads to the
        /// widths BuildDomTableSection used.
        /// </summary>
        private static ImmutableArray<int> GetColumnWidths(ImmutableArray<TokenizedWordGroup> groups, int numberOfColumns)
        {
            var widths = ImmutableArray.CreateBuilder<int>(numberOfColumns);
            for (var i = 0; i < groups.Length; i++)
            {
                if (i < numberOfColumns)
                {
                    widths.Add(groups[i].Length);
                }
                else
                {
                    var columnIndex = i % numberOfColumns;
                    widths[columnIndex] = Math.Max(widths[columnIndex], groups[i].Length);
                }
            }

            return widths.MoveToImmutable();
        }

        /// <summary>
        /// Counts characters plus one space between words: words of 3 and 4 tokens give 3 + 4 + 1 =
        /// 8.
        /// </summary>
        private static int GetGroupLength(TokenWordGroup group)
        {
            // NOTE: this might not be precise for multiline word groups, because we count both new line and space between groups
            return group.Words.Sum(w => w.Tokens.Length) + (group.Words.Length - 1) * " ".Length;
        }

        /// <summary>
        /// Compiled into calls only in DEBUG builds. Checks that all groups are cells or row ends,
        /// that every group at index numberOfColumns − 1 plus a multiple of numberOfColumns ends a
        /// row, and that rows × columns equals the group count: six groups with row ends at 2 and 5
        /// give 2 × 3 = 6.
        /// </summary>
        [Conditional("DEBUG")]
        private static void EnsureAllGroupsAreTableCells(ImmutableArray<TokenWordGroup> wordGroups)
        {
            Check.Condition(wordGroups.All(g => g.Type == WordGroupType.TableCell || g.Type == WordGroupType.TableRowEnd), "all word groups must be table cells");

            int numberOfColumns = GetNumberOfColumns(wordGroups);
            int numberOfRows = 0;
            for (int i = numberOfColumns - 1; i < wordGroups.Length; i += numberOfColumns)
            {
                Check.Condition(wordGroups[i].Type == WordGroupType.TableRowEnd, "All row ends must have TableRowEnd type");
                numberOfRows++;
            }

            Check.Condition(numberOfRows * numberOfColumns == wordGroups.Length, "Every row must have same number of columns");
        }

        /// <summary>
        /// Same checks for tokenized groups.
        /// </summary>
        [Conditional("DEBUG")]
        private static void EnsureAllGroupsAreTableCells(ImmutableArray<TokenizedWordGroup> wordGroups)
        {
            Check.Condition(wordGroups.All(g => g.Type == WordGroupType.TableCell || g.Type == WordGroupType.TableRowEnd), "all word groups must be table cells");

            int numberOfColumns = GetNumberOfColumns(wordGroups);
            int numberOfRows = 0;
            for (int i = numberOfColumns - 1; i < wordGroups.Length; i += numberOfColumns)
            {
                Check.Condition(wordGroups[i].Type == WordGroupType.TableRowEnd, "All row ends must have TableRowEnd type");
                numberOfRows++;
            }

            Check.Condition(numberOfRows * numberOfColumns == wordGroups.Length, "Every row must have same number of columns");
        }
    }
}
