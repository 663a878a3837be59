using CefSharp;

namespace UiPath.TorvaVio.Host.Local.Infrastructure.Handlers
{
    /// <summary>
    /// Implements the IKeyboardHandler CefSharp interface
    /// </summary>
    internal class KeyboardHandler : IKeyboardHandler
    {
        /// <summary>
        /// Called before a keyboard event is sent to the renderer.
        /// </summary>
        /// <param name="browserControl">The browserControl</param>
        /// <param name="browser">The browser</param>
        /// <param name="type">key event type</param>
        /// <param name="windowsKeyCode">the Windows key code for the key event</param>
        /// <param name="nativeKeyCode">the native key code for the key event</param>
        /// <param name="modifiers">value can be any combination of EventFlags</param>
        /// <param name="isSystemKey">Whether or not the event is a system key event</param>
        /// <param name="isKeyboardShortcut">True if the event is a keyboard shortcut.</param>
        /// <returns>
        /// Return true if the <paramref name="browserControl" /> and <paramref name="browser" /> parameters
        /// are still valid and the event was handled
        /// </returns>
        public bool OnPreKeyEvent(
                                  IWebBrowser browserControl, 
                                  IBrowser browser, 
                                  KeyType type, 
                                  int windowsKeyCode, 
                                  int nativeKeyCode, 
                                  CefEventFlags modifiers, 
                                  bool isSystemKey, 
                                  ref bool isKeyboardShortcut)
        {
            // Returning false passes every key event on to the renderer untouched; nothing is
            // intercepted before the page sees it.
            return false;
        }

        /// <summary>
        /// Called after the renderer and JavaScript in the page has had a chance to handle the event.
        /// </summary>
        /// <param name="browserControl">The browserControl</param>
        /// <param name="browser">The browser</param>
        /// <param name="type">key event type</param>
        /// <param name="windowsKeyCode">the Windows key code for the key event</param>
        /// <param name="nativeKeyCode">the native key code for the key event</param>
        /// <param name="modifiers">Can be any combination of EventFlags</param>
        /// <param name="isSystemKey">Whether or not the event is a system key event</param>
        /// <returns>
        /// Return true if the <paramref name="browserControl" /> and <paramref name="browser" /> parameters
        /// are still valid and you do not want to further propagate the event.
        /// </returns>
        public bool OnKeyEvent(
                               IWebBrowser browserControl, 
                               IBrowser browser, 
                               KeyType type, 
                               int windowsKeyCode, 
                               int nativeKeyCode, 
                               CefEventFlags modifiers, 
                               bool isSystemKey)
        {
            // Returning false leaves the event unhandled after the page, so default browser
            // processing continues for every key.
            return false;
        }
    }
}
