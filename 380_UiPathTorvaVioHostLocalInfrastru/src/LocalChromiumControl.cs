/*
 * A WPF user control that hosts a Chromium browser showing one HTML file from disk under a chosen
 * URL. The constructor checks its arguments and that the file exists, then waits for the browser
 * to initialize. On the first change to initialized, the handler unsubscribes and loads the file's
 * text as if served from that URL, so the page's relative requests resolve against it.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

using CefSharp;

using UiPath.TorvaVio.Host.Local.Infrastructure.Properties;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Host.Local.Infrastructure
{
    /// <summary>
    /// Interaction logic for LocalChromiumControl.xaml
    /// </summary>
    internal partial class LocalChromiumControl : UserControl
    {
        private readonly string _mainPagePath;
        private readonly string _url;

        public LocalChromiumControl(string mainPagePathOnDisk, string url)
        {
            Check.NotEmpty(mainPagePathOnDisk, nameof(mainPagePathOnDisk));
            Check.NotEmpty(url, nameof(url));
            
            this._mainPagePath = mainPagePathOnDisk;

            // The constructor throws before InitializeComponent, so no browser is created for a
            // missing page.
            if (!File.Exists(this._mainPagePath))
            {
                throw new Exception(Properties.Resources.MissingUIResourcesException);
            }
            this._url = url;

            InitializeComponent();
            ChromiumWebBrowser.IsBrowserInitializedChanged += OnIsBrowserInitializedChanged;
        }
        
        private void OnIsBrowserInitializedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!ChromiumWebBrowser.IsBrowserInitialized)
            {
                return;
            }

            // The handler unsubscribes first, so any later initialization change does not load the
            // page again.
            ChromiumWebBrowser.IsBrowserInitializedChanged -= OnIsBrowserInitializedChanged;

            var htmlContent = File.ReadAllText(this._mainPagePath);
            if (!ChromiumWebBrowser.LoadHtml(htmlContent, this._url))
            {
                throw new Exception(Properties.Resources.ErrorInitializingApplication);
            }
        }
    }
}
