/*
 * Contract for a processor that works on one decommission job and can report failure by setting
 * the context's IsError and ErrorMessage.
 */
namespace UiPath.TestManagementHub.TenantDecommission.Abstractions.Interfaces
{
    using UiPath.TestManagementHub.TenantDecommission.Abstractions.BackgroundTasks;
    using UiPath.TestManagementHub.TenantDecommission.Abstractions.DTO;

    public interface ITenantDecommissionProcessor
    {
        Task Process(TenantDecommissionJobDto jobDto, TenantDecommissionBackgroundTaskContext migrationTaskContext);
    }
}
