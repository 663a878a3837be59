namespace UiPath.Orchestrator.DataContracts;

/// <summary>
/// How a user came to be: added by hand, or provisioned automatically from a directory group.
/// </summary>
public enum UserProvisionType
{
    Manual,
    Automatic,
}
