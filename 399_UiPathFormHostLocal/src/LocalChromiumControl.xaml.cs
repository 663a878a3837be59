/*
 * Hosts a WebView2 browser inside a custom-chrome WPF window that shows either the designer page
 * or the form display page. The constructor picks the URL, title bar colour and options, and
 * subscribes to two window events. SourceInitialized captures the native handle that the
 * edge-resize code later sends to Windows. ContentRendered creates the WebView2 environment,
 * exposes the host objects to script, installs a request handler that rewrites relative resource
 * paths, and only then navigates. The remaining handlers drive dragging, resizing, minimizing,
 * maximizing and closing from the XAML chrome.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using H.Pipes;
using System.Windows.Interop;
using UiPath.ContactCenter.Shared.Utilities;
using UiPath.Form.ActivityLibrary.Contracts;
using UiPath.Form.Host.Local.JsBindingModule;
using UiPath.Form.Host.Local.Utilities;
using Microsoft.Web.WebView2.Wpf;
using FormOptions = UiPath.Form.ActivityLibrary.Contracts.FormOptions;

namespace UiPath.Form.Host.Local
{
    public partial class LocalChromiumControl : Window
    {
        /// <summary>
        /// Base location of the web app, used to build the start URL and the request-rewrite
        /// prefix.
        /// </summary>
        private readonly string _htmlFilePath;
        private FormWindow _formWindow;
        private bool _isDesignerWindow;
        private string _workflowDirectory;
        private bool _openDevTools;
        private HwndSource _hwndSource;
        private const int WM_SYSCOMMAND = 0x0112;
        private const int HTCAPTION = 0x0002;
        private const int WM_NCLBUTTONDOWN = 0xA1;
        private enum ResizeDirection
        {
            Left = 0xF001,
            Right = 0xF002,
            Top = 0xF003,
            TopLeft = 0xF004,
            TopRight = 0xF005,
            Bottom = 0xF006,
            BottomLeft = 0xF007,
            BottomRight = 0xF008
        }
        /// <summary>
        /// Not read or started anywhere in this class.
        /// </summary>
        private readonly DispatcherTimer _mouseClickTimer = new();
        private UiPath.Form.Host.Local.JsBindingModule.FormModule _formModule;
        private string _url;
        private string _appPath;

        /// <summary>
        /// Bound through DataContext = this and has no change notification, so it must be set
        /// before InitializeComponent builds the bindings, as the constructor does.
        /// </summary>
        public string _titleBackgroundColor { get; set; }
        public LocalChromiumControl(string title, string htmlFilePath, FormOptions.FormWindowOptions formWindowOptions,
            bool isDesignerWindow, FormWindow formWindow, UiPath.Form.Host.Local.JsBindingModule.FormModule formModule)
        {
            _htmlFilePath = htmlFilePath;
            Title = title;
            // The designer window loads index.html and every other window loads FormDisplay.html,
            // both under the same base path.
            _url = isDesignerWindow ? htmlFilePath + "/index.html" : htmlFilePath + "/FormDisplay.html";
            // Requests whose URI starts with this file-path form of the base are left untouched by
            // CoreWebView2_WebResourceRequested.
            _appPath = PathUtilities.LocalToFilePath(_htmlFilePath);
            ConLog.Write("URL = " + _url);
            _titleBackgroundColor = GetTitleBarBackgroundColor();
            _formModule = formModule;
            _formWindow = formWindow;
            _isDesignerWindow = isDesignerWindow;
            // Taken once at construction, so a later change of the process current directory does
            // not affect how relative resource requests are resolved.
            _workflowDirectory = Directory.GetCurrentDirectory();
            // DevTools stay closed when no options are supplied.
            _openDevTools = formWindowOptions?.DevTools ?? false;

            ConLog.Write("LocalChromiumControl - InitializeComponent Begin");
            // Both handlers are attached before InitializeComponent so neither event can be
            // missed.
            SourceInitialized += Window_SourceInitialized;
            ContentRendered += WindowReady;
            InitializeComponent();
            DataContext = this;
            // The buttons are hidden only when the option is explicitly true, so null options
            // leave both visible.
            MaximizeButton.Visibility = formWindowOptions?.DisableMaximizeButton == true ? Visibility.Hidden : Visibility.Visible;
            MinimizeButton.Visibility = formWindowOptions?.DisableMinimizeButton == true ? Visibility.Hidden : Visibility.Visible;
            ConLog.Write("LocalChromiumControl - InitializeComponent End");
        }

        /// <summary>
        /// Runs on ContentRendered, after the XAML has built the webView control.
        /// </summary>
        private async void WindowReady(object sender, EventArgs e)
        {
            var assemblyDir = Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName;
            var architectureName = Environment.Is64BitProcess ? "x64" : "x86";
            var packageDirName = $"UiPath.WebView2.Runtime.{architectureName}";
            var version = "0.1.0";
            // Passed to CreateAsync as the browser executable folder, so the runtime is loaded
            // from a fixed package folder four levels above this assembly and chosen by process
            // bitness.
            var userDataFilderPath = System.IO.Path.Combine(assemblyDir, $@"..\..\..\..\{packageDirName}\{version}");
            var envOptions = new CoreWebView2EnvironmentOptions();
            var environment = await CoreWebView2Environment.CreateAsync(userDataFilderPath, options: envOptions);
            // CoreWebView2 is usable only after this await, so every later line depends on it.
            await webView.EnsureCoreWebView2Async(environment);
            webView.CoreWebView2.Profile.PreferredColorScheme = CoreWebView2PreferredColorScheme.Light;
            // Host objects and the request filter are registered before Navigate so the first page
            // and its resources already see them.
            RegisterWebView2Modules();
            if (_openDevTools)
            {
                webView.CoreWebView2.OpenDevToolsWindow();
            }
            else
            {
                // Default context menus stay available only when DevTools are opened.
                webView.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
            }
            webView.CoreWebView2.Navigate(_url);
        }

        private string GetTitleBarBackgroundColor()
        {
            var initialRenderValues = FormServer.Instance.GetInitialRenderData();
            var formDesignOptionsStr = initialRenderValues.GetValue("designOptions");
            var formDesignOptions = formDesignOptionsStr?.ToObject<FormOptions.FormDesignOptions>();
            return GetThemeBasedBackgroundColor(formDesignOptions?.StudioTheme);
        }

        /// <summary>
        /// Lowercases the theme before the lookup, so "Dark" resolves to "#2D2D30". A null, empty
        /// or unknown theme such as "blue" falls back to the default colour.
        /// </summary>
        private string GetThemeBasedBackgroundColor(string studioTheme)
        {
            if (!string.IsNullOrEmpty(studioTheme))
            {
                if (Constants.TitlebarBackgroundColors.TryGetValue(studioTheme?.ToLower(), out var titlebarBackgroundColor))
                {
                    return titlebarBackgroundColor;
                }
            }
            return Constants.TitlebarBackgroundColors[Constants.DefaultTitlebarKey];
        }

        /// <summary>
        /// The sender is one of the XAML border shapes, identified by name. A shape with any other
        /// name leaves the cursor unchanged.
        /// </summary>
        protected void DisplayResizeCursor(object sender, MouseEventArgs e)
        {
            string border = (sender as Shape).Name;
            switch (border)
            {
                case "ResizeN":
                case "ResizeS":
                    Cursor = Cursors.SizeNS;
                    break;

                case "ResizeE":
                case "ResizeW":
                    Cursor = Cursors.SizeWE;
                    break;

                case "ResizeNW":
                case "ResizeSE":
                    Cursor = Cursors.SizeNWSE;
                    break;

                case "ResizeNE":
                case "ResizeSW":
                    Cursor = Cursors.SizeNESW;
                    break;
            }
        }

        protected void ResetCursor(object sender, MouseEventArgs e)
        {
            // Keeps the resize cursor while the left button is held during a drag, and restores
            // the arrow only after release.
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                Cursor = Cursors.Arrow;
            }
        }

        protected void Resize(object sender, MouseButtonEventArgs e)
        {
            string border = (sender as Shape).Name;
            switch (border)
            {
                case "ResizeN":
                    Cursor = Cursors.SizeNS;
                    ResizeWindow(ResizeDirection.Top);
                    break;

                case "ResizeE":
                    Cursor = Cursors.SizeWE;
                    ResizeWindow(ResizeDirection.Right);
                    break;

                case "ResizeS":
                    Cursor = Cursors.SizeNS;
                    ResizeWindow(ResizeDirection.Bottom);
                    break;

                case "ResizeW":
                    Cursor = Cursors.SizeWE;
                    ResizeWindow(ResizeDirection.Left);
                    break;

                case "ResizeNW":
                    Cursor = Cursors.SizeNWSE;
                    ResizeWindow(ResizeDirection.TopLeft);
                    break;

                case "ResizeNE":
                    Cursor = Cursors.SizeNESW;
                    ResizeWindow(ResizeDirection.TopRight);
                    break;

                case "ResizeSE":
                    Cursor = Cursors.SizeNWSE;
                    ResizeWindow(ResizeDirection.BottomRight);
                    break;

                case "ResizeSW":
                    Cursor = Cursors.SizeNESW;
                    ResizeWindow(ResizeDirection.BottomLeft);
                    break;
            }
        }

        private void ResizeWindow(ResizeDirection direction)
        {
            // Sends the direction value as the WM_SYSCOMMAND parameter to the native window, which
            // lets Windows size it from that edge. It relies on _hwndSource having been set in
            // Window_SourceInitialized.
            SendMessage(_hwndSource.Handle, WM_SYSCOMMAND, (IntPtr)(int)direction, IntPtr.Zero);
        }

        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            _hwndSource = PresentationSource.FromVisual((Visual)sender) as HwndSource;
        }

        protected void DragWindowOrMaximize(object sender, MouseButtonEventArgs e)
        {
            // A double-click on the title area toggles maximize and restore through the same path
            // as the button, and a single press starts a window drag.
            if (e.ClickCount == 2)
            {
                // Double-click event.
                MaximizeButton_OnClick(sender, e);
            }
            else
            {
                DragMove();
            }
        }

        #region Private Methods
        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void MinimizeButton_OnClick(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void MaximizeButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Item1 is the height and Item2 the width.
            var workingWindowSize = WindowUtils.GetWorkingWindowSize();
            // Capping MaxHeight and MaxWidth to the working area limits how large the maximized
            // window can grow. The cap is recalculated on every click.
            var height = MaxHeight = workingWindowSize.Item1;
            var width = MaxWidth = workingWindowSize.Item2;
            if (WindowState != WindowState.Maximized)
            {
                // The icon is switched to "restore" when maximizing and back to "maximize" when
                // restoring.
                MaximizeImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Resources/window_restore.png", UriKind.RelativeOrAbsolute));
                WindowState = WindowState.Maximized;
            }
            else
            {
                MaximizeImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Resources/window_max.png", UriKind.RelativeOrAbsolute));
                WindowState = WindowState.Normal;
            }
        }

        private void NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            ConLog.Write("FormWindow.NavigationStarting");
        }

        private void NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            ConLog.Write("FormWindow.NavigationCompleted");
        }

        private bool IsCallingActivityCallout()
        {
            var initialRenderValues = FormServer.Instance.GetInitialRenderData();
            var formDesignOptionsStr = initialRenderValues.GetValue("designOptions");
            var formDesignOptions = formDesignOptionsStr?.ToObject<FormOptions.FormDesignOptions>();
            // The comparison ignores case, so "Callout" matches. Missing design options or a null
            // CallingActivity yields false.
            return formDesignOptions?.CallingActivity?.ToLower().Equals("callout") == true;
        }

        void RegisterWebView2Modules()
        {
            bool isCallingActivityCallout = IsCallingActivityCallout();

            var windowModule = new WindowModule(_formWindow._window, _isDesignerWindow, isCallingActivityCallout,
                _formModule.Browser);

            // Scripts in the page reach these objects by the names "windowModule" and
            // "formModule".
            webView.CoreWebView2.AddHostObjectToScript("windowModule", windowModule);
            webView.CoreWebView2.AddHostObjectToScript("formModule", _formModule);

            // The "*" filter across all contexts routes every request through
            // CoreWebView2_WebResourceRequested.
            webView.CoreWebView2.AddWebResourceRequestedFilter("*", CoreWebView2WebResourceContext.All);
            webView.CoreWebView2.WebResourceRequested += CoreWebView2_WebResourceRequested;
        }

        private void CoreWebView2_WebResourceRequested(object sender, CoreWebView2WebResourceRequestedEventArgs e)
        {
            // W/A, becase webview2 escapes the app path in upper case. The wep app is not loaded if only a part the appPath is upper case due to the case sensitivity of its local file system
            if (e.Request.Uri.StartsWith(_appPath) || e.Request.Uri.StartsWith("http"))
            {
                // The "http" prefix also covers https, so web requests are never rewritten.
                return;
            }
            
            // Every other URI is resolved against the directory captured in the constructor.
            e.Request.Uri = PathUtilities.GetAbsoluteFilePath(e.Request.Uri, _workflowDirectory);
        }
        #endregion
        #region DLL Imports
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern bool ReleaseCapture();
        #endregion
    }
}
