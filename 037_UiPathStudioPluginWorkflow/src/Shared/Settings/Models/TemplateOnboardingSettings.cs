namespace UiPath.Studio.Plugin.Workflow.Shared.Settings.Models
{
    /// <summary>
    /// Whether the template onboarding screens were dismissed for good.
    /// </summary>
    public class TemplateOnboardingSettings
    {
        public bool ConsumerOnboardingDontShowAgain { get; set; }

        public bool CreatorOnboardingDontShowAgain { get; set; }
    }
}
