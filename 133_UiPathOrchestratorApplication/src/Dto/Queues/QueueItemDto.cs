using System;
using Abp.Application.Services.Dto;
using UiPath.Orchestrator.Application.Dto.Robots;
using UiPath.Orchestrator.Application.Users.Dto;
using UiPath.Orchestrator.DataContracts.Queues;

namespace UiPath.Orchestrator.Application.Dto.Queues
{
    /// <summary>
    /// A queue item, its processing state and data.
    /// </summary>
    public class QueueItemDto : EntityDto<long>
    {
        public Guid Key { get; set; }
        public string Reference { get; set; }
        public long QueueDefinitionId { get; set; }
        public QueueDefinitionDto QueueDefinition { get; set; }
        public ProcessingStatus Status { get; set; }
        public ReviewStatus ReviewStatus { get; set; }
        public ProcessingExceptionDto ProcessingException { get; set; }
        public DateTime? DueDate { get; set; }
        public Priority Priority { get; set; }
        public DateTime CreationTime { get; set; }
        public DateTime? DeferDate { get; set; }
        public DateTime? StartProcessing { get; set; }
        public DateTime? EndProcessing { get; set; }
        public int SecondsInPreviousAttempts { get; set; }
        public long? AncestorId { get; set; }
        public int RetryNumber { get; set; }
        public string Progress { get; set; }
        public long? ReviewerUserId { get; set; }
        public RobotDto Robot { get; set; }
        public UserDto ReviewerUser { get; set; }
        public DynamicPropertiesDto SpecificContent { get; set; }
        public DynamicPropertiesDto Output { get; set; }
    }
}
