/*
 * Exposes an inherited converter in this namespace, adding no behavior.
 */
namespace UiPath.ClipboardAI.Converters
{
    class BoolOrToVisibilityMultiConverter : UiPath.UIAutomationNext.Activities.Design.Converters.BoolOrToVisibilityMultiConverter
    {
    }
}
