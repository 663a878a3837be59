/*
 * Window action that minimizes the window resolved by BaseWindow's lookup.
 */
using System.Windows;

namespace UiPath.Core.Activities
{
    public class MinimizeWindow : BaseWindow
    {
        protected override void ExecuteWindowAction(Window window)
        {
            window.Minimize();
        }
    }
}
