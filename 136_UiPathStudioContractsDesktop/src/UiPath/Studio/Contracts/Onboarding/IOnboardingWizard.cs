namespace UiPath.Studio.Contracts.Onboarding
{
    /// <summary>
    /// The studio's first-run wizard (sign in, licence, profile) and its single pages; each dialog
    /// gives true when completed.
    /// </summary>
    public interface IOnboardingWizard
    {
        void Open();

        bool? ShowConfigureLicensingDialog();

        bool? ShowConfigureProfilesDialog();

        bool? ShowConnectToOrchestrator();
    }
}
