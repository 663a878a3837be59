using System.Windows;

namespace UiPath.Core.Activities.Design.Controls
{
    /// <summary>An invisible window that stands in as the owner of a designer's dialogs.</summary>
    public class ProxyWindow : System.Windows.Window
    {
        public ProxyWindow()
        {
            WindowStyle = System.Windows.WindowStyle.None;
            ShowInTaskbar = false;
            ShowActivated = false;
            Width = 0;
            Height = 0;
        }
    }
}
