using System;
using Microsoft.Office.Interop.Excel;
using UiPath.Shared.Desktop;

namespace UiPath.Excel.Helpers
{
    /// <summary>
    /// Runs an action on Excel once Excel is ready for it (not busy with an edit or a dialog),
    /// retrying until the timeout passes.
    /// </summary>
    internal static class ExcelApplicationExtensionMethods
    {
        public static void ExecuteInReadyState(this Application application, Action actionToExecuteWhenReady,
            long timeoutMilliseconds = ExecuteInReadyStateHelper.DefaultReadyStateTimeoutMilliseconds, bool retryForAllErrors = false)
        {
            ExecuteInReadyStateHelper.ExecuteInReadyState(
                () => application.Ready,
                actionToExecuteWhenReady,
                hresults => new ExcelException(hresults == null
                    ? Properties.UiPath_Excel.ExcelBusy
                    : $"{Properties.UiPath_Excel.ExcelBusy} ({hresults})"),
                timeoutMilliseconds,
                retryForAllErrors);
        }
    }
}
