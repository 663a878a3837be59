using System;
using Abp.Application.Services.Dto;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Application.Dto.Tasks
{
    /// <summary>
    /// A task for people to handle, in a folder.
    /// </summary>
    public class TaskDto : EntityDto<long>
    {
        public string Title { get; set; }
        public TaskStatus Status { get; set; }
        public DateTime CreationTime { get; set; }
        public string TaskCatalogName { get; set; }
        public long OrganizationUnitId { get; set; }
        public long? DeleterUserId { get; set; }
        public DateTime? DeletionTime { get; set; }
    }
}
