using UiPath.Licensing;
using UiPath.Studio.App.License;

namespace UiPath.Studio.Shell.Licensing
{
    /// <summary>
    /// The studio's licence: read at start, activated online or offline with a licence code,
    /// acquired from the connected Orchestrator, or renewed for the Community edition. The
    /// application hands in the implementation.
    /// </summary>
    public interface IShellLicenseService
    {
        StudioLicense License { get; }

        Task Initialize();

        bool IsRestricted();

        /// <summary>Why the licence restricts the studio; null or empty where it does not.</summary>
        string GetRestrictedMessage(StudioLicense license);

        Task<bool> HasActiveLocalLicense();

        /// <summary>Activates online; a null code activates the Community edition.</summary>
        Task<StudioLicenseResult> Activate(string licenseCode);

        Task<StudioLicenseResult> ActivateOffline(string activationResponse);

        Task<LicenseResult<string>> GetOfflineActivationCode(string licenseCode);

        Task<StudioLicenseResult> AcquireOrchestratorLicense(bool shouldEnableSubscriptions = false);

        Task<StudioLicenseResult> RenewCommunityLicense();
    }

    /// <summary>The outcome of a licensing call: the licence it left, and the error where it failed.</summary>
    public class StudioLicenseResult
    {
        public StudioLicenseResult(StudioLicense license, bool success, LicenseUiPathException error = null)
        {
            License = license;
            Success = success;
            Error = error;
        }

        public StudioLicense License { get; }

        public bool Success { get; }

        public LicenseUiPathException Error { get; }
    }
}
