/*
 * Holds the item-specific content of a queue item as a string-keyed bag of values; the constructor
 * creates an empty dictionary, so DynamicProperties is not null unless a setter replaces it.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.Core.Model.Queues
{
    [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global", Justification = "Used for deserialization")]
    public class QueueItemSpecificContent
    {
        public QueueItemSpecificContent()
        {
            DynamicProperties = new Dictionary<string, object>();
        }

        public Dictionary<string, object> DynamicProperties { get; set; }
    }
}
