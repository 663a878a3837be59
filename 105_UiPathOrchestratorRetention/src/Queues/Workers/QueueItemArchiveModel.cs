/*
 * Describes one archived queue item as a row of twenty reportable columns. They run from the ids
 * and reference through status, dates, review, robot, exception and retry data to the specific and
 * output data strings. Each property has a Reportable attribute with a distinct Index from 1 to 20
 * and a Name that is a key of the Resource type. That key is given through nameof, so a renamed
 * resource fails to compile.
 */
using System;

using Abp.Application.Services.Dto;

using UiPath.Orchestrator.Application.Reports;
using UiPath.Orchestrator.DataContracts.Queues;
using UiPath.Orchestrator.Resources.Server;

namespace UiPath.Orchestrator.Retention.Queues.Workers
{
    /// <summary>
    /// EntityDto&lt;long&gt; adds its own Id property, which has no Reportable attribute, next to
    /// the reported QueueItemId.
    /// </summary>
    public class QueueItemArchiveModel : EntityDto<long>
    {
        [Reportable(Index = 1, Name = nameof(Resource.QueueItemId), ResourceType = typeof(Resource))]
        public long QueueItemId { get; set; }

        [Reportable(Index = 2, Name = nameof(Resource.QueueItemKey), ResourceType = typeof(Resource))]
        public Guid QueueItemKey { get; set; }

        [Reportable(Index = 3, Name = nameof(Resource.Reference), ResourceType = typeof(Resource))]
        public string Reference { get; set; }

        [Reportable(Index = 4, Name = nameof(Resource.Status), ResourceType = typeof(Resource))]
        public ProcessingStatus Status { get; set; }

        [Reportable(Index = 5, Name = nameof(Resource.Priority), ResourceType = typeof(Resource))]
        public Priority Priority { get; set; }

        /// <summary>
        /// A resource key need not match its property name: DueDate is reported under Deadline, and
        /// DeferDate under Postpone.
        /// </summary>
        [Reportable(Index = 6, Name = nameof(Resource.Deadline), ResourceType = typeof(Resource))]
        public DateTime? DueDate { get; set; }

        [Reportable(Index = 7, Name = nameof(Resource.Postpone), ResourceType = typeof(Resource))]
        public DateTime? DeferDate { get; set; }

        [Reportable(Index = 8, Name = nameof(Resource.History), ResourceType = typeof(Resource))]
        public string History { get; set; }

        [Reportable(Index = 9, Name = nameof(Resource.Comments), ResourceType = typeof(Resource))]
        public string Comments { get; set; }

        /// <summary>
        /// Likewise, ReviewStatus uses the Revision key and RobotName uses the Robot key.
        /// </summary>
        [Reportable(Index = 10, Name = nameof(Resource.Revision), ResourceType = typeof(Resource))]
        public ReviewStatus ReviewStatus { get; set; }

        [Reportable(Index = 11, Name = nameof(Resource.ReviewerName), ResourceType = typeof(Resource))]
        public string ReviewerName { get; set; }

        [Reportable(Index = 12, Name = nameof(Resource.Robot), ResourceType = typeof(Resource))]
        public string RobotName { get; set; }

        [Reportable(Index = 13, Name = nameof(Resource.Started), ResourceType = typeof(Resource))]
        public DateTime? StartProcessing { get; set; }

        [Reportable(Index = 14, Name = nameof(Resource.Ended), ResourceType = typeof(Resource))]
        public DateTime? EndProcessing { get; set; }

        [Reportable(Index = 15, Name = nameof(Resource.Exception), ResourceType = typeof(Resource))]
        public ProcessingExceptionType? ProcessingExceptionType { get; set; }

        [Reportable(Index = 16, Name = nameof(Resource.ProcessingExceptionReason), ResourceType = typeof(Resource))]
        public string ProcessingExceptionReason { get; set; }

        /// <summary>
        /// Reported under the TransactionExecutionTime key, just as ProcessingExceptionType is
        /// reported under Exception.
        /// </summary>
        [Reportable(Index = 17, Name = nameof(Resource.TransactionExecutionTime), ResourceType = typeof(Resource))]
        public int SecondsInPreviousAttempts { get; set; }

        [Reportable(Index = 18, Name = nameof(Resource.RetryNumber), ResourceType = typeof(Resource))]
        public int RetryNumber { get; set; }

        [Reportable(Index = 19, Name = nameof(Resource.SpecificData), ResourceType = typeof(Resource))]
        public string SpecificData { get; set; }

        [Reportable(Index = 20, Name = nameof(Resource.OutputData), ResourceType = typeof(Resource))]
        public string OutputData { get; set; }
    }
}
