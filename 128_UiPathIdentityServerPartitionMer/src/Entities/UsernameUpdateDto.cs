namespace UiPath.IdentityServer.PartitionMerge.Entities;

/// <summary>
/// A new name for an account that clashes during the merge.
/// </summary>
public class UsernameUpdateDto
{
    public string Name { get; set; }

    public string UserName { get; set; }

    /// <summary>
    /// Holds a separate normalized form of UserName, which lookups may rely on.
    /// </summary>
    public string NormalizedUserName { get; set; }

    // used to indicate the type of account being updated. It is one of UsernameUpdateType
    public string UsernameUpdateType { get; set; }
}
