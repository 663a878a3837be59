using System.Windows;

namespace UiPath.PackageExplorer.UI.Views
{
    /// <summary>
    /// The package explorer's own window; the licence confirmation takes it as owner when no other
    /// window is active. Its content (the explorer view) is not in the sources.
    /// </summary>
    public class ExplorerWindow : Window
    {
    }
}
