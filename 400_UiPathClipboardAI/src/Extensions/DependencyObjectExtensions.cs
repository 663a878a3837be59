/*
 * Reports whether an element has no Window among its ancestors, which the code treats as being
 * inside a popup; null is never a popup. A FrameworkContentElement starts the walk from its
 * Parent, which must not be null.
 */
using System.Windows;
using UiPath.Shared.Recorder.Design.Extensions;

namespace UiPath.ClipboardAI.Extensions;

internal static class DependencyObjectExtensions
{
    public static bool IsPopupChild(this DependencyObject? dependencyObject)
    {
        if (dependencyObject is null)
            return false;

        return (dependencyObject is FrameworkContentElement ee
            ? ee.Parent!.GetParent<Window>()
            : dependencyObject.GetParent<Window>()) is null;
    }
}
