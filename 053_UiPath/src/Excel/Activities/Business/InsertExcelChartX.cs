/*
 * Builds a chart from a source range, places it on a chosen sheet, and returns a handle to the new
 * chart. ExecuteAsync rejects bad ranges, reads the position and size, and runs
 * InsertExcelChartInternal inside Task.Run. It writes the handle to InsertedChart only when that
 * argument is set. The internal method raises the size to a minimum and wraps the source in a
 * workbook range, using a resolved address for tables. It then wraps the chart name returned by
 * the workbook in a ChartQuickHandle.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Excel.Activities.Properties;
using UiPath.Excel.Activities.QuickHandle;
using UiPath.Shared.Activities;

namespace UiPath.Excel.Activities.Business;

[ToolboxItemFilter("Modern")]
[ToolboxItemFilter("Business")]
public class InsertExcelChartX : ExcelBusinessActivity
{
    [LocalizedCategory(nameof(Resources.Input))]
    [LocalizedDisplayName(nameof(Resources.InsertExcelChartX_RangeDisplayName))]
    [MetadataInfo(Key = "Exclude", Value = "PivotTable")]
    [RequiredArgument]
    public InArgument<IReadRangeRef> Range { get; set; }

    [LocalizedCategory(nameof(Resources.Input))]
    [LocalizedDisplayName(nameof(Resources.InsertExcelChartX_InsertIntoSheetDisplayName))]
    [RequiredArgument]
    public InArgument<ISheetRef> InsertIntoSheet { get; set; }

    [LocalizedCategory(nameof(Resources.Input))]
    [LocalizedDisplayName(nameof(Resources.InsertExcelChartX_ChartCategoryDisplayName))]
    [RequiredArgument]
    public ExcelChartCategory ChartCategory { get; set; } = ExcelChartCategory.Column;

    [LocalizedCategory(nameof(Resources.Input))]
    [LocalizedDisplayName(nameof(Resources.InsertExcelChartX_ChartTypeDisplayName))]
    [RequiredArgument]
    public ExcelChartType ChartType { get; set; } = ExcelChartType.xlColumnClustered;

    /// <summary>
    /// The defaults are height 211, width 355, left 60 and top 20. These values reach InsertChart
    /// unchanged, except for the minimum of 50 applied to width and height.
    /// </summary>
    [LocalizedCategory(nameof(Resources.Input))]
    [LocalizedDisplayName(nameof(Resources.InsertExcelChartX_ChartHeightDisplayName))]
    [RequiredArgument]
    public InArgument<int> ChartHeight { get; set; } = 211;

    [LocalizedCategory(nameof(Resources.Input))]
    [LocalizedDisplayName(nameof(Resources.InsertExcelChartX_ChartWidthDisplayName))]
    [RequiredArgument]
    public InArgument<int> ChartWidth { get; set; } = 355;

    [LocalizedCategory(nameof(Resources.Input))]
    [LocalizedDisplayName(nameof(Resources.InsertExcelChartX_ChartLeftDisplayName))]
    [RequiredArgument]
    public InArgument<int> Left { get; set; } = 60;

    [LocalizedCategory(nameof(Resources.Input))]
    [LocalizedDisplayName(nameof(Resources.InsertExcelChartX_ChartTopDisplayName))]
    [RequiredArgument]
    public InArgument<int> Top { get; set; } = 20;

    [LocalizedCategory(nameof(Resources.Output))]
    [LocalizedDisplayName(nameof(Resources.InsertExcelChartX_InsertedChartDisplayName))]
    [MetadataInfo(Key = "DisableExternalTools")]
    public OutArgument<IChartRef> InsertedChart { get; set; }

    protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(
        AsyncCodeActivityContext context,
        CancellationToken cancellationToken)
    {
        var range = Range.Get(context);
        var sheet = InsertIntoSheet.Get(context);
        CheckParams(range, sheet);

        var top = Top.Get(context);
        var left = Left.Get(context);
        var width = ChartWidth.Get(context);
        var height = ChartHeight.Get(context);

        IChartRef insertedChart = null;
        await Task.Run(() => insertedChart = InsertExcelChartInternal(
            range, sheet,
            ChartCategory,
            ChartType,
            left, top, width, height),
            cancellationToken);

        // When no InsertedChart argument is set there is nowhere to write, so the callback returns
        // without touching the context.
        return resumeContext =>
        {
            if (InsertedChart == null)
            {
                return;
            }

            ActivityArgumentHelper.SetArgumentResult(InsertedChart, resumeContext, insertedChart);
        };
    }

    /// <summary>
    /// The sheet goes through the same IsValidRange test as the source range, and each failure
    /// formats RangeArgumentInvalid with a different name.
    /// </summary>
    internal static void CheckParams(IReadRangeRef range, ISheetRef sheet)
    {
        if (!ExcelActivityArgumentHelper.IsValidRange(range))
        {
            throw new ArgumentNullException(string.Format(Resources.RangeArgumentInvalid, Resources.Range));
        }

        if (!ExcelActivityArgumentHelper.IsValidRange(sheet))
        {
            throw new ArgumentNullException(string.Format(Resources.RangeArgumentInvalid, Resources.InsertExcelChart_Description));
        }
    }

    internal static IChartRef InsertExcelChartInternal(
        IReadRangeRef range,
        ISheetRef sheet,
        ExcelChartCategory chartCategory,
        ExcelChartType chartType,
        int left,
        int top,
        int width,
        int height)
    {
        // Width and height below 50 are raised to 50; for example, width 30 becomes 50 while 355
        // passes unchanged. There is no upper bound, and left and top are not checked.
        if (width < 50)
        {
            width = 50;
        }

        if (height < 50)
        {
            height = 50;
        }

        // The workbook comes from the target sheet's parent. The source range's worksheet name is
        // then resolved inside that same workbook.
        var parent = sheet.AsInternal().Parent;
        var workbook = parent.GetWorkbook();

        IChartRef chart = null;

        // The range wrapper is disposed once the insert returns. Only the chart's internal name,
        // together with the sheet name and parent, is kept in the returned handle.
        using (var rangeWrapper = workbook.CreateRange(range.Worksheet, GetTrimmedRange(range, workbook)))
        {
            var internalname = workbook.ChartOperations.InsertChart(rangeWrapper,
                                                                    sheet.Name,
                                                                    chartType,
                                                                    top,
                                                                    left,
                                                                    width,
                                                                    height);
            chart = new ChartQuickHandle(parent, sheet.Name, internalname);
        }

        return chart;
    }

    /// <summary>
    /// For table ranges, the three-argument metadata lookup turns the table name into an address.
    /// Other ranges pass their table name or address unchanged.
    /// </summary>
    private static string GetTrimmedRange(IReadRangeRef range, IExtendedWorkbook workbook) =>
        range.AsInternal().RangeType == ExcelRangeType.Table
            ? workbook.MetadataOperations.GetExcelMetadataForRange(range.TryGetTableNameOrAddress(), range.Worksheet, true).Address
            : range.TryGetTableNameOrAddress();
}
