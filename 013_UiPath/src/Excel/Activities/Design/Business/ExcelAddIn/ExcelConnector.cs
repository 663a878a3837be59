/*
 * Attaches to a running Excel process and builds what the add-in features need: a COM wrapper for
 * the workbook, an add-in wrapper paired with it in a session, and a quick workbook handle for
 * range access. ConnectoToExcelAddIn builds on ConnectoToExcelComApi. When the add-in cannot be
 * reached, it offers the user an install using the integration directory given at construction.
 */
using UiPath.Excel.Activities.Design.Business.AddInCommunication;
using UiPath.Excel.Activities.Design.Business.ExcelAddIn;
using UiPath.Excel.Activities.Design.Properties;
using UiPath.Excel.Activities.Design.Services;
using UiPath.Shared.Activities.Design.Utils;
using UiPath.Excel;

namespace UiPath.Excel.Activities.Design.Business.ExcelAddIn
{
    internal class ExcelConnector : IExcelApiConnector, IExcelAddInConnector
    {
        private readonly IOfficeExtensionsService _officeExtensionsService;
        private readonly IUserInteractionService _userInteractionService;
        private readonly string _officeIntegrationBaseDir;

        public ExcelConnector(IOfficeExtensionsService officeExtensionsService, IUserInteractionService userInteractionService, string officeIntegrationBaseDir)
        {
            _officeExtensionsService = officeExtensionsService;
            _userInteractionService = userInteractionService;
            _officeIntegrationBaseDir = officeIntegrationBaseDir;
        }
        /// <summary>
        /// An ExcelException while creating the add-in wrapper is traced and treated as no add-in.
        /// With no add-in and no integration directory, or after the user agrees to install, a
        /// session whose ExcelAddIn is null is still returned. Declining throws, and that exception
        /// or any other lands in the catch below, which disposes both wrappers and rethrows wrapped
        /// in ExcelExpressionToolException.
        /// </summary>
        public ExcelAddInSession ConnectoToExcelAddIn(int excelProcessId, int? windowHwnd)
        {
            var excelWrapper = ConnectoToExcelComApi(excelProcessId, windowHwnd);
            IExcelAddInWrapper excelAddIn = null;
            try
            {
                try
                {
                    excelAddIn = ExcelAddInWrapper.Create(excelWrapper, new JsonWrapper());
                }
                catch (ExcelException e)
                {
                    System.Diagnostics.Trace.TraceError(e.ToString());
                    excelAddIn = null;
                }
                
                if (excelAddIn == null && _officeIntegrationBaseDir != null)
                {
                    var doInstall = _userInteractionService.ShowQuestion(
                        string.Format(UiPath_Excel_Activities_Design.ExcelExpressionTool_InstallExcelAddIn_Message,
                            "https://docs.example/installation-and-upgrade/docs/excel-add-in#troubleshooting-excel-add-in-issues"),
                        UiPath_Excel_Activities_Design.ExcelExpressionTool_InstallExcelAddIn_Title,
                        WindowHelper.FindMainWindowInCurrentProcess());
                    if (doInstall)
                    {
                        // Installation is started here; the session returned below still has no
                        // add-in wrapper.
                        _officeExtensionsService.RegisterExcelAddIn(_officeIntegrationBaseDir, _officeIntegrationBaseDir);
                    }
                    else
                    {
                        throw new ExcelExpressionToolException(UiPath_Excel_Activities_Design.ExcelExpressionToolFailedToConnect);
                    }
                }

                return new ExcelAddInSession { ProcessId = excelProcessId, WindowHwnd = windowHwnd, ExcelWrapper = excelWrapper, ExcelAddIn = excelAddIn };
            }
            catch (System.Exception e)
            {
                System.Diagnostics.Trace.TraceError(e.ToString());
                excelWrapper?.Dispose();
                excelAddIn?.Dispose();
                throw new ExcelExpressionToolException(UiPath_Excel_Activities_Design.ExcelExpressionToolFailedToConnect, e);
            }
        }

        /// <summary>
        /// Throws instead of returning null, so callers can use the wrapper directly.
        /// </summary>
        public IDesignTimeExcelWrapper ConnectoToExcelComApi(int excelProcessId, int? windowHwnd)
        {
            var excelWrapper = DesignTimeExcelWrapperFactory.Instance.AttachToProcess(excelProcessId, windowHwnd);
            if (excelWrapper == null)
            {
                throw new ExcelException("Failed to connec to Excel process");
            }
            
            return excelWrapper;
        }

        /// <summary>
        /// Opens the wrapper's workbook read-only, without closing it afterwards and with full-path
        /// matching turned off. It then wraps the workbook in a quick handle whose Sheet and Table
        /// indexers the proxy and the selection reader use.
        /// </summary>
        public IWorkbookQuickHandle GetExcelHandle(IDesignTimeExcelWrapper designTimeExcelWrapper)
        {
            // The cast requires the wrapper to also implement the internal interface.
            var excelApp = ((IDesignTimeExcelWrapperInternal)designTimeExcelWrapper).ToWorkbookApp();
            var workbookArgs = new WorkbookArguments
            {
                CloseWorkbook = false,
                ReadOnly = true,
                Path = designTimeExcelWrapper.FullName,
                UseFullPathToMatchWorkbook = false,
            };
            excelApp.InternalOpenWorkbook(workbookArgs, true);
            return new WorkbookQuickHandle(new ExtendedWorkbookFactory(workbookArgs, excelApp));
        }
    }
}
