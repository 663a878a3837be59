/*
 * Maps the queue processing record fields from its base class onto a separate
 * QueueProcessingRecordsStaging table.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities.Auditing;

namespace UiPath.Orchestrator.Core.Model.Queues
{
    [Table("QueueProcessingRecordsStaging")]
    public class UiQueueProcessingRecordStaging : UiQueueProcessingRecordBase
    {
        public UiQueueProcessingRecordStaging()
        {
        }
    }
}
