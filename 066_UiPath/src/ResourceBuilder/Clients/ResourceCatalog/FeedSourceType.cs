using System.CodeDom.Compiler;
using System.Runtime.Serialization;

namespace UiPath.ResourceBuilder.Clients.ResourceCatalog;

/// <summary>
/// Represents the type of the feed source.
/// </summary>
[GeneratedCode("NJsonSchema", "14.5.0.0 (NJsonSchema v11.4.0.0 (Newtonsoft.Json v13.0.0.0))")]
public enum FeedSourceType
{
    [EnumMember(Value = "Folders")]
    Folders = 0,
    [EnumMember(Value = "Entities")]
    Entities = 1,
}
