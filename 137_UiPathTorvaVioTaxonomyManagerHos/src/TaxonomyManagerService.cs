using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

using CefSharp;
using CefSharp.Wpf;

using UiPath.TorvaVio.Host.Local.Infrastructure;
using UiPath.TorvaVio.Localization;
using UiPath.TorvaVio.TaxonomyManager.Contracts;
using UiPath.TorvaVio.TaxonomyManager.Host.Local.Modules;
using UiPath.TorvaVio.TaxonomyManager.Host.Local.Properties;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.TaxonomyManager.Host.Local
{
    /// <summary>
    /// Controls a WPF Window featuring the Web UI version of the Taxonomy editor.
    /// </summary>
    class TaxonomyManagerService : CefSharpServiceBase
    {
        readonly ITaxonomyInfoProvider _taxonomyInfoProvider;

        readonly string _taxonomyFilePath;

        ChromiumWebBrowser _browser;

        /// <summary>
        /// Instantiates a TaxonomyManagerService.
        /// </summary>
        /// <param name="taxonomyProvider">An <see cref="ITaxonomyInfoProvider"/> that is going to be used by the JavaScript controls as a proxy for accessing taxonomy data.</param>
        /// <param name="webAppRootFolder">The "root" folder containing the web space of the CefSharp control.</param>
        public TaxonomyManagerService(ITaxonomyInfoProvider taxonomyProvider, string webAppRootFolder, string taxonomyFilePath) : base(webAppRootFolder)
        {
            Check.NotNull(taxonomyProvider, nameof(taxonomyProvider));
            Check.NotEmpty(webAppRootFolder, nameof(webAppRootFolder));

            _taxonomyInfoProvider = taxonomyProvider;
            _taxonomyFilePath = taxonomyFilePath;
        }

        /// <summary>
        /// Starts this service. Will block until the window is closed.
        /// </summary>
        internal void Start()
        {
            var taxonomyWindow = CreateWindow(Resources.WindowTitle, "/", WindowState.Normal);
            taxonomyWindow.Closing += Window_Closing;
            // Escape goes through Close, so it also raises Closing and the unsaved-changes prompt.
            taxonomyWindow.PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.Escape)
                {
                    taxonomyWindow.Close();
                }
            };
            // ShowDialog blocks until the window closes, which is why Start only returns after the
            // editor is dismissed.
            taxonomyWindow.ShowDialog();
        }

        void Window_Closing(object sender, CancelEventArgs e)
        {
            // If modules were never registered, there is no browser to query, so the window closes
            // without a prompt.
            if (_browser == null)
            {
                return;
            }

            // This blocks the UI thread until the page answers. A null response or a missing
            // Result yields null, which falls through to the early return below.
            var result = _browser.EvaluateScriptAsync("window.hasUnsavedChanges()").Result?.Result;

            // If the page returns anything other than a bool, for example because the function is
            // not defined, the window closes without asking.
            if (!(result is bool hasUnsavedChanges))
            {
                return;
            }

            if (hasUnsavedChanges)
            {
                // Answering No cancels the close. Answering Yes closes the window and drops the
                // unsaved changes.
                if (MessageBox.Show(Resources.UnsavedChangesWarning, Resources.WindowTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                {
                    e.Cancel = true;
                }
            }
        }

        protected override void RegisterModules(ChromiumWebBrowser browser, Window window)
        {
            // The browser is stored here so that Window_Closing can query the page. It stays null
            // until the base class calls this method.
            _browser = browser;

            // Each modules should be kept alive for as long as we use the browser
            var taxonomyModule = new TaxonomyModule(_taxonomyInfoProvider, _taxonomyFilePath, window);
            var translationModule = new TranslationModule(new TranslationService());

            // The names "taxonomyModule" and "translationModule" are the identifiers the page
            // script binds to. Renaming them breaks the web side.
            browser.JavascriptObjectRepository.Register("taxonomyModule", taxonomyModule, true);
            browser.JavascriptObjectRepository.Register("translationModule", translationModule, true);
        }
    }
}
