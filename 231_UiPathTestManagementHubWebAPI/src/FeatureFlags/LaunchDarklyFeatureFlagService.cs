/*
 * Evaluates feature flags through LaunchDarkly for the tenant and user of the current operation.
 * Each IsEnabled call builds a LaunchDarkly user from the operation context. It then asks the
 * shared client for a boolean variation keyed by the feature's name, passing the default service's
 * answer as the fallback. GetFeatureFlags calls IsEnabled once for each requested feature.
 */
using System.Collections.Generic;
using System.Linq;
using LaunchDarkly.Sdk;
using TH = LaunchDarkly.Sdk.Server;
using UiPath.TestManagementHub.Common.FeatureFlags;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.WebAPI.FeatureFlags
{
    public sealed class LaunchDarklyFeatureFlagService : IFeatureFlagService
    {
        private const string TestManagerKey = "TestManager";

        private readonly ILaunchDarklyClient _launchDarklyClient;
        private readonly IOperationContextAccessor _operationContextAccessor;
        private readonly IDefaultFeatureFlagService _defaultFeatureFlagService;

        public LaunchDarklyFeatureFlagService(
            ILaunchDarklyClient launchDarklyClient,
            IOperationContextAccessor operationContextAccessor,
            IDefaultFeatureFlagService defaultFeatureFlagService)
        {
            _launchDarklyClient = launchDarklyClient;
            _operationContextAccessor = operationContextAccessor;
            _defaultFeatureFlagService = defaultFeatureFlagService;
        }

        /// <summary>
        /// The default value is computed on every call, before LaunchDarkly is asked. BoolVariation
        /// returns it when the flag cannot be evaluated.
        /// </summary>
        public bool IsEnabled(Feature feature) =>
            _launchDarklyClient
                .GetClient()
                .BoolVariation(feature.Name, CreateUser(), _defaultFeatureFlagService.IsEnabled(feature));

        public IDictionary<Feature, bool> GetFeatureFlags(IEnumerable<Feature> features) =>
            features.ToDictionary(f => f, f => IsEnabled(f));

        private User CreateUser()
        {
            // When there is no tenant, the user key is TestManager, so all operations without a
            // tenant share one evaluation context. The same value fills the TenantId attribute,
            // and UserId falls back to None when there is no user context.
            var tenantKey = _operationContextAccessor.OperationContext.TenantKey?.ToString() ?? TestManagerKey;

            return User
                .Builder(tenantKey)
                .Custom("UserId", _operationContextAccessor.OperationContext.UserContext?.UserId.ToString() ?? "None")
                .Custom("TenantId", tenantKey)
                .Build();
        }
    }
}
