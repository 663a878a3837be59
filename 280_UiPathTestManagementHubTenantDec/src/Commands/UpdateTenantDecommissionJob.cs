/*
 * Command given to ITenantDecommissionJobService.UpdateJobAsync, which returns a
 * TenantDecommissionJobDto; it carries status, timings, error details and retry count.
 */
namespace UiPath.TestManagementHub.TenantDecommission.Abstractions.Commands
{
    using UiPath.TestManagementHub.Common.Messaging;
    using UiPath.TestManagementHub.TenantDecommission.Abstractions.Enums;

    public class UpdateTenantDecommissionJob : CommandBase
    {
        public Guid Id { get; set; }
        public TenantDecommissionJobStatus Status { get; set; }
        public DateTime? ExecutionStarted { get; set; }
        public DateTime? ExecutionFinished { get; set; }
        /// <summary>
        /// Defaults to empty, unlike the DTO's null default.
        /// </summary>
        public string ErrorDetails { get; set; } = string.Empty;
        public int RetryCount { get; set; } = 0;
    }
}
