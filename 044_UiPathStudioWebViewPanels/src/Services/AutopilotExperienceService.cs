/*
 * Keeps the user's chosen Autopilot experience and whether the panel banner was dismissed, in one
 * settings object loaded at construction. Every change goes into that cached object and is then
 * written back through the settings service. ExperienceChanged is raised only when the experience
 * value itself differs.
 */
using System;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Profile;

namespace UiPath.Studio.WebViewPanels.Services;

internal sealed class AutopilotExperienceService : IAutopilotExperienceService
{
    private readonly ISettingsService _settingsService;
    private readonly AutopilotExperienceSettings _settings;

    public AutopilotExperienceService(ISettingsService settingsService)
    {
        _settingsService = settingsService;
        _settings = _settingsService.GetSettingObject<AutopilotExperienceSettings>();
    }

    public AutopilotExperience Experience => _settings.Experience;

    public bool IsPanelBannerDismissed => _settings.PanelBannerDismissed;

    public event EventHandler ExperienceChanged;

    public void SetExperience(AutopilotExperience experience)
    {
        // Picking QuickSwitch while the banner is dismissed still counts as an update even if
        // QuickSwitch is already stored, so the banner flag can be reset.
        var experienceChanged = _settings.Experience != experience;
        var rolledBackFromQuickSwitch =
            experience == AutopilotExperience.QuickSwitch && _settings.PanelBannerDismissed;

        if (!experienceChanged && !rolledBackFromQuickSwitch)
        {
            return;
        }

        _settings.Experience = experience;

        // Re-show the banner the next time the user reaches a panel card.
        if (rolledBackFromQuickSwitch)
        {
            _settings.PanelBannerDismissed = false;
        }

        // Writes back the same cached object that the properties read from.
        _settingsService.SetSettingObject(_settings);

        if (experienceChanged)
        {
            // A banner-only reset is saved but raises no event.
            ExperienceChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public void DismissPanelBanner()
    {
        // An already-dismissed banner skips the write, so repeated calls save nothing.
        if (_settings.PanelBannerDismissed)
        {
            return;
        }

        _settings.PanelBannerDismissed = true;
        _settingsService.SetSettingObject(_settings);
    }
}
