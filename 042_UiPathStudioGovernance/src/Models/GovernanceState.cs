namespace UiPath.Studio.Governance.Models
{
    /// <summary>
    /// Where the governance policy in force came from.
    /// </summary>
    public enum GovernanceState
    {
        Unavailable,
        Error,
        CacheFallbackActivated,
        CacheLoaded,
        SameLoaded,
        NewLoaded,
    }
}
