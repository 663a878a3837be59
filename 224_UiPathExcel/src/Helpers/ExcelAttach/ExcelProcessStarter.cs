/*
 * Launches Excel, or takes an existing process by id, and obtains its COM Application object.
 * GetNewExcelApplication first matches a reachable Excel instance to the process id, then waits
 * for the application to report Ready. Both phases share one timeout, and the process main window
 * is closed if either phase fails.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Microsoft.Office.Interop.Excel;

using UiPath.Excel.Properties;

namespace UiPath.Excel.Helpers.ExcelAttach
{
    internal static class ExcelProcessStarter
    {
        /// <summary>
        /// Title of the temporary helper window that exists only while the COM application is being
        /// searched for.
        /// </summary>
        private const string HiddenWindowName = "UiPath.Hidden";
        /// <summary>
        /// Retry interval handed to ExecutorWithRetries in both phases.
        /// </summary>
        private const int MillisecondsBetweenRetries = 100;

        public static Application GetNewExcelApplication(int timeoutInMilliseconds, int? excelProcessId = null)
        {
            var process = GetExcelProcess(excelProcessId);

            if (process == null)
            {
                throw new InvalidOperationException(UiPath_Excel.ExcelAsProcess_CouldNotStart);
            }

            Application app = null;
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            
            try
            {
                using (var window = new CustomWindow(HiddenWindowName))
                {
                    ExecutorWithRetries.Execute(
                        () => TryGetComApplication(process.Id, window.WindowHandle, out app),
                        MillisecondsBetweenRetries,
                        timeoutInMilliseconds,
                        System.Threading.CancellationToken.None
                    );
                }


                // This phase gets only the time left over from the first one. Example: a 5000 ms
                // timeout with 1200 ms spent finding the application leaves 3800 ms for the Ready
                // wait.
                ExecutorWithRetries.Execute(() => TryGetAppReady(app),
                        MillisecondsBetweenRetries,
                        timeoutInMilliseconds - stopwatch.ElapsedMilliseconds,
                        System.Threading.CancellationToken.None
                    );
            }
            catch
            {
                // Closes the main window whether the process was started here or passed in by id,
                // then rethrows the original exception.
                process.CloseMainWindow();
                throw;
            }
            
            return app;
        }

        private static Process GetExcelProcess(int? excelProcessId)
        {
            // With an id, the existing process is used as is. Otherwise excel.exe is started
            // through the shell, minimized, with the /e switch.
            return excelProcessId.HasValue ?
                Process.GetProcessById(excelProcessId.Value) :
                Process.Start(new ProcessStartInfo
                {
                    UseShellExecute = true,
                    FileName = "excel.exe",
                    Arguments = "/e",
                    WindowStyle = ProcessWindowStyle.Minimized
                });
        }

        private static bool TryGetComApplication(int excelProcessId, IntPtr hiddenWindowHandle, out Application application)
        {
            try
            {
                NativeMethods.SetForegroundWindow(hiddenWindowHandle);

                var allInstances = ExcelInstanceFinder.GetReachableExcelInstances();

                // An instance belongs to the process when the thread owning its main window handle
                // lives in that process.
                application = allInstances.FirstOrDefault(x =>
                {
                    NativeMethods.GetWindowThreadProcessId(x.Hwnd, out int instanceProcessId);
                    return instanceProcessId == excelProcessId;
                });

                if (application == null)
                {
                    Trace.TraceInformation(UiPath_Excel.ExcelAsProcess_CannotFindExcelProcess);
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                Trace.TraceInformation(ex.Message);

                application = null;
                return false;
            }
        }
        
        /// <summary>
        /// Any exception from reading Ready is logged and counted as not ready, so it does not
        /// escape to the caller.
        /// </summary>
        private static bool TryGetAppReady(Application app)
        {
            try
            {
                return app.Ready;
            }
            catch (Exception ex)
            {
                Trace.TraceInformation(ex.Message);
                return false;
            }
        }
    }
}
