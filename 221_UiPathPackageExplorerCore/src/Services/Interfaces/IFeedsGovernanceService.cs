namespace UiPath.PackageExplorer.Core.Services.Interfaces
{
    /// <summary>
    /// Applies the organisation's governance policy to the feeds.
    /// </summary>
    public interface IFeedsGovernanceService
    {
        /// <summary>
        /// Prepares the user's NuGet configuration for the policy, before the feeds are read from it.
        /// </summary>
        void TrySetupUserNuGetConfig();

        IEnumerable<IFeed> Process(IEnumerable<IFeed> feeds);
    }
}
