/*
 * Clears the contents of a range, table or pivot table. ExecuteAsync validates TargetRange and
 * runs ClearRangeInternal on a worker thread. That method activates the target's sheet and chooses
 * a clear operation from the range kind; only the plain-range path honours HasHeaders.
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
    public class ClearRangeX : ExcelBusinessActivity
    {
        #region Properties

        /// <summary>
        ///     The range to clear, a required property.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.ClearRangeX_RangeDisplayName))]
        [RequiredArgument]
        public InArgument<IReadWriteRangeRef> TargetRange { get; set; }

        /// <summary>
        ///     Whether or not the first row is headers.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Options))]
        [LocalizedDisplayName(nameof(Resources.ClearRangeX_HasHeadersDisplayName))]
        public bool HasHeaders { get; set; }

        #endregion


        #region Constructors

        #endregion


        #region Protected Methods

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(
            AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            // Inputs
            var targetRange = TargetRange.Get(context);

            // Check inputs validity
            CheckParams(targetRange);

            // Execute
            await Task.Run(() => ClearRangeInternal(targetRange, HasHeaders), cancellationToken);

            // Outputs
            return (asyncCodeActivityContext) => { };
        }

        #endregion


        #region Internal Methods

        /// <summary>
        /// Throws ArgumentNullException with the generic invalid-range message when the reference
        /// is not a valid range.
        /// </summary>
        internal static void CheckParams(IReadRangeRef range)
        {
            if (!range.IsValidRange())
            {
                throw new ArgumentNullException(Resources.InvalidRangeException);
            }
        }

        internal static void ClearRangeInternal(IReadWriteRangeRef targetRange, bool hasHeaders)
        {
            var rangeRef = targetRange.AsInternal();
            var workbook = rangeRef.Parent.GetWorkbook();

            var dstRangeInfo = targetRange.GetExcelRangeInfo();
            // Activates the target sheet so the address-based clears below act on the right
            // worksheet.
            workbook.SetSheet(dstRangeInfo.WorksheetName);

            // A pivot table is cleared by its name through the dedicated pivot operation.
            if (dstRangeInfo.Type == ExcelRangeType.PivotTable)
            {
                workbook.ClearOperations.ClearPivotTable(dstRangeInfo.Name);
            }
            else if (dstRangeInfo.Type == ExcelRangeType.Table)
            {
                // A table is cleared through its address, and HasHeaders is not applied on this
                // path.
                workbook.ClearOperations.ClearRange(targetRange.Address);
            }
            else // ExcelRangeType.Range
            {
                // For a plain range, the builder drops the first row when hasHeaders is true, so
                // the header row survives the clear.
                using var clearRangeWrapper = workbook.CreateRangeBuilder(dstRangeInfo)
                    .WithSkipHeaders(skip: hasHeaders)
                    .Build();

                // When the builder yields no wrapper, the method returns without clearing
                // anything.
                if (clearRangeWrapper == null)
                {
                    return;
                }

                workbook.ClearOperations.ClearRange(clearRangeWrapper);
            }
        }

        #endregion
    }
}
