/*
 * Gives indexed access to single cells of one worksheet in a workbook. A read selects this
 * indexer's sheet on the workbook, reads the cell at an address plus a row offset, and wraps
 * value, display text and final address in an ExcelValue. A write converts the value to a string
 * and hands it to the workbook's metadata operations with the sheet, address and offset.
 */
using System;

namespace UiPath.Excel
{
    /// <summary>
    /// Pairs a worksheet name with a cell address. Both setters are private, so a value is fixed
    /// once constructed.
    /// </summary>
    internal struct CellAddress
    {
        public string Address { get; private set; }
        public string Worksheet { get; private set; }

        public CellAddress(string worksheet, string address)
        {
            Worksheet = worksheet;
            Address = address;
        }
    }

    internal class CellIndexer : WorkbookQuickHandlePart, ICellIndexer
    {
        private readonly string _parentSheet;

        internal CellIndexer(IQuickHandleParent parent, string parentSheet) : base(parent)
        {
            _parentSheet = parentSheet;
        }

        /// <summary>
        /// Shorthand for the two-argument indexer with a row offset of zero.
        /// </summary>
        public ExcelValue this[string range]
        {
            get => this[range, 0];
            set => this[range, 0] = value;
        }

        public ExcelValue this[string range, int rowOffset]
        {
            get
            {
                // An empty or null address is rejected before the workbook is touched.
                if (string.IsNullOrEmpty(range))
                {
                    throw new ArgumentException(Activities.Properties.UiPath_Excel_Activities.RangeAddressIsNullOrEmpty, nameof(range));
                }
                ((Workbook)Parent.GetWorkbook()).SetSheet(_parentSheet);
                // The read call takes no sheet name, which is why this indexer's sheet is selected
                // on the workbook first.
                var cell = MetadataOps.ReadCellWithMetadata<object>(range, rowOffset, 0);
                // The read is made on this indexer's sheet; the address comes from the cell's
                // metadata after the offset is applied.
                return new ExcelValue(cell.Value, cell.DisplayValue, Parent, new CellAddress(_parentSheet,cell.Metadata.Address));
            }
            set
            {
                if (string.IsNullOrEmpty(range))
                {
                    throw new ArgumentException(Activities.Properties.UiPath_Excel_Activities.RangeAddressIsNullOrEmpty, nameof(range));
                }
                // A null value is written as null. Any other value is written in its ToString
                // form.
                string stringValue = value == null ? null : value.ToString();
                Parent.GetWorkbook().MetadataOperations.WriteCellWithOffset(_parentSheet, range, stringValue, rowOffset, true);
            }
        }
    }
}
