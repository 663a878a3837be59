namespace UiPath.TestManagementHub.TenantDecommission.Abstractions.DTO
{
    using UiPath.TestManagementHub.TenantDecommission.Abstractions.Enums;

    /// <summary>
    /// DataTransferObject for decommission job entity (holds tenant decommission job information)
    /// </summary>
    public class TenantDecommissionJobDto : BaseDto
    {
        /// <summary>
        /// Gets or sets the task (operation) id.
        /// </summary>
        /// <value>
        /// The decommission task id.
        /// </value>
        public Guid Id { get; set; }
        
        /// <summary>
        /// Gets or sets the task operation id.
        /// </summary>
        /// <value>
        /// The decommission task operation id.
        /// </value>
        public Guid OperationId { get; set; }
        
        /// <summary>
        /// Gets or sets the tenant id.
        /// </summary>
        /// <value>
        /// The tenant id.
        /// </value>
        public Guid TenantId { get; set; }
        
        /// <summary>
        /// Gets or sets the organization id.
        /// </summary>
        /// <value>
        /// The organization id.
        /// </value>
        public Guid OrganizationId { get; set; }
        
        /// <summary>
        /// Gets or sets the deletion time.
        /// </summary>
        /// <value>
        /// The min delete date.
        /// </value>
        public DateTime? DeletionTime { get; set; }

        /// <summary>
        /// Gets or sets the decommission task status.
        /// </summary>
        /// <value>
        /// The decommission task status.
        /// </value>
        public TenantDecommissionJobStatus Status { get; set; }
        
        /// <summary>
        /// Gets or sets the created decommission job time.
        /// </summary>
        /// <value>
        /// The decommission job created time.
        /// </value>
        public DateTime Created { get; set; }
        
        /// <summary>
        /// Gets or sets the last decommission job updated time.
        /// </summary>
        /// <value>
        /// The decommission job last updated time.
        /// </value>
        public DateTime Updated { get; set; }

        /// <summary>
        /// Gets or sets the execution started decommission job time.
        /// </summary>
        /// <value>
        /// The execution started time.
        /// </value>
        public DateTime? ExecutionStarted { get; set; }

        /// <summary>
        /// Gets or sets the execution finished decommission job time.
        /// </summary>
        /// <value>
        /// The execution finished time.
        /// </value>
        public DateTime? ExecutionFinished { get; set; }
        
        /// <summary>
        /// Gets or sets the callback url for notifying about the decommission result.
        /// </summary>
        /// <value>
        /// The callback url.
        /// </value>
        public string? CallbackUrl { get; set; } = null;

        /// <summary>
        /// Gets or sets the retry count for the decommission job.
        /// </summary>
        /// <value>
        /// The retry count.
        /// </value>
        public int RetryCount { get; set; } = 0;

        /// <summary>
        /// Gets or sets the error details in case of a fail in decommission.
        /// </summary>
        /// <value>
        /// The error details.
        /// </value>
        public string? ErrorDetails { get; set; } = null;
    }
}
