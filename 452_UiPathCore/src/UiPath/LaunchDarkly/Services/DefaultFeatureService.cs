/*
 * A feature service that answers only from the configured flag registry and returns default
 * evaluations. It reads the settings once from IOptions at construction, so later changes to the
 * options are not seen.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;
using UiPath.Core.FeatureGovernance.Definition;
using UiPath.Core.FeatureGovernance.Model;
using UiPath.Core.FeatureGovernance.Settings;
using UiPath.Core.Logging;

namespace UiPath.LaunchDarkly.Services
{
    public class DefaultFeatureService : IFeatureService
    {
        private readonly FeatureGovernanceSettings _featureGovernanceSettings;
        private const string FeatureUnRegisteredMessage = "Feature {0} is not registered";

        public DefaultFeatureService(IOptions<FeatureGovernanceSettings> options)
        {
            _featureGovernanceSettings = options.Value;
        }

        public async Task<IFeatureFlagEvaluation> IsFeatureEnabledAsync(string featureName, UserIdentificationContext userIdentifierDto)
        {
            // The match is case-sensitive and ordinal through string.Equals and takes the first
            // setting with that key, so a later duplicate is never returned.
            var featureFlagDefaultValueSetting = _featureGovernanceSettings.FeatureFlagSettings.FirstOrDefault(x => x.FeatureFlagKey.Equals(featureName));
            // An unregistered name logs a warning and returns an unknown evaluation, which is
            // disabled and has an empty name, instead of throwing.
            if (featureFlagDefaultValueSetting == null)
            {
                UiLogger.LogWarning(string.Format(FeatureUnRegisteredMessage, featureName));
                return new UnknownFeatureFlagEvaluation();
            }

            return await Task.FromResult(new DefaultFeatureFlagEvaluation(featureFlagDefaultValueSetting));
        }

        public IEnumerable<IFeatureFlagEvaluation> GetFeatures(UserIdentificationContext userIdentifierDto)
        {
            var featureFlags = new List<IFeatureFlagEvaluation>();
            // Adds one default evaluation for each configured setting, in configuration order,
            // keeping any duplicates.
            foreach (var featureFlagSetting in _featureGovernanceSettings.FeatureFlagSettings)
                featureFlags.Add(new DefaultFeatureFlagEvaluation(featureFlagSetting));

            return featureFlags;
        }
    }
}
