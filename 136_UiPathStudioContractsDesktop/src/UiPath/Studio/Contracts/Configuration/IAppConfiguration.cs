namespace UiPath.Studio.Contracts.Configuration
{
    /// <summary>The application's own configuration (its config file's settings).</summary>
    public interface IAppConfiguration
    {
        /// <summary>Whether usage data may be sent (the installation's choice).</summary>
        bool TelemetryEnabled { get; }
    }
}
