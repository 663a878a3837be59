namespace UiPath.Shared.Extensions
{
    /// <summary>
    /// Path texts in the one form the code editor's source files are keyed by.
    /// </summary>
    internal static class PathExtensions
    {
        /// <summary>The path with each alternate directory separator ('/') turned into the primary one.</summary>
        public static string EnforcePrimaryDirectorySeparator(this string filePath)
            => UiPath.Studio.Plugin.Workflow.StringPathExtensions.EnforcePrimaryDirectorySeparator(filePath);
    }
}
