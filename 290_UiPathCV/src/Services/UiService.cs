using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using UiPath.CV.Win32;

namespace UiPath.CV.Services
{
    /// <summary>
    /// Screen elements over the Win32 window functions.
    /// </summary>
    public class UiService : IUiService
    {
        public IUiElement Create(IntPtr windowHandle) => new WindowElement(windowHandle);

        private sealed class WindowElement : IUiElement
        {
            private const double DefaultDpi = 96.0;

            private readonly IntPtr _handle;

            public WindowElement(IntPtr handle)
            {
                _handle = handle;
            }

            public int Timeout { get; set; } = 1000;

            /// <summary>1.0 where the system can't tell the window's DPI.</summary>
            public double DisplayDpiScaleFactor
            {
                get
                {
                    var dpi = NativeMethods.GetDpiForWindow(_handle);
                    return dpi == 0 ? 1.0 : dpi / DefaultDpi;
                }
            }

            public Rectangle GetAbsolutePosition() => Windows.GetWindowArea(_handle, true);

            /// <summary>
            /// Restores a minimized window, asks for the foreground and waits up to Timeout for it.
            /// </summary>
            public void BringToForeground()
            {
                if (Windows.IsMinimized(_handle))
                {
                    Windows.RestoreWindow(_handle);
                }

                Windows.SetForegroundWindow(_handle);

                var watch = Stopwatch.StartNew();
                while (Windows.GetForegroundWindow() != _handle && watch.ElapsedMilliseconds < Timeout)
                {
                    Thread.Sleep(10);
                }
            }

            public void Dispose()
            {
            }
        }
    }
}
