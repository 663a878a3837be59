/*
 * Licensing stub registered when platform integration or licensing is off: starting a session
 * always reports no license, and ending one does nothing.
 */
using UiPath.TestManagementHub.Platform.Abstractions.Services;

namespace UiPath.TestManagementHub.Platform.Services
{
    public class NullLicensingService : ILicensingService
    {
        public Task<bool> StartUserSessionAsync(Guid sessionId)
            => Task.FromResult(false);

        public Task EndUserSessionAsync(Guid sessionId)
            => Task.CompletedTask;
    }
}
