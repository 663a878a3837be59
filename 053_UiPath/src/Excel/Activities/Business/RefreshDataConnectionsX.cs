/*
 * Refreshes the data connections of a workbook given by a quick handle. ExecuteAsync checks the
 * handle for null and runs the refresh on a worker task through the handle's internal workbook. It
 * returns an empty callback because nothing is output.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Excel.Activities.Properties;
using UiPath.Shared.Activities;
using UiPath.Shared.Activities.Business;
using Resources = UiPath.Excel.Activities.Properties.UiPath_Excel_Activities;

namespace UiPath.Excel.Activities.Business
{
    [ToolboxItemFilter("Modern")]
    [ToolboxItemFilter("Business")]
    public class RefreshDataConnectionsX : ExcelBusinessActivity
    {
        [LocalizedCategory("Input"), LocalizedDisplayName(nameof(Resources.RefreshDataConnectionsWorkbookDisplayName))]
        [MetadataInfo(Key = "IsAutoFillTarget")]
        [RequiredArgument]
        public InArgument<IWorkbookQuickHandle> Workbook { get; set; }
        
        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            var workbookHandle = Workbook.Get(context);
            // The null check happens before the worker task starts, so a missing handle fails
            // without starting a refresh.
            CheckParams(workbookHandle);

            await Task.Run(() =>
            {
                RefreshDataConnectionsInternal(workbookHandle);
            }, cancellationToken);

            // The callback is empty because the activity sets no output.
            return (resumeContext) => { };
        }

        internal static void CheckParams(IWorkbookQuickHandle workbookHandle)
        {
            if (workbookHandle == null)
            {
                throw new ArgumentNullException(Resources.InsertSheetWorkbookDisplayName);
            }

        }

        internal static void RefreshDataConnectionsInternal(IWorkbookQuickHandle workbookHandle)
        {
            // Here the workbook comes from the handle itself, while the sheet and range activities
            // reach it through a parent reference.
            workbookHandle.AsInternal().GetWorkbook().RefreshDataConnections();
        }
    }
}
