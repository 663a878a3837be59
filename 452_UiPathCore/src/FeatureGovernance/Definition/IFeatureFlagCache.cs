/*
 * An asynchronous cache of feature flag evaluations, read by flag name and written from an
 * evaluation.
 */
using System.Threading.Tasks;

namespace UiPath.Core.FeatureGovernance.Definition
{
    public interface IFeatureFlagCache
    {
        Task<IFeatureFlagEvaluation> GetByNameAsync(string name);
        Task SetByNameAsync(IFeatureFlagEvaluation featureFlagEvaluation);
    }
}
