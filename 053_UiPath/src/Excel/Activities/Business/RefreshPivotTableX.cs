/*
 * Refreshes one pivot table, or every pivot table in a workbook, and can set their row layout
 * first. ExecuteAsync checks that the reference has a parent and runs RefreshPivotTableInternal on
 * a worker task. A reference whose name equals the refresh-all resource text and that has an empty
 * sheet and an empty address takes the workbook-wide path. Any other reference must have a name, a
 * sheet and an address, and the table must exist. Its sheet is then set before the layout change
 * and the refresh.
 */
using System;
using System.ComponentModel;
using System.Activities;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Excel.Activities.Properties;
using UiPath.Shared.Activities;
using Resources = UiPath.Excel.Activities.Properties.UiPath_Excel_Activities;

namespace UiPath.Excel.Activities.Business
{
    [ToolboxItemFilter("Modern")]
    [ToolboxItemFilter("Business")]
    public class RefreshPivotTableX : ExcelBusinessActivity
    {
        [LocalizedCategory("Input"), LocalizedDisplayName(nameof(Resources.RefreshPivotTableDisplayName))]
        [RequiredArgument]
        public InArgument<IPivotTableRef> Table { get; set; }

        [LocalizedDisplayName(nameof(Resources.CreatePivotTable_LayoutRowType))]
        [LocalizedCategory(nameof(Resources.Input))]
        [RequiredArgument]
        public PivotTableLayoutRowType? LayoutRowType { get; set; }

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            var pivotTable = Table.Get(context);
            CheckParams(pivotTable);

            await Task.Run(() =>
            {
                RefreshPivotTableInternal(pivotTable, LayoutRowType);
            }, cancellationToken);

            return (_) => { };
        }

        internal static void CheckParams(IPivotTableRef pivotTable)
        {
            // Both a null reference and a reference without a parent fail here, before any
            // workbook call.
            if (pivotTable?.AsInternal().Parent == null)
            {
                throw new ArgumentNullException(Resources.InvalidPivotTable);
            }
        }

        internal static void RefreshPivotTableInternal(IPivotTableRef pivotTable,
                                                       PivotTableLayoutRowType? layoutRowType)
        {
            var workbook = pivotTable.AsInternal()?.Parent?.GetWorkbook();

            // The all-tables case is detected by comparing the name with a localized resource
            // string, so it depends on that resource's text.
            if (pivotTable.TableName.Equals(Resources.RefreshAllPivotTables) &&
                pivotTable.Worksheet.IsNullOrEmpty() && pivotTable.Address.IsNullOrEmpty())
            {
                if (layoutRowType.HasValue)
                {
                    workbook.PivotTableOperations.SetLayoutRowTypeForAllPivotTables(workbook.GetSheets(), layoutRowType.Value);
                }

                // Called with no name and true, in contrast to the single-table call below, which
                // passes the name and false.
                workbook.RefreshPivotTable(null, true);
            }
            else
            {
                // A table, sheet or address that is null throws here, before the existence lookup.
                CheckParametersForWellDefinedPivotTable(pivotTable);

                // Existence is checked before SetSheet, so a missing table throws, naming the
                // table and sheet, without the sheet being switched.
                if (!workbook.PivotTableOperations.PivotTableExists(pivotTable.TableName, pivotTable?.Worksheet))
                {
                    throw new ArgumentException(string.Format(Resources.PivotTableNotFound, pivotTable.TableName, pivotTable?.Worksheet));
                }

                workbook.SetSheet(pivotTable?.Worksheet, false);

                // In both paths the layout is set before the refresh call.
                if (layoutRowType.HasValue)
                {
                    workbook.PivotTableOperations.SetLayoutRowType(pivotTable.TableName, pivotTable?.Worksheet, layoutRowType.Value);
                }

                workbook.RefreshPivotTable(pivotTable.TableName, false);
            }
        }

        private static void CheckParametersForWellDefinedPivotTable(IPivotTableRef pivotTable)
        {
            if (pivotTable == null ||
                pivotTable.Address == null ||
                pivotTable?.Worksheet == null ||
                pivotTable?.TableName == null)
            {
                throw new ArgumentNullException(Resources.InvalidPivotTable);
            }
        }
    }
}
