using System.CodeDom.Compiler;
using System.Runtime.Serialization;

namespace UiPath.ResourceBuilder.Clients.ResourceCatalog;

/// <summary>
/// Instructs the system to stop or continue provisioning when local resource errors occurs.
/// </summary>
[GeneratedCode("NJsonSchema", "14.5.0.0 (NJsonSchema v11.4.0.0 (Newtonsoft.Json v13.0.0.0))")]
public enum ActionAfterFailure
{
    [EnumMember(Value = "Stop")]
    Stop = 0,
    [EnumMember(Value = "Continue")]
    Continue = 1,
    [EnumMember(Value = "Retry")]
    Retry = 2,
}
