/*
 * Compares two cell addresses one axis at a time to decide corner placement for range bounds.
 * Compare records, for columns and rows separately, whether the current address is smaller, equal
 * or larger. The helpers then accept a pair of outcomes per axis.
 */
using System.Linq;

namespace UiPath.Excel.OpenXml
{
    internal static class OpenXmlCellAddressExtensionMethods
    {
        /// <summary>
        /// True when the current cell is in the same or an earlier column and the same or a smaller
        /// row. For B2 against D5, both axes are Smaller, so the result is true. A cell compared
        /// with itself passes too.
        /// </summary>
        internal static bool ToTheLeftAndAbove(this OpenXmlCellAddress currentAddress, OpenXmlCellAddress otherAddress)
        {
            var positions = Compare(currentAddress, otherAddress);
            return positions.ToLeftOrEqual() && positions.AboveOrEqual();
        }

        /// <summary>
        /// The mirror test: for D5 against B2, both axes are Larger, giving true. Equal cells also
        /// pass, which makes range bounds inclusive.
        /// </summary>
        internal static bool ToTheRightAndBelow(this OpenXmlCellAddress currentAddress, OpenXmlCellAddress otherAddress)
        {
            var positions = Compare(currentAddress, otherAddress);
            return positions.ToRightOrEqual() && positions.BelowOrEqual();
        }

        private static bool ToLeftOrEqual(this CellPosition positions)
            => positions.Column.IsAny(ComparisonResult.Smaller, ComparisonResult.Equal);
        private static bool ToRightOrEqual(this CellPosition positions)
            => positions.Column.IsAny(ComparisonResult.Larger, ComparisonResult.Equal);
        /// <summary>
        /// Row numbers grow downward, so a larger row is below.
        /// </summary>
        private static bool BelowOrEqual(this CellPosition positions)
            => positions.Row.IsAny(ComparisonResult.Larger, ComparisonResult.Equal);
        private static bool AboveOrEqual(this CellPosition positions)
            => positions.Row.IsAny(ComparisonResult.Smaller, ComparisonResult.Equal);

        private static bool IsAny(this ComparisonResult positions, params ComparisonResult[] possibleConditions)
            => possibleConditions.Any(condition => positions == condition);

        private sealed class CellPosition
        {
            public ComparisonResult Column { get; set; }
            public ComparisonResult Row { get; set; }
        }

        private enum ComparisonResult
        {
            Smaller,
            Equal,
            Larger
        }

        /// <summary>
        /// Columns are compared by ColumnNumber rather than by name, so "Z" (one letter) comes
        /// before "AA" (two).
        /// </summary>
        private static CellPosition Compare(this OpenXmlCellAddress currentAddress, OpenXmlCellAddress otherAddress)
        {
            var positions = new CellPosition();
            if (currentAddress.ColumnNumber < otherAddress.ColumnNumber)
            {
                positions.Column = ComparisonResult.Smaller;
            }
            else if (currentAddress.ColumnNumber == otherAddress.ColumnNumber)
            {
                positions.Column = ComparisonResult.Equal;
            }
            else
            {
                positions.Column = ComparisonResult.Larger;
            }

            if (currentAddress.RowNumber < otherAddress.RowNumber)
            {
                positions.Row = ComparisonResult.Smaller;
            }
            else if (currentAddress.RowNumber == otherAddress.RowNumber)
            {
                positions.Row = ComparisonResult.Equal;
            }
            else
            {
                positions.Row = ComparisonResult.Larger;
            }

            return positions;
        }
    }
}
