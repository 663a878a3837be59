using System.CodeDom.Compiler;
using System.Runtime.Serialization;

namespace UiPath.ResourceBuilder.Clients.FirstPartyService;

[GeneratedCode("NJsonSchema", "14.0.3.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
public enum DeploymentResourceValidationAction
{
    [EnumMember(Value = "RenameExisting")]
    RenameExisting = 0,
    [EnumMember(Value = "RenameInSolution")]
    RenameInSolution = 1,
    [EnumMember(Value = "UseExisting")]
    UseExisting = 2,
    [EnumMember(Value = "FixConfiguration")]
    FixConfiguration = 3,
    [EnumMember(Value = "Delete")]
    Delete = 4,
    [EnumMember(Value = "SkipDelete")]
    SkipDelete = 5,
    [EnumMember(Value = "MergeConfiguration")]
    MergeConfiguration = 6,
}
