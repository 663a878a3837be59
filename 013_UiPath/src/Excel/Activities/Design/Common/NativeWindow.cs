/*
 * Finds a native window handle for the current process and minimizes, restores or foregrounds it
 * through Win32 calls. MainWindowFinder enumerates top-level windows and keeps the first one that
 * belongs to its process, has no owner, is visible and lacks the 0x80000000 style bit.
 * NativeWindow wraps that search with fallbacks: Process.MainWindowHandle if the search throws,
 * and IntPtr.Zero if even that fails. CurrentWindowHandle prefers the WPF application's main
 * window when it has a handle.
 */
using System.Windows;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Security;

namespace UiPath.Excel.Activities.Design.Common
{
    internal class MainWindowFinder
    {
        private readonly int _processId;
        /// <summary>
        /// Result of the last search; GetMainWindow reuses it only while it still passes the
        /// main-window test, and only on the same finder instance.
        /// </summary>
        IntPtr bestHandle = (IntPtr)0;

        public MainWindowFinder(int processId)
        {
            _processId = processId;
        }

        public IntPtr GetMainWindow()
        {
            var handle = bestHandle;
            if (IsCachedHandleValid(handle))
            {
                return handle;
            }

            // Cleared before enumeration so that IntPtr.Zero is returned if no window matches.
            bestHandle = IntPtr.Zero;

            NativeMethods.EnumThreadWindowsCallback callback = new NativeMethods.EnumThreadWindowsCallback(EnumWindowsCallback);
            NativeMethods.EnumWindows(callback, IntPtr.Zero);
            // Keeps the delegate reachable until EnumWindows returns, since native code calls back
            // through it and the garbage collector cannot see that reference.
            GC.KeepAlive(callback);

            return bestHandle;
        }

        private bool IsCachedHandleValid(IntPtr handle)
        {
            return handle != IntPtr.Zero && IsMainWindowHandle(handle);
        }

        private bool EnumWindowsCallback(IntPtr handle, IntPtr extraParameter)
        {
            if (!IsMainWindowHandle(handle))
            {
                return true;
            }

            bestHandle = handle;
            // Returning false stops EnumWindows, so the first matching window in enumeration order
            // wins.
            return false;
        }

        private bool IsMainWindowHandle(IntPtr handle)
        {
            // in order to make a window a main window we need:
            //      to be visible
            //      not to have a owner window
            int processId;
            NativeMethods.GetWindowThreadProcessId(new HandleRef(this, handle), out processId);
            return (processId == _processId) && IsMainWindow(handle);
        }

        private bool IsMainWindow(IntPtr handle)
        {
            // Besides the owner and visibility tests, a window whose GWL_STYLE value has bit
            // 0x80000000 set is rejected.
            return ((NativeMethods.GetWindow(new HandleRef(this, handle), NativeMethods.GW_OWNER) == IntPtr.Zero) && NativeMethods.IsWindowVisible(new HandleRef(this, handle)) && !((NativeMethods.GetWindowLong(new HandleRef(this, handle), NativeMethods.GWL_STYLE) & 0x80000000u) == 0x80000000u));
        }

    }

    internal class NativeWindow
    {
        public static IntPtr MainWindowHandle()
        {
            try
            {
                using (var currentProcess = Process.GetCurrentProcess())
                {
                    try
                    {
                        return new MainWindowFinder(currentProcess.Id).GetMainWindow();
                    }
                    catch
                    {
                        // FindMainWindow failed, just return the MainWindowHandle
                        return currentProcess.MainWindowHandle;
                    }
                }
            }
            catch
            {
                // couldn't find a valid hWnd, use IntPtr.Zero!
                return IntPtr.Zero;
            }
        }

        public static IntPtr CurrentWindowHandle()
        {
            var dispatcher = Application.Current.Dispatcher;
            // The main window is read on the dispatcher thread because WPF objects belong to that
            // thread; a null dispatcher leaves the value null and the code falls back to the
            // process search.
            IntPtr? currentWindowHandle = dispatcher?.Invoke(() => GetIntPtr(Application.Current.MainWindow));

            if (currentWindowHandle.HasValue && currentWindowHandle != IntPtr.Zero)
            {
                return currentWindowHandle.Value;
            }

            return MainWindowHandle();
        }

        public static bool Hide(IntPtr windowHandle)
        {
            return NativeMethods.ShowWindow(windowHandle, ShowWindowCommands.Minimize);
        }

        public static bool HideMain()
        {
            return Hide(MainWindowHandle());
        }

        public static bool Show(IntPtr windowHandle)
        {
            // The window is brought to the foreground only if the restore call reports success,
            // and that same result is returned.
            if (NativeMethods.ShowWindow(windowHandle, ShowWindowCommands.Restore))
            {
                NativeMethods.SetForegroundWindow(windowHandle);
                return true;
            }

            return false;
        }

        public static bool ShowMain()
        {
            // Proceeds only when the main window is currently minimized, so an already restored
            // window is neither restored again nor brought forward; each MainWindowHandle call
            // runs a fresh search.
            if (!NativeMethods.IsIconic(MainWindowHandle()))
            {
                return false;
            }

            return Show(MainWindowHandle());
        }

        public static IntPtr GetIntPtr(Window window)
        {
            try
            {
                WindowInteropHelper helper = new WindowInteropHelper(window);
                // Handle is IntPtr.Zero for a window whose native window has not been created yet;
                // exceptions are traced and also yield IntPtr.Zero.
                return helper.Handle;
            }
            catch (Exception exception)
            {
                Trace.TraceError($"Error while getting window handle: {exception}.");
            }

            return IntPtr.Zero;
        }

        internal static void SetCurrentWindowAsOwner(Window dialog)
        {
            var helper = new WindowInteropHelper(dialog);
            // Ties the dialog to the window found by CurrentWindowHandle, including its fallback
            // to the process search.
            helper.Owner = NativeWindow.CurrentWindowHandle();
        }
    }
}
