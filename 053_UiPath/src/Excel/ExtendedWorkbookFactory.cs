using System;

using UiPath.Excel.Activities;
using UiPath.Excel.Helpers;
using UiPath.Excel.Helpers.ExcelAttach;

namespace UiPath.Excel
{
    /// <summary>
    /// WorkbookFactory
    /// </summary>
    internal class ExtendedWorkbookFactory : IExtendedWorkbookFactory
    {
        private readonly UiPath.Excel.Helpers.IExcelInstanceManager _instance;
        public WorkbookArguments WorkbookArguments { get; }

        /// <summary>
        /// Constructs the WorkbookFactory
        /// </summary>
        /// <param name="workbookArguments"></param>
        public ExtendedWorkbookFactory(WorkbookArguments workbookArguments, UiPath.Excel.Helpers.IExcelInstanceManager instance)
        {
            // Every workbook built by this factory is flagged to quit the application on dispose,
            // overriding the caller's value.
            WorkbookArguments = workbookArguments ?? throw new ArgumentNullException(nameof(workbookArguments));
            WorkbookArguments.QuitExcelOnDispose = true;

            _instance = instance;
        }

        /// <summary>
        /// Creates a new Workbook based upon the existing WorkbookArguments.
        /// </summary>
        /// <param name="attachOnly">Pass in <c>True</c> to only attach to open Excel file.</param>
        /// <returns>IWorkbook</returns>
        public IExtendedWorkbook Create(bool attachOnly)
        {
            // Run-time start options are used here, not the designer's project settings.
            if (!attachOnly)
                return ExtendedWorkbookApplication.ExtendedAttachOrCreateNew(WorkbookArguments, _instance, ExcelStartOptionsHelper.GetRunTimeStartOptions());

            // Only attaches when the file is already open; no application is started.
            return ExtendedWorkbookApplication.ExtendedAttachOnlyIfFileOpen(WorkbookArguments, _instance);
        }
    }
}
