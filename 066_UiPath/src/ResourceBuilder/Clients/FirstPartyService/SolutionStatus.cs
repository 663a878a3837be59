using System.CodeDom.Compiler;
using System.Runtime.Serialization;

namespace UiPath.ResourceBuilder.Clients.FirstPartyService;

/// <summary>
/// The status of the solution.
/// </summary>
[GeneratedCode("NJsonSchema", "14.0.3.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
public enum SolutionStatus
{
    [EnumMember(Value = "Installed")]
    Installed = 0,
    [EnumMember(Value = "Uninstalled")]
    Uninstalled = 1,
    [EnumMember(Value = "Installing")]
    Installing = 2,
    [EnumMember(Value = "Uninstalling")]
    Uninstalling = 3,
    [EnumMember(Value = "InstallError")]
    InstallError = 4,
    [EnumMember(Value = "UninstallError")]
    UninstallError = 5,
    [EnumMember(Value = "Unknown")]
    Unknown = 6,
}
