using System.Threading.Tasks;
using Abp.Application.Features;
using Abp.Dependency;
using UiPath.Orchestrator.Configuration;

namespace UiPath.Orchestrator.Core.FeatureFlags
{
    /// <summary>
    /// The server's feature checker when no remote flag service is on: a tenant's feature is its
    /// stored value, else the feature's default (the framework's checker); an application feature is
    /// the server's setting of that name (<see cref="ApplicationFeatureChecker"/>).
    /// </summary>
    public class UiFeatureChecker : IUiFeatureChecker, ITransientDependency
    {
        private readonly FeatureChecker _featureChecker;
        private readonly IApplicationFeatureChecker _applicationFeatureChecker;
        private readonly ISettingsProvider _settingsProvider;

        public UiFeatureChecker(FeatureChecker featureChecker, IApplicationFeatureChecker applicationFeatureChecker, ISettingsProvider settingsProvider)
        {
            _featureChecker = featureChecker;
            _applicationFeatureChecker = applicationFeatureChecker;
            _settingsProvider = settingsProvider;
        }

        public Task<bool> IsApplicationFeatureEnabledAsync(string featureName) =>
            Task.FromResult(_applicationFeatureChecker.IsEnabled(featureName));

        public Task<bool> IsEnabledAsync(string featureName) => _featureChecker.IsEnabledAsync(featureName);

        public Task<int> GetApplicationFeatureValueAsync(string featureName) =>
            Task.FromResult(_settingsProvider.GetInt(featureName));
    }
}
