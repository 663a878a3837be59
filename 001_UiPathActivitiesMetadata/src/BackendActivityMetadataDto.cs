/*
 * Defines the JSON shapes for per-activity backend metadata. Each activity record holds a list of
 * property records, and a property may carry a conversion pair that is written under the names
 * "converted" and "original". Status is left out of the JSON, so it exists only in memory.
 */
namespace UiPath.ActivitiesMetadata
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Text.Json.Serialization;

    using UiPath.ActivitiesMetadata.Shared;

    public class BackendActivityMetadataDto
    {
        public string FullName { get; set; }

        public string ActivityIdRef { get; set; }

        public bool IsCollapsed { get; set; }

        /// <summary>
        /// Defaults to true, so a payload that lacks this field deserializes as enabled.
        /// </summary>
        public bool IsEnabled { get; set; } = true;

        public bool RequiresConfiguration { get; set; }

        [JsonIgnore]
        public MetadataStatus Status { get; set; }


        /// <summary>
        /// A new instance starts with an empty list, so callers can add entries without a null
        /// check.
        /// </summary>
        public List<BackendPropertyMetadataDto> PropertiesBackendMetadata { get; set; } = new();
    }
    
    [ExcludeFromCodeCoverage]
    public class BackendPropertyMetadataDto
    {
        public string PropertyName { get; set; }
        public RenderType RenderType { get; set; }
        public string Widget { get; set; }
        /// <summary>
        /// Left out of the JSON when null, so a property with no conversion writes no Conversion
        /// key.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public BackendPropertyConversionMetadata Conversion { get; set; }
    }
    
    [ExcludeFromCodeCoverage]
    public class BackendPropertyConversionMetadata
    {
        [JsonPropertyName("converted")]
        public string ConvertedExpression { get; set; }
        
        [JsonPropertyName("original")]
        public string OriginalExpression { get; set; }
    }

    public enum RenderType
    {
        Widget,
        Variable,
        Mapping,
        Expression,
        Dynamic,
    }
}
