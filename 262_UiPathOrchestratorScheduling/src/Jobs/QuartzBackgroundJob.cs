/*
 * Runs a background job under Quartz. Execute unwraps the job type and argument from the
 * JobDataMap, resolves that type from the container and calls its ExecuteAsync overload that
 * matches the argument's runtime type. When the result is Delete it unschedules the firing
 * trigger. An exception is logged and stored in context.Result rather than rethrown, and the
 * resolved instance is released in every case. QuartzJob adds DisallowConcurrentExecution, so the
 * scheduler never runs one job detail twice at once.
 */
using Abp.Dependency;
using Abp.Logging;
using Abp.Quartz;
using Quartz;
using System.Threading.Tasks;
using UiPath.Orchestrator.Core.BackgroundJobs;
using UiPath.Orchestrator.Core.Extensions;

namespace UiPath.Orchestrator.Scheduling.Jobs
{
    public abstract class QuartzBackgroundJob : JobBase, ITransientDependency
    {
        public IIocResolver Resolver { get; set; }

        public override async Task Execute(IJobExecutionContext context)
        {
            object backgroundJobObj = null;

            try
            {
                QuartzJobDataWrapper.UnwrapJobData(context.JobDetail.JobDataMap, out var backgroundJobType, out var backgroundJobData);
                backgroundJobObj = Resolver.Resolve(backgroundJobType);

                var asyncBackgroundJob = backgroundJobType
                    .GetMethod(nameof(IAsyncBackgroundJob<object>.ExecuteAsync), new[] { backgroundJobData.GetType() });
                var taskResult = await (Task<BackgroundJobAction>)asyncBackgroundJob.Invoke(backgroundJobObj, new object[] { backgroundJobData });

                if (taskResult == BackgroundJobAction.Delete)
                {
                    await context.Scheduler.UnscheduleJob(context.Trigger.Key);
                }
            }
            catch (System.Exception ex)
            {
                Logger.LogException(LogSeverity.Error, ex);

                context.Result = ex;
            }
            finally
            {
                Resolver.Release(backgroundJobObj);
            }
        }
    }

    [DisallowConcurrentExecution]
    public class QuartzJob: QuartzBackgroundJob {}
}
