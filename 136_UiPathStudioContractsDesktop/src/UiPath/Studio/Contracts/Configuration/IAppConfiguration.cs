namespace UiPath.Studio.Contracts.Configuration
{
    /// <summary>The application's own configuration (its config file's settings).</summary>
    public interface IAppConfiguration
    {
        /// <summary>Whether the studio may send usage data.</summary>
        bool TelemetryEnabled { get; }
    }
}
