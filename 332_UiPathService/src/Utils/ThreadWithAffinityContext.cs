using System.Collections.Concurrent;

namespace UiPath.Service.Utils
{
    /// <summary>
    /// One dedicated thread and a task scheduler that runs every task queued to it on that thread,
    /// in order. Dispose stops taking work and waits for the thread to end.
    /// </summary>
    public sealed class ThreadWithAffinityContext : IDisposable
    {
        private readonly BlockingCollection<Task> _queue = new BlockingCollection<Task>();
        private readonly Thread _thread;

        public ThreadWithAffinityContext()
        {
            Scheduler = new AffinityScheduler(this);
            _thread = new Thread(Loop) { IsBackground = true, Name = nameof(ThreadWithAffinityContext) };
            _thread.Start();
        }

        public int ThreadId => _thread.ManagedThreadId;

        public TaskScheduler Scheduler { get; }

        private void Loop()
        {
            foreach (var task in _queue.GetConsumingEnumerable())
            {
                ((AffinityScheduler)Scheduler).Execute(task);
            }
        }

        public void Dispose()
        {
            _queue.CompleteAdding();
            if (Thread.CurrentThread != _thread)
            {
                _thread.Join();
            }
        }

        private sealed class AffinityScheduler : TaskScheduler
        {
            private readonly ThreadWithAffinityContext _owner;

            public AffinityScheduler(ThreadWithAffinityContext owner) => _owner = owner;

            public override int MaximumConcurrencyLevel => 1;

            public void Execute(Task task) => TryExecuteTask(task);

            protected override void QueueTask(Task task) => _owner._queue.Add(task);

            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) =>
                Thread.CurrentThread == _owner._thread && !taskWasPreviouslyQueued && TryExecuteTask(task);

            protected override IEnumerable<Task> GetScheduledTasks() => _owner._queue.ToArray();
        }
    }
}
