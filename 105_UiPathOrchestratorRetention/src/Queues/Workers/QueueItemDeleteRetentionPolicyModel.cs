/*
 * Holds one CSV row for a queue item removed by the retention delete query. The delete writer
 * fills it from staged rows and substitutes -1, Guid.Empty and Abandoned when the id, key or
 * status is missing. Each Reportable attribute gives a column Index, numbered 1 to 7 in
 * declaration order, and a Resource entry for its header name.
 */
using System;
using UiPath.Orchestrator.Application.Reports;
using UiPath.Orchestrator.DataContracts.Queues;
using UiPath.Orchestrator.Resources.Server;
using UiPath.Orchestrator.Retention.Abstractions;

namespace UiPath.Orchestrator.Retention.Queues.Workers
{
    public class QueueItemDeleteRetentionPolicyModel : BaseRetentionPolicyModel
    {
        [Reportable(Index = 1, Name = nameof(Resource.QueueItemId), ResourceType = typeof(Resource))]
        public long QueueItemId { get; set; }

        [Reportable(Index = 2, Name = nameof(Resource.QueueItemKey), ResourceType = typeof(Resource))]
        public Guid QueueItemKey { get; set; }

        [Reportable(Index = 3, Name = nameof(Resource.Reference), ResourceType = typeof(Resource))]
        public string Reference { get; set; }

        [Reportable(Index = 4, Name = nameof(Resource.Status), ResourceType = typeof(Resource))]
        public ProcessingStatus Status { get; set; }

        /// <summary>
        /// Nullable, unlike the id, key and status, because the writer copies the creation time
        /// straight through with no fallback.
        /// </summary>
        [Reportable(Index = 5, Name = nameof(Resource.Created), ResourceType = typeof(Resource))]
        public DateTime? CreationTime { get; set; }

        [Reportable(Index = 6, Name = nameof(Resource.Started), ResourceType = typeof(Resource))]
        public DateTime? StartProcessing { get; set; }

        [Reportable(Index = 7, Name = nameof(Resource.Ended), ResourceType = typeof(Resource))]
        public DateTime? EndProcessing { get; set; }
    }
}
