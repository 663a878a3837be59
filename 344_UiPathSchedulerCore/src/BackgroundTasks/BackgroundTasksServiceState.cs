/*
 * Bundles the working queue and the current maintenance snapshot shared by the acquisition service
 * and its consumers. Complete and Dispose forward to the queue.
 */
using System;

namespace UiPath.Scheduler.Core.BackgroundTasks
{
    public class BackgroundTasksServiceState : IDisposable
    {
        public BackgroundTasksServiceState()
        {
            WorkingQueue = new ProducerConsumerQueue<IBackgroundTaskInfo>();
            _maintenanceModeState = new MaintenanceModeState();
        }

        internal IProducerConsumerQueue<IBackgroundTaskInfo> WorkingQueue { get; }

        /// <summary>
        /// Volatile so that a swapped snapshot becomes visible across threads. Readers that access
        /// the property more than once may see different snapshots.
        /// </summary>
        private volatile MaintenanceModeState _maintenanceModeState;
        internal MaintenanceModeState MaintenanceModeState
        {
            get => _maintenanceModeState;
            // A null assignment becomes a no-maintenance state, so readers never get null.
            set => _maintenanceModeState = value ?? new MaintenanceModeState();
        }

        public void Complete()
        {
            WorkingQueue.Complete();
        }

        public void Dispose()
        {
            WorkingQueue.Dispose();
        }
    }
}
