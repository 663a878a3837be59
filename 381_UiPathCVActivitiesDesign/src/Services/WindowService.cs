/*
 * Implements IWindowService by turning WPF windows into native handles with WindowInteropHelper.
 * Those handles go to the Win32 helpers or to UI elements from IUiService. Most methods that take
 * a Window first check its handle, and when it is zero they do nothing or return false, null or
 * 1.0. Main-window calls act on the handle GetProcessHandle reads for the current process. Info,
 * warning and error boxes go through OnUiThread, while question boxes run on the caller's thread.
 * Several methods trace exceptions and return a neutral value instead of throwing.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using UiPath.CV.Activities.Design.Properties;
using UiPath.CV.Activities.Design.ViewModels;
using UiPath.CV.Activities.Design.Windows;
using UiPath.CV.Services;
using UiPath.CV.Win32;
using UiPath.Shared.Activities.Design;
using Application = System.Windows.Application;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace UiPath.CV.Activities.Design.Services
{
    using Windows = UiPath.CV.Win32.Windows;

    public class WindowService : IWindowService
    {
        /// <summary>
        /// Factory for UI elements that wrap a native handle; created once per service and used by
        /// GetWindowArea, GetDpiForWindow and BringToForeground.
        /// </summary>
        private readonly IUiService _uiService;

        public WindowService()
        {
            _uiService = new UiService();
        }

        public void HideMainWindow()
        {
            // A zero handle means no window was found for the process, so nothing is minimized.
            var processHandle = GetProcessHandle();
            if (processHandle == IntPtr.Zero)
            {
                return;
            }

            Windows.MinimizeWindow(processHandle);
        }

        public void ShowMainWindow()
        {
            var processHandle = GetProcessHandle();
            if (processHandle == IntPtr.Zero)
            {
                return;
            }

            // Restore first when minimized, so the window is visible before it is brought to the
            // foreground.
            if (Windows.IsMinimized(processHandle))
            {
                Windows.RestoreWindow(processHandle);
            }

            Windows.SetForegroundWindow(processHandle);
        }

        public void SetOwner(Window window)
        {
            // The native owner can be set through the interop helper before the WPF window has a
            // handle, which is why UserAgreementService calls this ahead of ShowDialog. Without a
            // process handle, the window stays without an owner.
            var winInteropHelper = new WindowInteropHelper(window);
            var processHandle = GetProcessHandle();
            
            if (processHandle == IntPtr.Zero)
            {
                return;
            }

            winInteropHelper.Owner = processHandle;
        }

        public Point GetCursorPosition()
        {
            // Screen coordinates from Windows Forms, returned as a System.Drawing point.
            return System.Windows.Forms.Control.MousePosition;
        }

        public void ShowInfo(string message)
        {
            // OnUiThread runs the box synchronously on the application dispatcher, so the caller
            // waits until the user closes it.
            OnUiThread(() => MessageBox.Show(
                message,
                Design.Properties.UiPath_CV_Activities_Design.MessageBoxTitleInfo,
                MessageBoxButton.OK,
                MessageBoxImage.Information));
        }

        public void ShowWarning(string message)
        {
            OnUiThread(() => MessageBox.Show(
                message,
                Design.Properties.UiPath_CV_Activities_Design.MessageBoxTitleWarning,
                MessageBoxButton.OK,
                MessageBoxImage.Warning));
        }

        public void ShowError(string message)
        {
            OnUiThread(() => MessageBox.Show(
                message,
                Design.Properties.UiPath_CV_Activities_Design.MessageBoxTitleError,
                MessageBoxButton.OK, 
                MessageBoxImage.Error));
        }

        public void ShowErrorEx(string message)
        {
            // The custom box is modal too; its view model carries only text, so nothing is
            // returned to the caller.
            OnUiThread(() => new AdvancedMessageBox(
                new AdvancedMessageBoxViewModel
                {
                    Message = message,
                    MessageTitle = Design.Properties.UiPath_CV_Activities_Design.MessageBoxTitleError 
                }).ShowDialog());
        }

        public bool? ShowQuestionEx(string message, bool useYesNoCancel)
        {
            // Unlike the Show* methods above, this is not marshalled through OnUiThread.
            var result = MessageBoxEx.Show(
                message,
                Design.Properties.UiPath_CV_Activities_Design.MessageBoxTitleQuestion,
                useYesNoCancel ? MessageBoxButton.YesNoCancel : MessageBoxButton.YesNo,
                MessageBoxImage.Question);

            // Cancel, or any result other than Yes and No, maps to null, so callers must tell null
            // apart from false.
            switch (result)
            {
                case MessageBoxResult.Yes: { return true; }
                case MessageBoxResult.No: { return false; }
                default: { return null; }
            }
        }

        public bool? ShowQuestion(string message, bool useYesNoCancel)
        {
            var result = MessageBox.Show(
                message,
                Design.Properties.UiPath_CV_Activities_Design.MessageBoxTitleQuestion,
                useYesNoCancel ? MessageBoxButton.YesNoCancel : MessageBoxButton.YesNo,
                MessageBoxImage.Question);

            switch (result)
            {
                case MessageBoxResult.Yes: { return true; }
                case MessageBoxResult.No: { return false; }
                default: { return null; }
            }
        }

        public Rectangle? GetOwnerWindowArea(Window window)
        {
            try
            {
                var winInteropHelper = new WindowInteropHelper(window);
                // A window without a native owner has no owner area to report; any exception here
                // is traced and yields null.
                if (winInteropHelper.Owner == IntPtr.Zero)
                {
                    return null;
                }

                return Windows.GetWindowArea(winInteropHelper.Owner);
            }
            catch (Exception ex)
            {
                ex.Trace();
                return null;
            }
        }

        public Rectangle? GetWindowArea(Window window)
        {
            var winInteropHelper = new WindowInteropHelper(window);
            // Without a handle there is no native window yet to measure.
            if (winInteropHelper.Handle == IntPtr.Zero)
            {
                return null;
            }

            try
            {
                // The UI element is disposed after its absolute position is read; failures are
                // traced and yield null.
                using (var uiElement = _uiService.Create(winInteropHelper.Handle))
                {
                    return uiElement.GetAbsolutePosition();
                }
            }
            catch (Exception ex)
            {
                ex.Trace();
                return null;
            }
        }

        public bool CenterWindowToOwner(Window window)
        {
            try
            {
                var winInteropHelper = new WindowInteropHelper(window);
                // Checked twice: the owner must exist here, and GetOwnerWindowArea can still
                // return null when reading the area fails.
                if (winInteropHelper.Owner == IntPtr.Zero)
                {
                    return false;
                }

                var windowArea = GetOwnerWindowArea(window);
                if (windowArea == null)
                {
                    return false;
                }

                var area = windowArea.Value;

                // Slack on each axis, never negative: a window larger than its owner gets the
                // owner's full size on that axis.
                var dw = Math.Max(0, area.Width - (int)window.Width);
                var dh = Math.Max(0, area.Height - (int)window.Height);

                // Example: an owner at (0,0) sized 1000x800 and a 400x300 window give slack 600
                // and 500. The rectangle shrinks by 300 and 250 per side, to (300,250,400,300). An
                // odd slack of 601 removes 300 per side and leaves width 401.
                area.Inflate(-dw / 2, -dh / 2);

                // Manual startup location keeps WPF's own startup placement from overriding the
                // area set here.
                window.WindowStartupLocation = WindowStartupLocation.Manual;

                Windows.SetWindowArea(winInteropHelper.Handle, area);

                return true;
            }
            catch (Exception ex)
            {
                ex.Trace();
                return false;
            }
        }

        public bool SetWindowPositionWithRedraw(Window window, Point location)
        {
            var winInteropHelper = new WindowInteropHelper(window);
            if (winInteropHelper.Handle == IntPtr.Zero)
            {
                return false;
            }

            Windows.SetWindowPosition(winInteropHelper.Handle, location, true);

            return true;
        }

        public bool SetWindowArea(Window window, Point location, Size? windowSize)
        {
            var winInteropHelper = new WindowInteropHelper(window);
            if (winInteropHelper.Handle == IntPtr.Zero)
            {
                return false;
            }

            Size size;
            // An explicit size wins; otherwise the window's own Width and Height are used.
            if (windowSize != null)
            {
                size = windowSize.Value;
            }
            else
            {
                // Width and Height are NaN for auto-sized windows, so they count as 0 and are then
                // clamped to at least 100; for example NaN by 250 gives a 100x250 area.
                var width = double.IsNaN(window.Width) ? 0 : (int)window.Width;
                var height = double.IsNaN(window.Height) ? 0 : (int)window.Height;

                width = Math.Max(100, width);
                height = Math.Max(100, height);

                size = new Size(width, height);
            }

            // location is the rectangle's top-left, so that corner stays fixed whatever size is
            // chosen.
            var area = new Rectangle(location, size);

            Windows.SetWindowArea(winInteropHelper.Handle, area);

            return true;
        }

        public void SetTop(Window window)
        {
            var winInteropHelper = new WindowInteropHelper(window);
            if (winInteropHelper.Handle == IntPtr.Zero)
            {
                return;
            }

            Windows.SetTop(winInteropHelper.Handle);
        }

        public void SetTopMost(Window window)
        {
            var winInteropHelper = new WindowInteropHelper(window);
            if (winInteropHelper.Handle == IntPtr.Zero)
            {
                return;
            }

            Windows.SetTopMost(winInteropHelper.Handle);
        }

        public void SetBottom(Window window)
        {
            var winInteropHelper = new WindowInteropHelper(window);
            if (winInteropHelper.Handle == IntPtr.Zero)
            {
                return;
            }

            Windows.SetBottom(winInteropHelper.Handle);
        }

        public bool IsInForeground(Window window)
        {
            var winInteropHelper = new WindowInteropHelper(window);
            if (winInteropHelper.Handle == IntPtr.Zero)
            {
                return false;
            }

            // True only when the foreground handle is exactly this window's handle.
            var foregroundWindow = Windows.GetForegroundWindow();
            return foregroundWindow == winInteropHelper.Handle;
        }

        public bool HasHandle(Window window)
        {
            var winInteropHelper = new WindowInteropHelper(window);

            // A WPF window gets its handle once its native window is created, such as on first
            // show; until then the handle-checking methods here do nothing.
            return winInteropHelper.Handle != IntPtr.Zero;
        }

        public void Maximize(Window window)
        {
            var winInteropHelper = new WindowInteropHelper(window);
            if (winInteropHelper.Handle == IntPtr.Zero)
            {
                return;
            }

            Windows.MaximizeWindow(winInteropHelper.Handle);
        }

        public void Minimize(Window window)
        {
            var winInteropHelper = new WindowInteropHelper(window);
            if (winInteropHelper.Handle == IntPtr.Zero)
            {
                return;
            }

            Windows.MinimizeWindow(winInteropHelper.Handle);
        }

        public void Restore(Window window)
        {
            var winInteropHelper = new WindowInteropHelper(window);
            if (winInteropHelper.Handle == IntPtr.Zero)
            {
                return;
            }

            Windows.RestoreWindow(winInteropHelper.Handle);
        }

        public bool IsMaximized(Window window)
        {
            var winInteropHelper = new WindowInteropHelper(window);
            if (winInteropHelper.Handle == IntPtr.Zero)
            {
                return false;
            }

            return Windows.IsMaximized(winInteropHelper.Handle);
        }

        public double GetDpiForWindow(Window window)
        {
            var winInteropHelper = new WindowInteropHelper(window);
            if (winInteropHelper.Handle == IntPtr.Zero)
            {
                // 1.0 is the neutral scale factor used when there is no handle or reading it
                // fails.
                return 1.0;
            }

            try
            {
                using (var uiElement = _uiService.Create(winInteropHelper.Handle))
                {
                    return uiElement.DisplayDpiScaleFactor;
                }
            }
            catch (Exception ex)
            {
                ex.Trace();
                return 1.0;
            }
        }

        public bool BringToForeground(Window window)
        {
            var winInteropHelper = new WindowInteropHelper(window);
            if (winInteropHelper.Handle == IntPtr.Zero)
            {
                return false;
            }

            try
            {
                using (var uiElement = _uiService.Create(winInteropHelper.Handle))
                {
                    // Timeout is zeroed before the call, the element is disposed afterwards, and
                    // any failure is traced and reported as false.
                    uiElement.Timeout = 0;
                    uiElement.BringToForeground();
                    return true;
                }
            }
            catch (Exception ex)
            {
                ex.Trace();
                return false;
            }
        }

        private static void OnUiThread(Action action)
        {
            // Dispatcher.Invoke is synchronous: it waits for the action to finish on the
            // dispatcher thread and runs it directly when already on that thread;
            // Application.Current must exist.
            Application.Current.Dispatcher.Invoke(action);
        }

        private static IntPtr GetProcessHandle()
        {
            // The Process object is disposed once the handle is read; the returned IntPtr is a
            // plain value that outlives it.
            using (var process = Process.GetCurrentProcess())
            {
                return Windows.GetMainWindowHandle(process);
            }
        }
    }
}
