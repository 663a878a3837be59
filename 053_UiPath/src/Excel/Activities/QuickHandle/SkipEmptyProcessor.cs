/*
 * Row processor that skips empty rows as well as hidden ones. Emptiness is checked first, so
 * visibility is queried only for rows with data.
 */
using System;

namespace UiPath.Excel.Activities.QuickHandle
{
    internal class SkipEmptyProcessor : RowsProcessor
    {
        public SkipEmptyProcessor(CurrentRowQuickHandle currentRowQuickHandle) : base(currentRowQuickHandle)
        {

        }

        internal override bool ShouldSkipCurrentRow(Lazy<bool> isRowEmpty)
        {
            if (isRowEmpty.Value)
            {
                return true;
            }

            return base.ShouldSkipCurrentRow(isRowEmpty);
        }
    }
}
