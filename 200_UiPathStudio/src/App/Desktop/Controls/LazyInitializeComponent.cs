using System;
using System.Windows.Markup;

namespace UiPath.Studio.App.Desktop.Controls
{
    /// <summary>
    /// Loads a view's XAML from its constructor, with optional steps before and after.
    /// </summary>
    public static class LazyInitializeComponent
    {
        public static void Initialize(IComponentConnector component, Action beforeInitialize, Action afterInitialize)
        {
            beforeInitialize?.Invoke();
            component.InitializeComponent();
            afterInitialize?.Invoke();
        }
    }
}
