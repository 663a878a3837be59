/*
 * Pairs a queue configuration with a working queue of task infos that each instance creates for
 * itself; Complete and Dispose both act only on that queue.
 */
using UiPath.Scheduler.Core.Components;

namespace UiPath.Scheduler.Core.BackgroundTasks;

public class BackgroundTaskServiceState : IDisposable
{
    public BackgroundTaskServiceState(IBackgroundTaskQueueConfig queueConfig)
    {
        QueueConfig = queueConfig;
    }

    public IBackgroundTaskQueueConfig QueueConfig { get; }

    internal IProducerConsumerQueue<IBackgroundTaskInfo> WorkingQueue { get; } =
        new BlockingCollectionProducerConsumerQueue<IBackgroundTaskInfo>();

    public void Complete() => WorkingQueue.Complete();

    public void Dispose() => WorkingQueue.Dispose();
}
