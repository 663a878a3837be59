/*
 * Describes one property in a resource spec: its type string, validation limits, choices, display
 * hints and default. The JsonIgnore'd flags classify the type string through GetStandardType.
 * GetDefaultValue derives a fallback value when none is configured, and
 * ManageSpecPropertiesCategory normalizes categories across a whole spec.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json;
using System.Text.Json.Serialization;
using UiPath.Solutions.Core.Abstractions.Domain.ValueObjects;

namespace UiPath.Solutions.Core.Abstractions;

public class ResourcePropertyMetadata
{
    [Required]
    public string Property { get; set; }

    /// <summary>
    /// The value is expected to be one of the standard strings from ResourceTypeExtensions.
    /// GetDefaultValue throws on any other value.
    /// </summary>
    [Required]
    public string Type { get; set; }

    public string ReferenceKind { get; set; }

    public string ArrayResourceType { get; set; }

    [Required]
    public bool Required { get; set; }

    public bool? ReadOnly { get; set; }

    public bool? Hidden { get; set; }

    public int? DisplayOrder { get; set; }

    public string[] Symbols { get; set; }

    public string RegularExpression { get; set; }

    public int? Minimum { get; set; }

    public int? Maximum { get; set; }

    public LookupStrategy? LookupStrategy { get; set; }

    public string ComponentRenderer { get; set; }

    public bool? LookupFilter { get; set; }

    public object DefaultValue { get; set; }

    public bool IsDesignTimeEditable { get; set; }

    /// <summary>
    /// The category is read and written as its enum name rather than as a number.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public SpecPropertyCategory? PropertyCategory { get; set; }

    public string ChoiceType { get; set; }

    public HashSet<Choice> Choices { get; set; }

    public bool? DesignTimeReadOnly { get; set; }
    
    [SwaggerIgnore]
    [JsonIgnore]
    public bool IsSingleReferenceProperty => this.Type == ResourceType.ReferenceType.GetStandardType() || this.Type == ResourceType.FileReferenceType.GetStandardType();
    
    [SwaggerIgnore]
    [JsonIgnore]
    public bool IsListOfReferenceProperties => this.Type == ResourceType.ArrayType.GetStandardType() && (this.ArrayResourceType == ResourceType.ReferenceType.GetStandardType() || Enum.TryParse<ResourceType>(this.ArrayResourceType, ignoreCase: true, out var resourceType) && resourceType == ResourceType.ReferenceType);
    
    [SwaggerIgnore]
    [JsonIgnore]
    public bool IsAnyReferenceProperty => this.IsSingleReferenceProperty || this.IsListOfReferenceProperties;

    [SwaggerIgnore]
    [JsonIgnore]
    public bool IsSecretProperty => this.Type == ResourceType.SecretType.GetStandardType();
    
    [SwaggerIgnore]
    [JsonIgnore]
    public bool IsReadOnly => this.ReadOnly ?? false;

    [SwaggerIgnore]
    [JsonIgnore]
    public bool IsDesignTimeReadOnly => this.DesignTimeReadOnly ?? false;

    [SwaggerIgnore]
    [JsonIgnore]
    public bool IsString => this.Type == ResourceType.StringType.GetStandardType();

    [SwaggerIgnore]
    [JsonIgnore]
    public bool IsMultiselect => this.Type == ResourceType.MultiselectType.GetStandardType();

    [SwaggerIgnore]
    [JsonIgnore]
    public bool IsFileReferenceProperty => this.Type == ResourceType.FileReferenceType.GetStandardType()
        && this.ReferenceKind == "file";

    /// <summary>
    /// A configured default is returned as is, except for reference types. For those it is
    /// round-tripped through JSON into a ReferencePropertyValue and then converted with ToObject.
    /// With no default, every numeric type gets a boxed int 0, booleans get false, tags get an
    /// empty array, and enums get the first symbol or null. All other types get null.
    /// </summary>
    public object GetDefaultValue()
    {
        if (this.DefaultValue is not null)
        {
            if (ResourceTypeExtensions.ToResourceType(this.Type) == ResourceType.ReferenceType)
            {
                return JsonSerializer.Deserialize<ReferencePropertyValue>(JsonSerializer.Serialize(this.DefaultValue), AppJsonSerializerOptions.Default)?.ToObject();
            }

            return this.DefaultValue;
        }

        return ResourceTypeExtensions.ToResourceType(this.Type) switch
        {
            ResourceType.IntType or
            ResourceType.LongType or
            ResourceType.FloatType or
            ResourceType.DoubleType => (object)0,

            ResourceType.BooleanType => (object)false,
            ResourceType.TagsType => (object)Array.Empty<string>(),
            ResourceType.EnumType => (object)this.Symbols?.FirstOrDefault(),

            _ => null
        };
    }

    /// <summary>
    /// Edits the array in place. If any entry has a real category, only the missing or Undefined
    /// ones become Advanced, so [Basic, null] becomes [Basic, Advanced]. Otherwise every entry
    /// becomes Basic, so [null, Undefined] becomes [Basic, Basic].
    /// </summary>
    public static void ManageSpecPropertiesCategory(ResourcePropertyMetadata[] properties)
    {
        if (properties.ToList().Exists(x => x.PropertyCategory is not null && x.PropertyCategory != SpecPropertyCategory.Undefined))
        {
            Array.ForEach(properties,
                property => property.PropertyCategory = property.PropertyCategory is null or SpecPropertyCategory.Undefined
                    ? SpecPropertyCategory.Advanced
                    : property.PropertyCategory);
        }
        else
        {
            Array.ForEach(properties, property => property.PropertyCategory = SpecPropertyCategory.Basic);
        }
    }

    [SwaggerIgnore]
    [JsonExtensionData]
    public Dictionary<string, object> ExtensionData { get; set; } = [];
}
