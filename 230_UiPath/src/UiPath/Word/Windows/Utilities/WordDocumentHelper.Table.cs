/*
 * Writes a DataTable into a Word document as a new table, and reads or tests table cells. COM
 * objects are fetched inside DisposeWithReleaseComObject using blocks, so they are released when
 * each block ends. Insertion first separates the target point from any table directly before it,
 * then adds a table sized to the data and fills it through SetTableCell. Word rows and cells are
 * 1-based, so the loops shift DataTable's 0-based indices. TrimEndOfLine strips the end-of-cell
 * marks from cell text, and IsEmptyRow relies on it.
 */
using System;
using System.Data;
using System.Linq;
using UiPath.Word.Utilities;

using Microsoft.Office.Interop.Word;

using Word = Microsoft.Office.Interop.Word;
using Range = Microsoft.Office.Interop.Word.Range;

namespace UiPath.Word.Windows.Utilities
{
    internal static partial class WordDocumentHelper
    {
        internal static void InsertDataTableAtRange(DataTable dt, Document document, Range range)
        {
            Tables tables;
            object? defaultBehaviour = WdDefaultTableBehavior.wdWord9TableBehavior;
            object? autoFIt = WdAutoFitBehavior.wdAutoFitWindow;
            Table? table = null;

            // A header row is added when HasDefaultColumnNames reports false; for example, 3 data
            // rows with named columns give a 4-row Word table.
            bool writeColumnNames = !dt.HasDefaultColumnNames();

            using (document.Tables.DisposeWithReleaseComObject(out tables))
            {
                // The Start > 0 guard avoids asking for position -1 when inserting at the very
                // start of the document.
                if (range.Start > 0)
                {
                    // A collapsed range one character back tests whether the character just before
                    // the insertion point lies inside a table.
                    using (document.Range(range.Start - 1, range.Start - 1).DisposeWithReleaseComObject(out Range previousRange))
                    {
                        if (previousRange.WithinTable())
                        {
                            // table may be merged with a previous table if there is not a paragraph between
                            range.InsertParagraph();
                            // The insertion point moves one character forward, past the new
                            // paragraph mark, so the table is created after it.
                            range = document.Range(range.Start + 1, range.Start + 1);
                        }
                    }
                }

                // The table uses Word 9 default behaviour and fits to the window; both settings go
                // by ref because Add takes VARIANT references.
                WordContextHelper.Execute(() =>
                                        table = tables.Add(range,
                                    writeColumnNames ? dt.Rows.Count + 1 : dt.Rows.Count,
                                    dt.Columns.Count,
                                    ref defaultBehaviour,
                                    ref autoFIt),
                                WordContext.DataTable, dt.Columns.Count);
            }

            // Holds the Word row of the first data row: 1 normally, 2 when row 1 holds headers, so
            // DataTable row 0 lands in Word row 2.
            int rowOffset = 1;

            using (table?.DisposeWithReleaseComObject())
            {
                if (writeColumnNames)
                {
                    for (var i = 1; i <= dt.Columns.Count; i++)
                        SetTableCell(table, 1, i, dt.Columns[i - 1].ColumnName);
                    rowOffset = 2;
                }

                // A DBNull value becomes an empty string through ToString, while a null reference
                // yields null text.
                for (var i = 0; i < dt.Rows.Count; i++)
                    for (var j = 0; j < dt.Columns.Count; j++)
                        SetTableCell(table, i + rowOffset, j + 1, dt.Rows[i][j]?.ToString());
            }
        }

        /// <summary>
        /// Fetches the cell, then its range, and assigns the text; both COM objects are released as
        /// the nested usings unwind.
        /// </summary>
        internal static void SetTableCell(Table table, int row, int column, string? value)
        {
            using (table.Cell(row, column).DisposeWithReleaseComObject(out Cell cell))
            using (cell.Range.DisposeWithReleaseComObject(out Range cellRange))
                cellRange.Text = value;
        }

        /// <summary>
        /// Returns the raw cell text, which still carries Word's trailing end-of-cell characters;
        /// pass it through TrimEndOfLine to strip them.
        /// </summary>
        internal static string? GetTableCell(this Table table, int row, int column)
        {
            using (table.Cell(row, column).DisposeWithReleaseComObject(out Cell cell))
            using (cell.Range.DisposeWithReleaseComObject(out Range cellRange))
                return cellRange.Text;
        }

        /// <summary>
        /// Removes any trailing run of CR, LF and BEL characters and leaves null as null; for
        /// example, "abc\r\a" becomes "abc".
        /// </summary>
        internal static string? TrimEndOfLine(this string? text)
        {
            return text?.TrimEnd('\r', '\n', '\a');
        }

        /// <summary>
        /// Returns false at the first cell whose trimmed text is not blank; a row with zero cells
        /// skips the loop and counts as empty.
        /// </summary>
        internal static bool IsEmptyRow(this Row row)
        {
            using (row.Cells.DisposeWithReleaseComObject(out Cells cells))
            {
                for (int i = 1; i <= cells.Count; i++)
                {
                    using (cells[i].DisposeWithReleaseComObject(out Cell cell))
                    {
                        using (cell.Range.DisposeWithReleaseComObject(out Range range))
                        {
                            string? text = range.Text.TrimEndOfLine();
                            if (!text.IsNullOrWhiteSpace())
                                return false;
                        }
                    }
                }
            }
            return true;
        }
    }
}
