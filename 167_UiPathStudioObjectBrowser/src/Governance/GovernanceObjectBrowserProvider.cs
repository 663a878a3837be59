using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UiPath.Studio.Contracts;
using UiPath.Studio.Governance.Models;
using UiPath.Studio.Governance.Services;
using UiPath.Studio.ObjectBrowser.Settings;

namespace UiPath.Studio.ObjectBrowser.Governance
{
    /// <summary>
    /// The object browser's settings in force, for the policies that the governance generator writes.
    /// </summary>
    public class GovernanceObjectBrowserProvider : IGovernanceCategoryConfigProvider
    {
        private readonly ISettingsService _settingsService;
        private readonly IRoboticsOpsGovernanceService _roboticsOpsGovernanceService;
        private readonly IGovernanceService _governanceService;

        public GovernanceObjectBrowserProvider(ISettingsService settingsService,
                                               IRoboticsOpsGovernanceService roboticsOpsGovernanceService,
                                               IGovernanceService governanceService)
        {
            _settingsService = settingsService;
            _roboticsOpsGovernanceService = roboticsOpsGovernanceService;
            _governanceService = governanceService;
        }

        /// <summary>The user's current settings (the profile key is not used).</summary>
        public Task<GovernanceCategoryConfig> GetCategoryConfigAsync(string profileKey)
        {
            var settings = _settingsService.GetSettingObject<ObjectBrowserSettings>();
            var config = new GovernanceObjectBrowserConfig
            {
                SendUiDescriptors = settings?.SendUiDescriptors
            };

            return Task.FromResult((GovernanceCategoryConfig)config);
        }

        /// <summary>
        /// The profile's stored config, else the current settings, in the server's format: through the category's
        /// rule processor when one is registered, else as the config's own JSON.
        /// </summary>
        public async Task<JObject> GetCategoryConfigInRoboticOpsFormatAsync(string profileKey)
        {
            var config = _governanceService.GetCategoryConfig<GovernanceObjectBrowserConfig>(profileKey)
                         ?? (GovernanceObjectBrowserConfig)await GetCategoryConfigAsync(profileKey);

            var processor = _roboticsOpsGovernanceService.GetRuleProcessor<GovernanceObjectBrowserConfig>();
            return processor != null ? processor.ProcessCategoryConfig(config) : JObject.FromObject(config);
        }
    }
}
