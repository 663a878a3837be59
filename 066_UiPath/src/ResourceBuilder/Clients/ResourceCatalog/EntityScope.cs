using System.CodeDom.Compiler;
using System.Runtime.Serialization;

namespace UiPath.ResourceBuilder.Clients.ResourceCatalog;

/// <summary>
/// Represents the scope of the entity.
/// </summary>
[GeneratedCode("NJsonSchema", "14.5.0.0 (NJsonSchema v11.4.0.0 (Newtonsoft.Json v13.0.0.0))")]
public enum EntityScope
{
    [EnumMember(Value = "Account")]
    Account = 0,
    [EnumMember(Value = "Tenant")]
    Tenant = 1,
    [EnumMember(Value = "Folder")]
    Folder = 2,
}
