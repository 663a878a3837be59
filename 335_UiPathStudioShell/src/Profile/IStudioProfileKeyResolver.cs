using UiPath.Studio.App.License;

namespace UiPath.Studio.Shell.Profile
{
    /// <summary>
    /// Which studio profiles a licence allows, which one is active, and the one the user chose in
    /// the wizard.
    /// </summary>
    public interface IStudioProfileKeyResolver
    {
        string UserChosenProfileKey { get; set; }

        IReadOnlyCollection<string> GetAllowedProfileKeys(StudioLicense license);

        string GetActiveProfileKey(StudioLicense license);
    }
}
