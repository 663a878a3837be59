/*
 * Declares an asynchronous lookup that returns an organization's data for its Guid identifier.
 */
using System;
using System.Threading.Tasks;
using UiPath.Platform.Audit.API.Models;

namespace UiPath.Platform.Audit.API.Services.Interfaces
{
    public interface IOrganizationService
    {
        Task<OrganizationDto> GetOrganizationAsync(Guid organizationId);
    }
}
