/*
 * A system job that recalculates queue processing reports for minutes, hours, days and all time,
 * in that order. Each step goes through the base helper, so a failing step is logged and the next
 * step still runs.
 */
using Abp.BackgroundJobs;
using Abp.Configuration;
using Abp.Dependency;
using Abp.Threading;
using UiPath.Core.Services.Queues;

namespace UiPath.Core.BackgroundJobs.System
{
    public class GenerateReportsJob : BaseSystemJob, ITransientDependency
    {
        public QueueProcessingRecordsManager QueueProcRecordsMng { get; set; }
        public QueueItemsManager QueueItemsMng { get; set; }
        public GenerateReportsJob()
        {
        }

        public override void Execute(string args)
        {
            // Both managers are injected as properties. If either one is missing, no report runs
            // and only an error is logged.
            if(QueueProcRecordsMng == null || QueueItemsMng == null)
            {
                Logger.Error("QueueProcessingRecordsManager or QueueItemsManager is null, cannot calculate values");
                return;
            }

            // Each task is created only when its line runs and is waited on before the next line,
            // so the four calculations never overlap.
            RunSafeAsyncOperation(QueueProcRecordsMng.CalculateMinuteReports(), "CalculateMinuteReports");
            RunSafeAsyncOperation(QueueProcRecordsMng.CalculateHourReports(), "CalculateHourReports");
            RunSafeAsyncOperation(QueueProcRecordsMng.CalculateDaysReports(), "CalculateDaysReports");
            RunSafeAsyncOperation(QueueProcRecordsMng.CalculateAllReports(), "CalculateAllReports");
        }
    }
}
