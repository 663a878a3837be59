/*
 * Defines the Ctrl+Alt+O key gesture, created once and exposed as FocusSearchObjectBrowserCommand.
 */
using System.Windows.Input;
using UiPath.Studio.ObjectBrowser.LocalizationResources;

namespace UiPath.Studio.ObjectBrowser
{
    internal static class ShortcutDefinitions
    {
        public static KeyGesture FocusSearchObjectBrowserCommand { get; }
            = new KeyGesture(Key.O, ModifierKeys.Alt | ModifierKeys.Control);
    }
}
