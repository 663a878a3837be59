/*
 * Refers to one named chart on one sheet of a workbook. The sheet and chart names are required at
 * construction. The chart's details are fetched from the workbook's chart operations only on the
 * first read of ChartInfo, then kept. AsInternal converts an IChartRef back to the shared handle
 * base type.
 */
using System;

namespace UiPath.Excel
{
    public class ChartQuickHandle : WorkbookQuickHandlePart, IChartRef
    {
        public string ParentSheet { get; private set; }
        public ChartInfo ChartInfo => _lazyChartInfo.Value;

        public string ChartName { get; private set; }

        /// <summary>
        /// Defers the workbook lookup until ChartInfo is first read. Later reads return the cached
        /// result, and Lazy's default mode runs the factory only once across threads.
        /// </summary>
        private readonly Lazy<ChartInfo> _lazyChartInfo;

        internal ChartQuickHandle(IQuickHandleParent parent, string parentSheet, string chartName)
            : base(parent)
        {
            ParentSheet = parentSheet ?? throw new ArgumentNullException(nameof(parentSheet));
            ChartName = chartName ?? throw new ArgumentNullException(nameof(chartName));

            _lazyChartInfo = new Lazy<ChartInfo>(() =>
                Parent.GetWorkbook().ChartOperations.GetChart(ParentSheet, ChartName));
        }

    }

    internal static class ChartRefExtensions
    {
        internal static WorkbookQuickHandlePart AsInternal(this IChartRef chart)
        {
            // The direct cast throws InvalidCastException for any IChartRef that is not a
            // WorkbookQuickHandlePart.
            return (WorkbookQuickHandlePart)chart;
        }
    }
}
