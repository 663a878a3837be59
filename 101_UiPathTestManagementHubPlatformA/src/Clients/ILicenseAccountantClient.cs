/*
 * Starts and ends user license sessions keyed by account and session id; starting asks for named
 * license units and returns a UserLicenseResponseDto.
 */
namespace UiPath.TestManagementHub.Platform.Abstractions.Clients
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using UiPath.TestManagementHub.Platform.Abstractions.DTOs.LicenseAccountant;

    public interface ILicenseAccountantClient
    {
        Task<UserLicenseResponseDto> StartUserSessionAsync(Guid accountId, Guid sessionId, IEnumerable<string> licenseUnits);

        Task EndUserSessionAsync(Guid accountId, Guid sessionId);
    }
}
