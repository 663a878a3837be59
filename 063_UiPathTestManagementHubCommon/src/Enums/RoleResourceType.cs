namespace UiPath.TestManagementHub.Common.Enums;

using System.Runtime.Serialization;

public enum RoleResourceType
{
    /// <summary>
    /// EnumMember sets the serialized text used by serializers that honor it.
    /// </summary>
    [EnumMember(Value = "Project")]
    Project = 0,
    
    [EnumMember(Value = "Tenant")]
    Tenant = 1,
}
