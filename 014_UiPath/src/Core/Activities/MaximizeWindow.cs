/*
 * Window action that maximizes the window resolved by BaseWindow's lookup.
 */
using System.Windows;

namespace UiPath.Core.Activities
{
    public class MaximizeWindow : BaseWindow
    {
        protected override void ExecuteWindowAction(Window window)
        {
            window.Maximize();
        }
    }
}
