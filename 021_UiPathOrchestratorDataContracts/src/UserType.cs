namespace UiPath.Orchestrator.DataContracts;

/// <summary>
/// Kind of an orchestrator user. The numbers are those of the identity service's user types, to
/// which a user is synced (a directory group is its directory group).
/// </summary>
public enum UserType
{
    User = 0,
    DirectoryUser = 2,
    Group = 3,

    /// <summary>A user defined in the orchestrator itself (the provisioners' name of User).</summary>
    UserDefined = User,

    /// <summary>A user of a directory (the provisioners' name of DirectoryUser).</summary>
    Directory = DirectoryUser,
}
