/*
 * Resolves a pivot table by name to a RangeValue that points at the pivot's current address on the
 * given worksheet.
 */
using System;

namespace UiPath.Excel
{
    internal class PivotIndexer : WorkbookQuickHandlePart, IPivotIndexer
    {
        private readonly string _sheetName;

        internal PivotIndexer(IQuickHandleParent parent, string sheetName)
            : base(parent)
        {
            this._sheetName = sheetName;
        }

        public RangeValue this[string pivotTableName]
        {
            get
            {
                // Empty names are rejected with the same ArgumentNullException as null.
                if (string.IsNullOrEmpty(pivotTableName))
                {
                    throw new ArgumentNullException(nameof(pivotTableName));
                }

                // The address is looked up on every access, so nothing is cached between calls.
                var address = ((Workbook)this.Parent.GetWorkbook()).GetPivotTableRange(pivotTableName);

                return new RangeValue(this.Parent, new ExcelTableMetadata
                {
                    Address = address,
                    TableName = pivotTableName,
                    Worksheet = this._sheetName,
                    RangeType = ExcelRangeType.PivotTable,
                });
            }
        }
    }
}
