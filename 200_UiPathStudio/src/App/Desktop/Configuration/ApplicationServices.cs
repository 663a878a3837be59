using UiPath.Studio.Contracts;

namespace UiPath.Studio.App.Desktop.Configuration
{
    /// <summary>
    /// The application's service resolver, for the views that are created by markup and can't be handed their services.
    /// </summary>
    public static class ApplicationServices
    {
        public static IServiceResolver ServiceResolver { get; set; }
    }
}
