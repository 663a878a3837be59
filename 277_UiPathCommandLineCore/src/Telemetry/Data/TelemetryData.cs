/*
 * Base payload for CLI telemetry: each instance stamps its key, CLI version and runtime
 * description at construction, and the exception and trace subclasses fix their keys to the names
 * in TelemetryConstants.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UiPath.CommandLine.Core.Telemetry.Data.Enums;
using UiPath.CommandLine.Core.Utils;

namespace UiPath.CommandLine.Core.Telemetry.Data
{
    public class TelemetryData : ITelemetryData
    {
        public string CliVersion { get; set; }
        public string RuntimeInfo { get; set; }
        public string Key { get; set; }

        public TelemetryData(string key)
        {
            Key = key;
            CliVersion = AssemblyDetails.GetProductVersion();
            // Joins three parts with semicolons: OS description, OS architecture, then framework
            // description.
            RuntimeInfo =
                $"{System.Runtime.InteropServices.RuntimeInformation.OSDescription};" +
                $"{System.Runtime.InteropServices.RuntimeInformation.OSArchitecture};" +
                $"{System.Runtime.InteropServices.RuntimeInformation.FrameworkDescription}";
        }
    }

    public class ExceptionData : TelemetryData
    {
        /// <summary>
        /// Empty rather than null until AsTelemetryException fills them, so an exception without a
        /// stack trace still sends an empty string.
        /// </summary>
        public string StackTrace { get; set; } = "";
        public string ExceptionType { get; set; } = "";

        public ExceptionData()
            : base(TelemetryConstants.CliExceptionName)
        {
        }
    }

    internal class TraceData : TelemetryData
    {
        public string Message { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public System.Diagnostics.TraceEventType TraceLevel { get; set; }

        public TraceData()
            : base(TelemetryConstants.CliTraceName)
        {
        }
    }
}
