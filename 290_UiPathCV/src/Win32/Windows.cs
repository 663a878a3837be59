/*
 * Static helpers over native window, cursor and keyboard calls, plus the RECT and POINT layouts
 * those calls fill in. Most methods forward directly to NativeMethods. GetWindowArea prefers the
 * frame bounds reported by DWM when borders are excluded. Main window lookups are cached per
 * process id in a concurrent dictionary.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;

namespace UiPath.CV.Win32
{
    /// <summary>
    /// The fields follow the native left, top, right, bottom layout, so their order must not
    /// change. ToRectangle turns edges into a size: Left 10 and Right 110 give Width 100.
    /// </summary>
    [Serializable]
    internal struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public Rectangle ToRectangle()
        {
            return Rectangle.FromLTRB( Left, Top, Right, Bottom );
        }
    }

    /// <summary>
    /// The field order X then Y matches the native point layout filled by GetCursorPos.
    /// </summary>
    [Serializable]
    internal struct POINT
    {
        public int X;
        public int Y;

        public Point ToPoint()
        {
            return new Point( X, Y );
        }
    }

    public static class Windows
    {
        /// <summary>
        /// These are the special insert-after handles SetWindowPos accepts for z-order placement.
        /// </summary>
        private static readonly IntPtr HWND_TOPMOST = new IntPtr( -1 );
        private static readonly IntPtr HWND_NOTOPMOST = new IntPtr( -2 );
        private static readonly IntPtr HWND_TOP = new IntPtr( 0 );
        private static readonly IntPtr HWND_BOTTOM = new IntPtr( 1 );

        /// <summary>
        /// One byte per virtual-key code, shared across calls and guarded by the lock in
        /// IsAnyKeyPressed.
        /// </summary>
        private static readonly byte[] s_keyboardState = new byte[256];

        /// <summary>
        /// Lazy makes sure only one MainWindowFinder is built per process id even when GetOrAdd
        /// races. Entries are never removed here.
        /// </summary>
        private static readonly ConcurrentDictionary<int, Lazy<MainWindowFinder>> s_cacheProcessMainWindow =
            new ConcurrentDictionary<int, Lazy<MainWindowFinder>>();

        public static Rectangle GetWindowArea( IntPtr hWnd, bool excludeBorders )
        {
            // A nonzero HRESULT from the DWM query means failure. GetWindowRect then fills bounds,
            // as it always does when borders are included.
            if( !excludeBorders ||
                 NativeMethods.DwmGetWindowAttribute( hWnd, 9, out RECT bounds, Marshal.SizeOf( typeof( RECT ) ) ) != 0 )
            {
                NativeMethods.GetWindowRect( hWnd, out bounds );
            }

            return bounds.ToRectangle();
        }

        public static Rectangle GetWindowArea( IntPtr hWnd )
        {
            NativeMethods.GetWindowRect( hWnd, out RECT bounds );
            return bounds.ToRectangle();
        }

        public static void SetWindowArea( IntPtr hWnd, Rectangle area )
        {
            NativeMethods.MoveWindow( hWnd, area.X, area.Y, area.Width, area.Height, true );
        }

        public static void SetWindowPosition( IntPtr hWnd, Point location, bool forceRedraw = false )
        {
            // A move only: the size and z-order stay as they are, and the window is not activated.
            // Redrawing is suppressed unless forceRedraw is set.
            var flags = SetWindowPosFlags.DoNotActivate |
                        SetWindowPosFlags.IgnoreResize |
                        SetWindowPosFlags.IgnoreZOrder;

            if( !forceRedraw )
            {
                flags |= SetWindowPosFlags.DoNotRedraw;
            }

            NativeMethods.SetWindowPos( hWnd, IntPtr.Zero, location.X, location.Y, 0, 0, flags );
        }

        public static void MaximizeWindow( IntPtr hWnd )
        {
            NativeMethods.ShowWindow( hWnd, 3 );
        }

        public static void MinimizeWindow( IntPtr hWnd )
        {
            NativeMethods.ShowWindow( hWnd, 6 );
        }

        public static bool IsMinimized( IntPtr hWnd )
        {
            return NativeMethods.IsIconic( hWnd );
        }

        public static bool IsMaximized( IntPtr hWnd )
        {
            return NativeMethods.IsZoomed( hWnd );
        }

        public static void RestoreWindow( IntPtr hWnd )
        {
            NativeMethods.ShowWindow( hWnd, 9 );
        }

        public static void SetForegroundWindow( IntPtr hWnd )
        {
            NativeMethods.SetForegroundWindow( hWnd );
        }

        public static IntPtr GetForegroundWindow()
        {
            return NativeMethods.GetForegroundWindow();
        }

        public static void SetTop( IntPtr hWnd )
        {
            UpdateZOrder( hWnd, HWND_TOP );
        }

        public static void SetTopMost( IntPtr hWnd )
        {
            UpdateZOrder( hWnd, HWND_TOPMOST );
        }

        public static void SetBottom( IntPtr hWnd )
        {
            UpdateZOrder( hWnd, HWND_BOTTOM );
        }

        private static void UpdateZOrder( IntPtr hWnd, IntPtr type )
        {
            // A z-order change only: the zero position and size are ignored because of IgnoreMove
            // and IgnoreResize.
            var flags = SetWindowPosFlags.DoNotActivate | SetWindowPosFlags.IgnoreMove | SetWindowPosFlags.IgnoreResize;
            NativeMethods.SetWindowPos( hWnd, type, 0, 0, 0, 0, flags );
        }

        /// <summary>
        ///     The position of the cursor, in screen coordinates.
        /// </summary>
        public static Point GetCursorPos()
        {
            // On failure this returns (0, 0), which cannot be told apart from a cursor really at
            // the origin.
            if( !NativeMethods.GetCursorPos( out var point ) )
                return Point.Empty;

            return point.ToPoint();
        }

        /// <summary>
        ///     Moves the cursor to the specified screen coordinates.
        /// </summary>
        /// <param name="point">New position of the cursor, in screen coordinates.</param>
        public static void SetCursorPos( Point point )
        {
            NativeMethods.SetCursorPos( point.X, point.Y );
        }

        /// <summary>
        ///     Retrieves the status of all virtual keys
        /// </summary>
        /// <returns>True if any key is pressed</returns>
        public static bool IsAnyKeyPressed()
        {
            lock( s_keyboardState )
            {
                if( !NativeMethods.GetKeyboardState( s_keyboardState ) )
                {
                    return false;
                }

                // Skipping codes 0 to 7 leaves out the mouse-button codes among them, so only
                // keyboard keys count.
                var keyStates = s_keyboardState.Skip( 8 );

                // keycode states are:
                // unpressed/toggled off: 0b00000000
                // unpressed/toggled on: 0b00000001
                // pressed/toggled off: 0b10000000
                // pressed/toggled on: 0b10000001
                // bitwise-compare with 128 to discard unpressed values
                return keyStates.Any( state => ( state & 128 ) != 0 );
            }
        }

        public static IntPtr GetMainWindowHandle( Process process )
        {
            // The finder is built on the first call for a process id and reused afterwards;
            // GetMainWindow runs on every call.
            return s_cacheProcessMainWindow
                .GetOrAdd( process.Id, id => new Lazy<MainWindowFinder>( () => new MainWindowFinder( id ) ) )
                .Value
                .GetMainWindow();
        }
    }
}
