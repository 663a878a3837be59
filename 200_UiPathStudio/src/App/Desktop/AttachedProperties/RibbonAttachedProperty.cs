using System.Windows;
using ActiproSoftware.Windows.Controls.Ribbon;
using UiPath.Studio.App.Desktop.Extensions;

namespace UiPath.Studio.App.Desktop.AttachedProperties
{
    /// <summary>
    /// IsBusy on a window: while it is set, the window's ribbon takes no input.
    /// </summary>
    public static class RibbonAttachedProperty
    {
        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.RegisterAttached(
            "IsBusy", typeof(bool), typeof(RibbonAttachedProperty), new PropertyMetadata(false, OnIsBusyChanged));

        public static bool GetIsBusy(DependencyObject element) => (bool)element.GetValue(IsBusyProperty);

        public static void SetIsBusy(DependencyObject element, bool value) => element.SetValue(IsBusyProperty, value);

        private static void OnIsBusyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var ribbon = element as Ribbon ?? element.GetFirstChildOfType<Ribbon>();
            if (ribbon != null)
            {
                ribbon.IsEnabled = !(bool)e.NewValue;
            }
        }
    }
}
