using System;
using System.Windows;

namespace UiPath.Studio.App.Desktop.Windows
{
    /// <summary>
    /// A window as the window factory hands it out: the host wraps each window it creates (setting
    /// its owner and placement) before it is shown.
    /// </summary>
    public interface IWindow
    {
        Window Window { get; }

        bool? ShowDialog();

        void Show();

        void Close();

        /// <summary>Raised once the window has closed.</summary>
        event EventHandler Closed;
    }
}
