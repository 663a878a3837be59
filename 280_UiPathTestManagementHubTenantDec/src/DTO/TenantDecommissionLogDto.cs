namespace UiPath.TestManagementHub.TenantDecommission.Abstractions.DTO
{
    using System;

    /// <summary>
    /// DataTransferObject for the decommission log entity - holds information related to a decommission step execution.
    /// </summary>
    public class TenantDecommissionLogDto : BaseDto
    {
        /// <summary>
        /// Gets or sets the Id - the Guid of the log entity.
        /// </summary>
        /// <value>
        /// The Id of log entity.
        /// </value>
        public Guid Id { get; set; }

        /// <summary>
        /// Unlike the job DTO, both execution times are non-nullable here, so a stored log always
        /// carries a start and finish.
        /// </summary>
        public DateTime ExecutionStarted { get; set; }
        public DateTime ExecutionFinished { get; set; }
        /// <summary>
        /// Number of rows the step handled for ObjectName; defaults to zero.
        /// </summary>
        public int RowCount { get; set; }
        public string ObjectName { get; set; }
        public Guid TenantDecommissionJobId { get; set; }
        public DateTime Created { get; set; }
        public Guid? CreatedBy { get; set; }
        public Guid TenantId { get; set; }
        public string? ProcessorName { get; set; } = null;
    }
}
