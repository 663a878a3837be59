/*
 * Holds one deployment item as exchanged in JSON with the automation solutions service: its
 * identity keys, package and version data, run status and times, upgrade type and workflow
 * actions. System.Text.Json maps each property through its JsonPropertyName, and enums travel as
 * their member names. JSON fields with no matching property are kept in AdditionalProperties, so
 * they survive a read and are written back out.
 */
namespace UiPath.ResourceBuilder.Clients.AutomationSolutions
{
    #pragma warning disable 1591


    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.3.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public class DeploymentItemDto 
    {
        /// <summary>
        /// Required is a DataAnnotations marker that only acts when a validator runs, so a missing
        /// "key" on deserialization leaves Guid.Empty instead of failing.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("key")]
        [global::System.ComponentModel.DataAnnotations.Required]
        public System.Guid Key { get; set; }

        [global::System.Text.Json.Serialization.JsonPropertyName("installDeploymentKey")]
        [global::System.ComponentModel.DataAnnotations.Required]
        public System.Guid InstallDeploymentKey { get; set; }

        [global::System.Text.Json.Serialization.JsonPropertyName("name")]
        [global::System.ComponentModel.DataAnnotations.Required]
        public string Name { get; set; }

        [global::System.Text.Json.Serialization.JsonPropertyName("configurationKey")]
        [global::System.ComponentModel.DataAnnotations.Required]
        public System.Guid ConfigurationKey { get; set; }

        [global::System.Text.Json.Serialization.JsonPropertyName("packageVersionKey")]
        [global::System.ComponentModel.DataAnnotations.Required]
        public System.Guid PackageVersionKey { get; set; }

        [global::System.Text.Json.Serialization.JsonPropertyName("packageKey")]
        [global::System.ComponentModel.DataAnnotations.Required]
        public System.Guid PackageKey { get; set; }

        [global::System.Text.Json.Serialization.JsonPropertyName("packageName")]
        [global::System.ComponentModel.DataAnnotations.Required]
        public string PackageName { get; set; }

        [global::System.Text.Json.Serialization.JsonPropertyName("packageVersion")]
        [global::System.ComponentModel.DataAnnotations.Required]
        [System.Obsolete]
        public string PackageVersion { get; set; }

        [global::System.Text.Json.Serialization.JsonPropertyName("currentPackageVersion")]
        public string CurrentPackageVersion { get; set; }

        [global::System.Text.Json.Serialization.JsonPropertyName("targetPackageVersion")]
        public string TargetPackageVersion { get; set; }

        [global::System.Text.Json.Serialization.JsonPropertyName("folderPath")]
        public string FolderPath { get; set; }

        /// <summary>
        /// Nullable, so an absent or null field stays null instead of becoming Guid.Empty.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("installedRootFolderKey")]
        public System.Guid? InstalledRootFolderKey { get; set; }

        [global::System.Text.Json.Serialization.JsonPropertyName("status")]
        [global::System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
        public DeploymentStatus Status { get; set; }

        [global::System.Text.Json.Serialization.JsonPropertyName("startTime")]
        public System.DateTimeOffset? StartTime { get; set; }

        [global::System.Text.Json.Serialization.JsonPropertyName("endTime")]
        public System.DateTimeOffset? EndTime { get; set; }

        [global::System.Text.Json.Serialization.JsonPropertyName("upgradeType")]
        [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
        public DeploymentUpgradeType? UpgradeType { get; set; }

        /// <summary>
        /// Created on first read of AdditionalProperties, so the getter never returns null, even
        /// after the setter has been given null.
        /// </summary>
        private System.Collections.Generic.IDictionary<string, object> _additionalProperties;

        /// <summary>
        /// Receives every JSON property that no other member claims, as JsonElement values, and
        /// writes them back as top-level fields on serialization.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonExtensionData]
        public System.Collections.Generic.IDictionary<string, object> AdditionalProperties
        {
            get { return _additionalProperties ?? (_additionalProperties = new System.Collections.Generic.Dictionary<string, object>()); }
            set { _additionalProperties = value; }
        }

        /// <summary>
        /// Starts as an empty list so a missing "actions" field leaves no null, though an explicit
        /// JSON null still replaces it.
        /// </summary>
        [global::System.Text.Json.Serialization.JsonPropertyName("actions")]
        [global::System.ComponentModel.DataAnnotations.Required]
        public System.Collections.Generic.IReadOnlyList<WorkflowAction> Actions { get; set; } = new System.Collections.Generic.List<WorkflowAction>();

    }

    #pragma warning restore 1591
}
