using System;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;
using UiPath.Excel.Helpers;
using UiPath.Excel.Properties;

namespace UiPath.Excel
{
    /// <summary>
    /// The design-time openers of <see cref="ExcelWrapperFactory"/>, and attaching to a running Excel
    /// or process, behind the factory interface that the design-time initializer takes.
    /// </summary>
    internal sealed class DesignTimeExcelWrapperFactory : IDesignTimeExcelWrapperFactory
    {
        public static DesignTimeExcelWrapperFactory Instance { get; } = new DesignTimeExcelWrapperFactory();

        private DesignTimeExcelWrapperFactory()
        {
        }

        public IDesignTimeExcelWrapper OpenWorkbook(WorkbookArguments workbookArguments, ExcelStartOptions options) =>
            ExcelWrapperFactory.OpenWorkbook(workbookArguments, options);

        public IDesignTimeExcelWrapper AutoCompleteAttachOnly(WorkbookArguments workbookArguments, ExcelStartOptions options) =>
            ExcelWrapperFactory.AutoCompleteTryAttach(workbookArguments, options);

        public IDesignTimeExcelWrapper AutoCompleteAttachOrCreateHidden(WorkbookArguments workbookArguments, ExcelStartOptions options) =>
            ExcelWrapperFactory.AutoCompleteAttachOrCreateHidden(workbookArguments, options);

        public IDesignTimeExcelWrapper AutoCompleteAttachOrCreateHidden(WorkbookArguments workbookArguments, ExcelStartOptions options, ISignalExcelProcessEvents processEvents) =>
            ExcelWrapperFactory.AutoCompleteAttachOrCreateHidden(workbookArguments, options, processEvents);

        public IDesignTimeExcelWrapper AutoCompleteAttachOrCreateNew(WorkbookArguments workbookArguments, ExcelStartOptions options) =>
            ExcelWrapperFactory.AutoCompleteAttachOrCreateNew(workbookArguments, options);

        /// <summary>
        /// The running Excel's active workbook; throws when no Excel runs.
        /// </summary>
        public IDesignTimeExcelWrapper AttachToAnyWorkbook()
        {
            var excelApp = ExcelHelpers.AttachToOpenExcel();
            return new DesignTimeExcelWrapper(excelApp, excelApp.ActiveWorkbook, false);
        }

        /// <summary>
        /// The Excel of the process; with windowHwnd, the workbook shown in that window, else the
        /// active workbook. The other running instances are released.
        /// </summary>
        public IDesignTimeExcelWrapper AttachToProcess(int pid, int? windowHwnd, string callerAppName = null)
        {
            var instances = new ExcelInstanceFinder().GetRunningInstances().ToList();
            var instance = instances.FirstOrDefault(i => i.Pid == pid);
            foreach (var other in instances.Where(i => !ReferenceEquals(i, instance)))
            {
                Release(other.ExcelApp);
            }
            if (instance?.ExcelApp == null)
            {
                throw new ExcelException(UiPath_Excel.CannotOpenWorkbookException);
            }

            var excelApp = instance.ExcelApp;
            Microsoft.Office.Interop.Excel.Workbook workbook = null;
            if (windowHwnd.HasValue)
            {
                using (excelApp.Workbooks.DisposeWithReleaseComObject(out var workbooks))
                {
                    for (var i = 1; i <= workbooks.Count && workbook == null; i++)
                    {
                        var candidate = workbooks[i];
                        if (excelApp.GetWorkbookHwnd(candidate).ToInt32() == windowHwnd.Value)
                        {
                            workbook = candidate;
                        }
                        else
                        {
                            Release(candidate);
                        }
                    }
                }
            }
            return new DesignTimeExcelWrapper(excelApp, workbook ?? excelApp.ActiveWorkbook, false);
        }

        /// <summary>
        /// True when a running Excel has the file open (full names compared without regard to case).
        /// </summary>
        public bool IsExcelFileOpened(string excelFile)
        {
            var instances = new ExcelInstanceFinder().GetRunningInstances().ToList();
            try
            {
                return instances.Any(i => i.Workbooks.Any(w => string.Equals(w.FullName, excelFile, StringComparison.OrdinalIgnoreCase)));
            }
            finally
            {
                foreach (var instance in instances)
                {
                    Release(instance.ExcelApp);
                }
            }
        }

        private static void Release(object comObject)
        {
            if (comObject != null && Marshal.IsComObject(comObject))
            {
                Marshal.ReleaseComObject(comObject);
            }
        }
    }
}
