/*
 * Holds queue item output as a string-keyed bag of values; the constructor creates an empty
 * dictionary, so DynamicProperties is not null unless a setter replaces it.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.Core.Model.Queues
{
    [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global", Justification = "Used for deserialization")]
    public class QueueItemOutput
    {
        public QueueItemOutput()
        {
            DynamicProperties = new Dictionary<string, object>();
        }

        public Dictionary<string, object> DynamicProperties { get; set; }
    }
}
