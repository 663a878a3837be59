/*
 * Service contract for flag checks in a user context: one flag looked up asynchronously by name,
 * or all flags at once.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Core.FeatureGovernance.Model;

namespace UiPath.Core.FeatureGovernance.Definition
{
    public interface IFeatureService
    {
        Task<IFeatureFlagEvaluation> IsFeatureEnabledAsync(string featureName, UserIdentificationContext userIdentifierDto);
        IEnumerable<IFeatureFlagEvaluation> GetFeatures(UserIdentificationContext userIdentifierDto);
    }
}
