using System;
using System.ComponentModel;
using System.Windows;

namespace UiPath.TorvaVio.Host.Local.Infrastructure
{
    using System.Diagnostics;

    using CefSharp;

    using UiPath.TorvaVio.Utils;

    /// <summary>
    /// Implements methods for interacting with a Wpf window, 
    /// that no longer can be called through js-markup and C#.
    /// </summary>
    internal class WindowService
    {
        private const string ConfirmCloseScript = "window.browserCommands.close()";
        private readonly Window _window;

        /// <summary>
        /// Initialize a window service.
        /// </summary>
        /// <param name="window">The window instance to which we want to grant access</param>
        public WindowService(Window window)
        {
            Check.NotNull(window, nameof(window));
            this._window = window;
            // Every close attempt is intercepted until CloseWindow removes this handler.
            this._window.Closing += OnClosing;
        }

        /// <summary>
        /// Perform a threadsafe callback to close and remove the current window async
        /// </summary>
        /// <param name="success">Indicates whether the dialogue was success (true) or fail (false)</param>
        public void CloseWindow(bool success)
        {
            Check.NotNull(this._window.Dispatcher, nameof(this._window.Dispatcher));

            // Invoke runs on the window's UI thread, so this may be called from a non-UI thread
            // such as a JavaScript callback.
            this._window.Dispatcher.Invoke(() =>
            {
                // The handler is removed first; setting DialogResult closes the window, and
                // otherwise the page would be asked to confirm again.
                this._window.Closing -= OnClosing;
                this._window.DialogResult = success;
            });
        }
        
        private static void OnClosing(object sender, CancelEventArgs args)
        {
            try
            {
                var contentControl = (LocalChromiumControl) ((Window)sender).Content;
                var visualBrowser = contentControl.ChromiumWebBrowser;
                if (visualBrowser.CanExecuteJavascriptInMainFrame)
                {
                    // The close is always cancelled here; the page script decides, and a real
                    // close only happens through CloseWindow.
                    args.Cancel = true;
                    visualBrowser.ExecuteScriptAsync(ConfirmCloseScript);                     
                }
                else
                {
                    // If script cannot run, the close is not cancelled and the window simply
                    // closes.
                    Trace.TraceError("Could not call close Validation Station confirmation script.");
                }
            }
            catch (Exception e)
            {
                Trace.TraceError($"Exception handling window closing: {e}");
                // Rethrown after logging, so a content that is not a LocalChromiumControl still
                // fails the close.
                throw;
            }
        }
    }
}
