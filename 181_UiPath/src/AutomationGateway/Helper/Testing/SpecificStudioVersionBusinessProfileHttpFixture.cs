/*
 * Starts Studio in the Business profile from a version-specific executable path; if that path is
 * missing, no Studio process is started.
 */
using UiPath.AutomationGateway.Helper.Utils;

namespace UiPath.AutomationGateway.Helper.Testing
{
    public abstract class SpecificStudioVersionBusinessProfileHttpFixture : StudioBusinessProfileHttpFixture
    {
        protected abstract string StudioVersion { get; }

        protected override string StudioExePath =>
            StudioExeHelper.GetDefinedStudioExePath(StudioVersion, throwIfNotFound: false);
    }
}
