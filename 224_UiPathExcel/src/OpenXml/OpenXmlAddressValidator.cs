/*
 * Sorts a local address into one of four shapes with a single regex: cell-to-cell range, column
 * span, row span or lone cell. It picks the matching builder and keeps it only if its first corner
 * is left of and above its last. A lone cell expands to the used range when one is supplied.
 */
using System.Text.RegularExpressions;

namespace UiPath.Excel.OpenXml
{
    internal static class OpenXmlAddressValidator
    {
        private enum LocalAddressType
        {
            FullAddress = 1,
            ColumnsOnly = 2,
            RowsOnly = 3,
            CellOnly = 4
        }

        /// <summary>
        /// The named groups are checked in order below, so a full cell-to-cell range wins over a
        /// lone cell. The doubled braces are literal braces in the interpolated string.
        /// </summary>
        private static readonly string RegexString = $@"^(?<FullAddress>\$?[a-zA-Z]{{1,3}}\$?\d+\:\$?[a-zA-Z]{{1,3}}\$?\d+)|(?<ColumnsOnly>\$?[a-zA-Z]{{1,3}}\:\$?[a-zA-Z]{{1,3}})|(?<RowsOnly>\$?\d+\:\$?\d+)|(?<CellOnly>\$?[a-zA-Z]{{1,3}}\$?\d+)$";

        internal static OpenXmlRangeAddressBuilder GetValidAddressBuilder(string localAddress, OpenXmlRange rangeUsed)
        {
            var builder = GetAddressBuilder(localAddress, rangeUsed);
            // A reversed range such as "B2:A1" fails IsValid and gives null, just like text that
            // does not match.
            return builder != null && builder.IsValid() ? builder : null;
        }

        internal static OpenXmlRangeAddressBuilder GetValidAddressBuilder(string localAddress)
        {
            return GetValidAddressBuilder(localAddress, null);
        }

        private static OpenXmlRangeAddressBuilder GetAddressBuilder(string localAddress, OpenXmlRange rangeUsed)
        {
            if (string.IsNullOrEmpty(localAddress)) return null;
            var addressMatches = Regex.Matches(localAddress, RegexString);
            // More than one match, or none at all, means the text is not a single recognisable
            // address.
            if (addressMatches.Count != 1) return null;
            var addressMatch = addressMatches[0];

            if (addressMatch.Groups["FullAddress"].Success)
            {
                return new RowAndColumnRangeAddressBuilder(localAddress);
            }
            else if (addressMatch.Groups["ColumnsOnly"].Success)
            {
                return new ColumnRangeAddressBuilder(localAddress);
            }
            else if (addressMatch.Groups["RowsOnly"].Success)
            {
                return new RowRangeAddressBuilder(localAddress);
            }
            else if (addressMatch.Groups["CellOnly"].Success)
            {
                // With a used range, a lone cell becomes the start of a range that reaches to the
                // used range's last cell. Otherwise it is a one-cell range whose first and last
                // corners are the same.
                if (rangeUsed != null)
                {
                    return new SingleCellExpansiveRangeAddressBuilder(localAddress, rangeUsed);
                }

                return new RowAndColumnRangeAddressBuilder(localAddress);
            }

            return null;
        }

        /// <summary>
        /// For "C5:D9" this gives 5. For a column span it gives ExcelConstants.FirstRowIndex, from
        /// the builder's padding. It gives null for empty or invalid input.
        /// </summary>
        internal static int? GetFirstRow(string localAddress)
        {
            int? firstRow = null;
            try
            {
                var addressBuilder = GetValidAddressBuilder(localAddress);
                if (addressBuilder != null) { firstRow = addressBuilder.FirstAddress.RowNumber; }
            }
            catch (System.Exception)
            {
                //exceptions should not happen here as we only return values for valid addresses
            }

            return firstRow;
        }
    }
}
