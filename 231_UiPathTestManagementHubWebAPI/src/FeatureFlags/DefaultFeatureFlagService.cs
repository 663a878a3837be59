/*
 * Decides whether a feature is on by reading the feature-flags configuration, and implements both
 * IDefaultFeatureFlagService and IFeatureFlagService. The constructor builds a fixed map from each
 * known Feature to a selector over FeatureFlagsConfiguration. IsEnabled runs the selector against
 * the monitor's current value, so configuration reloads take effect without rebuilding the
 * service. GetFeatureFlags calls IsEnabled once for each requested feature.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.FeatureFlags;

namespace UiPath.TestManagementHub.WebAPI.FeatureFlags
{
    public class DefaultFeatureFlagService : IDefaultFeatureFlagService, IFeatureFlagService
    {
        private readonly IOptionsMonitor<FeatureFlagsConfiguration> _featureFlagsConfiguration;

        private readonly Dictionary<Feature, Func<FeatureFlagsConfiguration, bool>> _featureFlags;

        public DefaultFeatureFlagService(
            IOptionsMonitor<FeatureFlagsConfiguration> featureFlags,
            IOptions<PlatformConfiguration> platformConfigOptions)
        {
            _featureFlagsConfiguration = featureFlags;

            // SignalR is the only entry that also needs the platform's CloudEnabled setting; for
            // example, SignalR set to true with CloudEnabled set to false yields false. The
            // platform options come through IOptions rather than a monitor, so only the
            // feature-flags half of that check follows reloads.
            _featureFlags = new()
            {
                { Feature.MultiTenancy, c => c.Multitenancy },
                { Feature.NotificationService, c => c.NotificationService },
                { Feature.SignalR, c => platformConfigOptions.Value.CloudEnabled && c.SignalR },
                { Feature.EnableOrchestratorDataSync, c => c.EnableOrchestratorDataSync },
                { Feature.SAPConnector, c => c.SAPConnector },
                { Feature.SAPChangeImpactMining, c => c.SAPChangeImpactMining },
                { Feature.CustomRoles, c => c.CustomRoles },
                { Feature.ActivityCoverage, c => c.ActivityCoverage },
                { Feature.ReExecution, c => c.ReExecution },
                { Feature.PendingExecution, c => c.PendingExecution },
                { Feature.AIGenTCEnabled, c => c.AIGenTCEnabled },
                { Feature.RPATenantProcessMap, c => c.RPATenantProcessMap },
                { Feature.ParameterizeTests, c => c.ParameterizeTests },
                { Feature.EnforceExecutionOrder, c => c.EnforceExecutionOrder },
                { Feature.TenantLevelRbac, c => c.TenantLevelRbac },
                { Feature.InsightsEnabled, c => c.InsightsEnabled },
                { Feature.OverrideResult, c => c.OverrideResult },
                { Feature.ConnectorDeprecationEnabled, c => c.ConnectorDeprecationEnabled }
            };
        }

        public bool IsEnabled(Feature feature)
        {
            // A feature with no entry in the map leaves featureFlag null, so IsEnabled returns
            // false instead of throwing.
            _featureFlags.TryGetValue(feature, out var featureFlag);

            return featureFlag != null && featureFlag(_featureFlagsConfiguration.CurrentValue);
        }

        /// <summary>
        /// ToDictionary throws an ArgumentException if the same feature appears twice in the input.
        /// </summary>
        public IDictionary<Feature, bool> GetFeatureFlags(IEnumerable<Feature> features) =>
            features.ToDictionary(f => f, f => IsEnabled(f));
    }
}
