/*
 * Reads the range currently selected in a workbook and returns it as a range reference. A null
 * workbook argument fails at once, on the calling side. The selection is read on a background
 * task. The result is written to the Range output only inside the returned callback, through the
 * resume context it receives.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Excel.Activities.Business;
using UiPath.Shared.Activities;
using Resources = UiPath.Excel.Activities.Properties.UiPath_Excel_Activities;

namespace UiPath.Excel.Activities.Windows.Business
{
    [ToolboxItemFilter("Modern")]
    [ToolboxItemFilter("Business")]
    public class GetSelectedRangeX : ExcelBusinessActivity
    {
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.GetSelectedRangeX_Workbook_DisplayName))]
        [MetadataInfo(Key="IsAutoFillTarget")]
        [RequiredArgument]
        public InArgument<IWorkbookQuickHandle> Workbook { get; set; }

        [LocalizedCategory(nameof(Resources.Output))]
        [LocalizedDisplayName(nameof(Resources.GetSelectedRangeX_Range_DisplayName))]
        public OutArgument<IReadRangeRef> Range { get; set; }

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            // The error for a null workbook names it with the InsertSheet display-name resource.
            var workbookHandle = Workbook.GetNotNullOrThrow(context, Resources.InsertSheetWorkbookDisplayName);
            
            // Captured by the task and then by the callback, so the value read in the background
            // reaches the output.
            IReadRangeRef selectedRange = null;
            await Task.Run(() =>
            {
                selectedRange = workbookHandle.SelectedRange;
            }, cancellationToken);

            return resumeContext =>
            {
                Range.SetArgumentResult(resumeContext, selectedRange);
            };
        }
    }
}
