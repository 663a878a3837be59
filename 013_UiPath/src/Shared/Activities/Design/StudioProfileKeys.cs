namespace UiPath.Shared.Activities.Design
{
    /// <summary>
    /// List of available profile keys for Studio
    /// </summary>
    internal static class StudioProfileKeys
    {
        /// <summary>
        /// Values must match the profile names that Studio uses.
        /// </summary>
        internal const string Business = "Business";

        internal const string Development = "Development";
    }
}
