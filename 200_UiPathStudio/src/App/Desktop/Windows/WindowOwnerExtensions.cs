using System.Windows;

namespace UiPath.Studio.App.Desktop.Windows
{
    public static class WindowOwnerExtensions
    {
        /// <summary>
        /// The application's main window owns the window, so the window stays above it and closes
        /// with it; the main window itself, or an application whose main window is not shown yet,
        /// leaves the window without an owner.
        /// </summary>
        public static void SetMainWindowAsOwner(this Window window)
        {
            var mainWindow = Application.Current?.MainWindow;
            if (mainWindow != null && !ReferenceEquals(mainWindow, window) && mainWindow.IsLoaded)
            {
                window.Owner = mainWindow;
            }
        }
    }
}
