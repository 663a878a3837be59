/*
 * Internal workbook handle. It joins the public handle, the range-reading parent and a UI
 * automation info provider, and adds methods that set up the workbook from a factory, open it,
 * close it, and read ranges with extra options.
 */
using System.Collections.Generic;
using System.Data;
using UiPath.Excel.Activities.Properties;
using UiPath.Excel.Contract;
using UiPath.Excel.Helpers;
using UiPath.Shared.Activities.Business;
using UiPath.Shared.Activities;

namespace UiPath.Excel
{
    internal interface IWorkbookQuickHandleInternal : IWorkbookQuickHandle, IQuickHandleParent, IRuntimeUiAutomationProvider
    {
        /// <summary>
        /// Takes the factory that the handle uses to create its workbook.
        /// </summary>
        void InitializeWorkbook(IExtendedWorkbookFactory workbookAppFactory);

        void CloseWorkbook();

        void OpenWorkbook();

        /// <summary>
        /// Like the parent's richer overload, plus extendSingleCellRange and
        /// allowDuplicateHeaderNames.
        /// </summary>
        DataTable CustomReadRangeToDataTable(
            string range,
            string worksheet,
            IEnumerable<string> headers,
            ReadFormattingOptions? readFormattingOptions,
            bool addHeaders,
            bool visibleOnly,
            bool extendSingleCellRange,
            bool allowDuplicateHeaderNames);
    }
}
