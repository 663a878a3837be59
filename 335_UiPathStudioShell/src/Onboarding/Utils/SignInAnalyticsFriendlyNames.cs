/*
 * Telemetry event and property names used by onboarding sign-in; nameof makes each value the same
 * text as its identifier.
 */
namespace UiPath.Studio.Shell.Onboarding.Utils
{
    internal static class SignInAnalyticsFriendlyNames
    {
        /// <summary>
        /// The value is the identifier text itself, spelling included, so renaming any constant
        /// here changes the name sent to telemetry.
        /// </summary>
        public const string SingInSuccessful = nameof(SingInSuccessful);
        public const string UseMachineKey = nameof(UseMachineKey);
        public const string UseLicenseKey = nameof(UseLicenseKey);
        public const string ConnectTenantSuccessful = nameof(ConnectTenantSuccessful);
        public const string ConnectOrchestratorSuccessful = nameof(ConnectOrchestratorSuccessful);
        public const string SelectedTenant = nameof(SelectedTenant);
        public const string OrchestratorUrl = nameof(OrchestratorUrl);
        public const string MachineKey = nameof(MachineKey);
        public const string OnboardingCloudUserId = nameof(OnboardingCloudUserId);
        public const string SignOut = nameof(SignOut);
        public const string ActivateOnlineLicense = nameof(ActivateOnlineLicense);
        public const string ActivateCommunityLicense = nameof(ActivateCommunityLicense);
        public const string Value = nameof(Value);
    }
}
