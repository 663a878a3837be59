/*
 * Popup window that closes on the first mouse click, on Escape, or when it loses activation. It
 * captures the mouse once its native window is created, so a click anywhere is routed to it.
 * Shutdown releases that capture before closing and logs any exception instead of throwing it from
 * an event handler.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UiPath.Studio.App.Desktop.Windows;

namespace UiPath.Studio.ObjectBrowser.Views
{
    /// <summary>
    /// Interaction logic for ImagePopup.xaml
    /// </summary>
    public partial class ImagePopup : BaseWindow
    {
        public ImagePopup()
        {
            InitializeComponent();
        }

        private void ImagePopupWnd_SourceInitialized(object sender, EventArgs e)
        {
            // While the mouse is captured, a click outside the window still raises MouseDown here,
            // so any click dismisses the popup.
            CaptureMouse();
        }

        private void ImagePopupWnd_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Capture and Track a single Mouse click
            Shutdown();
        }

        private void ImagePopupWnd_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Shutdown();
            }
        }

        private void ImagePopupWnd_Deactivated(object sender, EventArgs e)
        {
            Shutdown();
        }

        private void Shutdown()
        {
            try
            {
                // Capture is released before Close so the mouse does not stay bound to a closed
                // window.
                if (IsMouseCaptured)
                {
                    ReleaseMouseCapture();
                }
                
                Close();
            }
            catch (Exception ex)
            {
                // The error is only traced and then swallowed, so a failure while closing does not
                // escape the event handler.
                Trace.TraceError(ex.ToString());
            }
        }
    }
}
