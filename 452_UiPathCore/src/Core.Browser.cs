using System;
using System.Runtime.InteropServices;

namespace UiPath.Core
{
    /// <summary>
    /// A web browser that the browser activities open, find, navigate and close, through the UI
    /// framework's browser object.
    /// </summary>
    [Serializable]
    public class Browser
    {
        public event UiElement.CancelEventHandler Cancel;

        internal UiBrowser uiBrowser { get; set; }

        /// <summary>The kind of browser to open or find.</summary>
        public BrowserName BrowserName { get; set; }

        /// <summary>Milliseconds that Find waits for the browser.</summary>
        public int Timeout { get; set; } = 30000;

        /// <summary>The element of the browser's page.</summary>
        public UiElement Element
        {
            get
            {
                if (uiBrowser == null || uiBrowser.node == null)
                {
                    throw new InvalidOperationException(Properties.Resources.ExceptionUiBrowserNull);
                }
                return new UiElement { uiNode = uiBrowser.node };
            }
        }

        /// <summary>Opens a new browser of <see cref="BrowserName"/> at the address.</summary>
        public void Open(string url, bool isPrivate, bool hidden, bool newSession)
        {
            var browser = new UiBrowser { type = BrowserName };
            Run(() => browser.Open(BrowserName, url, isPrivate, hidden, newSession));
            uiBrowser = browser;
        }

        /// <summary>The browser whose top-level window the selector names.</summary>
        public Browser Find(Selector selector)
        {
            var root = new UiElement { Timeout = Timeout };
            root.Cancel += (out bool cancel) =>
            {
                cancel = false;
                Cancel?.Invoke(out cancel);
            };
            root.FromDesktop();
            Browser found = root.FindFirst(FindScope.FIND_TOP_LEVELS, selector).GetBrowser();
            found.BrowserName = BrowserName;
            found.Timeout = Timeout;
            return found;
        }

        public void Navigate(string url) { Run(() => Native.Navigate(url)); }
        public void GoBack() { Run(() => Native.GoBack()); }
        public void GoForward() { Run(() => Native.GoForward()); }
        public void GoHome() { Run(() => Native.GoHome()); }
        public void Refresh() { Run(() => Native.Refresh()); }
        public void Close() { Run(() => Native.Close()); }

        UiBrowser Native
        {
            get
            {
                if (uiBrowser == null)
                {
                    throw new InvalidOperationException(Properties.Resources.ExceptionUiBrowserNull);
                }
                return uiBrowser;
            }
        }

        static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (COMException e)
            {
                throw new ElementOperationException(e.Message, e);
            }
        }
    }
}
