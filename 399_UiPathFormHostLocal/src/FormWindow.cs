/*
 * Builds and shows the WPF window that hosts a Chromium web view, either for the form designer or
 * for a runtime form. Both constructors go through the private CreateWindow, which creates a
 * FormModule, wraps it in a LocalChromiumControl, sizes and places the window, and shows it
 * modally. As a result, construction returns only after the window closes, and results are then
 * read from the FormModule through GetResult or GetFormWithData. A runtime form can close itself
 * when a timeout elapses. An init-only form stays invisible until FormServer signals that it
 * should be shown.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Microsoft.Web.WebView2.Core;
using UiPath.Form.ActivityLibrary.Contracts;
using UiPath.Form.ActivityLibrary.Contracts.FormOptions;
using UiPath.Form.Host.Local.JsBindingModule;
using UiPath.Form.Host.Local.Utilities;
using Convert = System.Convert;
using WpfApplication = System.Windows.Application;
using System.Threading.Tasks;
using Application = System.Windows.Application;

namespace UiPath.Form.Host.Local
{
    public class FormWindow 
    {
        /// <summary>
        /// Zero means no owner window; the runtime constructor never sets this field.
        /// </summary>
        public readonly nint _ownerWindowHandle;
        private readonly string _webAppRootFolder;
        protected FormModule _formModule;
        private readonly FormRenderOptions _formRenderOptions;
        /// <summary>
        /// Created only when the render options ask for a positive timeout; otherwise it stays
        /// null.
        /// </summary>
        private readonly Timer _timer;
        internal System.Windows.Window _window;

        public FormWindow(string webAppRootFolder, nint ownerWindowHandle)
        {
            _webAppRootFolder = webAppRootFolder;
            _ownerWindowHandle = ownerWindowHandle;
            // Reads FormServer's initial render data and blocks until that data has arrived.
            var isDesignerWindowForCallout = IsCallingActivityCallout();
            var designerWindowTitle = isDesignerWindowForCallout
                ? Properties.Resources.DesignTimeCalloutTitle
                : Properties.Resources.DesignTimeFormTitle;
            // Passes null render options, so CreateWindow takes the designer sizing branch and no
            // timer exists to start.
            CreateWindow(designerWindowTitle, true, null);
        }

        public FormWindow(string webAppRootFolder, FormRenderOptions formRenderOptions)
        {
            ConLog.Write("FormWindow - Ctr");
            var formTitle = string.IsNullOrEmpty(formRenderOptions.FormName) ? 
                Properties.Resources.RunTimeFormTitle : formRenderOptions.FormName;

            _webAppRootFolder = webAppRootFolder;
            _formRenderOptions = formRenderOptions;

            // The null-conditional comparison is false for null options and for a null or
            // non-positive timeout.
            if (formRenderOptions?.FormTimeoutInSeconds > 0)
            {
                _timer = new Timer();
                FormTimeoutUtils.IsFormTimeElapsed = false;
                // Seconds become milliseconds in 64-bit arithmetic, capped at int.MaxValue. For
                // example, 30 gives 30000, while 3,000,000 gives 2,147,483,647 instead of
                // overflowing.
                _timer.Interval = (int)Math.Min(formRenderOptions.FormTimeoutInSeconds * 1000L, int.MaxValue);
                _timer.Tick += FormTimer;
            }

            // CreateWindow assigns _window itself and also returns it.
            _window = CreateWindow(formTitle, false, formRenderOptions);
        }

        public  async Task<string> GetResult()
        {            
            // Called after the modal window has closed, because the constructor blocks in
            // ShowDialog.
            var result = await _formModule?.GetResult();            
            return result;
        }

        public string GetFormWithData()
        {            
            var result = _formModule?.GetFormWithData();            
            return result;
        }

        protected virtual LocalChromiumControl CreateChromiumControl(bool isDesignerWindow,
            FormWindowOptions formWindowOptions, FormModule formModule, string title)
        {
            ConLog.Write("FormWindow - CreateChromiumControl");
            // The designer view and the runtime view load from different subfolders of the web
            // content root, either root\Designer or root\Formio.
            var uiFolderName = isDesignerWindow ? "Designer" : "Formio";
            var chromeControl = new LocalChromiumControl(title,
                $"{_webAppRootFolder}\\{uiFolderName}", formWindowOptions, isDesignerWindow, this, formModule);
            // The module and the window share this web view instance.
            formModule.Browser = chromeControl.webView;
            ConLog.Write("FormWindow - CreateChromiumControl - End");
            return chromeControl;
        }

        /// <summary>
        /// Builds a plain window whose title falls back to the default title when the given one is
        /// blank or whitespace.
        /// </summary>
        protected virtual System.Windows.Window CreateWindow(string title)
        {
            var form = new System.Windows.Window
            {
                Title = string.IsNullOrWhiteSpace(title) ? Properties.Resources.DefaultFormTitle : title,
            };

            return form;
        }

        /// <summary>
        /// Shows the window modally and returns the ShowDialog result; the init-only path hides the
        /// window first.
        /// </summary>
        protected virtual bool? ShowWindow(System.Windows.Window window, bool? isInitFormAndHide, bool startAsMinimized)
        {
            ConLog.Write("FormWindow - ShowDialog - Start");
            ConLog.Write($"FormWindow - isInitFormAndHide = {isInitFormAndHide}");
            // In init-only mode the window is shown but kept minimized, transparent, not activated
            // and off the taskbar.
            if (isInitFormAndHide == true)
            {
                window.WindowState = WindowState.Minimized;
                // I need this for some reason otherwise the window is not fully ready when it's shown and you have the blank screen bug
                window.ShowActivated = false;
                window.ShowInTaskbar = false;
                window.Opacity = 0;

                // A background task waits for FormServer's show signal and then restores
                // visibility through the dispatcher, because a WPF window may only be changed from
                // its own UI thread.
                Task.Run(() => {
                    ConLog.Write("FormWindow - Starting to wait for the show message");
                    FormServer.Instance.WaitForFormShow();
                    Application.Current.Dispatcher.Invoke(() => {
                        ConLog.Write("FormWindow - Starting to show window");
                        window.WindowState = startAsMinimized ? WindowState.Minimized : WindowState.Normal;
                        window.ShowActivated = true;
                        window.ShowInTaskbar = true;
                        window.Opacity = 1;
                        window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    });
                });
                // ShowDialog runs the modal loop on this thread while the task above waits.
                return window.ShowDialog();
            }

            // A window that is not init-only applies start-minimized directly and keeps its
            // taskbar entry.
            if (startAsMinimized)
            {
                window.WindowState = WindowState.Minimized;
                window.ShowInTaskbar = true;
                window.Opacity = 1;
            }
            ConLog.Write("FormWindow - Starting to show window");
            return window?.ShowDialog();
        }

        /// <summary>
        /// Sets the shared timeout flag before closing, so the flag is already true when the modal
        /// dialog returns.
        /// </summary>
        private void FormTimer(object sender, EventArgs e)
        {
            FormTimeoutUtils.IsFormTimeElapsed = true;
            _window.Close();
        }

        private System.Windows.Window CreateWindow(string title, bool isDesignerWindow, FormRenderOptions formRenderOptions)
        {
            ConLog.Write("FormWindow - CreateWindow");

            var formWindowOptions = formRenderOptions?.FormWindowOptions;
            // Read-only mode comes from the field, not the parameter; the designer constructor
            // leaves the field null, so the module receives null.
            _formModule = new FormModule(_formRenderOptions?.IsReadOnly);
            _window = CreateChromiumControl(isDesignerWindow, formWindowOptions, _formModule, title);
            _window.Icon = GetWindowIcon(formRenderOptions?.FormWindowOptions?.IconPath);
            // The working size tuple supplies the height in Item1 and the width in Item2.
            _window.MaxHeight = WindowUtils.GetWorkingWindowSize().Item1;
            _window.MaxWidth = WindowUtils.GetWorkingWindowSize().Item2;

            // The designer gets fixed minimums from resources and 70 percent of the primary
            // screen, so a 1920x1080 screen gives 1344 by 756.
            if (isDesignerWindow == true)
            {
                _window.MinHeight = Convert.ToDouble(Properties.Resources.FormDesignerMinHeight);
                _window.MinWidth = Convert.ToDouble(Properties.Resources.FormDesignerMinWidth);
                _window.Height = SystemParameters.PrimaryScreenHeight * 0.7;
                _window.Width = SystemParameters.PrimaryScreenWidth * 0.7;
            }
            else if ((_formRenderOptions?.Height > _window.MaxHeight) || (_formRenderOptions?.Width > _window.MaxWidth))
            {
                _window.WindowState = WindowState.Maximized;
            }
            else if ((_formRenderOptions?.Height > 0) && (_formRenderOptions?.Width > 0))
            {
                _window.Height = _formRenderOptions.Height +
                    Convert.ToDouble(Properties.Resources.FormPaddingHeight);
                _window.Width = _formRenderOptions.Width + Convert.ToDouble(Properties.Resources.FormPaddingWidth);
            }
            else
            {
                _window.WindowState = WindowState.Maximized;
            }

            // Topmost brings the window to the front when it first appears, and the Loaded handler
            // clears it so the window does not stay above others.
            _window.Topmost = true;

            // A positive top or left switches to manual placement, and the other coordinate is
            // used as given; left 0 and top 200 place the window at x 0, y 200.
            if ((formWindowOptions?.WindowPositionTop > 0) || (formWindowOptions?.WindowPositionLeft > 0))
            {
                _window.WindowStartupLocation = WindowStartupLocation.Manual;
                _window.Left = formWindowOptions.WindowPositionLeft;
                _window.Top = formWindowOptions.WindowPositionTop;
            }
            else
            {
                _window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            _window.Loaded += (object sender, RoutedEventArgs args) =>
            {
                _window.Topmost = false;
            };

            // The timeout starts counting before the window is shown.
            _timer?.Start();

            if (_ownerWindowHandle != IntPtr.Zero)
            {
                // The interop helper parents the WPF window to the native owner handle.
                new WindowInteropHelper(_window) {Owner = _ownerWindowHandle};
            }

            var formStartAsMinimized= formWindowOptions?.StartAsMinimized ?? false;
            var isInitFormAndHide = formRenderOptions?.IsInitOnly;
            // Blocks here until the window closes.
            var result = ShowWindow(_window, isInitFormAndHide, formStartAsMinimized);

            _ = result == true;

            ConLog.Write("FormWindow - ShowDialog - End");
            return _window;
        }

        private BitmapSource GetWindowIcon(string customIconPath)
        {
            // Starts from the built-in logo; a custom icon that cannot be opened or decoded falls
            // back to it.
            var iconBitmap = Properties.FileResources.uipath_logo;
            if (!string.IsNullOrEmpty(customIconPath))
            {
                try
                {
                    using (var file = File.OpenRead(customIconPath))
                    using (var loadedBitmap = new Bitmap(file))
                    {
                        // Copies the bitmap so it no longer depends on the file stream, which the
                        // using block closes.
                        iconBitmap = new Bitmap(loadedBitmap);
                    }
                }
                catch
                {
                    iconBitmap = Properties.FileResources.uipath_logo;
                }
            }

            // Converts the GDI bitmap into a WPF image source usable as Window.Icon.
            var iconSource = Imaging.CreateBitmapSourceFromHBitmap(
                iconBitmap.GetHbitmap(),
                IntPtr.Zero,
                Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());

            return iconSource;
        }

        /// <summary>
        /// Handlers for web view events that only write log lines.
        /// </summary>
        private void CoreWebView2_DOMContentLoaded(object sender, CoreWebView2DOMContentLoadedEventArgs e)
        {
            ConLog.Write("FormWindow - CoreWebView2_DOMContentLoaded  - Started");
        }

        private void CoreWebView2_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            ConLog.Write("FormWindow - CoreWebView2_Navigation  - Started");
        }

        private void CoreWebView2_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            ConLog.Write("FormWindow - CoreWebView2_Navigation  - End");
        }

        /// <summary>
        /// Returns true only when the design options in the initial render data name callout as the
        /// calling activity, compared after ToLower. Missing options or a missing activity give
        /// false.
        /// </summary>
        private bool IsCallingActivityCallout()
        {
            var designOptions = FormServer.Instance.GetInitialRenderData()
                .GetValue(FormDesignInputKeys.FormDesignOptionsKey)?
                .ToObject<FormDesignOptions>();
            return designOptions?.CallingActivity?.ToLower().Equals("callout") ?? false;
        }
    }
}
