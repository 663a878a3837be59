/*
 * Starts or ends a license session by session id alone; starting reports its outcome as a bool.
 */
namespace UiPath.TestManagementHub.Platform.Abstractions.Services
{
    using System;
    using System.Threading.Tasks;

    public interface ILicensingService
    {
        Task<bool> StartUserSessionAsync(Guid sessionId);

        Task EndUserSessionAsync(Guid sessionId);
    }
}
