/*
 * Keeps one process-wide Excel Application for callers that share a single instance. StartOrAttach
 * and Attach return the cached application when there is one. Otherwise StartOrAttach attaches to
 * a running Excel or starts one and adds its process to a job wrapper, while Attach only attaches
 * and rethrows on failure. Release restores SheetsInNewWorkbook, quits only an instance started
 * here, fully releases the COM object and replaces the job wrapper.
 */
using System;
using System.Diagnostics;
using Microsoft.Office.Interop.Excel;
using UiPath.Excel.Helpers.ExcelAttach;
using UiPath.Shared;

namespace UiPath.Excel.Helpers
{
    internal sealed class ExcelSingleInstanceManager : IExcelInstanceManager
    {
        /// <summary>
        /// Lazy creates the single manager on first use of InstanceManager. The methods below take
        /// no lock of their own.
        /// </summary>
        private static readonly Lazy<IExcelInstanceManager> _instanceManager = new Lazy<IExcelInstanceManager>(
           () => new ExcelSingleInstanceManager());

        private Application _excelApplication;
        private bool _wasAlreadyRunning;
        /// <summary>
        /// Updated only on a successful attach in StartOrAttach and never reset. After a start,
        /// Release therefore writes back 1 or the value kept from an earlier attach.
        /// </summary>
        private int _sheetsInNewWorkbook = 1;
        private JobWrapper _jobWrapper;

        private ExcelSingleInstanceManager()
        {
            _jobWrapper = new JobWrapper();
        }

        public static IExcelInstanceManager InstanceManager => _instanceManager.Value;

        public Application StartOrAttach(out bool wasAlreadyRunning, ExcelStartOptions options)
        {
            // we want to set this each time so we can apply the LAST EXCEL INSTANCE FLAG if multiple activities were used in the project
            wasAlreadyRunning = true;

            if (_excelApplication != null)
            {
                return _excelApplication;
            }

            try
            {
                _excelApplication = ExcelHelpers.AttachToOpenExcel();
                _sheetsInNewWorkbook = _excelApplication.SheetsInNewWorkbook;
                _wasAlreadyRunning = true;
            }
            catch (Exception attachEx)
            {
                _excelApplication = ExcelHelpers.StartNewApplication(options);
                // The process id comes from the owner of the application's main window handle.
                NativeMethods.GetWindowThreadProcessId(_excelApplication.Hwnd, out int value);
                _jobWrapper.AddProcess(value);

                _wasAlreadyRunning = false;

                Trace.TraceInformation($"StartOrAttach - {attachEx}");
            }

            return _excelApplication;
        }

        public Application Attach()
        {
            if (_excelApplication != null)
            {
                return _excelApplication;
            }

            try
            {
                _excelApplication = ExcelHelpers.AttachToOpenExcel();
                // Unlike StartOrAttach, this path does not read SheetsInNewWorkbook.
                _wasAlreadyRunning = true;
            }
            catch (Exception attachEx)
            {
                Trace.TraceError($"Attach - {attachEx}");
                throw;
            }

            return _excelApplication;
        }

        public void Release()
        {
            if (_excelApplication == null)
            {
                return;
            }

            try
            {
                _excelApplication.SheetsInNewWorkbook = _sheetsInNewWorkbook;

                if (_wasAlreadyRunning == false)
                {
                    _excelApplication.Quit();
                }
            }
            catch (Exception e)
            {
                Trace.TraceError("Excel release error " + e.Message);
            }

            // Runs even when restoring the setting or quitting failed, since those errors were
            // only logged.
            System.Runtime.InteropServices.Marshal.FinalReleaseComObject(_excelApplication);

            //if Excel is killed from the Task manager, Close would not be able to close the Excel
            //therefore MSI installation would fail and sometimes the 'Excel.exe' file it is still open
            _jobWrapper.Dispose();
            // A fresh wrapper is created for the next start, since the previous one was just
            // disposed.
            _jobWrapper = new JobWrapper();
            _excelApplication = null;
        }
    }
}
