namespace UiPath.CommandLine.Properties
{
    /// <summary>
    /// The command line's texts, looked up in Resources.resx for the current UI culture.
    /// </summary>
    internal static class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
            => resourceMan ??= new global::System.Resources.ResourceManager("UiPath.CommandLine.Properties.Resources", typeof(Resources).Assembly);

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string ArgCommand_Pack_StudioCliNotFound => ResourceManager.GetString("ArgCommand_Pack_StudioCliNotFound", Culture);
    }
}
