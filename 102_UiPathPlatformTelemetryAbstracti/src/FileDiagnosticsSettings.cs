/*
 * Holds a log file's path and file name, both null until set.
 */
namespace UiPath.Platform.Telemetry.Abstractions
{
    public class FileDiagnosticsSettings
    {
        public string LogFilePath { get; set; }
        public string LogFileName { get; set; }
    }
}
