/*
 * Provider contract that evaluates feature flags for a user context against configured flag
 * settings, either for many settings at once or for a single setting.
 */
using System.Collections.Generic;
using UiPath.Core.FeatureGovernance.Model;
using UiPath.Core.FeatureGovernance.Settings;

namespace UiPath.Core.FeatureGovernance.Definition
{
    public interface IFeatureProvider
    {
        IEnumerable<IFeatureFlagEvaluation> GetFeatures(UserIdentificationContext userIdentifierContext, IEnumerable<FeatureFlagSetting> featureFlagSettings);
        IFeatureFlagEvaluation IsFeatureEnabled(FeatureFlagSetting featureFlagSetting, UserIdentificationContext userIdentifierContext);
    }
}
