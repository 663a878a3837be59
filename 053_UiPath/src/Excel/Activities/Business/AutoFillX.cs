/*
 * Fills a worksheet range or a table downward within the workbook that owns the given reference.
 * ExecuteAsync reads StartRange, rejects an invalid range, and runs AutoFillInternal on a worker
 * thread so the workflow awaits it and can cancel it before it starts; no output is produced.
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
    public class AutoFillX : ExcelBusinessActivity
    {
        #region Properties

        /// <summary>
        /// The range that will be autofilled.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.AutoFillX_StartRange))]
        [RequiredArgument]
        public InArgument<IWellDefinedReadRangeRef> StartRange { get; set; }

        #endregion


        #region Protected Methods

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            // Inputs
            var startRange = StartRange.Get(context);

            // Check inputs validity
            CheckParams(startRange);

            // Execute
            await Task.Run(()=> AutoFillInternal(startRange), cancellationToken);

            // Outputs
            return (asyncCodeActivityContext) => { };
        }

        #endregion


        #region Internal Methods

        /// <summary>
        /// Throws ArgumentNullException, with a message naming the range argument, whenever the
        /// reference is not a valid range.
        /// </summary>
        internal static void CheckParams(IReadRangeRef range)
        {
            if (!range.IsValidRange())
            {
                throw new ArgumentNullException(string.Format(Resources.RangeArgumentInvalid, Resources.Range));
            }
        }

        internal static void AutoFillInternal(IWellDefinedReadRangeRef startRange)
        {
            var source = startRange.AsInternal();
            var wb = source.Parent.GetWorkbook();
            // Activates the range's worksheet first, because the fill calls below pass only a
            // table name or an address.
            wb.SetSheet(startRange.Worksheet);

            // A table reference is filled by its table name; every other reference, including a
            // RangeValue of any other type, is filled by its address.
            if (startRange is RangeValue rangeValue && rangeValue.RangeType == ExcelRangeType.Table)
            {
                wb.AutoFillDownTable(rangeValue.TableName);
            }
            else
            {
                wb.AutoFillDown(startRange.Address);
            }
        }

        #endregion
    }
}
