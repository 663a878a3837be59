/*
 * Holds the status of one deployment run as read from or sent to the automation solutions service
 * in JSON: the deployment and install keys, package name, version and version origin, status,
 * operation, author, start and end dates, errors, actions and per-service statuses. Each property
 * maps to a camelCase JSON name, the three enum properties travel as member-name strings, and
 * unmatched JSON fields land in AdditionalProperties. Required is only a DataAnnotations marker,
 * so deserialization fills absent value-type fields with their defaults.
 */
namespace UiPath.ResourceBuilder.Clients.AutomationSolutions
{
    #pragma warning disable 1591

    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.3.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public class DeploymentRunStatus 
    {
        [global::System.Text.Json.Serialization.JsonPropertyName("deploymentKey")]
        [global::System.ComponentModel.DataAnnotations.Required]
        public System.Guid DeploymentKey { get; set; }

        [global::System.Text.Json.Serialization.JsonPropertyName("installDeploymentKey")]
        [global::System.ComponentModel.DataAnnotations.Required]
        public System.Guid InstallDeploymentKey { get; set; }

        [global::System.Text.Json.Serialization.JsonPropertyName("deploymentName")]
        [global::System.ComponentModel.DataAnnotations.Required]
        public string DeploymentName { get; set; }

        [global::System.Text.Json.Serialization.JsonPropertyName("configurationKey")]
        [global::System.ComponentModel.DataAnnotations.Required]
        public System.Guid ConfigurationKey { get; set; }

        [global::System.Text.Json.Serialization.JsonPropertyName("installedRootFolderKey")]
        public System.Guid? InstalledRootFolderKey { get; set; }

        [global::System.Text.Json.Serialization.JsonPropertyName("packageName")]
        [global::System.ComponentModel.DataAnnotations.Required]
        public string PackageName { get; set; }

        [global::System.Text.Json.Serialization.JsonPropertyName("packageVersion")]
        [global::System.ComponentModel.DataAnnotations.Required]
        public string PackageVersion { get; set; }

        /// <summary>
        /// PackageVersionOrigin is an enum, so AllowEmptyStrings has no string to act on; the value
        /// travels as its member name, and a name the enum does not define makes deserialization
        /// throw.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("packageVersionOrigin")]
        [global::System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
        public PackageVersionOrigin PackageVersionOrigin { get; set; }

        [global::System.Text.Json.Serialization.JsonPropertyName("packageVersionKey")]
        [global::System.ComponentModel.DataAnnotations.Required]
        public System.Guid PackageVersionKey { get; set; }

        [global::System.Text.Json.Serialization.JsonPropertyName("status")]
        [global::System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
        public DeploymentStatus Status { get; set; }

        [global::System.Text.Json.Serialization.JsonPropertyName("authorName")]
        [global::System.ComponentModel.DataAnnotations.Required]
        public string AuthorName { get; set; }

        /// <summary>
        /// Unlike EndDate this is non-nullable, so a payload with no "startDate" reads as
        /// default(DateTimeOffset), which is DateTimeOffset.MinValue.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("startDate")]
        [global::System.ComponentModel.DataAnnotations.Required]
        public System.DateTimeOffset StartDate { get; set; }

        /// <summary>
        /// Null whenever the JSON omits "endDate" or sends null for it.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("endDate")]
        public System.DateTimeOffset? EndDate { get; set; }

        /// <summary>
        /// Has no initializer, so unlike Actions and Services this list is null whenever the JSON
        /// omits "errorMessage".
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("errorMessage")]
        public System.Collections.Generic.IReadOnlyList<WorkflowError> ErrorMessage { get; set; }

        [global::System.Text.Json.Serialization.JsonPropertyName("operation")]
        [global::System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
        public DeploymentOperation Operation { get; set; }

        /// <summary>
        /// Neither nullable nor required, so a missing field reads as false.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("supportsAutomaticActivation")]
        public bool SupportsAutomaticActivation { get; set; }

        /// <summary>
        /// Created on first read of AdditionalProperties, so callers get an empty dictionary rather
        /// than null, even after the setter is given null.
        /// </summary>
        private System.Collections.Generic.IDictionary<string, object> _additionalProperties;

        /// <summary>
        /// Collects JSON properties that match no other member, as JsonElement values, and writes
        /// them back out on serialization, so unknown fields are kept through a round trip.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonExtensionData]
        public System.Collections.Generic.IDictionary<string, object> AdditionalProperties
        {
            get { return _additionalProperties ?? (_additionalProperties = new System.Collections.Generic.Dictionary<string, object>()); }
            set { _additionalProperties = value; }
        }

        /// <summary>
        /// Initialized empty so an absent "actions" field yields an empty list, though an explicit
        /// null in the JSON still sets it to null.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("actions")]
        [global::System.ComponentModel.DataAnnotations.Required]
        public System.Collections.Generic.IReadOnlyList<WorkflowAction> Actions { get; set; } = new System.Collections.Generic.List<WorkflowAction>();

        /// <summary>
        /// Holds one entry per service in the run and behaves like Actions when "services" is
        /// absent or null.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("services")]
        [global::System.ComponentModel.DataAnnotations.Required]
        public System.Collections.Generic.IReadOnlyList<DeploymentRunServiceStatus> Services { get; set; } = new System.Collections.Generic.List<DeploymentRunServiceStatus>();

    }
    #pragma warning restore 1591
}
