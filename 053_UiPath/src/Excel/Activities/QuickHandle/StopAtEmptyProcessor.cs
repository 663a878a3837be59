/*
 * Row processor that stops at the first empty row. Rows with data and hidden rows follow the base
 * rules.
 */
namespace UiPath.Excel.Activities.QuickHandle
{
    internal class StopAtEmptyProcessor : RowsProcessor
    {
        public StopAtEmptyProcessor(CurrentRowQuickHandle currentRowQuickHandle) : base(currentRowQuickHandle)
        {

        }

        protected override bool StopOnEmptyRow()
        {
            return true;
        }
    }
}
