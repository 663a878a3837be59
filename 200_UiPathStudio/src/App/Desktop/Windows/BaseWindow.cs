using System.Windows;

namespace UiPath.Studio.App.Desktop.Windows
{
    /// <summary>
    /// Base of the studio's dialogs and windows; its callers use only what a WPF window offers.
    /// </summary>
    public class BaseWindow : Window
    {
        protected BaseWindowBehavior _windowBehavior;

        public BaseWindow()
            : this(new BaseWindowBehavior())
        {
        }

        protected BaseWindow(BaseWindowBehavior windowBehavior)
        {
            _windowBehavior = windowBehavior;
            _windowBehavior.Attach(this);
        }
    }
}
