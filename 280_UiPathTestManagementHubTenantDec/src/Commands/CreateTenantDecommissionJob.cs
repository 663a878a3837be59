/*
 * Command that carries the input for ITenantDecommissionJobService.CreateJobAsync, which returns
 * the created job as a TenantDecommissionJobDto.
 */
namespace UiPath.TestManagementHub.TenantDecommission.Abstractions.Commands
{
    using UiPath.TestManagementHub.Common.Messaging;

    public class CreateTenantDecommissionJob : CommandBase
    {
        /// <summary>
        /// Nullable here, while the job DTO's OperationId is not.
        /// </summary>
        public Guid? OperationId { get; set; }
        public Guid TenantId { get; set; }
        public Guid OrganizationId { get; set; }
        public DateTime? DeletionTime { get; set; }
        public string CallbackUrl { get; set; } = string.Empty;
    }
}
