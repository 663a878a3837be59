/*
 * Builds a WPF window that hosts a Chromium browser control showing the local web app.
 * CreateWindow first creates the control aimed at index.html under the root folder, then wraps it
 * in a window sized for the requested state and, when given a live native owner, made modal to it.
 * Once the window exists, it calls two virtual hooks: one lets subclasses register script-visible
 * modules against the browser and window, and the other sets the menu and keyboard handlers.
 * Subclasses supply the root folder through the constructor and change behavior by overriding
 * CreateControl, RegisterModules or CustomizeHandlers.
 */
using System;

namespace UiPath.TorvaVio.Host.Local.Infrastructure
{
    using System.Windows;
    using System.Windows.Interop;

    using CefSharp.Wpf;
    using UiPath.TorvaVio.Host.Local.Infrastructure.Handlers;
    using UiPath.TorvaVio.Utils;
    using UiPath.TorvaVio.WPF;
    using UiPath.TorvaVio.WPF.Windows;

    /// <summary>
    /// Base class contains common stack for Wpf control and CefSharp.Wpf browser/window setup.
    /// </summary>
    internal abstract class CefSharpServiceBase
    {
        /// <summary>
        /// Minimum size in WPF device-independent units, so the web UI cannot be shrunk below a
        /// usable layout.
        /// </summary>
        private const int WindowMinWidth = 512;
        private const int WindowMinHeight = 300;
        protected readonly string WebAppRootFolder;

        protected CefSharpServiceBase(string webAppRootFolder)
        {
            Check.NotEmpty(webAppRootFolder, nameof(webAppRootFolder));

            this.WebAppRootFolder = webAppRootFolder;
        }

        /// <summary>
        /// Create Wpf window and Wpf image processing control.
        /// </summary>
        /// <param name="title">Customizable window title.</param>
        /// <param name="url">Url with URL parameters defined.</param>
        /// <param name="ownerWindowHandle">The raw value (ptr) of the owner window, for which this window is the modali</param>
        /// <param name="windowState"></param>
        /// <returns></returns>
        protected Window CreateWindow(
            string title, 
            string url, 
            WindowState windowState,
            IntPtr? ownerWindowHandle = null)
        {
            // The control is made first because the window takes it as Content; modules and
            // handlers come after, since RegisterModules needs both the browser and the window.
            var control = this.CreateControl(url);
            var window = CreateWindow(control, title, windowState, ownerWindowHandle);

            this.RegisterModules(control.ChromiumWebBrowser, window);

            this.CustomizeHandlers(control.ChromiumWebBrowser);

            return window;
        }

        private static Window CreateWindow(LocalChromiumControl control, string title, WindowState windowState, IntPtr? ownerWindowHandle)
        {
            var window = new Window
            {
                MinWidth = WindowMinWidth,
                MinHeight = WindowMinHeight,
                WindowState = windowState,
                Title = title,
                Topmost = true,
            };

            // The window starts topmost so it opens in front of other windows, and then drops
            // topmost once loaded so it does not stay pinned above them.
            window.Loaded += (sender, args) => { window.Topmost = false; };
            
            // A maximized window takes its size from the screen, so centering and proportional
            // sizing only apply to other states.
            if (windowState != WindowState.Maximized)
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                // Asks for 90 percent of the screen width and height.
                window.TrySetWindowProportionalToScreenSize(0.9, 0.9);
            }

            if (ownerWindowHandle.HasValue)
            {
                SetParent(window, ownerWindowHandle.Value);
            }

            window.Content = control;

            return window;
        }

        private static void SetParent(Window window, IntPtr ownerWindowHandle)
        {
            // If the handle is not a live window, the owner is skipped and the window opens
            // without an owner or a disabled parent.
            if (!WindowInterop.IsWindow(ownerWindowHandle))
            {
                return;
            }

            var windowsHelper = new WindowInteropHelper(window);
            windowsHelper.Owner = ownerWindowHandle;
            // Disabling the native owner blocks input to it while this window is open, which gives
            // modal behavior across the native boundary.
            WindowInterop.EnableWindow(ownerWindowHandle, false);

            // The handler is declared before it is assigned so the lambda can refer to itself and
            // unsubscribe after re-enabling the owner on close.
            EventHandler onClosed = null;

            onClosed = (sender, e) =>
                       {
                           WindowInterop.EnableWindow(ownerWindowHandle, true);
                           ((Window)sender).Closed -= onClosed;
                       };

            window.Closed += onClosed;
        }

        protected virtual LocalChromiumControl CreateControl(string url)
        {
            Check.NotEmpty(url, nameof(url));

            return new LocalChromiumControl($"{WebAppRootFolder}\\index.html", $"local://index.html/{url}");
        }

        /// <summary>
        /// Register javascript-available instances.
        /// </summary>
        /// <param name="browser"></param>
        /// <param name="window"></param>
        /// <returns></returns>
        protected virtual void RegisterModules(ChromiumWebBrowser browser, Window window)
        {
            // Empty default action
        }

        /// <summary>
        /// Default handlers for every window; override this to replace them or to add others.
        /// </summary>
        protected virtual void CustomizeHandlers(ChromiumWebBrowser browser)
        {
            browser.MenuHandler = new MenuHandler();
            browser.KeyboardHandler = new KeyboardHandler();
        }
    }
}
