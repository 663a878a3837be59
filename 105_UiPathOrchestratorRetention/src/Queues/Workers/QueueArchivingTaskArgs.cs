/*
 * Holds the queue definition ids that QueueArchivingTaskHandler archives in order.
 */
using System.Collections.Generic;

namespace UiPath.Orchestrator.Retention.Queues.Workers
{
    internal class QueueArchivingTaskArgs
    {
        public IEnumerable<long> QueueDefinitionIds { get; set; }
    }
}
