namespace UiPath.IdentityServer.Directory.Active;

/// <summary>
/// The Active Directory settings the client reads (the host's Directory.ActiveDirectory.* values).
/// </summary>
public class ActiveDirectoryAdapterSettings
{
    /// <summary>
    /// "TokenGroups" reads the user's token groups; any other value reads the principal's
    /// authorization groups.
    /// </summary>
    public string GroupMembershipFetchStrategy { get; set; }

    public int CacheExpirationTimeSeconds { get; set; }

    public int AuthorizationGroupsCacheExpireHours { get; set; }

    public int SearchInputMinimumLength { get; set; }

    public int SearchResultsTimeLimitSeconds { get; set; }
}
