/*
 * Retention options for queues, with the default delete period set to 30.
 */
using UiPath.Orchestrator.Retention.Abstractions.Models;

namespace UiPath.Orchestrator.Retention.Queues
{
    public class QueueRetentionPolicyOptions : RetentionPolicyOptions
    {
        public override int? DefaultDeletePeriod { get; set; } = 30;
    }
}
