using System.Windows;
using System.Windows.Input;

namespace UiPath.ClipboardAI.Behaviors;

/// <summary>
/// When enabled on an element, pressing the left mouse button on it drags the window that holds it.
/// </summary>
internal static class DragWindowBehavior
{
    public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached(
        "IsEnabled", typeof(bool), typeof(DragWindowBehavior), new PropertyMetadata(false, OnIsEnabledChanged));

    public static bool GetIsEnabled(DependencyObject element) => (bool)element.GetValue(IsEnabledProperty);

    public static void SetIsEnabled(DependencyObject element, bool value) => element.SetValue(IsEnabledProperty, value);

    private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not UIElement element)
        {
            return;
        }

        element.MouseLeftButtonDown -= OnMouseLeftButtonDown;
        if ((bool)e.NewValue)
        {
            element.MouseLeftButtonDown += OnMouseLeftButtonDown;
        }
    }

    private static void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (e.ButtonState == MouseButtonState.Pressed && Window.GetWindow((DependencyObject)sender) is { } window)
        {
            window.DragMove();
        }
    }
}
