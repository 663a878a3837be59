using UiPath.UIAutomationNext.API.Contracts;

namespace UiPath.ClipboardAI.Converters
{
    /// <summary>
    /// Adds nothing to the inherited converter and exposes it under this namespace.
    /// </summary>
    class MaxLengthConverter : UiPath.UIAutomationNext.Activities.Design.Converters.MaxLengthConverter
    {
    }
}
