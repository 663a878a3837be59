namespace UiPath.TorvaVio.Telemetry
{
    /// <summary>
    ///  Contains the constant that are shared in cross-assemblies
    /// </summary>
    internal static class TelemetryConstants
    {
        public const string DefaultContainer = "DefaultContainer";
    }
}
