using System.CodeDom.Compiler;
using System.Runtime.Serialization;

namespace UiPath.ResourceBuilder.Clients.FirstPartyService;

/// <summary>
/// Represents the action of a dependency.
/// </summary>
[GeneratedCode("NJsonSchema", "14.0.3.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
public enum DeploymentAction
{
    [EnumMember(Value = "Install")]
    Install = 0,
    [EnumMember(Value = "Link")]
    Link = 1,
    [EnumMember(Value = "Uninstall")]
    Uninstall = 2,
    [EnumMember(Value = "Unlink")]
    Unlink = 3,
    [EnumMember(Value = "Merge")]
    Merge = 4,
    [EnumMember(Value = "UseExisting")]
    UseExisting = 5,
}
