/*
 * Exposes an inherited converter in this namespace, adding no behavior.
 */
namespace UiPath.ClipboardAI.Converters
{
    internal class BoolToVisibilityConverter : UiPath.UIAutomationNext.Activities.Design.Converters.BoolToVisibilityConverter
    {
    }
}
