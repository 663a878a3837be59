/*
 * Selects a given range in its workbook. The range is validated before any work is started.
 * Selection then runs on a background task, using the workbook reached through the range's own
 * parent handle and the range's full name, so no separate workbook argument is needed.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Excel.Activities.Business;
using Resources = UiPath.Excel.Activities.Properties.UiPath_Excel_Activities;

namespace UiPath.Excel.Activities.Windows.Business
{
    [ToolboxItemFilter("Modern")]
    [ToolboxItemFilter("Business")]
    public class SelectRangeX : ExcelBusinessActivity
    {
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.SelectRangeX_Range_DisplayName))]
        [RequiredArgument]
        public InArgument<IReadRangeRef> Range { get; set; }

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            var range = Range.Get(context);
            CheckParams(range);
            
            await Task.Run(() =>
            {
                SelectRangeInternal(range);
            }, cancellationToken);

            return _ => { };
        }

        /// <summary>
        /// An invalid range fails with ArgumentNullException carrying the InvalidRangeException
        /// resource text.
        /// </summary>
        internal static void CheckParams(IReadRangeRef range)
        {
            if (!range.IsValidRange())
            {
                throw new ArgumentNullException(Resources.InvalidRangeException);
            }
        }

        internal static void SelectRangeInternal(IReadRangeRef range)
        {
            // The cast to the concrete Workbook type is needed to reach SelectRange.
            var workbook = (Workbook)range.AsInternal().Parent.GetWorkbook();
            workbook.SelectRange(range.FullRangeName);
        }
    }
}
