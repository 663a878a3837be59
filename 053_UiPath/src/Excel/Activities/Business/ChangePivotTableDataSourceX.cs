/*
 * Points an existing pivot table at a new source range or table in the same workbook. ExecuteAsync
 * reads both references and runs CheckParameters, which rejects a missing pivot table or a source
 * from another workbook. It then calls ChangePivotTableDataSource on a worker thread. That method
 * confirms the pivot table exists on its sheet, wraps the new source in a workbook range object,
 * and hands it to the workbook's pivot table operations.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Excel.Activities.Properties;
using UiPath.Excel.Activities.QuickHandle;

namespace UiPath.Excel.Activities.Business
{
    [ToolboxItemFilter(Constants.BusinessCategory)]
    [ToolboxItemFilter(Constants.ModernCategory)]
    public class ChangePivotTableDataSourceX : ExcelBusinessActivity
    {
        #region Properties

        /// <summary>
        ///     The pivot table whose data source is changed, a required property.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.ChangePivotTableDataSourceX_PivotTableDisplayName))]
        [RequiredArgument]
        public InArgument<IPivotTableRef> PivotTable { get; set; }

        /// <summary>
        /// The range or table that becomes the pivot table's new data source; it must belong to the
        /// same workbook as PivotTable.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.ChangePivotTableDataSourceX_NewSourceRange))]
        [RequiredArgument]
        public InArgument<IWellDefinedReadRangeRef> NewSourceRange { get; set; }

        #endregion


        #region Protected Methods

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            // Inputs
            var pivotTable = PivotTable.Get(context);
            var newSourceRange = NewSourceRange.Get(context);

            var sourceWorkbook = pivotTable.AsInternal().Parent?.GetWorkbook();
            var destinationWorkbook = newSourceRange.AsInternal().Parent?.GetWorkbook();

            CheckParameters(newSourceRange, pivotTable);

            // Execute
            await Task.Run(() => ChangePivotTableDataSource(newSourceRange, pivotTable), cancellationToken);

            // Outputs
            return (asyncCodeActivityContext) => { };
        }

        #endregion


        #region Internal Methods

        internal static void CheckParameters(IWellDefinedReadRangeRef newSourceRange, IPivotTableRef pivotTable)
        {
            var sourceWorkbook = pivotTable.AsInternal().Parent?.GetWorkbook();
            var destinationWorkbook = newSourceRange.AsInternal().Parent?.GetWorkbook();


            // A pivot table reference that lacks an address, a worksheet or a parent workbook
            // handle is rejected with ArgumentNullException.
            if (pivotTable == null
                || pivotTable.Address == null
                || pivotTable == null
                || pivotTable.Worksheet == null
                || pivotTable.AsInternal().Parent == null)
            {
                throw new ArgumentNullException(Resources.InvalidPivotTable);
            }

            // Workbooks are compared by FullName, so two references to the same file pass, while a
            // source in a different file throws ExcelException naming the pivot table.
            if (sourceWorkbook.FullName != destinationWorkbook.FullName)
            {
                throw new ExcelException(
                    string.Format(Resources.NewSourceRangeException, pivotTable.TableName));
            }
        }

        internal static void ChangePivotTableDataSource(IWellDefinedReadRangeRef newSourceRange, IPivotTableRef pivotTable)
        {
            var sourceWorkbook = pivotTable.AsInternal().Parent?.GetWorkbook();
            var destinationWorkbook = newSourceRange.AsInternal().Parent?.GetWorkbook();

            // Existence is checked at run time by table name on the given worksheet, so a pivot
            // table missing from that sheet gives ArgumentException before any change is
            // attempted.
            if (!sourceWorkbook.PivotTableOperations.PivotTableExists(pivotTable.TableName, pivotTable?.Worksheet))
            {
                throw new ArgumentException(string.Format(Resources.PivotTableNotFound, pivotTable.TableName, pivotTable?.Worksheet));
            }

            // The new source is built in its own workbook from its worksheet plus its table name
            // or address. The using block disposes the wrapper once the data source has been
            // switched.
            using (var newSourceRangeWrapper = destinationWorkbook.CreateRange(
                       newSourceRange.Worksheet,
                       newSourceRange.TryGetTableNameOrAddress())
            )
            {
                sourceWorkbook.PivotTableOperations.ChangePivotTableDataSource(pivotTable.TableName, pivotTable?.Worksheet, newSourceRangeWrapper);
            }
        }

        #endregion
    }
}
