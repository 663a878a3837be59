/*
 * Hosts a Chromium WPF browser that shows an embedded form page and relays the page's
 * notifications as its own events. The constructor initialises CefSharp once per process and
 * builds the browser, which exposes FormJsProxy to page script. Callers place the control from
 * GetUiContent and then call LoadForm. LoadForm stores the schema and data on the proxy and waits
 * until the page signals its first load. It then runs the page's loadForm(), and the page pulls
 * its inputs back through the proxy and reports results, load and theme changes through it.
 */
using CefSharp;
using CefSharp.Wpf;
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using UiPath.Callout.Interface;
using UiPath.Form.Host.Local.ChromiumHandlers;
using Control = System.Windows.Controls.Control;
using EventHandler = System.EventHandler;
using Uri = System.Uri;

namespace UiPath.Callout.CalloutForm
{
    /// <summary>
    /// Holds the outcome of a form submission or dismissal, filled by FormJsProxy.Result from the
    /// page's JSON.
    /// </summary>
    public class FormResultArgs : System.EventArgs
    {
        public string Data { get; set; } = "";
        public string ButtonClicked { get; set; } = "";
        public bool Dismissed { get; set; }
    }

    public class ThemeAppliedArgs : System.EventArgs
    {
        public string ThemePropsJson { get; set; } = "";

    }
    internal class FormView : IFormView
    {
        private ChromiumWebBrowser _webBrowser;
        /// <summary>
        /// Served by the resource scheme handler registered in InitCefSharp. Without that
        /// registration this address would not resolve.
        /// </summary>
        private const string DefaultIndex = "resource://embedded/index.html";
        private readonly FormJsProxy _formJsProxy = new FormJsProxy();
        /// <summary>
        /// Stays unsignalled until the page reports its first load. As a manual-reset event it then
        /// stays set, so later LoadForm calls pass straight through.
        /// </summary>
        private readonly ManualResetEvent _browserReady = new ManualResetEvent(false);
        /// <summary>
        /// InitWebBrowser reads this for the initial size, so the browser starts at 100 by 100
        /// before any LoadForm. LoadForm replaces it but does not resize the browser.
        /// </summary>
        private FormViewStyles _formStyles = new FormViewStyles();

        /// <summary>
        /// Guards process-wide state, since CefSharp allows Cef.Initialize only once per process.
        /// Every FormView shares one initialisation.
        /// </summary>
        static readonly object s_cefSharpInitLock = new object();
        static bool _cefSharpInitialized = false;

        public event FormResultHandler FormResult;
        public event EventHandler FormClose, FormLoaded, FirstLoadDone, FormLoading;
        public event ThemeAppliedHandler ThemeApplied; 

        /// <summary>
        /// Start keeping track of the time taken to load the webpage
        /// </summary>
        private long _startTime;

        /// <summary>
        /// InitCefSharp has to run before any ChromiumWebBrowser is created.
        /// </summary>
        public FormView()
        {
            InitCefSharp();
            InitWebBrowser();
        }

        /// <summary>
        /// Uses default styles: 100 by 100 with no theme JSON.
        /// </summary>
        public void LoadForm(string formSchema, string inputDataJson)
        {
            LoadForm(formSchema, new FormViewStyles(), inputDataJson);
        }

        /// <summary>
        /// Stores every input on the proxy, then blocks the calling thread until the page has
        /// signalled its first load, then runs the page's loadForm(). The proxy must be filled
        /// before that script call, because the page reads these values back through the host
        /// object only afterwards.
        /// </summary>
        public void LoadForm(string formSchema, FormViewStyles formStyles, string inputDataJson, string inputDropdownData="", string formioI18nstrings = null)
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentUICulture; 
            _formJsProxy.FormData = formSchema;
            _formJsProxy.InputDataJson = inputDataJson;
            _formJsProxy.InputDropdownData = inputDropdownData;
            _formJsProxy.Styles = formStyles;
            _formJsProxy.FormioI18nstrings = formioI18nstrings;
            // The name of the current UI culture, such as en-US.
            _formJsProxy.StudioLanguage = culture.Name;
            _formStyles = formStyles;
            _browserReady.WaitOne();

            _webBrowser.GetBrowser().FocusedFrame.ExecuteJavaScriptAsync("loadForm();");
            FormLoading?.Invoke(this, new System.EventArgs());
        }

        /// <summary>
        /// Resizes the browser and returns the same instance on every call.
        /// </summary>
        public Control GetUiContent(double width, double height)
        {
            _webBrowser.Width = width;
            _webBrowser.Height = height;
            return _webBrowser;
        }

        private void InitWebBrowser()
        {
            _webBrowser = new ChromiumWebBrowser();

            // Exposes the proxy to page script under the name host. The true argument binds it for
            // asynchronous use, so calls from the page return promises.
            _webBrowser.JavascriptObjectRepository.Register("host", _formJsProxy, true);
            _formJsProxy.FirstLoadDone += FormJsProxy_FirstLoadDone;
            _formJsProxy.FormLoaded += FormJsProxy_FormLoaded;
            _formJsProxy.FormResult += FormJsProxyFormResult;
            _formJsProxy.ThemeApplied += _formJsProxy_ThemeApplied;

            _webBrowser.Width = _formStyles.InitialWidth;
            _webBrowser.Height = _formStyles.InitialHeight;
            _webBrowser.ClipToBounds = true;
            _webBrowser.Address = DefaultIndex;
            _webBrowser.Loaded += WebBrowser_Loaded;
            _webBrowser.LoadingStateChanged += WebBrowser_LoadingStateChanged;
            _webBrowser.MenuHandler = new CustomMenuHandler();
        }

        private void _formJsProxy_ThemeApplied(object sender, ThemeAppliedArgs e)
        {
            ThemeApplied?.Invoke(sender, e);
        }

        //bubble up to our external API by translating to our own event args
        private void FormJsProxyFormResult(object sender, FormResultArgs e)
        {
            FormResult?.Invoke(sender, e);
        }

        private void WebBrowser_LoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
        {
            if (e.IsLoading)
            {
                // an unload is taking place, used to measure the exact time it takes to load form from new address 
                return;
            }
            // Ticks are 100 ns, so dividing by 10000 gives milliseconds since the control's Loaded
            // event. For example, 25,000,000 ticks prints 2500.
            System.Diagnostics.Trace.WriteLine("Loaded Page:" + ((System.DateTime.Now.Ticks - _startTime) / 10000));
        }

        private void WebBrowser_Loaded(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Trace.WriteLine("Loaded Control:" + System.DateTime.Now);
            _startTime = System.DateTime.Now.Ticks;
        }

        private void FormJsProxy_CloseClicked(object sender, System.EventArgs e)
        {
            FormClose?.Invoke(sender, e);
        }

        private void FormJsProxy_FormLoaded(object sender, System.EventArgs e)
        {
            FormLoaded?.Invoke(sender, e);
        }

        //indication that the form component is there and waiting for data
        private void FormJsProxy_FirstLoadDone(object sender, System.EventArgs e)
        {
            // Releases any LoadForm call that is waiting for the page.
            _browserReady.Set();
            FirstLoadDone?.Invoke(sender, e);
        }

        /// <summary>
        /// Initialise CefSharp and configure settings
        /// </summary>
        private static void InitCefSharp()
        {
            // Initialise CefSharp Once
            lock (s_cefSharpInitLock)
            {
                // If initialisation fails below, this flag stays false, so the next FormView
                // retries.
                if (_cefSharpInitialized)
                {
                    return;
                }

                // Finds the folder holding the CefSharp.Wpf assembly. The browser subprocess
                // executable is expected to sit beside it.
                var executingAssembly = Path.GetDirectoryName(new Uri(Assembly.GetAssembly(typeof(CefSharp.Wpf.CefSettings)).CodeBase).LocalPath);
                // Setup CefSharp
                var settings = new CefSharp.Wpf.CefSettings
                {

                    BrowserSubprocessPath = executingAssembly + "\\CefSharp.BrowserSubprocess.exe",
                    LogSeverity = LogSeverity.Disable
                };
                // Cef GPU Acceleration is not used
                settings.CefCommandLineArgs.Add("disable-gpu", "1");
                settings.CefCommandLineArgs.Add("disable-gpu-shader-disk-cache", "1");

                // CefSharp.Wpf renders off screen, so its recommended performance switches are
                // added.
                settings.SetOffScreenRenderingBestPerformanceArgs();
                // Location where cache will be stored on disk
                settings.CachePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CefSharp\\Callout\\Cache");

                settings.RegisterScheme(new CefCustomScheme { SchemeName = "resource", SchemeHandlerFactory = new ResourceSchemeHandlerFactory() });

                Cef.EnableHighDPISupport();

                CefSharpSettings.ShutdownOnExit = true;
                CefSharpSettings.SubprocessExitIfParentProcessClosed = true;

                // The second argument turns off CefSharp's dependency check, and a false result
                // throws.
                if (!Cef.Initialize(settings, false, null))
                {
                    throw new Exception("Unable to initialise Cefsharp");
                }
                _cefSharpInitialized = true;
            }
        }
    }

    /// <summary>
    /// Holds the browser's initial size and the theme JSON that the page fetches through GetTheme.
    /// </summary>
    public class FormViewStyles
    {
        public double InitialHeight { get; set; } = 100;
        public double InitialWidth { get; set; } = 100;
        public string ThemeJson { get; set; }
    }
}
