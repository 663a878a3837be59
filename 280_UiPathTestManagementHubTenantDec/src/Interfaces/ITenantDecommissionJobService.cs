/*
 * Service contract for creating and updating decommission jobs; both methods take a command and
 * return the resulting job as a TenantDecommissionJobDto.
 */
namespace UiPath.TestManagementHub.TenantDecommission.Abstractions.Interfaces
{
    using UiPath.TestManagementHub.TenantDecommission.Abstractions.Commands;
    using UiPath.TestManagementHub.TenantDecommission.Abstractions.DTO;

    public interface ITenantDecommissionJobService
    {
        public Task<TenantDecommissionJobDto> CreateJobAsync(CreateTenantDecommissionJob createCommand);
        public Task<TenantDecommissionJobDto> UpdateJobAsync(UpdateTenantDecommissionJob request);
    }
}
