/*
 * Exposes an inherited converter in this namespace, adding no behavior.
 */
namespace UiPath.ClipboardAI.Converters
{
    internal class EnumToBoolConverter : UiPath.UIAutomationNext.Activities.Design.Converters.EnumToBoolConverter
    {
    }
}
