
/*
 * Filter processor for tables. It applies and clears by address, and clears everything by table
 * name.
 */
namespace UiPath.Excel.Activities.Business.Filter
{
    internal class TableFilterProcessor : IRangeValueFilterProcessor
    {
        private readonly string _tableName;
        public TableFilterProcessor(string tableName)
        {
            _tableName = tableName;
        }

        /// <summary>
        /// Unlike the range processor, it does no table-overlap check and removes no existing
        /// filter.
        /// </summary>
        public void ApplyFilter(IReadRangeRef rangeValue, int columnNumber, IExtendedWorkbook workBook, Contract.IExcelFilter filter)
        {
            workBook.FilterOperations.Filter(rangeValue.Worksheet, rangeValue.Address, columnNumber, filter);
        }

        /// <summary>
        /// May be null when the reference had no table name.
        /// </summary>
        public void ClearAllColumns(IReadRangeRef rangeValue, IExtendedWorkbook workBook)
        {
            workBook.FilterOperations.ClearTableFilter(rangeValue.Worksheet, _tableName);
        }

        public void ClearColumn(IReadRangeRef rangeValue, IExtendedWorkbook workBook, int columnNumber, Contract.IExcelFilter clearFilter)
        {
            // No autofilter check before clearing.
            workBook.FilterOperations.Filter(rangeValue.Worksheet, rangeValue.Address, columnNumber, clearFilter);
        }
    }
}
