/*
 * Starts a new Excel process, or takes an existing one by id, and obtains its COM Application
 * object. On each attempt a hidden helper window is activated and the reachable Excel instances
 * are searched for one whose window belongs to that process. Once found, the application's Ready
 * flag is polled. Both waits share one timeout budget, and any failure closes the process's main
 * window before the exception propagates.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;

using Microsoft.Office.Interop.Excel;

using UiPath.Excel.Properties;

namespace UiPath.Excel.Helpers.ExcelAttach
{
    internal static class ExcelStartProcessAndAttach
    {
        private const string HiddenWindowName = "UiPath.Hidden";
        private const int MillisecondsBetweenRetries = 100;
        private const int ShowWindowShowMinimized = 6;
        private const int ShowWindowRestore = 9;

        public static Application GetNewExcelApplication(int timeoutInMilliseconds, int? excelProcessId = null)
        {
            var excelProcess = GetExcelProcess(excelProcessId);
            if (excelProcess is null)
            {
                throw new InvalidOperationException(UiPath_Excel.ExcelAsProcess_CouldNotStart);
            }

            Application? app = null;
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            try
            {
                // The helper window exists only during the lookup and is disposed before the
                // readiness wait.
                using (var window = new CustomWindow(HiddenWindowName))
                {
                    ExecutorWithRetries.Execute(
                        () => TryGetComApplication(excelProcess.Id, window.WindowHandle, out app),
                        MillisecondsBetweenRetries,
                        timeoutInMilliseconds,
                        CancellationToken.None);
                }

                // Only the time left is granted here. Example: with a timeout of 10000 ms and a
                // lookup that took 3000 ms, readiness may wait 7000 ms.
                ExecutorWithRetries.Execute(
                    () => TryGetAppReady(app),
                    MillisecondsBetweenRetries,
                    timeoutInMilliseconds - stopwatch.ElapsedMilliseconds,
                    CancellationToken.None);
            }
            catch
            {
                // This also runs when an existing process id was supplied, so that process's main
                // window is closed as well.
                excelProcess.CloseMainWindow();
                throw;
            }

            return app;
        }

        public static Process? GetExcelProcess(int? excelProcessId)
        {
            // With an id, GetProcessById is used, and it throws if no such process is running.
            // Otherwise excel.exe is started through the shell, and a null result becomes
            // InvalidOperationException in the caller.
            return excelProcessId.HasValue
                ? Process.GetProcessById(excelProcessId.Value)
                : Process.Start(new ProcessStartInfo
                {
                    UseShellExecute = true,
                    FileName = "excel.exe",
                    Arguments = "/e", // "/e" argument disables the opening of the default Excel empty workbook
                });
        }

        private static bool TryGetComApplication(int excelProcessId, IntPtr hiddenWindowHandle, out Application? application)
        {
            try
            {
                // Bring window in focus and show it
                NativeMethods.SetForegroundWindow(hiddenWindowHandle);
                NativeMethods.ShowWindow(hiddenWindowHandle, ShowWindowShowMinimized);
                NativeMethods.ShowWindow(hiddenWindowHandle, ShowWindowRestore);

                var apps = ExcelInstanceFinder.GetReachableExcelInstances();
                application = apps.FirstOrDefault(x =>
                {
                    // An instance matches when the thread owning its Hwnd belongs to the target
                    // process.
                    NativeMethods.GetWindowThreadProcessId((IntPtr)x.Hwnd, out var pid);
                    return pid == excelProcessId;
                });

                if (application is null)
                {
                    return false;
                }

                return true;
            }
            catch (Exception)
            {
                // Any error counts as a failed attempt, so the retry loop keeps polling.
                application = null;
                return false;
            }
        }

        private static bool TryGetAppReady(Application? app)
        {
            try
            {
                // A null app or a COM error reads as not ready and is retried.
                return app!.Ready;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
