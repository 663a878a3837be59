using System.CodeDom.Compiler;
using System.Runtime.Serialization;

namespace UiPath.ResourceBuilder.Clients.ResourceCatalog;

/// <summary>
/// Represents the type of the folder.
/// </summary>
[GeneratedCode("NJsonSchema", "14.5.0.0 (NJsonSchema v11.4.0.0 (Newtonsoft.Json v13.0.0.0))")]
public enum FolderType
{
    [EnumMember(Value = "Standard")]
    Standard = 0,
    [EnumMember(Value = "Personal")]
    Personal = 1,
    [EnumMember(Value = "Virtual")]
    Virtual = 2,
    [EnumMember(Value = "Solution")]
    Solution = 3,
    [EnumMember(Value = "DebugSolution")]
    DebugSolution = 4,
}
