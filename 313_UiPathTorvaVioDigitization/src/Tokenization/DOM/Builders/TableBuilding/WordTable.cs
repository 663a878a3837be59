/*
 * Holds a grid of rows, each made of cells with a box and the line words inside it. It also holds
 * the table's overall box and a column count. The single-argument constructor derives the box from
 * the corner cells. The column count is always read from the first row only, and row lengths are
 * not compared.
 */
using System.Collections.Immutable;
using System.Linq;
using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM.Builders.TableBuilding
{
    internal struct WordTable
    {
        public readonly ImmutableArray<Row> Rows;

        public int NumberOfRows => Rows.Length;

        public readonly Box Box;
        public readonly int NumberOfColumns;


        public WordTable(ImmutableArray<Row> rows) : this(rows, GetBox(rows)) {}

        public WordTable(ImmutableArray<Row> rows, Box box)
        {
            Rows = rows;
            Box = box;
            // First throws when rows is empty, so a table needs at least one row.
            NumberOfColumns = rows.First().Cells.Length;
        }

        private static Box GetBox(ImmutableArray<Row> rows)
        {
            // The box spans from the first cell's top-left to the last row's last cell bottom,
            // with the right edge taken from the first row's last cell. For example, top 10, left
            // 20, right 220 and bottom 310 give width 200 and height 300.
            var top = rows.First().Cells.First().Box.Top;
            var left = rows.First().Cells.First().Box.Left;
            var width = rows.First().Cells.Last().Box.Right - left;
            var height = rows.Last().Cells.Last().Box.Bottom - top;

            return Box.CreateChecked(top, left, width, height);
        }

        internal struct Row
        {
            public readonly ImmutableArray<Cell> Cells;


            public Row(ImmutableArray<Cell> cells)
            {
                // A row is rejected when all of its cells are empty. A row with no cells also
                // fails, since All is true on an empty array. Rows with only some empty cells are
                // allowed.
                Check.Condition(!cells.All(c => c.Words.IsEmpty), "Cannot create empty row");

                Cells = cells;
            }

            public override string ToString()
            {
                // Joins the cells' text with single spaces for debugging output.
                return string.Join(" ", Cells);
            }
        }

        internal struct Cell
        {
            public readonly Box Box;

            public readonly ImmutableArray<LineWord> Words;


            public Cell(Box cellBox, ImmutableArray<LineWord> words)
            {
                Words = words;
                Box = cellBox;
            }

            public override string ToString()
            {
                // Joins the words with single spaces.
                return string.Join(" ", Words);
            }
        }
    }
}
