/*
 * Finds Excel applications registered in the COM Running Object Table, records the name, path,
 * full name and read-only flag of each workbook they hold, and closes a chosen workbook without
 * saving. GetReachableExcelInstances walks the table, and GetApp turns each entry into an
 * Application, either directly or through a registered Workbook's parent. DoWorkbookAction runs a
 * callback on every ordinary workbook and, on Office 2010 or newer, on every protected-view
 * workbook, releasing each COM wrapper after its callback. GetRunningInstances drops instances
 * that are quitting, that fail during that walk, or whose process is in another session.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using Microsoft.Office.Interop.Excel;

namespace UiPath.Excel.Helpers
{
    using Workbook = Microsoft.Office.Interop.Excel.Workbook;

    internal class ExcelInstanceFinder : IExcelInstanceFinder
    {
        public IEnumerable<ExcelInstanceDetails> GetRunningInstances()
        {
            IList<Microsoft.Office.Interop.Excel.Application> runningInstances = GetReachableExcelInstances();

            var excelInstances = new List<ExcelInstanceDetails>();

            foreach (Microsoft.Office.Interop.Excel.Application excelApplication in runningInstances)
            {
                // The && short-circuits, so Quitting is read only after the version check passes.
                if (ExcelInteropHelpers.IsOffice2010OrNewer(excelApplication) && excelApplication.Quitting)
                {
                    // Excel is in the middle of quitting, skip it
                    Marshal.ReleaseComObject(excelApplication);
                    continue;
                }

                var excelInstance = new ExcelInstanceDetails(excelApplication);

                // DoWorkbookAction returns false as soon as any COM call throws; the whole
                // instance is then discarded, even if some workbooks were already recorded.
                bool success = DoWorkbookAction(
                    excelApplication,
                    (w) => excelInstance.Workbooks.Add(new WorkbookDetails(w.Name, w.Path, w.FullName, w.ReadOnly)));

                if (!success)
                {
                    // most likely a security exception trying to access Workbooks
                    Marshal.ReleaseComObject(excelApplication);
                    continue;
                }

                excelInstances.Add(excelInstance);
            }

            // Only instances in the caller's session are kept. A null Pid becomes 0, and
            // ProcessHelper also returns 0 when the process can't be read, so such entries survive
            // only when the current session is 0.
            var processSessionId = Process.GetCurrentProcess().SessionId;
            excelInstances.RemoveAll(p => ProcessHelper.GetProcessSessionId(p.Pid.GetValueOrDefault()) != processSessionId);

            return excelInstances;
        }

        public void CloseWorkbookWithoutSaving(ExcelInstanceDetails excelInstance, WorkbookDetails workbookDetails)
        {
            try
            {
                // Missing.Value fills Close's optional file-name and route-workbook arguments.
                object missingValue = Missing.Value;
                DoWorkbookAction(excelInstance.ExcelApp, ws =>
                {
                    // The match is an exact, case-sensitive comparison of FullName, applied to
                    // both ordinary and protected-view workbooks.
                    if (ws.FullName == workbookDetails.FullName) ws.Close(false, missingValue, missingValue);
                }, finalAppAction: (appIstance, workbooks) =>
                {
                    // Runs after all workbook callbacks have succeeded. Only the ordinary
                    // Workbooks count is checked, so Excel quits even if protected-view windows
                    // remain.
                    if (workbooks.Count == 0)
                    {
                        appIstance.Quit();
                    }
                });
            }
            // will throw if the excel was closed by the user before we call this
            catch (Exception) { }
        }

        /// <summary>
        /// Returns all the running Excel instances (including those found on other desktop sessions).
        /// </summary>
        /// <returns>A list of Excel Applications.</returns>
        public static IList<Microsoft.Office.Interop.Excel.Application> GetReachableExcelInstances()
        {
            List<Microsoft.Office.Interop.Excel.Application> excelApplications = new List<Microsoft.Office.Interop.Excel.Application>();
            IRunningObjectTable runningObjectTable = null;
            IEnumMoniker moniker = null;
            // IEnumMoniker.Next fills this one-element array, fetching one moniker per call.
            IMoniker[] monikers = new IMoniker[1];


            try
            {
                NativeMethods.GetRunningObjectTable(0, out runningObjectTable);

                runningObjectTable.EnumRunning(out moniker);
                moniker.Reset();

                // Next returns 0 (S_OK) while it fills the requested element; any other result
                // ends the loop.
                while (moniker.Next(1, monikers, IntPtr.Zero) == 0)
                {
                    Microsoft.Office.Interop.Excel.Application app = GetApp(monikers[0], runningObjectTable);
                    // Several table entries, such as an application and its workbooks, can resolve
                    // to the same application. The extra reference is released and the list keeps
                    // a single entry.
                    if (excelApplications.Contains(app))
                    {
                        Marshal.ReleaseComObject(app);
                    }
                    else if (app != null)
                    {
                        excelApplications.Add(app);
                    }
                    // The moniker is released on every pass, whether or not it led to an Excel
                    // application.
                    Marshal.ReleaseComObject(monikers[0]);
                }
            }
            catch (Exception)
            {
                // ignored
            }
            finally
            {
                if (moniker != null)
                {
                    Marshal.ReleaseComObject(moniker);
                }

                if (runningObjectTable != null)
                {
                    Marshal.ReleaseComObject(runningObjectTable);
                }
            }

            return excelApplications;
        }

        private static Microsoft.Office.Interop.Excel.Application GetApp(IMoniker moniker,
            IRunningObjectTable runningObjectTable)
        {
            IBindCtx bindCtx = null;

            try
            {
                // A bind context is created for the display-name call and released in the finally
                // block.
                NativeMethods.CreateBindCtx(0, out bindCtx);
                moniker.GetDisplayName(bindCtx, null, out _);

                runningObjectTable.GetObject(moniker, out object value);

                // The table can hold either the application or one of its workbooks; a workbook
                // yields its parent Application, and the workbook wrapper itself is released.
                if (value is Microsoft.Office.Interop.Excel.Application app)
                {
                    return app;
                }

                if (value is Workbook workbook)
                {
                    app = workbook.Application;
                    Marshal.ReleaseComObject(workbook);
                    return app;
                }

                // Entries that are not Excel objects are released, and null is returned for them.
                Marshal.ReleaseComObject(value);
            }
            finally
            {
                if (bindCtx != null)
                {
                    Marshal.ReleaseComObject(bindCtx);
                }
            }

            return null;
        }

        /// <summary>
        /// Returns true only when every callback and the final action complete. Any exception makes
        /// it return false, and both collection wrappers are released either way.
        /// </summary>
        private static bool DoWorkbookAction(
            Microsoft.Office.Interop.Excel.Application crt,
            Action<Workbook> workbookAction,
            Action<Microsoft.Office.Interop.Excel.Application, Workbooks> finalAppAction = null)
        {
            Workbooks workbooks = null;
            ProtectedViewWindows protWBs = null;
            try
            {
                workbooks = crt.Workbooks;
                if (workbooks.Count > 0)
                {
                    // Excel COM collections are 1-based, so the loop runs from 1 to Count
                    // inclusive.
                    for (int i = 1; i <= workbooks.Count; i++)
                    {
                        Workbook workbook = workbooks[i];
                        workbookAction(workbook);
                        Marshal.ReleaseComObject(workbook);
                    }
                }

                // Protected-view windows are visited only on Office 2010 or newer. Each window's
                // Workbook is handed to the same callback, then both wrappers are released.
                if (ExcelInteropHelpers.IsOffice2010OrNewer(crt))
                {
                    protWBs = crt.ProtectedViewWindows;
                    if (protWBs.Count > 0)
                    {
                        for (int j = 1; j <= protWBs.Count; j++)
                        {
                            ProtectedViewWindow protectedViewWindow = protWBs[j];
                            Workbook item = protectedViewWindow.Workbook;
                            workbookAction(item);
                            Marshal.ReleaseComObject(item);
                            Marshal.ReleaseComObject(protectedViewWindow);
                        }
                    }
                }

                // finalAppAction receives the same Workbooks collection, read after the callbacks
                // have run.
                finalAppAction?.Invoke(crt, workbooks);
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (workbooks != null)
                {
                    Marshal.ReleaseComObject(workbooks);
                }

                if (protWBs != null)
                {
                    Marshal.ReleaseComObject(protWBs);
                }
            }

            return true;
        }
    }
}
