using System.CodeDom.Compiler;
using System.Runtime.Serialization;

namespace UiPath.ResourceBuilder.Clients.ResourceCatalog;

/// <summary>
/// Represents the sync mode.
/// </summary>
[GeneratedCode("NJsonSchema", "14.5.0.0 (NJsonSchema v11.4.0.0 (Newtonsoft.Json v13.0.0.0))")]
public enum DataSyncMode
{
    [EnumMember(Value = "Sync")]
    Sync = 0,
    [EnumMember(Value = "ReplaceAndSync")]
    ReplaceAndSync = 1,
}
