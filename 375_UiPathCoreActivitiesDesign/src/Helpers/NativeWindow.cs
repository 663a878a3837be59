using System.Windows;

namespace UiPath.Core.Activities.Design.Helpers
{
    /// <summary>
    /// Hides the designer's main window while the user picks an element on the screen, and shows it again.
    /// </summary>
    internal static class NativeWindow
    {
        static WindowState _previousState = WindowState.Normal;

        public static void HideMain()
        {
            var main = Application.Current?.MainWindow;
            if (main == null || main.WindowState == WindowState.Minimized)
            {
                return;
            }
            _previousState = main.WindowState;
            main.WindowState = WindowState.Minimized;
        }

        public static void ShowMain()
        {
            var main = Application.Current?.MainWindow;
            if (main == null)
            {
                return;
            }
            main.WindowState = _previousState;
            main.Activate();
        }
    }
}
