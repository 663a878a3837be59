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

    /// <summary>
    /// Kinds of role that the role migrations and role management write.
    /// </summary>
    [EnumMember(Value = "Advanced")]
    Advanced = 2,

    [EnumMember(Value = "Platform")]
    Platform = 3,

    [EnumMember(Value = "Custom")]
    Custom = 4,
}
