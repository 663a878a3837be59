/*
 * Writes a DataTable into an Excel range, either overwriting at the destination or appending after
 * existing data, with or without a header row. ExecuteAsync validates the destination and checks
 * for emptiness through CheckParams before queuing WriteRangeInternal on a worker task.
 * WriteRangeInternal picks append or overwrite, and in overwrite mode first activates the
 * destination sheet. The rules for empty tables depend on IgnoreEmptySource and ExcludeHeaders.
 */
using System.Activities;
using System.ComponentModel;
using System.Data;
using System.Threading.Tasks;
using System;
using UiPath.Excel.Activities.Properties;

namespace UiPath.Excel.Activities.Business
{
    [ToolboxItemFilter("Modern")]
    [ToolboxItemFilter("Business")]
    public class WriteRangeX : ExcelBusinessActivity
    {
        #region Properties

        [LocalizedCategory(nameof(Resources.Input))]
        [RequiredArgument]
        [LocalizedDisplayName(nameof(Resources.WriteRangeX_WriteRangeX_SourceDisplayName))]
        public InArgument<DataTable> Source { get; set; }

        [LocalizedCategory(nameof(Resources.Output))]
        [RequiredArgument]
        [LocalizedDisplayName(nameof(Resources.WriteRangeX_WriteRangeX_DestinationDisplayName))]
        public InArgument<IReadWriteRangeRef> Destination { get; set; }

        [LocalizedCategory(nameof(Resources.Options))]
        [DefaultValue(false)]
        [LocalizedDisplayName(nameof(Resources.WriteRangeX_WriteRangeX_AppendDisplayName))]
        public bool Append { get; set; }

        [LocalizedCategory(nameof(Resources.Options))]
        [DefaultValue(false)]
        [LocalizedDisplayName(nameof(Resources.WriteRangeX_WriteRangeX_ExcludeHeadersDisplayName))]
        public bool ExcludeHeaders { get; set; }

        [LocalizedCategory(nameof(Resources.Options))]
        [LocalizedDisplayName(nameof(Resources.WriteRangeX_IgnoreEmptySource))]
        [LocalizedDescription(nameof(Resources.WriteRangeX_IgnoreEmptySourceDescription))]
        public bool IgnoreEmptySource { get; set; } = false;

        #endregion

        #region Execution

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context,
            System.Threading.CancellationToken cancellationToken)
        {

            var source = Source.Get(context);
            var destination = Destination.Get(context);

            CheckParams(IgnoreEmptySource, ExcludeHeaders, source, destination);

            await Task.Run(() =>
            {
                WriteRangeInternal(destination: destination, source, Append, ExcludeHeaders);
            }, cancellationToken);

            return _ => { };

        }

        internal static void WriteRangeInternal(IReadWriteRangeRef destination, DataTable source, bool append, bool excludeHeaders)
        {
            var workbook = destination.AsInternal().Parent.GetWorkbook();
            var rangeInfo = destination.GetExcelRangeInfo();

            // Append goes through the worksheet operations with the range info. Overwrite selects
            // the target sheet first, because WriteRange is given only an address.
            if (append)
            {
                workbook.WorksheetOperations.AppendDataTable(source, rangeInfo, excludeHeaders);
            }
            else
            {
                ((Workbook)workbook).SetSheet(rangeInfo.WorksheetName, true);
                ((Workbook)workbook).WriteRange(rangeInfo.Address, source, !excludeHeaders);
            }
        }

        #endregion

        #region Helpers

        internal static void CheckParams(bool ignoreEmptySource, bool excludeHeaders, DataTable source, IReadWriteRangeRef destination)
        {
            if (!ExcelActivityArgumentHelper.IsValidRange(destination))
            {
                throw new ArgumentNullException(Resources.InvalidRangeException);
            }
            // With IgnoreEmptySource, the emptiness checks below are skipped entirely once the
            // destination is valid.
            if (ignoreEmptySource)
            {
                return;
            }
            // Because && binds tighter than ||, the error is raised either when columns exist
            // without rows and headers are excluded, or when the table has no rows and no columns.
            // Example: 3 columns and 0 rows with headers included passes, and only the header row
            // is written.
            if (excludeHeaders && source.Columns.Count != 0 && source.Rows.Count == 0 || source.Rows.Count == 0 && source.Columns.Count == 0)
            {
                throw new ExcelException(Resources.WriteRangeX_EmptyDataTableException);
            }
        }
        #endregion
    }
}
