/*
 * Attaches design-time code to Excel in three ways: to a running process and window, to an already
 * open workbook by path, or by opening a workbook through automation. Each way returns a
 * design-time wrapper, and GetExcelHandle turns a wrapper into the read-only workbook quick handle
 * that readers and writers use. ConnectoToExcelAddIn builds on the process route and adds the
 * add-in wrapper, asking the user to register the add-in when that wrapper cannot be created.
 * Failures are traced and thrown again as ExcelException or ExcelExpressionToolException with a
 * resource message.
 */
using System;
using System.Diagnostics;

using UiPath.Excel.Activities.Design.Business;
using UiPath.Excel.Activities.Design.Business.AddInCommunication;
using UiPath.Excel.Activities.Design.Properties;
using UiPath.Excel.Activities.Design.Services;
using ExcelExpressionToolException = UiPath.Excel.Activities.Design.Business.ExcelExpressionToolException;
using UiPath.Shared.Activities.Design.Utils;

using UiPath.Excel;

namespace UiPath.Excel.Activities.Design.Client
{
    internal class ExcelConnector : IExcelApiConnector, IExcelAddInConnector
    {
        private readonly IOfficeExtensionsService _officeExtensionsService;
        private readonly IUserInteractionService _userInteractionService;
        /// <summary>
        /// When this is null, ConnectoToExcelAddIn shows no register prompt.
        /// </summary>
        private readonly string _officeIntegrationBaseDir;

        public ExcelConnector(IOfficeExtensionsService officeExtensionsService, IUserInteractionService userInteractionService, string officeIntegrationBaseDir)
        {
            _officeExtensionsService = officeExtensionsService;
            _userInteractionService = userInteractionService;
            _officeIntegrationBaseDir = officeIntegrationBaseDir;
        }

        /// <summary>
        /// Connect to an Excel instance and attach the ExcelAddIn to it.
        /// </summary>
        public ExcelAddInSession ConnectoToExcelAddIn(int excelProcessId, int? windowHwnd)
        {
            // This attach is outside the try, so its ExcelException reaches the caller unwrapped.
            IDesignTimeExcelWrapper excelWrapper = ConnectoToExcelComApi(excelProcessId, windowHwnd);
            IExcelAddInWrapper excelAddIn = null;
            try
            {
                try
                {
                    excelAddIn = ExcelAddInWrapper.Create(excelWrapper, new JsonWrapper());
                }
                catch (ExcelException ex) // the add-in is not registered or there is no open excel instance with our add-in
                {
                    // A creation failure is logged and treated as a missing add-in, so the prompt
                    // below can run.
                    Trace.TraceError(ex.ToString());
                    excelAddIn = null;
                }

                // The prompt runs only when an integration directory is set; without one, the
                // session is returned with no add-in wrapper.
                if (excelAddIn == null && _officeIntegrationBaseDir != null)
                {
                    bool registerAddIn = _userInteractionService.ShowQuestion(string.Format(UiPath_Excel_Activities_Design.ExcelExpressionTool_InstallExcelAddIn_Message, "https://docs.vendor.example/installation-and-upgrade/docs/excel-add-in#troubleshooting-excel-add-in-issues"),
                        UiPath_Excel_Activities_Design.ExcelExpressionTool_InstallExcelAddIn_Title,
                        WindowHelper.FindMainWindowInCurrentProcess());

                    if (registerAddIn)
                    {
                        _officeExtensionsService.RegisterExcelAddIn(_officeIntegrationBaseDir, _officeIntegrationBaseDir);
                    }
                    else
                    {
                        // Declining throws; the outer catch then disposes the COM wrapper and
                        // wraps this exception a second time.
                        throw new ExcelExpressionToolException(UiPath_Excel_Activities_Design.ExcelExpressionToolFailedToConnect);
                    }
                }

                // The returned session holds the wrapper and the add-in; this method disposes them
                // only on failure.
                return new ExcelAddInSession
                {
                    ProcessId = excelProcessId,
                    WindowHwnd = windowHwnd,
                    ExcelWrapper = excelWrapper,
                    ExcelAddIn = excelAddIn
                };
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                // Both disposals run on any exception, so a failed connect releases the Excel
                // attachment.
                excelWrapper?.Dispose();
                excelAddIn?.Dispose();
                throw new ExcelExpressionToolException(UiPath_Excel_Activities_Design.ExcelExpressionToolFailedToConnect, ex);
            }
        }

        /// <summary>
        /// Returns a non-null wrapper or throws, so callers never have to handle null.
        /// </summary>
        public IDesignTimeExcelWrapper ConnectoToExcelComApi(int excelProcessId, int? windowHwnd, string callerAppName = null)
        {
            var designTimeWrapper = DesignTimeExcelWrapperFactory.Instance.AttachToProcess(excelProcessId, windowHwnd, callerAppName);

            if (designTimeWrapper == null)
            {
                throw new ExcelException("Failed to connect to Excel process");
            }

            return designTimeWrapper;
        }

        public IDesignTimeExcelWrapper ConnectoToExcelComApi(string woorkbookFullPath)
        {
            try
            {
                var arguments = new WorkbookArguments
                {
                    CreateNew = false,                        
                    Path = woorkbookFullPath,
                    Visible = true,
                    UseFullPathToMatchWorkbook = false,          
                    AutoSave = false,               
                };
                // Attach-only lookup of the visible workbook by path, not by full-path match; any
                // exception is traced and thrown again as ExcelException naming the path.
                return DesignTimeExcelWrapperFactory.Instance.AutoCompleteAttachOnly(arguments, new ExcelStartOptions {StartMethod = ExcelStartMethod.Automation});
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw new ExcelException(string.Format(UiPath_Excel_Activities_Design.UiAutomationProvider_CannotAttachToDocument, woorkbookFullPath), ex);
            }
        }

        public IDesignTimeExcelWrapper OpenWorkbook(WorkbookArguments arguments)
        {
            try
            {
                // Opens with the caller's arguments; any exception becomes an ExcelException
                // naming arguments.Path.
                return DesignTimeExcelWrapperFactory.Instance.OpenWorkbook(arguments, new ExcelStartOptions { StartMethod = ExcelStartMethod.Automation });
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                throw new ExcelException(string.Format(UiPath_Excel_Activities_Design.UiAutomationProvider_CannotAttachToDocument, arguments.Path), ex);
            }
        }

        public IWorkbookQuickHandle GetExcelHandle(IDesignTimeExcelWrapper designTimeExcelWrapper)
        {
            // Reopens the wrapper's workbook by its FullName inside the wrapper's own application,
            // read-only and left open.
            var application = ((IDesignTimeExcelWrapperInternal)designTimeExcelWrapper).ToWorkbookApp();

            var workbookArgs = new WorkbookArguments()
            {
                CloseWorkbook = false,
                ReadOnly = true,
                AutoSave = false,
                Path = designTimeExcelWrapper.FullName,
                UseFullPathToMatchWorkbook = false
            };

            application.InternalOpenWorkbook(workbookArgs, true);

            // The factory gets the same arguments used for the open, so the handle refers to that
            // workbook.
            var excelQuickHandle = new WorkbookQuickHandle(new ExtendedWorkbookFactory(workbookArgs, application));

            return excelQuickHandle;
        }
    }
}
