/*
 * Returns a chart handle by name for one worksheet. The sheet name is validated each time a chart
 * is requested. The chart itself is not looked up here: ChartQuickHandle loads it later.
 */
namespace UiPath.Excel
{
    public class ChartIndexer : WorkbookQuickHandlePart, IChartIndexer
    {
        private readonly string _parentSheet;

        public ChartIndexer(IQuickHandleParent parent, string parentSheet)
            : base(parent)
        {
            _parentSheet = parentSheet;
        }

        public ChartQuickHandle this[string name]
        {
            get
            {
                ExcelValidation.ThrowIfSheetNameInvalid(_parentSheet);
                return new ChartQuickHandle(Parent, _parentSheet, name);
            }
        }
    }
}
