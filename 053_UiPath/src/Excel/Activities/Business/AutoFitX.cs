/*
 * Autofits column widths, row heights or both for a range, table, pivot table or whole sheet.
 * CacheMetadata rejects, at design time, a setup with both options turned off. ExecuteAsync then
 * validates Range and runs AutoFitInternal on a worker thread, which picks the workbook operation
 * from the concrete kind of reference.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Excel.Activities.Properties;

namespace UiPath.Excel.Activities.Business
{
    [ToolboxItemFilter(Constants.BusinessCategory)]
    [ToolboxItemFilter(Constants.ModernCategory)]
    public class AutoFitX : ExcelBusinessActivity
    {
        #region Properties

        /// <summary>
        ///     The range, table, pivot table or sheet to autofit, a required property.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.AutoFitX_RangeDisplayName))]
        [RequiredArgument]
        public InArgument<IReadRangeRef> Range { get; set; }

        /// <summary>
        ///     Whether or not to autofit columns.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Options))]
        [LocalizedDisplayName(nameof(Resources.AutoFitX_ColumnsDisplayName))]
        public bool Columns { get; set; } = true;

        /// <summary>
        ///     Whether or not to autofit rows.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Options))]
        [LocalizedDisplayName(nameof(Resources.AutoFitX_RowsDisplayName))]
        public bool Rows { get; set; } = true;

        #endregion


        #region Constructors

        #endregion


        #region Protected Methods

        /// <summary>
        /// Runs during workflow validation, so turning off both Columns and Rows shows up as an
        /// error before the workflow can run.
        /// </summary>
        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            if (!Columns && !Rows)
            {
                metadata.AddValidationError(Resources.AutoFitX_OptionsValidationError);
            }
        }

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            // Inputs
            var range = Range.Get(context);

            // Check inputs validity
            CheckParams(range);

            // Execute
            await Task.Run(()=>AutoFitInternal(range, Columns, Rows), cancellationToken);

            // Outputs
            return (asyncCodeActivityContext) => { };
        }

        #endregion


        #region Internal Methods

        /// <summary>
        /// An invalid range throws ArgumentNullException with a message naming the range argument.
        /// </summary>
        internal static void CheckParams(IReadRangeRef range)
        {
            if (!range.IsValidRange())
            {
                throw new ArgumentNullException(string.Format(Resources.RangeArgumentInvalid, Resources.Range));
            }
        }

        internal static void AutoFitInternal(IReadRangeRef range, bool columns, bool rows)
        {
            var source = range.AsInternal();
            var wb = source.Parent.GetWorkbook();
            // The sheet is activated first; the range and table cases below identify their target
            // only by address or name.
            wb.SetSheet(range.Worksheet);

            // Dispatch uses property patterns on RangeValue.RangeType. A RangeValue of an unlisted
            // type, or any reference that is neither a RangeValue nor a WorksheetQuickHandle,
            // falls through to the default branch, and nothing is autofitted.
            switch (range)
            {
                case RangeValue {RangeType: ExcelRangeType.Range}:
                    wb.AutoFitOperations.AutoFitRange(range.Address, columns, rows);
                    break;
                // Tables and pivot tables are addressed by TableName rather than by a cell
                // address.
                case RangeValue {RangeType: ExcelRangeType.Table} rangeValue:
                    wb.AutoFitOperations.AutoFitTable(rangeValue.TableName, columns, rows);
                    break;
                case RangeValue {RangeType: ExcelRangeType.PivotTable} rangeValue:
                    wb.AutoFitOperations.AutoFitPivotTable(rangeValue.TableName, columns, rows);
                    break;
                // A sheet handle autofits the whole worksheet, found by its name.
                case WorksheetQuickHandle workSheet:
                    wb.AutoFitOperations.AutoFitSheet(workSheet.Name, columns, rows);
                    break;
                default:
                    // shouldn't get here
                    break;
            }
        }

        #endregion
    }
}
