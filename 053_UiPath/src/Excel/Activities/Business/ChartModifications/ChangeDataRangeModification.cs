/*
 * Turns the activity's Range argument into a chart data-source change and queues it on the
 * descriptor rather than touching the workbook here. The kind of reference picks the source type:
 * a sheet, a named table, or anything else treated as a plain address. The queued model carries
 * out the change later.
 */
using System.Activities;
using UiPath.Excel.Activities.Properties;
using UiPath.Excel.Extensions;

namespace UiPath.Excel.Activities.Business.ChartModifications;

public class ChangeDataRangeModification : BaseChartModification
{
    /// <summary>
    /// Required, so the designer flags an unbound Range.
    /// </summary>
    [LocalizedCategory(nameof(Resources.Input))]
    [LocalizedDisplayName(nameof(Resources.ChangeDataRange_Range))]
    [RequiredArgument]
    public InArgument<IReadRangeRef> Range { get; set; }

    /// <summary>
    /// No extra runtime checks beyond the required Range.
    /// </summary>
    protected override void ValidateArguments(ActivityContext context)
    {
    }

    protected override void ExecuteDoWork(ActivityContext context, UpdateChartXDescriptor descriptor)
    {
        // Resolved before the switch so every branch works on a concrete reference.
        var range = ExcelActivityArgumentHelper.GetValidRangeOrThrow(Range, context);

        switch (range)
        {
            case ISheetRef sheetRef:
                // The sheet name fills both slots; the Sheet branch of the model only reads the
                // second.
                descriptor.ChartModifications.Add(new ChangeDataRangeModificationModel(sheetRef.Name, sheetRef.Name, ChangeDataRangeSourceType.Sheet));
                break;
            // A table reference whose TableName is null skips this case and falls through to the
            // plain-address branch.
            case ITableRef { TableName: not null } tableRef:
                descriptor.ChartModifications.Add(new ChangeDataRangeModificationModel(tableRef.TableName, tableRef.Worksheet, ChangeDataRangeSourceType.Table));
                break;
            default:
                descriptor.ChartModifications.Add(new ChangeDataRangeModificationModel(range.Address, range.Worksheet, ChangeDataRangeSourceType.Range));
                break;
        }
    }
}
