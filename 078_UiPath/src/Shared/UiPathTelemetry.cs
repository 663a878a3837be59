namespace UiPath.Shared;

public static class UiPathTelemetry
{
    /// <summary>
    /// Debug builds send their telemetry to the development instance.
    /// </summary>
    public static bool IsDebugTelemetryEnabled =>
#if DEBUG
        true;
#else
        false;
#endif

    /// <summary>
    /// The environment that telemetry is filed under: the development instance for debug
    /// builds, production otherwise.
    /// </summary>
    public static string EnvironmentTag => IsDebugTelemetryEnabled ? "Development" : "Production";
}
