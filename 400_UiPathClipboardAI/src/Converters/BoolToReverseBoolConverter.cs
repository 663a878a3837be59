/*
 * Exposes an inherited converter in this namespace, adding no behavior.
 */
namespace UiPath.ClipboardAI.Converters
{
    internal class BoolToReverseBoolConverter : UiPath.UIAutomationNext.Activities.Design.Converters.BoolToReverseBoolConverter
    {
    }
}
