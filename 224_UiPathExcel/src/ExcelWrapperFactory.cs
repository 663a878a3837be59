/*
 * Opens a workbook for design-time use by finding an Excel instance that holds it, starting one if
 * the flags allow, and wrapping the result. The public entry points differ only in the flags they
 * pass to OpenDesignTimeWorkbookInternal. That method resolves the path as a local file or a
 * SharePoint URL. Inside RunInCriticalSection it asks AutoCompleteExcelAnalyzer for an instance,
 * handles instances reported as needing to quit, checks the Excel version, and passes the chosen
 * Application to CreateDesignTimeExcelWrapper. That method reuses an open workbook, including one
 * in Protected View, or opens it, and quits a newly started instance on the failures it handles.
 * The static _isExcelStarting flag is the only shared state, and a concurrent second caller fails
 * instead of waiting.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using UiPath.Excel.Helpers;
using UiPath.Excel.Helpers.ExcelAttach;
using UiPath.Excel.Properties;
using UiPath.Shared;
using Microsoft.Office.Interop.Excel;

namespace UiPath.Excel
{
    internal static class ExcelWrapperFactory
    {
        /// <summary>
        /// Zero when no open is in progress and one while RunInCriticalSection runs its delegate;
        /// it is changed only through Interlocked, so the test-and-set is atomic across threads.
        /// </summary>
        private static int _isExcelStarting;

        /// <summary>
        /// Opens a workbook, reusing a running excel instance or launching a new one if needed
        /// </summary>
        /// <param name="workbookArguments">The arguments of the workbook to open</param>
        /// <param name="options">Options used when a new excel instance has to be started</param>
        public static IDesignTimeExcelWrapper OpenWorkbook(WorkbookArguments workbookArguments, ExcelStartOptions options)
        {
            // Passes enforceAddIn false with the defaults: any instance the analyzer returns is
            // reused, a new instance is started when none is found, and alerts stay on for new
            // instances.
            return OpenDesignTimeWorkbookInternal(workbookArguments, options, false);
        }


        /// <summary>
        /// Opens a workbook only if it is already open in a running instance, otherwise does not hook up to any instance
        /// </summary>
        /// <param name="workbookArguments">Workbook Arguments</param>
        /// <param name="options">Options used when a new excel instance has to be started (it is never started in this mode)</param>
        /// <returns>
        /// A wrapper over the already open workbook; throws if the workbook is not open in any instance
        /// </returns>
        public static IDesignTimeExcelWrapper AutoCompleteTryAttach(WorkbookArguments workbookArguments, ExcelStartOptions options)
        {
            // With onlyIfDocumentAlreadyOpen true and tryReuseInstance false, an instance is used
            // only when the analyzer reports the document open in it; otherwise excelApp stays
            // null and CannotOpenDesignTimeWorkbookException is thrown.
            return OpenDesignTimeWorkbookInternal(workbookArguments, options, false, true, false, true);
        }


        /// <param name="workbookArguments">Workbook Arguments</param>
        /// <param name="options">Options used when a new excel instance has to be started</param>
        public static IDesignTimeExcelWrapper AutoCompleteAttachOrCreateHidden(WorkbookArguments workbookArguments, ExcelStartOptions options)
        {
            // With tryReuseInstance false, an instance is reused only if the document is already
            // open there; otherwise a new instance is started with DisplayAlerts turned off.
            return OpenDesignTimeWorkbookInternal(workbookArguments, options, false, false, false, false);
        }

        /// <summary>
        /// As above; processEvents hears when an instance is started here and when it ends.
        /// </summary>
        public static IDesignTimeExcelWrapper AutoCompleteAttachOrCreateHidden(WorkbookArguments workbookArguments, ExcelStartOptions options, ISignalExcelProcessEvents processEvents)
        {
            // Uses the same flags as the two-argument overload; processEvents receives the process
            // id of any instance started here and is also handed to the wrapper.
            return OpenDesignTimeWorkbookInternal(workbookArguments, options, false, false, false, false, processEvents);
        }



        /// <param name="workbookArguments">Workbook Arguments</param>
        /// <param name="options">Options used when a new excel instance has to be started</param>
        public static IDesignTimeExcelWrapper AutoCompleteAttachOrCreateNew(WorkbookArguments workbookArguments, ExcelStartOptions options)
        {
            // Passes enforceAddIn true, so if the analyzer reports any instance that needs to
            // quit, HandleBadInstancesAndThrowIfNeeded makes it visible and then throws.
            return OpenDesignTimeWorkbookInternal(workbookArguments, options, true);
        }


        /// <summary>
        /// Path resolution and the file existence check run before the critical section is entered,
        /// so a missing local file fails without taking the _isExcelStarting flag.
        /// </summary>
        private static IDesignTimeExcelWrapper OpenDesignTimeWorkbookInternal(WorkbookArguments workbookArguments, ExcelStartOptions options, bool enforceAddIn, bool onlyIfDocumentAlreadyOpen = false, bool tryReuseInstance = true, bool displayAlertsForNewInstances = true, ISignalExcelProcessEvents processEvents = null)
        {
            string documentName;
            string fullPath;
            Func<AutoCompleteExcelAnalyzer, ExcelAnalyzerResult> getInstanceFunc;

            // Local files are matched by directory and file name; any other path is treated as a
            // SharePoint URL, and the sanitized URL serves as both the document name and the path
            // to open.
            if (workbookArguments.Path.IsLocalExcelFile())
            {
                fullPath = System.IO.Path.GetFullPath(workbookArguments.Path);
                var directory = System.IO.Path.GetDirectoryName(fullPath);
                documentName = System.IO.Path.GetFileName(fullPath);

                if (!System.IO.File.Exists(fullPath))
                {
                    throw new ExcelException(string.Format(UiPath_Excel.FileDoesNotExists, fullPath));
                }

                getInstanceFunc = instanceManager => instanceManager.IdentifyInstance(directory, documentName);
            }
            else
            {
                fullPath = workbookArguments.Path.SanitizeExcelSharePointUrl();
                documentName = fullPath;
                getInstanceFunc = instanceManager => instanceManager.IdentifyInstance(fullPath);
            }

            return RunInCriticalSection(() =>
            {
                var instanceManager = new AutoCompleteExcelAnalyzer();
                var result = getInstanceFunc(instanceManager);
                // Runs before an instance is chosen. With enforceAddIn set, any reported bad
                // instance aborts the whole open; without it, those instances are only made
                // visible and released.
                HandleBadInstancesAndThrowIfNeeded(result.NeedToQuitInstances.ToList(), documentName, enforceAddIn);

                Application excelApp = null;
                bool newInstance = false;
                // An instance is reused when it already holds the document or when reuse is
                // allowed. Example: AutoCompleteTryAttach, with an instance whose DocumentIsOpen
                // is false, takes neither branch and ends at the null check below.
                if (result.ExcelInstance != null && (result.DocumentIsOpen || tryReuseInstance))
                {
                    excelApp = result.ExcelInstance.ExcelApp;
                }
                else if (!onlyIfDocumentAlreadyOpen)
                {
                    excelApp = ExcelHelpers.StartNewApplication(options);
                    newInstance = true;
                    // Only processes started by this call are reported to processEvents.
                    processEvents?.ExcelProcessCreated(excelApp.GetProcessId());
                }

                // The major version must be at least 14 (Office2010); the local reference is
                // released before the exception is thrown.
                if (excelApp != null && !ExcelHelpers.IsOffice2010OrNewer(excelApp))
                {
                    MarshalHelpers.ReleaseAndClearComObject(ref excelApp);
                    throw new ExcelException(UiPath_Excel.Office2010OrNewerRequiredException);
                }

                if (excelApp == null)
                {
                    throw new CannotOpenDesignTimeWorkbookException(UiPath_Excel.CannotOpenWorkbookException);
                }

                // A reused instance always gets DisplayAlerts true; only a new instance takes
                // displayAlertsForNewInstances.
                var displayAlerts = newInstance ? displayAlertsForNewInstances : true;
                return CreateDesignTimeExcelWrapper(workbookArguments, excelApp, fullPath, newInstance, displayAlerts, processEvents);
            });
        }
        
        /// <summary>
        /// Takes over the excelApp reference, which the finally block releases whatever the
        /// outcome. Quit is called only when newInstance is true, so an instance that was already
        /// running is never quit here.
        /// </summary>
        internal static IDesignTimeExcelWrapper CreateDesignTimeExcelWrapper(WorkbookArguments workbookArguments, Application excelApp, string fullPath, bool newInstance, bool displayAlerts = true, ISignalExcelProcessEvents processEvents = null)
        {
            Workbooks workbooks = excelApp.Workbooks;
            try
            {
                // Both properties are set before the workbook is looked up or opened, so the
                // chosen DisplayAlerts value is in effect during Open.
                ExcelContextHelper.Execute(() => excelApp.DisplayAlerts = displayAlerts, ExcelContext.DisplayAlerts);
                ExcelContextHelper.Execute(() => excelApp.UserControl = true, ExcelContext.DisplayAlerts);

                // A workbook already open under the same full path is reused rather than opened a
                // second time.
                var workbook = FindExistingWorkbook(excelApp, fullPath);
                if(workbook == null)
                {
                    // Passwords are passed only when non-empty; Missing.Value leaves a parameter
                    // unspecified. ReadOnly comes straight from the arguments.
                    ExcelContextHelper.Execute(() => workbook =
                        workbooks.Open(
                            fullPath,
                            Missing.Value,
                            workbookArguments.ReadOnly,
                            Missing.Value,
                            string.IsNullOrEmpty(workbookArguments.Password) ? Missing.Value : workbookArguments.Password,
                            string.IsNullOrEmpty(workbookArguments.EditPassword) ? Missing.Value : workbookArguments.EditPassword,
                            Missing.Value,
                            Missing.Value,
                            Missing.Value,
                            Missing.Value,
                            Missing.Value,
                            Missing.Value,
                            Missing.Value,
                            Missing.Value,
                            Missing.Value), ExcelContext.OpenWorkbook, fullPath);
                    // This InvalidOperationException is not caught by the handlers below, so it
                    // propagates unwrapped after this branch has quit a new instance.
                    if (workbook == null)
                    {
                        if (newInstance)
                        {
                            excelApp.Quit();
                        }
                        throw new InvalidOperationException(UiPath_Excel.CannotOpenWorkbookException);
                    }
                }

                // The wrapper receives the object read from excelApp.Application, which is read
                // before the finally block releases this method's excelApp reference.
                return new DesignTimeExcelWrapper(excelApp.Application, workbook, newInstance, processEvents);
            }
            catch (ExcelException)
            {
                // Rethrows the ExcelException unchanged after quitting an instance this call
                // started.
                if (newInstance)
                {
                    excelApp.Quit();
                }

                throw;
            }
            catch (COMException e)
            {
                if (newInstance)
                {
                    excelApp.Quit();
                }

                // Wraps COM failures in an ExcelException that keeps the original as the inner
                // exception.
                throw new ExcelException(e.Message, e);
            }
            finally
            {
                MarshalHelpers.ReleaseAndClearComObject(ref workbooks);
                MarshalHelpers.ReleaseAndClearComObject(ref excelApp);
            }
        }

        /// <summary>
        /// Errors while making an instance visible are logged and ignored through SafeRun. With
        /// enforceAddIn, the message is chosen in this order: add-in not installed, then installed
        /// but deactivated, otherwise add-in not found for documentName.
        /// </summary>
        private static void HandleBadInstancesAndThrowIfNeeded(IList<ExcelInstanceDetails> theList, string documentName, bool enforceAddIn)
        {
            if (theList.Any())
            {
                foreach (var app in theList.Select(a => a.ExcelApp))
                {
                    SafeRun(() => app.Visible = true);
                }

                foreach (var app in theList.Select(a => a.ExcelApp).ToArray())
                {
                    var instanceApp = app;
                    MarshalHelpers.ReleaseAndClearComObject(ref instanceApp);
                }

                if (enforceAddIn)
                {
                    if (theList.Any(i => i.UiPathAddInStatus == UiPathAddInStatus.NotInstalled))
                    {
                        throw new ExcelException(UiPath_Excel.ExcelAddInNotInstalled);
                    }

                    if (theList.Any(i => i.UiPathAddInStatus == UiPathAddInStatus.InstalledButDeactivated))
                    {
                        throw new ExcelException(UiPath_Excel.ExcelAddinInstalledButDisabled);
                    }

                    throw new ExcelException(string.Format(UiPath_Excel.ExcelAddInNotFound, documentName));
                }
            }
        }
        
        /// <summary>
        /// Returns a matching workbook without releasing it, so the caller owns that reference;
        /// each non-matching item is released. The match is an exact, case-sensitive string
        /// comparison against FullName.
        /// </summary>
        private static Microsoft.Office.Interop.Excel.Workbook FindExistingWorkbook(Application excelApp, string workbookPath)
        {
            Workbooks workbooks = null;
            ProtectedViewWindows protectedViewWindows = null;
            try
            {
                workbooks = excelApp.Workbooks;
                // Interop collections are indexed from 1 up to Count inclusive.
                for (int j = 1; j <= workbooks.Count; j++)
                {
                    Microsoft.Office.Interop.Excel.Workbook item = workbooks[j];
                    if (workbookPath == item.FullName)
                        return item;
                    MarshalHelpers.ReleaseAndClearComObject(ref item);
                }
            }
            finally
            {
                MarshalHelpers.ReleaseAndClearComObject(ref workbooks);
            }

            // Also searches the workbooks behind Protected View windows, and queries those windows
            // only on Excel 2010 or newer.
            if (ExcelHelpers.IsOffice2010OrNewer(excelApp))
            {
                try
                {
                    protectedViewWindows = excelApp.ProtectedViewWindows;
                    for (int j = 1; j <= protectedViewWindows.Count; j++)
                    {
                        ProtectedViewWindow pw = protectedViewWindows[j];
                        Microsoft.Office.Interop.Excel.Workbook item = pw.Workbook;
                        // The window is released as soon as its workbook has been read.
                        MarshalHelpers.ReleaseAndClearComObject(ref pw);
                        if (workbookPath == item.FullName)
                            return item;
                        MarshalHelpers.ReleaseAndClearComObject(ref item);
                    }
                }
                finally
                {
                    MarshalHelpers.ReleaseAndClearComObject(ref protectedViewWindows);
                }
            }
            return null;
        }

        
        /// <summary>
        /// Call any method which either launches an excel instance to ensure only 1 thread runs this at a time (since we get the instances only when they become available to us)
        /// </summary>
        /// <param name="func">inner method</param>
        /// <returns>The underlying type</returns>
        private static IDesignTimeExcelWrapper RunInCriticalSection(Func<IDesignTimeExcelWrapper> func)
        {
            IDesignTimeExcelWrapper result;
            // Atomically sets the flag from 0 to 1. If it is already 1, another call is inside,
            // and this call throws ExcelIsStarting at once instead of waiting.
            if (Interlocked.CompareExchange(ref _isExcelStarting, 1, 0) == 0)
            {
                try
                {
                    result = func();
                }
                finally
                {
                    // Runs even when func throws, returning the flag to 0 so later calls are not
                    // locked out.
                    Interlocked.Decrement(ref _isExcelStarting);
                }
            }
            else
            {
                throw new ExcelException(UiPath_Excel.ExcelIsStarting);
            }

            return result;
        }


        /// <summary>
        /// Runs the action, and logs the message of any exception instead of rethrowing it.
        /// </summary>
        private static void SafeRun(System.Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Trace.TraceError(e.Message);
            }
        }
    }
}
