namespace UiPath.TestManagementHub.Common.FeatureFlags;

using System.Collections.Generic;

public interface IFeatureFlagService
{
    /// <summary>
    /// Returns the value of a feature toggle
    /// </summary>
    /// <param name="toggleName">
    /// the name of the toggle to check
    /// </param>
    bool IsEnabled(Feature toggleName);

    /// <summary>
    /// Returns one entry per requested feature, for bulk checks.
    /// </summary>
    IDictionary<Feature, bool> GetFeatureFlags(IEnumerable<Feature> features);
}
