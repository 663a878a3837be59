namespace UiPath.Service.Settings
{
    /// <summary>
    /// The robot service's own settings.
    /// </summary>
    public interface IRobotSettings
    {
        /// <summary>
        /// Traces of the executors go down to Information instead of Error.
        /// </summary>
        bool LowLevelTracing { get; }

        bool LoginToConsoleDefault { get; }

        /// <summary>
        /// How long a user's session is kept after its job ends.
        /// </summary>
        TimeSpan SessionCacheDuration { get; }

        ConnectionSettings ConnectionSettings { get; set; }
    }
}

namespace UiPath.Service
{
    /// <summary>
    /// How the robot is joined to the server: by machine (licence) key and server address, by a
    /// connection string, or not at all.
    /// </summary>
    public enum ConnectionType
    {
        Undefined,
        LicenseKey,
        ConnectionString
    }
}
