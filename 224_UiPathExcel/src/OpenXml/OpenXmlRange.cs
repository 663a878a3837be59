/*
 * Represents one rectangular range on a sheet, built from a sheet name and local address only
 * after the validator supplies a builder. It exposes its corner cells, its size and inclusive
 * containment checks. The factory methods return null instead of throwing when the local address
 * is not valid.
 */
using System;
using DocumentFormat.OpenXml.Spreadsheet;

namespace UiPath.Excel.OpenXml
{
    internal class OpenXmlRange
    {
        /// <summary>
        /// Uses the address == operator, so the corners must match in text as well as position.
        /// </summary>
        public bool IsSingleCell => FirstAddress == LastAddress;
        public OpenXmlRangeAddress Address { get; }
        public OpenXmlCellAddress LastAddress { get; }
        public OpenXmlCellAddress FirstAddress { get; }
        public bool SpansMultipleSheets { get; }
        /// <summary>
        /// For B2:D5 this gives |4-2|+1 = 3 columns and |5-2|+1 = 4 rows.
        /// </summary>
        public int NumberOfColumns => Math.Abs(LastAddress.ColumnNumber - FirstAddress.ColumnNumber) + 1;
        public int RowCount => Math.Abs(LastAddress.RowNumber - FirstAddress.RowNumber) + 1;

        private OpenXmlRange(OpenXmlRangeAddress address, OpenXmlRangeAddressBuilder builder)
        {
            Address = address;
            // A sheet name that contains MultipleSheetNamesSeparator marks a range spanning
            // several sheets.
            SpansMultipleSheets = Address.Sheet.Contains(ExcelConstants.MultipleSheetNamesSeparator);
            FirstAddress = builder.FirstAddress;
            LastAddress = builder.LastAddress;
        }

        internal static OpenXmlRange CreateFromAddressChunks(string sheetName, string localRangeAddress)
        {
            return ValidateAndCreate(new OpenXmlRangeAddress(sheetName, localRangeAddress));
        }

        internal static OpenXmlRange CreateFromAddressChunks(string sheetName, string localRangeAddress, OpenXmlRange rangeUsed)
        {
            return ValidateAndCreate(new OpenXmlRangeAddress(sheetName, localRangeAddress), rangeUsed);
        }

        internal static OpenXmlRange CreateFromFullAddress(string fullRangeAddress)
        {
            return ValidateAndCreate(fullRangeAddress.GetSheetAndLocalAddress());
        }

        /// <summary>
        /// The optional used range only affects a lone-cell address, which then stretches toward
        /// the used range's last cell.
        /// </summary>
        private static OpenXmlRange ValidateAndCreate(OpenXmlRangeAddress address, OpenXmlRange rangeUsed = null)
        {
            var builder = OpenXmlAddressValidator.GetValidAddressBuilder(address.LocalAddress, rangeUsed);
            return builder == null ? null : new OpenXmlRange(address, builder);
        }

        /// <summary>
        /// Throws ArgumentException when the cell's CellReference does not match the cell address
        /// pattern.
        /// </summary>
        internal bool ContainsCell(Cell cell)
        {
            return ContainsCell(new OpenXmlCellAddress(cell.CellReference));
        }

        private bool ContainsCell(OpenXmlCellAddress cellAddress)
        {
            // Inclusive on all sides: the cell must lie between the first and last corners on both
            // axes.
            return FirstAddress.ToTheLeftAndAbove(cellAddress) && LastAddress.ToTheRightAndBelow(cellAddress);
        }

        internal bool ContainsRange(OpenXmlRange otherRange)
        {
            if (otherRange is null)
            {
                return false;
            }

            // Because both ranges are rectangles, the other range fits when its two corner cells
            // both lie inside this one.
            return ContainsCell(otherRange.FirstAddress) && ContainsCell(otherRange.LastAddress);
        }
    }
}
