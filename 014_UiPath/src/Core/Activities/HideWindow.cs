/*
 * Window action that hides the window resolved by BaseWindow's lookup.
 */
using System.Windows;

namespace UiPath.Core.Activities
{
    public class HideWindow :BaseWindow
    {
        protected override void ExecuteWindowAction(Window window)
        {
            window.Hide();
        }
    }
}
