using System.Threading.Tasks;

namespace UiPath.Orchestrator.Core.FeatureFlags
{
    /// <summary>
    /// Answers whether a feature flag is on.
    /// </summary>
    public interface IUiFeatureChecker
    {
        /// <summary>
        /// Application-wide value of the flag, whatever the current tenant.
        /// </summary>
        Task<bool> IsApplicationFeatureEnabledAsync(string featureName);

        /// <summary>
        /// Application-wide value of the flag, waited for.
        /// </summary>
        bool IsApplicationFeatureEnabled(string featureName) => IsApplicationFeatureEnabledAsync(featureName).GetAwaiter().GetResult();

        /// <summary>
        /// Value of the flag for the current tenant.
        /// </summary>
        Task<bool> IsEnabledAsync(string featureName);

        /// <summary>
        /// Application-wide numeric value of a feature (e.g. a phase); 0 when it holds no number.
        /// </summary>
        Task<int> GetApplicationFeatureValueAsync(string featureName);
    }
}
