using System;
using System.Runtime.InteropServices;

namespace UiPath.Core
{
    /// <summary>
    /// Serializable, but uiWindow is a framework object created in the field initializer.
    /// </summary>
    [Serializable]
    /// <summary>
    /// Represents a window (application) identified using a native window handle (HWND).
    /// </summary>
    public class Window: IDisposable
    {
        /// <summary>
        /// Handle of corresponding native window.
        /// </summary>
        public IntPtr Handle
        {
            get
            {
                // The handle is stored as int, so on 64-bit the upper bits of the pointer are cut
                // off.
                return (IntPtr)uiWindow.hWnd;
            }
            set
            {
                uiWindow.hWnd = (int)value;
            }
        }

        /// <summary>
        /// Every Window, including one from the implicit conversion, owns its own framework window,
        /// which Dispose releases.
        /// </summary>
        internal UiWindow uiWindow = UiFactory.Instance.NewUiWindow();

        #region Constructors
        /// <summary>
        /// Creates a new Window object.
        /// </summary>
        public Window()
        {
        }

        /// <summary>
        /// Creates a new Window object.
        /// </summary>
        public Window(IntPtr handle)
        {
            this.Handle = handle;
        }

        /// <summary>
        /// Implicit conversion from UiElement.
        /// </summary>
        public static implicit operator Window(UiElement element)
        {
            // A null element throws NullReferenceException here.
            return element.GetTopLevelWindow();
        }
        #endregion
        #region Window Operations
        /// <summary>
        /// Hides the window.
        /// </summary>
        public void Hide()
        {
            // uiWindow becomes null only after Dispose, so this rejects use after dispose.
            if (uiWindow == null)
            {
                throw new InvalidWindowException();
            }

            try
            {
                uiWindow.Hide();
            }
            catch (COMException ex)
            {
                throw new WindowOperationException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Returns a Window object representing the currently focused window.
        /// </summary>
        public static Window FromActiveWindow()
        {
            try
            {
                var w = new Window();
                // If the call fails, the new Window is not disposed.
                w.uiWindow.FromActiveWindow();
                return w;
            }
            catch (COMException ex)
            {
                throw new WindowOperationException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Closes the window.
        /// </summary>
        public void Close()
        {
            if (uiWindow == null)
            {
                throw new InvalidWindowException();
            }

            try
            {
                uiWindow.Close();
            }
            catch (COMException ex)
            {
                throw new WindowOperationException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Maximizes the window.
        /// </summary>
        public void Maximize()
        {
            if (uiWindow == null)
            {
                throw new InvalidWindowException();
            }

            try
            {
                uiWindow.Maximize();
            }
            catch (COMException ex)
            {
                throw new WindowOperationException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Minimizes the window.
        /// </summary>
        public void Minimize()
        {
            if (uiWindow == null)
            {
                throw new InvalidWindowException();
            }

            try
            {
                uiWindow.Minimize();
            }
            catch (COMException ex)
            {
                throw new WindowOperationException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Moves and resizes the window.
        /// </summary>
        public void Move(int x, int y, int width, int height)
        {
            if (uiWindow == null)
            {
                throw new InvalidWindowException();
            }
            try
            {
                uiWindow.Move(x, y, width, height);
            }
            catch (COMException ex)
            {
                throw new WindowOperationException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Restores the window.
        /// </summary>
        public void Restore()
        {
            if (uiWindow == null)
            {
                throw new InvalidWindowException();
            }

            try
            {
                uiWindow.Restore();
            }
            catch (COMException ex)
            {
                throw new WindowOperationException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Shows the window.
        /// </summary>
        public void Show()
        {
            if (uiWindow == null)
            {
                throw new InvalidWindowException();
            }

            try
            {
                uiWindow.Show();
            }
            catch (COMException ex)
            {
                throw new WindowOperationException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Brings the window to foreground.
        /// </summary>
        public void BringToForeground()
        {
            if (uiWindow == null)
            {
                throw new InvalidWindowException();
            }

            try
            {
                uiWindow.BringToForeground();
            }
            catch (COMException ex)
            {
                throw new WindowOperationException(ex.Message, ex);
            }
        }
        #endregion

        /// <summary>
        /// Signals whether the handle of the Window object is valid.
        /// </summary>
        /// <returns>True if handle is valid.</returns>
        public bool IsValid()
        {
            // Only reports whether the Window has not been disposed; the native window may already
            // be gone.
            return uiWindow != null;
        }

        /// <summary>
        /// Releases the resources of the Window object.
        /// </summary>
        public void Dispose()
        {
            if (uiWindow != null)
            {
                // Safe to call more than once; later calls do nothing.
                UiFactory.Instance.Release(uiWindow);
                uiWindow = null;
            }
        }
    }
}
