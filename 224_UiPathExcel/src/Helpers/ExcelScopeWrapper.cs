/*
 * Shares one Excel Application among callers with a reference count, guarding all state with a
 * single-slot semaphore. InitializeExcelApp first reuses the cached application; otherwise it
 * attaches to a running Excel or starts a new one tied to a job. Each Release lowers the count. At
 * zero the instance is shut down at once or after a delay, and an InitializeExcelApp call before
 * the delay ends cancels that shutdown. Excel is quit only when it was started here and holds no
 * workbooks.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Office.Interop.Excel;

namespace UiPath.Excel.Helpers
{
    internal class ExcelScopeWrapper
    {
        /// <summary>
        /// The public entry points and LockThenKill take this semaphore. KillInstance and
        /// QuitExcelIfNecessary run only while a caller already holds it.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        private int _numberOfUsagesOfTheCachedComObj;
        /// <summary>
        /// True when the application was attached rather than started, which stops
        /// QuitExcelIfNecessary from quitting it.
        /// </summary>
        private bool _alreadyOpened;
        private CancellationTokenSource _tokenSource;
        /// <summary>
        /// SheetsInNewWorkbook as read when the application was obtained; it is written back just
        /// before Quit.
        /// </summary>
        private int _initialSheetsInNewWorkbook;
        private Microsoft.Office.Interop.Excel.Application _excelApplication;
        /// <summary>
        /// Set only when Excel was started here, so an attached instance never gets a job wrapper.
        /// </summary>
        private UiPath.Shared.JobWrapper _jobWrapper;

        internal int ReferenceCount => _numberOfUsagesOfTheCachedComObj;

        public Microsoft.Office.Interop.Excel.Application InitializeExcelApp(ExcelStartOptions options)
        {
            var excelApplication = GetFromCacheAndExtend();

            if (excelApplication != null)
                return excelApplication;

            try
            {
                _semaphore.Wait();
                // Another caller may have cached an application between the two lock acquisitions,
                // so the check is repeated under the lock.
                if (_excelApplication != null)
                {
                    excelApplication = _excelApplication;
                    _numberOfUsagesOfTheCachedComObj++;
                    return excelApplication;
                }
                excelApplication = AttachToOpenExcel();

                _initialSheetsInNewWorkbook = excelApplication.SheetsInNewWorkbook;
                _alreadyOpened = true;
                _numberOfUsagesOfTheCachedComObj++;
            }
            catch
            {
                // Any failure in the try block leads here, including a failure reading
                // SheetsInNewWorkbook after a successful attach. A new application is then started
                // and its process is added to a fresh job wrapper.
                excelApplication = StartNewApplication(options);
                var hwnd = TryGetHwnd(excelApplication);
                _initialSheetsInNewWorkbook = excelApplication.SheetsInNewWorkbook;

                _jobWrapper = new UiPath.Shared.JobWrapper();
                NativeMethods.GetWindowThreadProcessId(hwnd, out int value);
                _jobWrapper.AddProcess(value);

                _alreadyOpened = false;
                _numberOfUsagesOfTheCachedComObj++;
            }
            finally
            {
                // Runs on every path, including the early return above, before the semaphore is
                // released.
                _excelApplication = excelApplication;

                _semaphore.Release();
            }

            return excelApplication;
        }

        public Microsoft.Office.Interop.Excel.Application AttachToOpenExcel()
        {
            return ExcelHelpers.AttachToOpenExcel();
        }

        public Microsoft.Office.Interop.Excel.Application StartNewApplication(ExcelStartOptions options)
        {
            return ExcelHelpers.StartNewApplication(options);
        }

        /// <summary>
        /// delay is in milliseconds. A call when the count is already zero does nothing, which
        /// keeps an extra Release from driving the count negative.
        /// </summary>
        public void Release(int delay)
        {
            try
            {
                _semaphore.Wait();

                if (_numberOfUsagesOfTheCachedComObj == 0)
                {
                    return;
                }

                _numberOfUsagesOfTheCachedComObj--;

                if (_numberOfUsagesOfTheCachedComObj == 0)
                {
                    // A fresh token source is made for each drop to zero, so GetFromCacheAndExtend
                    // can cancel this particular shutdown.
                    _tokenSource = new CancellationTokenSource();
                    var token = _tokenSource.Token;

                    if (delay == 0)
                    {
                        // With no delay, the shutdown runs here, still under the semaphore taken
                        // above.
                        KillInstance();
                    }
                    else
                    {
                        // The delayed path calls LockThenKill, which takes the semaphore itself
                        // because this method has released it by then.
                        Task.Factory.StartNew(async () =>
                        {
                            await Task.Delay(delay, token).ContinueWith(t => LockThenKill(token), token);
                        }, token);
                    }
                }
            }
            catch (Exception e)
            {
                Trace.TraceError(e.Message);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        internal void Reset()
        {
            try
            {
                // Zeroes the count and drops the cached application regardless of outstanding
                // references. The token source is only dropped, not cancelled, so a scheduled
                // LockThenKill can still run later and find nothing to quit.
                _semaphore.Wait();

                _numberOfUsagesOfTheCachedComObj = 0;
                _initialSheetsInNewWorkbook = 0;
                _tokenSource = null;
                MarshalHelpers.ReleaseAndClearComObject(ref _excelApplication);

                //if Excel is killed from the Task manager, Close would not be able to close the Excel
                //therefore MSI installation would fail and sometimes the 'Excel.exe' file it is still open

                if (_jobWrapper != null)
                {
                    _jobWrapper.Dispose();
                    _jobWrapper = null;
                }
            }
            finally
            {
                _semaphore.Release();
            }
        }

        private Microsoft.Office.Interop.Excel.Application GetFromCacheAndExtend()
        {
            try
            {
                _semaphore.Wait();

                // A cached application has any pending shutdown cancelled and its count raised
                // before it is checked.
                if (_excelApplication != null)
                {
                    _tokenSource?.Cancel();
                    _tokenSource?.Dispose();
                    _tokenSource = null;
                    _numberOfUsagesOfTheCachedComObj++;

                    try
                    {
                        // Probe call; the exception it may throw decides whether the cached object
                        // is still usable.
                        TryGetHwnd(_excelApplication);
                    }
                    catch (System.Runtime.InteropServices.COMException cex)
                    {
                        // For these three HRESULTs the count is zeroed and the cache is cleared.
                        // Null is then returned, and InitializeExcelApp attaches or starts anew.
                        // Any other COMException is ignored and the object is reused.
                        if (cex.HResult == -2147467262
                            || cex.HResult == -2147023174
                            || cex.HResult == -2147023170)
                        {
                            _numberOfUsagesOfTheCachedComObj = 0;
                            MarshalHelpers.ReleaseAndClearComObject(ref _excelApplication);
                        }
                    }
                    catch (InvalidCastException iex)
                    {
                        // The HRESULT of a wrapped COMException is preferred over the cast
                        // exception's own.
                        int hResult = (iex.InnerException as System.Runtime.InteropServices.COMException)?.HResult ?? iex.HResult;
                        //catch died process
                        if (hResult == -2147467262
                          || hResult == -2147023174
                          || hResult == -2147023170)
                        {
                            _numberOfUsagesOfTheCachedComObj = 0;
                            MarshalHelpers.ReleaseAndClearComObject(ref _excelApplication);
                        }
                    }


                }

                return _excelApplication;
            }
            finally
            {
                _semaphore.Release();
            }
        }


        /// <summary>
        /// Runs after the delay. It gives up if the token was cancelled while waiting for the
        /// semaphore or after taking it, or if a new caller raised the count.
        /// </summary>
        private void LockThenKill(CancellationToken token)
        {
            var acquired = false;
            try
            {
                _semaphore.Wait(token);
                acquired = true;

                token.ThrowIfCancellationRequested();

                if (_numberOfUsagesOfTheCachedComObj > 0)
                {
                    return;
                }

                KillInstance();
            }
            catch (OperationCanceledException)
            {
                return;
            }
            catch (Exception e)
            {
                Trace.TraceError(e.Message);
            }
            finally
            {
                // The semaphore is released only if this call acquired it, since a cancelled Wait
                // never took it.
                if (acquired)
                {
                    _semaphore.Release();
                }
            }
        }

        private void KillInstance()
        {
            try
            {
                // QuitExcelIfNecessary needs the cached object, so it runs before that object is
                // released.
                var killDaemon = QuitExcelIfNecessary();

                MarshalHelpers.ReleaseAndClearComObject(ref _excelApplication);

                // The job wrapper is disposed only when QuitExcelIfNecessary returned true.
                if (killDaemon)
                {
                    _jobWrapper?.Dispose();
                    _jobWrapper = null;
                }
            }
            catch (Exception e)
            {
                Trace.TraceError(e.Message);
            }
            finally
            {
                _excelApplication = null;
            }
        }

        private bool QuitExcelIfNecessary()
        {
            if (_excelApplication == null)
            {
                return false;
            }

            //if an Excel instance was already open, we don't quit
            var quit = !_alreadyOpened;

            if (quit)
            {
                // When the version check fails this stays null, so the condition below never
                // allows Quit and quit becomes false.
                ProtectedViewWindows protectedViewWindows = ExcelHelpers.IsOffice2010OrNewer(_excelApplication) ? _excelApplication.ProtectedViewWindows : null;
                Workbooks workbooks = _excelApplication.Workbooks;

                try
                {
                    //if we open an Excel and open a workbook do not kill the instance
                    if (workbooks != null && workbooks.Count == 0
                        && protectedViewWindows != null && protectedViewWindows.Count == 0)
                    {
                        _excelApplication.SheetsInNewWorkbook = _initialSheetsInNewWorkbook;
                        _excelApplication.Quit();
                    }
                    else
                    {
                        quit = false;
                    }
                }
                catch (Exception e)
                {
                    // An error here leaves quit true, so KillInstance still disposes the job
                    // wrapper.
                    Trace.TraceError(e.ToString());
                }
                finally
                {
                    MarshalHelpers.ReleaseAndClearComObject(ref protectedViewWindows);
                    MarshalHelpers.ReleaseAndClearComObject(ref workbooks);
                }
            }
            return quit;
        }

        //try getHWND for four times (160 ms)
        private static int TryGetHwnd(Microsoft.Office.Interop.Excel.Application app)
        {
            // Hwnd is read even when Ready never turns true, so an unreachable process still
            // surfaces as an exception to the caller.
            int count = 0;
            do
            {
                if (app.Ready)
                {
                    return app.Hwnd;
                }
                System.Threading.Thread.Sleep(40);
                count++;
            }
            while (count < 4);

            return app.Hwnd;
        }
    }
}
