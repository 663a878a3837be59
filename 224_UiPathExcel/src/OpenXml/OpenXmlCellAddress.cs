/*
 * Parses a cell reference such as "$B$12" into a column name, column number and row number. It
 * gives cell addresses value equality, which range bounds and IsSingleCell rely on.
 */
using System;
using System.Text.RegularExpressions;
using UiPath.Excel.Helpers;

namespace UiPath.Excel.OpenXml
{
    internal class OpenXmlCellAddress : IEquatable<OpenXmlCellAddress>
    {
        /// <summary>
        /// Column letters must be uppercase, one to three of them. The row has one to seven digits,
        /// and either part may carry a leading $.
        /// </summary>
        public static readonly Regex CellAddressRegex = new Regex(@"^\$?(?<ColumnName>[A-Z]{1,3})\$?(?<RowNumber>[0-9]{1,7})$");

        public string ColumnName { get; set; }

        public int RowNumber { get; set; }

        public string FullAddress { get; }

        public int ColumnNumber { get; }

        /// <summary>
        /// Throws ArgumentException for text the regex rejects. ColumnNumber is derived from
        /// ColumnName by ExcelUtilities.
        /// </summary>
        internal OpenXmlCellAddress(string address)
        {
            var regexMatch = CellAddressRegex.Match(address);
            if (!regexMatch.Success)
            {
                throw new ArgumentException($"Address {address} is not a valid excel cell address");
            }
            ColumnName = regexMatch.Groups["ColumnName"].Value;
            RowNumber = int.Parse(regexMatch.Groups["RowNumber"].Value.Trim('$'));
            ColumnNumber = ExcelUtilities.ConvertColumnLetterToColumnIndex(ColumnName);
            FullAddress = address;
        }

        public bool Equals(OpenXmlCellAddress other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // FullAddress is compared too, so "A1" and "$A$1" are not equal even though they name
            // the same cell.
            return ColumnName == other.ColumnName && RowNumber == other.RowNumber && FullAddress == other.FullAddress && ColumnNumber == other.ColumnNumber;
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((OpenXmlCellAddress)obj);
        }

        /// <summary>
        /// Uses the same four fields as Equals, so equal addresses hash alike. The 397 multiplier
        /// mixes the fields, and overflow wraps because of unchecked.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = (ColumnName != null ? ColumnName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ RowNumber;
                hashCode = (hashCode * 397) ^ (FullAddress != null ? FullAddress.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ ColumnNumber;
                return hashCode;
            }
        }

        /// <summary>
        /// Two nulls are equal, and null never equals a real address. Otherwise the typed Equals
        /// decides.
        /// </summary>
        public static bool operator == (OpenXmlCellAddress lhs, OpenXmlCellAddress rhs)
        {
            if (lhs is null)
            {
                if (rhs is null)
                {
                    return true;
                }

                return false;
            }

            return lhs.Equals(rhs);
        }

        public static bool operator != (OpenXmlCellAddress lhs, OpenXmlCellAddress rhs) => !(lhs == rhs);
    }
}
