/*
 * Maps an address string on one worksheet to a RangeValue for reading, and writes data to that
 * address on assignment.
 */
using System;

namespace UiPath.Excel
{
    internal class RangeIndexer : WorkbookQuickHandlePart, IRangeIndexer
    {
        private readonly string _parentSheet;

        internal RangeIndexer(IQuickHandleParent parent, string parentSheet)
            : base(parent)
        {
            this._parentSheet = parentSheet;
        }

        public RangeValue this[string range]
        {
            get
            {
                if (range == null)
                {
                    throw new ArgumentNullException(nameof(range));
                }

                // No data is read here; the RangeValue reads the range only when it is converted
                // to a DataTable.
                return new RangeValue(this.Parent, new ExcelTableMetadata { Address = range, Worksheet = this._parentSheet, RangeType = ExcelRangeType.Range });
            }

            set
            {
                if (range == null)
                {
                    throw new ArgumentNullException(nameof(range));
                }

                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }

                // The value must carry a DataTable or point at an Excel range; otherwise there is
                // nothing to write.
                if (value.InnerValue == null && !value.IsAttachedToExcel())
                {
                    throw new ArgumentException(nameof(value));
                }

                var meta = new ExcelTableMetadata { Address = range, Worksheet = this._parentSheet, RangeType = ExcelRangeType.Range };
                // Copying converts value to a DataTable, which first reads its source range if it
                // holds no data yet; Persist then writes that table to range.
                var output = new RangeValue(value, this.Parent, meta);
                output.Persist();
            }
        }
    }
}
