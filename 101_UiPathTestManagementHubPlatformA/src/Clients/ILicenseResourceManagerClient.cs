/*
 * Fetches the user licensing status for one account, returned as a single enabled flag.
 */
namespace UiPath.TestManagementHub.Platform.Abstractions.Clients
{
    using System;
    using System.Threading.Tasks;
    using UiPath.TestManagementHub.Platform.Abstractions.DTOs.LicenseResourceManager;

    public interface ILicenseResourceManagerClient
    {
        Task<UserLicensingStatusDto> GetUserLicensingStatusAsync(Guid accountId);
    }
}
