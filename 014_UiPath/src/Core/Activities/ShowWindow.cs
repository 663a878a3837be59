using System.Activities;
using System.Management.Automation;
using System.Windows;
using UiPath.Core;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Shows the window that BaseWindow resolves from argument or scope.
    /// </summary>
    public class ShowWindow : BaseWindow
    {
        protected override void ExecuteWindowAction(Window window)
        {
            window.Show();
        }
    }
}
