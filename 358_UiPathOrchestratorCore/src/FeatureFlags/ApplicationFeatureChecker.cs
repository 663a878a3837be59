using Abp.Dependency;
using UiPath.Orchestrator.Configuration;

namespace UiPath.Orchestrator.Core.FeatureFlags
{
    /// <summary>
    /// An application feature is the configuration's setting of the same name; a feature not
    /// configured is off.
    /// </summary>
    public class ApplicationFeatureChecker : IApplicationFeatureChecker, ITransientDependency
    {
        private readonly ISettingsProvider _settingsProvider;

        public ApplicationFeatureChecker(ISettingsProvider settingsProvider)
        {
            _settingsProvider = settingsProvider;
        }

        public bool IsEnabled(string featureName) => _settingsProvider.GetBool(featureName, false);
    }
}
