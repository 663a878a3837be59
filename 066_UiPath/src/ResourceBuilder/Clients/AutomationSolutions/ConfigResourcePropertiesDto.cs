namespace UiPath.ResourceBuilder.Clients.AutomationSolutions
{
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.3.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public class ConfigResourcePropertiesDto
    {
        private System.Collections.Generic.IDictionary<string, object>? _additionalProperties;

        [System.Text.Json.Serialization.JsonPropertyName("resourceKey")]
        [System.ComponentModel.DataAnnotations.Required]
        public string ResourceKey { get; set; } = default!;

        [System.Text.Json.Serialization.JsonPropertyName("configurationKey")]
        [System.ComponentModel.DataAnnotations.Required]
        public System.Guid ConfigurationKey { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("requiresConfiguration")]
        public bool RequiresConfiguration { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("upgradeConfigurationSource")]
        [System.Text.Json.Serialization.JsonConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
        public ResetConfigurationSource? UpgradeConfigurationSource { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("properties")]
        [System.ComponentModel.DataAnnotations.Required]
        public System.Collections.Generic.IReadOnlyList<ConfigurationPropertyDto> Properties { get; set; } = new System.Collections.Generic.List<ConfigurationPropertyDto>();

        [System.Text.Json.Serialization.JsonPropertyName("hasValidationConflict")]
        public bool HasValidationConflict { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("conflictAllowedActions")]
        public System.Collections.Generic.IReadOnlyList<DeploymentResourceValidationAction>? ConflictAllowedActions { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("selectedAction")]
        [System.Text.Json.Serialization.JsonConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
        public DeploymentResourceValidationAction? SelectedAction { get; set; }

        [System.Text.Json.Serialization.JsonExtensionData]
        public System.Collections.Generic.IDictionary<string, object> AdditionalProperties
        {
            get { return _additionalProperties ?? (_additionalProperties = new System.Collections.Generic.Dictionary<string, object>()); }
            set { _additionalProperties = value; }
        }
    }
}
