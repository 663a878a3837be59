/*
 * Command given to ITenantDecommissionLogService.CreateLogAsync to record one decommission step;
 * the returned TenantDecommissionLogDto adds an Id and has non-nullable execution times.
 */
namespace UiPath.TestManagementHub.TenantDecommission.Abstractions.Commands
{
    using UiPath.TestManagementHub.Common.Messaging;

    public class CreateTenantDecommissionLog: CommandBase
    {
        public DateTime? ExecutionStarted { get; set; }
        public DateTime? ExecutionFinished { get; set; }
        public int RowCount { get; set; }
        public Guid TenantDecommissionJobId { get; set; }
        public DateTime Created { get; set; }
        public Guid? CreatedBy { get; set; }
        public Guid TenantId { get; set; }
        public string? ProcessorName { get; set; } = null;
        /// <summary>
        /// Not initialized, so it stays null unless set.
        /// </summary>
        public string ObjectName { get; set; }
    }
}
