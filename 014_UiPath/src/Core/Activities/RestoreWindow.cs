using System.Windows;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Restores the window that BaseWindow resolves from argument or scope.
    /// </summary>
    public class RestoreWindow : BaseWindow
    {
        protected override void ExecuteWindowAction(Window window)
        {
            window.Restore();
        }
    }
}
