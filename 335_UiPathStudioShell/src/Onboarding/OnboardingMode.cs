using System;

namespace UiPath.Studio.Shell.Onboarding
{
    /// <summary>
    /// Bit flags that are combined to select which wizard flows run. Values must stay distinct
    /// powers of two.
    /// </summary>
    [Flags]
    public enum OnboardingMode
    {
        SignIn = 1,
        ConnectToOrchestrator = 2,
        ActivateLicense = 4,
        Profiles = 8,

        /// <summary>
        /// Use this mode only if this is the first time running Studio
        /// </summary>
        FirstRun = 16
    }
}
