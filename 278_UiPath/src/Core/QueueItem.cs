using System;
using System.Collections.Generic;

namespace UiPath.Core
{
    /// <summary>A queue item: its content, reference, state and the error of a failed attempt.</summary>
    public class QueueItem
    {
        public long? Id { get; set; }
        public string QueueName { get; set; }
        public string Reference { get; set; }
        public string Status { get; set; }
        public string Progress { get; set; }
        public int RetryNo { get; set; }
        public DateTime? DueDate { get; set; }
        public DateTime? DeferDate { get; set; }
        public Dictionary<string, object> SpecificContent { get; set; }
        public Dictionary<string, object> Output { get; set; }
    }
}
