using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace UiPath.ResourceBuilder.Clients.AutomationSolutions;

[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.3.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
public class ProjectImportStatusDto
{
    private System.Collections.Generic.IDictionary<string, object>? _additionalProperties;

    [JsonPropertyName("importStatus")]
    [Required(AllowEmptyStrings = true)]
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public ProjectImportStatus ImportStatus { get; set; }

    private System.Collections.Generic.IReadOnlyList<ImportResultResourceIdentifierError> _failed = new System.Collections.Generic.List<ImportResultResourceIdentifierError>();

    [JsonPropertyName("failed")]
    [Required]
    public System.Collections.Generic.IReadOnlyList<ImportResultResourceIdentifierError> Failed
    {
        get
        {
            return _failed;
        }

        set
        {
            _failed = value;
        }
    }

    private System.Collections.Generic.IReadOnlyList<ImportResultResourceIdentifier> _completed = new System.Collections.Generic.List<ImportResultResourceIdentifier>();

    [JsonPropertyName("completed")]
    [Required]
    public System.Collections.Generic.IReadOnlyList<ImportResultResourceIdentifier> Completed
    {
        get
        {
            return _completed;
        }

        set
        {
            _completed = value;
        }
    }

    private System.Collections.Generic.IReadOnlyList<ImportResultResourceIdentifier> _inProgress = new System.Collections.Generic.List<ImportResultResourceIdentifier>();

    [JsonPropertyName("inProgress")]
    [Required]
    public System.Collections.Generic.IReadOnlyList<ImportResultResourceIdentifier> InProgress
    {
        get
        {
            return _inProgress;
        }

        set
        {
            _inProgress = value;
        }
    }

    [JsonExtensionData]
    public System.Collections.Generic.IDictionary<string, object> AdditionalProperties
    {
        get { return _additionalProperties ?? (_additionalProperties = new System.Collections.Generic.Dictionary<string, object>()); }
        set { _additionalProperties = value; }
    }
}
