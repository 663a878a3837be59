using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace UiPath.DocumentUnderstanding.Persistence
{
    /// <summary>
    /// Defines values for BucketDtoOptions.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum BucketDtoOptions
    {
        [EnumMember(Value = "None")]
        None,
        [EnumMember(Value = "ReadOnly")]
        ReadOnly,
        [EnumMember(Value = "AuditReadAccess")]
        AuditReadAccess,
        [EnumMember(Value = "AccessDataThroughOrchestrator")]
        AccessDataThroughOrchestrator
    }
}
