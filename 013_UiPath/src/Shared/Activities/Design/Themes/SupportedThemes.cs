namespace UiPath.Shared.Activities.Design.Themes
{
    /// <summary>
    /// Keys for accessing the current theme
    /// </summary>
    internal static class SupportedThemes
    {
        /// <summary>
        /// These strings are the keys used to look up the current theme.
        /// </summary>
        public const string Light = "Light";

        public const string Dark = "Dark";
    }
}
