using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Governance;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Governance.Services;
using UiPath.Studio.ObjectBrowser.Settings;

namespace UiPath.Studio.ObjectBrowser.Governance
{
    /// <summary>
    /// The object browser's settings from its governance policy or from the user's settings; registers the
    /// category's config provider with the governance generator.
    /// </summary>
    internal class ObjectBrowserGovernanceService : CategoryGovernanceService<GovernanceObjectBrowserConfig>, IObjectBrowserGovernanceService
    {
        private readonly ISettingsService _settingsService;

        public ObjectBrowserGovernanceService(IGovernanceService governanceService,
                                              IGovernanceGenerator governanceGenerator,
                                              GovernanceObjectBrowserProvider governanceProvider,
                                              IRoboticsOpsGovernanceService roboticsOpsGovernanceService,
                                              ISettingsService settingsService,
                                              IProfile profile)
            : base(profile.ProfileKey, governanceService, roboticsOpsGovernanceService)
        {
            _settingsService = settingsService;
            governanceGenerator.RegisterCategoryConfigProvider(governanceProvider);

            // Editable without a policy or where the policy allows it; the user's choice is the fallback
            // (sent until turned off).
            SendUiDescriptors = new GovernedValue<bool>
            {
                ResolveIsGoverned = () => Config?.SendUiDescriptors != null && (!Config.SendUiDescriptorsParam.AllowEdit || IsNewCategoryConfig),
                ResolveAllowEdit = () => Config == null || Config.SendUiDescriptorsParam.AllowEdit,
                SetValue = v => _settingsService.SetInSettingObject<ObjectBrowserSettings>(s => s.SendUiDescriptors = v),
                GetFallbackValue = () => _settingsService.GetSettingObject<ObjectBrowserSettings>()?.SendUiDescriptors ?? true,
                GetGovernedValue = () => Config.SendUiDescriptors.Value
            }.Commit();
        }

        public IGovernedValue<bool> SendUiDescriptors { get; }
    }
}
