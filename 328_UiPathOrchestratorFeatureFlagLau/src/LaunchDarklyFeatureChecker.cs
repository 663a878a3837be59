/*
 * Resolves feature values for tenants by layering sources. A feature must be defined in the
 * feature manager, a value stored for a positive tenant id wins, and otherwise LaunchDarkly is
 * asked for a boolean, with the feature's parsed default as fallback. The synchronous and
 * asynchronous paths mirror each other. Session-based overloads pass the session tenant id or -1,
 * and the IsEnabled family compares the resulting string to "True". Application features skip the
 * feature manager and the tenant store, and use another checker's answer as the LaunchDarkly
 * default.
 */
using System;
using System.Threading.Tasks;
using Abp.Application.Features;
using Abp.Runtime.Session;
using UiPath.Orchestrator.Core.FeatureFlags;

namespace UiPath.Orchestrator.FeatureFlag.LaunchDarkly
{
    public class LaunchDarklyFeatureChecker : IUiFeatureChecker, IFeatureChecker
    {
        private readonly IFeatureManager _featureManager;
        private readonly IFeatureValueStore _featureValueStore;
        private readonly ILaunchDarklyClient _launchDarklyClient;
        private readonly IApplicationFeatureChecker _applicationFeatureChecker;

        public LaunchDarklyFeatureChecker(IFeatureManager featureManager, IFeatureValueStore featureValueStore, ILaunchDarklyClient launchDarklyClient, IApplicationFeatureChecker applicationFeatureChecker)
        {
            _featureManager = featureManager;
            _featureValueStore = featureValueStore;
            // Starting with the null session lets the session overloads work before property
            // injection replaces AbpSession; its TenantId is then null, which maps to -1.
            AbpSession = NullAbpSession.Instance;
            _launchDarklyClient = launchDarklyClient;
            _applicationFeatureChecker = applicationFeatureChecker;
        }

        public async Task<string> GetValueAsync(int tenantId, string name)
        {
            // use -1 as a indication that we don't have a tenant id
            // tenant id 0 is considered the system tenant id
            var feature = _featureManager.Get(name);
            if (feature == null)
            {
                throw new FeatureNotDefinedException("Feature with name:" + name + " is not defined");
            }

            // check tenant level first
            if (tenantId > 0)
            {
                // Stored tenant values are returned unchanged, so they may be any string, not just
                // "True" or "False"; the IsEnabled methods then match them case-insensitively.
                var tenantLevelValue = await _featureValueStore.GetValueOrNullAsync(tenantId, feature);
                if (tenantLevelValue != null)
                {
                    return tenantLevelValue;
                }
            }

            // fallback to default value
            var defaultValue = bool.TryParse(feature.DefaultValue, out var bytes) ? bytes : false;
            var ldBoolVariation = _launchDarklyClient.BoolVariation(feature.Name, defaultValue);
            return ldBoolVariation.ToString();
        }

        public string GetValue(int tenantId, string name)
        {
            // use -1 as a indication that we don't have a tenant id
            // tenant id 0 is considered the system tenant id
            var feature = _featureManager.Get(name);
            if (feature == null)
            {
                throw new FeatureNotDefinedException("Feature with name:" + name + " is not defined");
            }

            // check tenant level first
            if (tenantId > 0)
            {
                // Same lookup as the async path; keep the two methods in step when changing
                // either.
                var tenantLevelValue = _featureValueStore.GetValueOrNull(tenantId, feature);
                if (tenantLevelValue != null)
                {
                    return tenantLevelValue;
                }
            }

            // fallback to default value
            var defaultValue = bool.TryParse(feature.DefaultValue, out var bytes) ? bytes : false;
            var ldBoolVariation = _launchDarklyClient.BoolVariation(feature.Name, defaultValue);
            return ldBoolVariation.ToString();
        }

        public Task<string> GetValueAsync(string name) => GetValueAsync(AbpSession.TenantId ?? -1, name);

        public string GetValue(string name) => GetValue(AbpSession.TenantId ?? -1, name);

        /// <summary>
        /// The comparison ignores case, so a stored "true" or "TRUE" counts as enabled, while any
        /// other string, such as "1", counts as disabled.
        /// </summary>
        public async Task<bool> IsEnabledAsync(string featureName) =>
            string.Equals(await GetValueAsync(featureName), bool.TrueString, StringComparison.OrdinalIgnoreCase);

        public bool IsEnabled(string featureName) =>
            string.Equals(GetValue(featureName), bool.TrueString, StringComparison.OrdinalIgnoreCase);

        public async Task<bool> IsEnabledAsync(int tenantId, string featureName) =>
            string.Equals(await GetValueAsync(tenantId, featureName), bool.TrueString, StringComparison.OrdinalIgnoreCase);

        public bool IsEnabled(int tenantId, string featureName) =>
            string.Equals(GetValue(tenantId, featureName), bool.TrueString, StringComparison.OrdinalIgnoreCase);

        public bool IsApplicationFeatureEnabled(string featureName)
        {
            // The application checker's answer acts only as the fallback that LaunchDarkly returns
            // when it has no value for the key.
            var defaultValue = _applicationFeatureChecker.IsEnabled(featureName);
            return _launchDarklyClient.BoolVariation(featureName, defaultValue);
        }

        /// <summary>
        /// Runs synchronously and wraps the result in a completed task.
        /// </summary>
        public Task<bool> IsApplicationFeatureEnabledAsync(string featureName) =>
            Task.FromResult(IsApplicationFeatureEnabled(featureName));

        /// <summary>
        /// Passes -1 so the tenant store is skipped; any result that does not parse as an integer
        /// yields 0.
        /// </summary>
        public async Task<int> GetApplicationFeatureValueAsync(string featureName) =>
            int.TryParse(await GetValueAsync(-1, featureName), out var value) ? value : 0;

        public IAbpSession AbpSession { get; set; }
    }
}
