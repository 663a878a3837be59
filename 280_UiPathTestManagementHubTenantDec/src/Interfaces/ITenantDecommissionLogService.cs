/*
 * Service contract that turns a CreateTenantDecommissionLog command into a log entry, returned
 * asynchronously as a TenantDecommissionLogDto.
 */
namespace UiPath.TestManagementHub.TenantDecommission.Abstractions.Interfaces
{
    using UiPath.TestManagementHub.TenantDecommission.Abstractions.Commands;
    using UiPath.TestManagementHub.TenantDecommission.Abstractions.DTO;

    public interface ITenantDecommissionLogService
    {
        public Task<TenantDecommissionLogDto> CreateLogAsync(CreateTenantDecommissionLog createLog);
    }
}
