using System.CodeDom.Compiler;
using System.Runtime.Serialization;

namespace UiPath.ResourceBuilder.Clients.ResourceCatalog;

/// <summary>
/// Represents the search indexing state of an entity.
/// </summary>
[GeneratedCode("NJsonSchema", "14.5.0.0 (NJsonSchema v11.4.0.0 (Newtonsoft.Json v13.0.0.0))")]
public enum EntitySearchState
{
    [EnumMember(Value = "Indexed")]
    Indexed = 0,
    [EnumMember(Value = "Hidden")]
    Hidden = 1,
}
