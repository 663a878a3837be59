/*
 * Reports a fixed flag set in which only MultiTenancy is on: GetFeatureFlags ignores the requested
 * features, and IsEnabled returns true for that one feature alone.
 */
using System.Collections.Generic;
using UiPath.TestManagementHub.Common.FeatureFlags;

namespace UiPath.TestManager.Provisioner.Cli.Services;

public class FeatureFlagService : IFeatureFlagService
{
    public IDictionary<Feature, bool> GetFeatureFlags(IEnumerable<Feature> features)
    {
        return new Dictionary<Feature, bool>
        {
            [Feature.MultiTenancy] = true
        };
    }

    public bool IsEnabled(Feature toggleName)
    {
        return toggleName == Feature.MultiTenancy;
    }
}
