// Stand-in for the window chrome of the commercial controls: a window's chrome, attached to it, says
// which title-bar buttons it shows.
using System.Windows;

namespace ActiproSoftware.Windows.Themes
{
    public class WindowChrome
    {
        public static readonly DependencyProperty ChromeProperty = DependencyProperty.RegisterAttached(
            "Chrome", typeof(WindowChrome), typeof(WindowChrome), new PropertyMetadata(null));

        public static WindowChrome GetChrome(DependencyObject window) => (WindowChrome)window.GetValue(ChromeProperty);

        public static void SetChrome(DependencyObject window, WindowChrome value) => window.SetValue(ChromeProperty, value);

        public bool HasCloseButton { get; set; } = true;

        public bool HasMaximizeButton { get; set; } = true;

        public bool HasMinimizeButton { get; set; } = true;

        /// <summary>Raised when the title bar's context menu is about to open; a handler may cancel it.</summary>
        public event System.EventHandler<System.ComponentModel.CancelEventArgs> TitleBarContextMenuRequested;
    }
}
