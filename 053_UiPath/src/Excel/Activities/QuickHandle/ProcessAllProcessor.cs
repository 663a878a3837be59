/*
 * Row processor that never stops iteration: it visits every row and skips only hidden rows, as the
 * base class does.
 */
using System;

namespace UiPath.Excel.Activities.QuickHandle
{
    internal class ProcessAllProcessor : RowsProcessor
    {
        public ProcessAllProcessor(CurrentRowQuickHandle currentRowQuickHandle) : base(currentRowQuickHandle)
        {
        }

        internal override bool IteratorShouldStop(Lazy<bool> isRowEmpty)
        {
            return false;
        }
    }
}
