using System;

namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// The user's chosen autopilot experience and whether the panel's banner was dismissed; both are kept in
    /// the user's settings.
    /// </summary>
    public interface IAutopilotExperienceService
    {
        AutopilotExperience Experience { get; }

        bool IsPanelBannerDismissed { get; }

        /// <summary>Raised when the experience changes.</summary>
        event EventHandler ExperienceChanged;

        void SetExperience(AutopilotExperience experience);

        void DismissPanelBanner();
    }
}
