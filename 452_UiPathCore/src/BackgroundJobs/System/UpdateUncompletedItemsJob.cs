/*
 * A system job that runs QueueItemsManager.UpdateUncompletedItems through the base helper, which
 * logs either completion or the exception.
 */
using Abp.BackgroundJobs;
using Abp.Configuration;
using Abp.Dependency;
using Abp.Threading;
using UiPath.Core.Services.Queues;

namespace UiPath.Core.BackgroundJobs.System
{
    public class UpdateUncompletedItemsJob : BaseSystemJob, ITransientDependency
    {
        public QueueProcessingRecordsManager QueueProcRecordsMng { get; set; }
        public QueueItemsManager QueueItemsMng { get; set; }
        public UpdateUncompletedItemsJob()
        {
        }

        public override void Execute(string args)
        {
            // Both managers must be injected; if either is null the update is skipped and an error
            // is logged.
            if (QueueProcRecordsMng == null || QueueItemsMng == null)
            {
                Logger.Error("QueueProcessingRecordsManager or QueueItemsManager is null, cannot calculate values");
                return;
            }

            RunSafeAsyncOperation(QueueItemsMng.UpdateUncompletedItems(), "UpdateUncompletedItems");
        }
    }
}
