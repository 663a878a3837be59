using System;
using System.Collections.Generic;

namespace UiPath.Core
{
    /// <summary>
    /// Represents a queue item (an object with 'SpecificContent', 'Reference' and 'ErrorMessage' fields).
    /// </summary>
    public class QueueItem
    {
        /// <summary>
        /// Gets or sets item's status.
        /// </summary>
        public QueueItemStatus Status { get; set; }

        /// <summary>
        /// Gets or sets the values for fields stored by the user. If a field does not yet 
        /// exist in the queue, it will be created.
        /// The maximum number of fields is 50. The field name is limited to 255 characters 
        /// and the value to 2^16 characters.
        /// </summary>
        public Dictionary<string, object> SpecificContent { get; set; }

        /// <summary>
        /// Internal only; set from outside this class.
        /// </summary>
        internal long? ExecutionExceptionId { get; set; }

        /// <summary>
        /// The processing time of the item (an addition of heartbeat delays).
        /// </summary>        
        public string LastProcessingOn { get; set; }

        /// <summary>
        /// Gets or sets the number of times the item has been retried.
        /// Each time this property is incremented, the item is retried.
        /// </summary>    
        public int RetryNo { get; set; }

        /// <summary>
        /// The ID of queue item.
        /// </summary>
        public long? Id { get; set; }

        /// <summary>
        /// The key of the queue item.
        /// </summary>        
        public Guid ItemKey { get; set; }

        /// <summary>
        /// Gets or sets the id of the queue where the item is added.
        /// </summary>
        public long QueueDefinitionId { get; set; }

        /// <summary>
        /// Gets or sets the robot that has processing rights over this item.
        /// </summary>
        public string AssignedTo { get; set; }

        /// <summary>
        /// Gets or sets the name of the queue where the item was added, or '' if the name is not yet known.
        /// </summary>        
        public string QueueName { get; set; }

        /// <summary>
        /// Gets or sets the priority of the item. The higher the priority, the bigger the chance that the item is processed first.
        /// </summary>        
        public QueueItemPriority Priority { get; set; }

        /// <summary>
        /// Gets or sets an external identifier for the queue item. This property is not mandatory.
        /// </summary>
        /// <remarks>
        /// This property is used in queue's embedded audit trail. Therefore, if you set this property to a meaningful string, the audit trail will also contain the external identifier. 
        /// This is is useful for finding items in the audit trail.
        /// </remarks>
        public string Reference { get; set; }

        /// <summary>
        /// An opaque byte array kept with the item and passed back unchanged.
        /// </summary>
        public byte[] RowVersion { get; set; }

        public ProcessingException ProcessingException { get; set; }

        /// <summary>
        /// Gets or sets the start timestamp of a transaction (processing of an item).
        /// </summary>
        public DateTime? StartTransactionTime { get; set; }

        /// <summary>
        /// A free-form string; no values for it are defined here.
        /// </summary>
        public string ReviewStatus { get; set; }

        /// <summary>
        /// Gets or sets a description about the current item's progress.
        /// </summary>
        public string Progress { get; set; }

        public QueueItem()
        {
        }
    }
}
