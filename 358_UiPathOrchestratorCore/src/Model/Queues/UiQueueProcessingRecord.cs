using System.ComponentModel.DataAnnotations.Schema;

namespace UiPath.Orchestrator.Core.Model.Queues
{
    /// <summary>
    /// The live queue statistics, in the QueueProcessingRecords table that the staging table is
    /// switched into.
    /// </summary>
    [Table("QueueProcessingRecords")]
    public class UiQueueProcessingRecord : UiQueueProcessingRecordBase
    {
    }
}
