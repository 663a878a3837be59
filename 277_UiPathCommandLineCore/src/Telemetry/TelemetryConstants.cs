/*
 * Shared telemetry names: the "Cli." operation prefix and the fixed keys of exception and trace
 * events, which NoEventIsException and the data classes use.
 */
namespace UiPath.CommandLine.Core.Telemetry
{
    public class TelemetryConstants
    {   
        public const string TagService = "Service";
        public const string CliOperationPrefix = "Cli.";
        public const bool IsTelemetryDisabled = false;

        public static string CliExceptionName = "Cli.Exception";
        public static readonly string CliTraceName = "Cli.Trace";
    }
}
