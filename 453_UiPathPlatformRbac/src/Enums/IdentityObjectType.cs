namespace UiPath.Platform.Rbac.Enums;

public enum IdentityObjectType
{
    User,
    LocalUser,
    LocalGroup,
    DirectoryUser,
    DirectoryGroup,
    Robot,
    RobotAccount,
    DirectoryRobotAccount,
    DirectoryRobotUser,
    /// <summary>
    /// A group as such (the tenant's Everyone group), whichever directory holds it.
    /// </summary>
    Group
}
