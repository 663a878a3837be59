/*
 * Decides whether the personal workspace feature is on for a tenant by reading a boolean tenant
 * setting, and adds a guard that throws a conflict error when it is off. A missing tenant id
 * counts as disabled, so the guard throws for calls made without a tenant too.
 */
using System.Threading.Tasks;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Services.Settings;
using UiPath.Orchestrator.Resources.Enums;

namespace UiPath.Orchestrator.Core.FeatureFlags
{
    public class PersonalWorkspaceFeatureChecker : IPersonalWorkspaceFeatureChecker
    {
        private readonly IUiFeatureChecker _featureChecker;
        private readonly IUiSettingManager _settingsManager;

        public PersonalWorkspaceFeatureChecker(
            IUiFeatureChecker featureChecker,
            IUiSettingManager settingsManager)
        {
            _featureChecker = featureChecker;
            _settingsManager = settingsManager;
        }

        public async Task<bool> IsPWFeatureEnabledAsync(int? tenantId)
        {
            // With no tenant the setting lookup is skipped entirely and the feature is treated as
            // off.
            if (!tenantId.HasValue)
            {
                return false;
            }

            return await _settingsManager.GetSettingValueAsync<bool>(
                "Features.PersonalWorkspace.Enabled",
                tenantId);
        }

        public async Task EnsureFeatureEnabledAsync(int? tenantId)
        {
            if (!await IsPWFeatureEnabledAsync(tenantId))
            {
                // The message is a resource key, not display text; callers get ErrorCode.Disabled
                // to tell this case apart.
                throw new BusinessConflictException(
                    ErrorCode.Disabled,
                    "PersonalWorkspace_FeatureDisabled");
            }
        }
    }
}
