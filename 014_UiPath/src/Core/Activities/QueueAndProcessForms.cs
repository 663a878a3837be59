using System.Activities;
using System.ComponentModel;

namespace UiPath.Core.Activities
{
    // The queue and process activities under the names that the system activities' designers create
    // them by (the designer's activity factory hands each one a queue or process name). Each is the
    // activity here that does that job, with the name argument under the name the designers set.

    /// <summary>Waits for the next item of the queue named QueueName (the queue item activity).</summary>
    public class WaitQueueItem : GetQueueItem
    {
        [Browsable(false)]
        public InArgument<string> QueueName
        {
            get => QueueType;
            set => QueueType = value;
        }
    }

    /// <summary>Adds items to the queue named QueueName (the add queue item activity).</summary>
    public class BulkAddQueueItems : AddQueueItem
    {
        [Browsable(false)]
        public InArgument<string> QueueName
        {
            get => QueueType;
            set => QueueType = value;
        }
    }

    /// <summary>Starts a job of the process named ProcessName and goes on (the start job activity).</summary>
    public class BeginProcess : StartJob
    {
    }

    /// <summary>Runs the process named ProcessName through a job (the start job activity).</summary>
    public class InvokeProcess : StartJob
    {
    }

    /// <summary>Which rows the data table filter keeps: the rows that match, or the rows that don't.</summary>
    public enum SelectMode
    {
        KeepMatching,
        RemoveMatching
    }
}
