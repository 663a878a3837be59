namespace UiPath.MobileAutomation.Models.Actions
{
    /// <summary>
    /// How a target is built from a described element; handed to the interaction service as it is.
    /// </summary>
    internal class TargetBuilderRequest
    {
    }
}
