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
}
