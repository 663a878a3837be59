namespace UiPath.Shared.Services
{
    /// <summary>
    /// What the designer knows of the hosting studio: whether it runs the business profile, set when
    /// the designer is loaded.
    /// </summary>
    internal static class StudioService
    {
        public static bool IsStudioX { get; set; }
    }
}
