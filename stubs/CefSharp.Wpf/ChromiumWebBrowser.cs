// Stand-in for the WPF browser control: an empty control that keeps its address, its handlers and
// the objects registered for the page; no page is loaded or shown, and script sent to its frame is
// only kept.
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace CefSharp.Wpf
{
    public class CefSettings : CefSettingsBase
    {
    }

    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        private readonly Browser _browser = new Browser();

        public string Address { get; set; }
        public IContextMenuHandler MenuHandler { get; set; }
        public IKeyboardHandler KeyboardHandler { get; set; }

        /// <summary>No browser engine starts here, so the browser never becomes initialized.</summary>
        public bool IsBrowserInitialized => false;
        public event System.Windows.DependencyPropertyChangedEventHandler IsBrowserInitializedChanged;
        public bool CanExecuteJavascriptInMainFrame => false;

        /// <summary>Keeps the page's address; nothing is shown.</summary>
        public bool LoadHtml(string html, string url)
        {
            Address = url;
            return true;
        }
        public JavascriptObjectRepository JavascriptObjectRepository { get; } = new JavascriptObjectRepository();

        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;

        public IBrowser GetBrowser() => _browser;

        private sealed class Browser : IBrowser, IFrame
        {
            public List<string> Scripts { get; } = new List<string>();
            public IFrame FocusedFrame => this;
            public IFrame MainFrame => this;
            public void ExecuteJavaScriptAsync(string code) => Scripts.Add(code);
        }
    }
}
