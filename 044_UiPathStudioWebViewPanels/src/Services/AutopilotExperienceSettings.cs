/*
 * Persisted settings holding the Autopilot experience choice and the banner-dismissed flag.
 */
using UiPath.Studio.Contracts;

namespace UiPath.Studio.WebViewPanels.Services;

public sealed class AutopilotExperienceSettings
{
    public AutopilotExperience Experience { get; set; }

    public bool PanelBannerDismissed { get; set; }
}
