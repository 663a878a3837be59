namespace UiPath.IdentityServer.PartitionMerge;

/// <summary>
/// The user kinds of the identity users table that the merger tells apart. No file gives their stored
/// numbers: they follow the table's own user type (part 134: 0 a user, 2 a directory user) and the
/// identity client model's order (part 049: 4 a robot account, 5 an application).
/// </summary>
public enum UserType
{
    Local = 0,
    DirectoryFederated = 2,
    RobotAccount = 4,
    Service = 5
}
