/*
 * Contract reporting whether a given Feature is enabled, as a bool.
 */
using UiPath.TestManagementHub.Common.FeatureFlags;

namespace UiPath.TestManagementHub.WebAPI.FeatureFlags;

public interface IDefaultFeatureFlagService
{
     bool IsEnabled(Feature feature);
}
