using System;

namespace UiPath.MobileAutomation.Win32
{
    /// <summary>
    /// Finds the first visible, unowned, non-popup top-level window of one process and keeps it
    /// until that window stops qualifying.
    /// </summary>
    internal class MainWindowFinder
    {
        private const uint PopupStyle = 0x80000000;

        private readonly int _processId;
        private IntPtr _bestHandle = IntPtr.Zero;

        public MainWindowFinder(int processId)
        {
            _processId = processId;
        }

        public IntPtr GetMainWindow()
        {
            if (_bestHandle != IntPtr.Zero && IsMainWindowHandle(_bestHandle))
            {
                return _bestHandle;
            }

            _bestHandle = IntPtr.Zero;
            NativeMethods.EnumWindowsCallback callback = EnumWindowsCallback;
            NativeMethods.EnumWindows(callback, IntPtr.Zero);
            GC.KeepAlive(callback);
            return _bestHandle;
        }

        private bool EnumWindowsCallback(IntPtr handle, IntPtr extraParameter)
        {
            if (!IsMainWindowHandle(handle))
            {
                return true;
            }

            _bestHandle = handle;
            return false;
        }

        private bool IsMainWindowHandle(IntPtr handle)
        {
            NativeMethods.GetWindowThreadProcessId(handle, out int processId);
            return processId == _processId
                && NativeMethods.GetWindow(handle, NativeMethods.GW_OWNER) == IntPtr.Zero
                && NativeMethods.IsWindowVisible(handle)
                && ((uint)NativeMethods.GetWindowLong(handle, NativeMethods.GWL_STYLE) & PopupStyle) == 0;
        }
    }
}
