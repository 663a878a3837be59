namespace UiPath.ResourceBuilder.Clients.AutomationSolutions
{
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.3.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public class DeploymentResource
    {
        private System.Collections.Generic.IDictionary<string, object> _additionalProperties;

        [System.Text.Json.Serialization.JsonPropertyName("name")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        [System.ComponentModel.DataAnnotations.StringLength(256)]
        public string Name { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("key")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        [System.ComponentModel.DataAnnotations.StringLength(256)]
        public string Key { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("description")]
        public string Description { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("deployment")]
        [System.ComponentModel.DataAnnotations.Required]
        public Deployment Deployment { get; set; } = new Deployment();

        [System.Text.Json.Serialization.JsonPropertyName("apiVersion")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        [System.ComponentModel.DataAnnotations.StringLength(256)]
        public string ApiVersion { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("serviceId")]
        public long ServiceId { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("kind")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        [System.ComponentModel.DataAnnotations.StringLength(256)]
        public string Kind { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("type")]
        [System.ComponentModel.DataAnnotations.StringLength(256)]
        public string Type { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("spec")]
        [System.ComponentModel.DataAnnotations.Required]
        public string Spec { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("dependencies")]
        public string Dependencies { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("runtimeDependencies")]
        public string RuntimeDependencies { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("lastModificationTime")]
        public System.DateTimeOffset? LastModificationTime { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("lastModifierUserKey")]
        public System.Guid? LastModifierUserKey { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("deletionTime")]
        public System.DateTimeOffset? DeletionTime { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("deleterUserKey")]
        public System.Guid? DeleterUserKey { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("isDeleted")]
        public bool IsDeleted { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("creationTime")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public System.DateTimeOffset CreationTime { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("creatorUserKey")]
        public System.Guid? CreatorUserKey { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("id")]
        public long Id { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("isPersisted")]
        public bool IsPersisted { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("serviceKey")]
        [System.ComponentModel.DataAnnotations.StringLength(256)]
        public string ServiceKey { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("previousKey")]
        [System.ComponentModel.DataAnnotations.StringLength(256)]
        public string PreviousKey { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("deploymentId")]
        public long DeploymentId { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("resourceReplacementId")]
        public long? ResourceReplacementId { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("installedConfigurationId")]
        public long? InstalledConfigurationId { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("deploymentAction")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        [System.Text.Json.Serialization.JsonConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
        public DeploymentAction DeploymentAction { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("upgradeState")]
        [System.Text.Json.Serialization.JsonConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
        public DeploymentUpgradeState? UpgradeState { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("upgradeConfigurationSource")]
        [System.Text.Json.Serialization.JsonConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
        public ResetConfigurationSource? UpgradeConfigurationSource { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("resourceReplacement")]
        public DeploymentResourceReplacement ResourceReplacement { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("folders")]
        [System.ComponentModel.DataAnnotations.Required]
        public System.Collections.Generic.IReadOnlyList<DeploymentResourceFolder> Folders { get; set; } = new System.Collections.Generic.List<DeploymentResourceFolder>();

        [System.Text.Json.Serialization.JsonPropertyName("files")]
        [System.ComponentModel.DataAnnotations.Required]
        public System.Collections.Generic.IReadOnlyList<DeploymentFile> Files { get; set; } = new System.Collections.Generic.List<DeploymentFile>();

        [System.Text.Json.Serialization.JsonPropertyName("resourceValidation")]
        public DeploymentResourceValidation ResourceValidation { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("locks")]
        [System.ComponentModel.DataAnnotations.Required]
        public System.Collections.Generic.IReadOnlyList<string> Locks { get; set; } = new System.Collections.Generic.List<string>();

        [System.Text.Json.Serialization.JsonExtensionData]
        public System.Collections.Generic.IDictionary<string, object> AdditionalProperties
        {
            get { return _additionalProperties ?? (_additionalProperties = new System.Collections.Generic.Dictionary<string, object>()); }
            set { _additionalProperties = value; }
        }
    }
}
