/*
 * Creates a hidden native window and exposes its handle through WindowHandle. The constructor
 * registers a window class under the given name, accepting a name that is already registered, then
 * creates a 1x1 window of that class whose messages all go to default handling. The class is
 * disposable and also has a finalizer, and both paths funnel into Dispose(bool).
 */
using System;
using System.Runtime.InteropServices;

using UiPath.Excel.Properties;

namespace UiPath.Excel.Helpers.ExcelAttach
{
    internal sealed partial class CustomWindow : IDisposable
    {
        private const int ERROR_CLASS_ALREADY_EXISTS = 1410;
        private bool _isDisposed;
        private WNDCLASS _windowClass;
        private readonly string _className;
        /// <summary>
        /// Keeping the delegate in a field keeps it reachable for the object's lifetime. The native
        /// class holds only a raw function pointer to it, and that pointer would dangle if the
        /// delegate were collected.
        /// </summary>
        private readonly WndProc _windowProcDelegate;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern ushort RegisterClassW([In] ref WNDCLASS lpWndClass);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool UnregisterClass(string lpClassName, IntPtr hInstance);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr CreateWindowExW(
            uint dwExStyle,
            [MarshalAs(UnmanagedType.LPWStr)] string lpClassName,
            [MarshalAs(UnmanagedType.LPWStr)] string lpWindowName,
            uint dwStyle,
            int x,
            int y,
            int nWidth,
            int nHeight,
            IntPtr hWndParent,
            IntPtr hMenu,
            IntPtr hInstance,
            IntPtr lpParam);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr DefWindowProcW(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool DestroyWindow(IntPtr hWnd);

        public IntPtr WindowHandle { get; set; }

        public CustomWindow(string className)
        {
            // Null or empty names are rejected before any native call, so no class gets registered
            // for them.
            if (className.IsNullOrEmpty())
            {
                throw new ArgumentException("Class name cannot be null or empty.");
            }

            _className = className;
            _windowProcDelegate = CustomWndProc;
            _windowClass = new WNDCLASS
            {
                lpszClassName = className,
                lpfnWndProc = Marshal.GetFunctionPointerForDelegate(_windowProcDelegate)
            };

            ushort atom = RegisterClassW(ref _windowClass);

            // The error is read straight after RegisterClassW because a later P/Invoke call with
            // SetLastError could overwrite it. It only matters when the atom is 0.
            int errorCode = Marshal.GetLastWin32Error();
            // A name that is already registered, for example by an earlier CustomWindow with the
            // same name, is not an error. The window below is then created from that existing
            // class.
            if (atom == 0 && errorCode != ERROR_CLASS_ALREADY_EXISTS)
            {
                throw new CustomWindowException(UiPath_Excel.CustomWindow_CouldNotRegisterClass);
            }

            try
            {
                WindowHandle = CreateWindowExW(0, className, "", 0x80000000, 0, 0, 1, 1, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            }
            catch (Exception)
            {
                // If window creation throws, the class is unregistered before rethrowing, so the
                // name is not left registered.
                UnregisterClass(_className, IntPtr.Zero);
                throw;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~CustomWindow()
        {
            Dispose(false);
        }

        private static IntPtr CustomWndProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam)
        {
            // Every message is passed to DefWindowProcW, so the window shows only default
            // behaviour.
            return DefWindowProcW(hWnd, msg, wParam, lParam);
        }

        private delegate IntPtr WndProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);
    }
}
