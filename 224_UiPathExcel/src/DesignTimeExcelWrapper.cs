/*
 * Wraps one Excel application COM object and an optional workbook for design-time use. It can
 * bring the workbook window forward, minimize it, test its overlap with a given rectangle, fetch a
 * COM add-in's object, and close or quit. Members that use the window or the workbook throw
 * NotSupportedException when no workbook is set. Intermediate COM objects come from XlObject,
 * which runs the getter through ExcelContextHelper and wraps the result for disposal at the end of
 * each using block. QuitIfINewInstance acts only on instances this wrapper started and reports the
 * ended process ID to the optional sink, while Dispose releases the two references.
 */
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using UiPath.Excel.Helpers;
using UiPath.Excel.Helpers.ComApp;
using UiPath.Excel.Properties;

namespace UiPath.Excel
{
    using Application = Microsoft.Office.Interop.Excel.Application;
    using Window = Microsoft.Office.Interop.Excel.Window;

    internal sealed class DesignTimeExcelWrapper : IDesignTimeExcelWrapper, IDesignTimeExcelWrapperInternal
    {
        internal const string AddInName = "UiPath.Integration.ExcelAddIn";
        /// <summary>
        /// Default wait in milliseconds for a connected add-in to expose its object; a caller can
        /// pass its own limit.
        /// </summary>
        private const int AddInLoadMaxWaitTime = 1000;
        /// <summary>
        /// Overlap size, in the units of the compared rectangles, above which the Excel window
        /// counts as covering the given rectangle.
        /// </summary>
        private const int MaxExcelStudioWindowOverlap = 10;

        private Application _excelApplication;
        private Microsoft.Office.Interop.Excel.Workbook _workbook;
        /// <summary>
        /// True when this wrapper started Excel itself; IsWindowMinimized then reports true and
        /// QuitIfINewInstance quits and kills the process.
        /// </summary>
        private readonly bool _isNewInstance;
        private readonly ISignalExcelProcessEvents _excelProcessEvents;

        public DesignTimeExcelWrapper(Application excelApp, Microsoft.Office.Interop.Excel.Workbook workbook, bool isNewInstance, ISignalExcelProcessEvents excelProcessEvents = null)
        {
            _excelApplication = excelApp ?? throw new ArgumentNullException(nameof(excelApp));
            _workbook = workbook;
            _isNewInstance = isNewInstance;
            _excelProcessEvents = excelProcessEvents;
        }

        public Microsoft.Office.Interop.Excel.Workbook Workbook => _workbook;

        public void ActivateWindow()
        {
            if (_workbook == null)
            {
                throw new NotSupportedException("Cannot activate worbook window. Workbook document not specified");
            }

            if (_excelApplication.WindowState == XlWindowState.xlMinimized)
            {
                _excelApplication.WindowState = XlWindowState.xlNormal;
            }

            using (this.XlObject(() => _excelApplication.Windows, out Microsoft.Office.Interop.Excel.Windows windows))
            using (this.XlObject(() => windows[_workbook.Name], out Window window))
            {
                var hwnd = window.GetWindowHwnd();

                // SW_RESTORE returns a minimized window to its previous size and position;
                // otherwise SW_SHOW shows it in its current state.
                if (window.WindowState == XlWindowState.xlMinimized)
                {
                    NativeMethods.ShowWindow(hwnd, NativeMethods.SW_RESTORE);
                }
                else
                {
                    NativeMethods.ShowWindow(hwnd, NativeMethods.SW_SHOW);
                }

                NativeMethods.SetForegroundWindow(hwnd);

                // Activate goes through MarshalHelpers.Retry with the arguments 3 and 50, since
                // COM calls into Excel can fail while it is busy.
                MarshalHelpers.Retry(() => window.Activate(), 3, 50);

                if (_excelApplication.Visible == false)
                {
                    _excelApplication.Visible = true;
                }
            }
        }

        public string FullName => _workbook?.FullName;

        public bool IsWindowMinimized()
        {
            if (_workbook == null)
            {
                throw new NotSupportedException("Cannot check if window is minimized. Workbook document not specified");
            }

            // Instances this wrapper started count as minimized without their window being
            // queried.
            if (_isNewInstance)
            {
                return true;
            }

            using (this.XlObject(() => _excelApplication.Windows, out Microsoft.Office.Interop.Excel.Windows windows))
            using (this.XlObject(() => windows[_workbook.Name], out Window window))
            {
                // A null window gives false here, since a null WindowState never equals
                // xlMinimized.
                return window?.WindowState == XlWindowState.xlMinimized;
            }
        }

        public int WorkbookHwnd => _excelApplication.GetWorkbookHwnd(_workbook ?? throw new NotSupportedException("Workbook not set")).ToInt32();

        public int Pid
        {
            get
            {
                // The PID is found from the thread that owns the application's main window handle.
                NativeMethods.GetWindowThreadProcessId(_excelApplication.Hwnd, out var pid);
                return pid;
            }
        }

        /// <summary>
        /// Each read builds a new wrapper around the same application object.
        /// </summary>
        public ExcelComAppWrapper ComApp => new ExcelComAppWrapper(_excelApplication);

        public void MinimizeWindow()
        {
            if (_workbook == null)
            {
                throw new NotSupportedException("Cannot minimize window. Workbook document not specified");
            }

            // Minimizes the whole application window by its handle, not only the workbook window.
            NativeMethods.ShowWindow((IntPtr)_excelApplication.Hwnd, NativeMethods.SW_MINIMIZE);
        }

        public bool IntersectsMainWindow(Rect mainWindowRect)
        {
            NativeMethods.RECT wb;

            using (this.XlObject(() => _excelApplication.Windows, out Microsoft.Office.Interop.Excel.Windows windows))
            using (this.XlObject(() => windows[_workbook.Name], out Window window))
            {
                // GetWindowRect returns 0 on failure, which is treated as no overlap.
                if (NativeMethods.GetWindowRect(window.GetWindowHwnd(), out wb) == 0)
                {
                    return false;
                }
            }

            var wbRect = new Rect(wb.Left, wb.Top, wb.Width, wb.Height);

            // Rect is a struct passed by value, so Intersect changes only this local copy, not the
            // caller's rectangle.
            mainWindowRect.Intersect(wbRect);

            // Example: a 5x200 overlap counts because its height of 200 exceeds 10, while a 10x10
            // overlap does not because neither side is above 10. An empty intersection never
            // counts.
            if (!mainWindowRect.IsEmpty && (mainWindowRect.Width > MaxExcelStudioWindowOverlap || mainWindowRect.Height > MaxExcelStudioWindowOverlap))
            {
                return true;
            }

            return false;
        }

        public object GetAddInObject(string addInName, int? maxWaitTimeMilliseconds = null)
        {
            using (this.XlObject(() => _excelApplication.COMAddIns, out COMAddIns addIns, context: ExcelContext.AddIn))
            {
                // A null add-in collection and a null add-in both report that the add-in is not
                // installed; an add-in that is present but not connected reports that it is
                // disabled.
                if (addIns == null)
                {
                    throw new ExcelException(Excel.Properties.UiPath_Excel.ExcelAddInNotInstalled);
                }

                using (this.XlObject(() => addIns.Item(addInName), out COMAddIn addin, context: ExcelContext.AddIn))
                {
                    if (addin == null)
                    {
                        throw new ExcelException(Excel.Properties.UiPath_Excel.ExcelAddInNotInstalled);
                    }

                    if (addin.Connect == false)
                    {
                        throw new ExcelException(UiPath_Excel.ExcelAddinInstalledButDisabled);
                    }

                    var addInObject = addin.Object;
                    // Object can still be null just after connecting, so it is polled every 100 ms
                    // until it is set or the wait runs out. With the default 1000 ms that is about
                    // ten polls, after which null is returned.
                    if (addInObject == null)
                    {
                        var maxWaitTime = maxWaitTimeMilliseconds ?? AddInLoadMaxWaitTime;
                        var sw = Stopwatch.StartNew();
                        while (addInObject == null && sw.ElapsedMilliseconds < maxWaitTime)
                        {
                            Thread.Sleep(100);
                            addInObject = addin.Object;
                        }
                    }

                    return addInObject;
                }
            }
        }

        public void CloseIfNotVisible()
        {
            if (_workbook != null)
            {
                // COM collections start at 1, so windows[1] is the workbook's first window. The
                // workbook closes only when that window is hidden, and Close(false) discards
                // unsaved changes.
                using (_workbook.Windows.DisposeWithReleaseComObject(out var windows))
                using (windows[1].DisposeWithReleaseComObject(out var mainWorkbookWindow))
                {
                    if (mainWorkbookWindow.Visible == false)
                    {
                        _workbook.Close(false);
                    }
                }
            }
        }

        public void QuitIfINewInstance()
        {
            if (_isNewInstance)
            {
                // Stays -1 if GetProcessId throws, and -1 is still reported to the sink.
                var processId = -1;

                try
                {
                    processId = _excelApplication.GetProcessId();
                    // Turning off DisplayAlerts keeps Quit from showing save prompts. The process
                    // is then killed by ID, and any exception, including one for a process that
                    // has already exited, is swallowed.
                    _excelApplication.DisplayAlerts = false;
                    _excelApplication.Quit();
                    if (processId > 0)
                    {
                        var process = Process.GetProcessById(processId);
                        process?.Kill();
                    }
                }
                catch (Exception)
                {
                }

                _excelProcessEvents?.ExcelProcessEnded(processId);
            }
        }

        public void Dispose()
        {
            if (_workbook != null)
            {
                // Dispose itself calls neither Close nor Quit; it only releases and clears the two
                // references.
                MarshalHelpers.ReleaseAndClearComObject(ref _workbook);
            }

            MarshalHelpers.ReleaseAndClearComObject(ref _excelApplication);
        }

        public ExtendedWorkbookApplication ToWorkbookApp()
        {
            // The returned ExtendedWorkbookApplication wraps this same application object rather
            // than a new instance.
            return new ExtendedWorkbookApplication(new NoDisposeExcelComAppWrapper(_excelApplication), false);
        }

        private IDisposable XlObject<T>(Func<T> func, out T excelObject, ExcelContext context = ExcelContext.Generic, params object[] contextParameters)
            where T : class
        {
            // The getter runs through ExcelContextHelper.Execute with the given context and
            // parameters, and the resulting object is handed out for disposal by the caller's
            // using block.
            return ExcelContextHelper.Execute(func, context, contextParameters).DisposeWithReleaseComObject(out excelObject);
        }
    }
}
