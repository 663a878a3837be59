using System.Threading.Tasks;

namespace UiPath.Orchestrator.Core.FeatureFlags
{
    /// <summary>
    /// The only feature that was only exposed in the FeatureFlag table to use it in the API Checker
    /// </summary>
    public interface IPersonalWorkspaceFeatureChecker
    {
        /// <summary>
        /// Checks if the PW feature is enabled
        /// </summary>
        Task<bool> IsPWFeatureEnabledAsync(int? tenantId);

        /// <summary>
        /// Ensures that PW has been enabled
        /// </summary>
        Task EnsureFeatureEnabledAsync(int? tenantId);
    }
}
