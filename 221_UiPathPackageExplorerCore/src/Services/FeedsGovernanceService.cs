using UiPath.PackageExplorer.Core.Services.Interfaces;

namespace UiPath.PackageExplorer.Core.Services
{
    /// <summary>
    /// No governance policy reaches the package explorer in the sources (the policy service is not in
    /// them): the user's NuGet configuration is left as it is and the feeds pass unchanged.
    /// </summary>
    public sealed class FeedsGovernanceService : IFeedsGovernanceService
    {
        public void TrySetupUserNuGetConfig()
        {
        }

        public IEnumerable<IFeed> Process(IEnumerable<IFeed> feeds)
        {
            return feeds;
        }
    }
}
