/*
 * Holds the authentication, connection and telemetry settings that a signed-in command needs. They
 * are plain virtual properties with no parser attributes, so derived option classes can override
 * them to attach their own command-line bindings. Newtonsoft.Json skips the members marked
 * JsonIgnore when it serializes an options object or fills one from JSON. Credentials, URLs,
 * tenant, folder and trace level are kept.
 */
using Newtonsoft.Json;
using UiPath.CommandLine.Core.Telemetry.Data.Enums;
using UiPath.CommandLine.Core.Trace;

namespace UiPath.CommandLine.Core.Arguments
{
    public abstract class BaseAuthenticatedOptions : IOptions
    {
        public virtual string Username { get; set; }
        public virtual string Password { get; set; }
        public virtual string RefreshToken { get; set; }
        public virtual string AccountName { get; set; }
        public virtual string AccountForApp { get; set; }
        public virtual string ApplicationId { get; set; }
        public virtual string ApplicationSecret { get; set; }
        public virtual string ApplicationScope { get; set; }
        public virtual string OrganizationUnit { get; set; }
        public virtual string OrchestratorUrl { get; set; }
        public virtual string AuthorizationUrl { get; set; }
        public virtual string OrchestratorTenant { get; set; }

        /// <summary>
        /// The JsonIgnore members are runtime and telemetry details. The last five are not virtual,
        /// so they cannot be overridden to take parser attributes.
        /// </summary>
        [JsonIgnore]
        public virtual TelemetryOrigin TelemetryOrigin { get; set; }

        [JsonIgnore]
        public virtual bool DisableTelemetry { get; set; }

        [JsonIgnore]
        public virtual string CaptureCommandToJsonFile { get; set; }

        [JsonIgnore]
        public virtual string Language { get; set; }

        [JsonIgnore]
        public string TelemetryOriginVersion { get; set; }

        [JsonIgnore]
        public string ExtensionClientOrganizationId { get; set; }

        [JsonIgnore]
        public string ExtensionClientProjectId { get; set; }

        [JsonIgnore]
        public string PipelineCorrelationId { get; set; }

        [JsonIgnore]
        public string CliGetFlow { get; set; }

        public virtual TracingLevel TraceLevel { get; set; } = TracingLevel.Information;
    }
}
