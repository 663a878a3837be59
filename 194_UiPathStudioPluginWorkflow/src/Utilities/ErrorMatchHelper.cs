namespace UiPath.Studio.Plugin.Workflow.Utilities
{
    /// <summary>
    /// Matches a validation message against the known error patterns to give a clearer text. The
    /// sources ship no pattern, so every message is given back as it is.
    /// </summary>
    internal static class ErrorMatchHelper
    {
        public static string GetEnhancedErrorMessage(string input) => input;
    }
}
