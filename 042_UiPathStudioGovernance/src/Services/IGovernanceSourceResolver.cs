namespace UiPath.Studio.Governance.Services
{
    /// <summary>
    /// A place a governance policy can be loaded from.
    /// </summary>
    public interface IGovernanceSourceResolver
    {
        string Source { get; }

        bool HasSource { get; }

        void ResetSource();
    }
}
