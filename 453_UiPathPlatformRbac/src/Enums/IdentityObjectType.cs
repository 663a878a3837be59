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
    DirectoryRobotUser
}
