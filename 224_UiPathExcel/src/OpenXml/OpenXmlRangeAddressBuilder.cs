/*
 * Turns a local address into its first and last corner cells, one subclass per address shape. The
 * base splits the text at LocalAddressSeparator, and each subclass pads missing parts with
 * sheet-limit constants. Corners are parsed anew on every property access, so a malformed part
 * throws ArgumentException when a corner is first read, such as in IsValid.
 */
using System;

namespace UiPath.Excel.OpenXml
{
    internal abstract class OpenXmlRangeAddressBuilder
    {
        protected readonly string FirstAddressString;
        protected readonly string LastAddressString;

        internal abstract OpenXmlCellAddress FirstAddress { get; }
        internal abstract OpenXmlCellAddress LastAddress { get; }

        /// <summary>
        /// Only the first two parts of a split are kept. With no separator, both corners use the
        /// same text.
        /// </summary>
        protected OpenXmlRangeAddressBuilder(string localAddress)
        {
            if (localAddress.Contains(ExcelConstants.LocalAddressSeparator.ToString()))
            {
                var localAddresses = localAddress.Split(ExcelConstants.LocalAddressSeparator);
                FirstAddressString = localAddresses[0];
                LastAddressString = localAddresses[1];
            }
            else
            {
                FirstAddressString = LastAddressString = localAddress;
            }
        }

        /// <summary>
        /// The first corner must be left of and above the last, or on it.
        /// </summary>
        internal virtual bool IsValid()
        {
            return FirstAddress.ToTheLeftAndAbove(LastAddress);
        }
    }

    internal class RowAndColumnRangeAddressBuilder : OpenXmlRangeAddressBuilder
    {
        public RowAndColumnRangeAddressBuilder(string localAddress) : base(localAddress)
        {
        }

        /// <summary>
        /// Both parts are already complete cell references and are parsed as they stand.
        /// </summary>
        internal override OpenXmlCellAddress FirstAddress => new OpenXmlCellAddress(FirstAddressString);
        internal override OpenXmlCellAddress LastAddress => new OpenXmlCellAddress(LastAddressString);
    }

    internal class RowRangeAddressBuilder : OpenXmlRangeAddressBuilder
    {
        public RowRangeAddressBuilder(string localAddress) : base(localAddress)
        {
        }

        /// <summary>
        /// A row span such as "3:7" becomes FirstColumnName + "3" through XslxMaxColumnName + "7",
        /// covering every column of those rows.
        /// </summary>
        internal override OpenXmlCellAddress FirstAddress => new OpenXmlCellAddress(ExcelConstants.FirstColumnName + FirstAddressString);
        internal override OpenXmlCellAddress LastAddress => new OpenXmlCellAddress(ExcelConstants.XslxMaxColumnName + LastAddressString);
    }

    internal class ColumnRangeAddressBuilder : OpenXmlRangeAddressBuilder
    {
        public ColumnRangeAddressBuilder(string localAddress) : base(localAddress)
        {
        }

        /// <summary>
        /// A column span such as "B:D" becomes "B" + FirstRowIndex through "D" + XslxLastRowIndex,
        /// covering every row of those columns.
        /// </summary>
        internal override OpenXmlCellAddress FirstAddress => new OpenXmlCellAddress($"{ FirstAddressString }{ExcelConstants.FirstRowIndex}");
        internal override OpenXmlCellAddress LastAddress => new OpenXmlCellAddress($"{ LastAddressString }{ExcelConstants.XslxLastRowIndex}");
    }

    internal class SingleCellExpansiveRangeAddressBuilder : OpenXmlRangeAddressBuilder
    {
        private readonly OpenXmlRange _rangeUsed;
        public SingleCellExpansiveRangeAddressBuilder(string localAddress, OpenXmlRange rangeUsed) : base(localAddress)
        {
            // A null used range throws ArgumentException here, because this builder exists only to
            // stretch a cell to it.
            _rangeUsed = rangeUsed ?? throw new ArgumentException("RangeUsed cannot be null. This class is for expanding a range to the used range.");
        }

        internal override OpenXmlCellAddress FirstAddress => new OpenXmlCellAddress(FirstAddressString);
        internal override OpenXmlCellAddress LastAddress
        {
            get
            {
                var address = new OpenXmlCellAddress(LastAddressString);

                // If the cell lies left of and above the used range's last cell, the range grows
                // to that cell: C3 with a used range ending at F10 gives C3:F10. A cell such as
                // H2, past the used columns, stays a single cell.
                if (address.ToTheLeftAndAbove(_rangeUsed.LastAddress))
                {
                    return _rangeUsed.LastAddress;
                }

                return address;
            }
        }
    }
}
