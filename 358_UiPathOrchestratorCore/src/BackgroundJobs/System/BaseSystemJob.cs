using System;
using System.Threading.Tasks;
using Abp.Domain.Uow;
using Castle.Core.Logging;
using Quartz;

namespace UiPath.Orchestrator.Core.BackgroundJobs.System
{
    /// <summary>
    /// Base of the system jobs that the scheduler runs (as a Quartz job, or as the background job
    /// that the scheduler's job wrapper runs with the system jobs' arguments): each run calls
    /// ExecuteInternalAsync; a failure is logged and handed back to the scheduler.
    /// </summary>
    public abstract class BaseSystemJob : IJob, IAsyncBackgroundJob<BaseSystemJobArgs>
    {
        public ILogger Logger { get; set; } = NullLogger.Instance;

        /// <summary>
        /// Set by the container; the jobs open their own units of work with it.
        /// </summary>
        public IUnitOfWorkManager UnitOfWorkManager { get; set; }

        public async Task Execute(IJobExecutionContext context)
        {
            try
            {
                await ExecuteInternalAsync();
            }
            catch (Exception ex)
            {
                Logger.Error($"System job {GetType().Name} failed.", ex);
                throw new JobExecutionException(ex);
            }
        }

        public async Task<BackgroundJobAction> ExecuteAsync(BaseSystemJobArgs args)
        {
            await Execute(null);
            return BackgroundJobAction.None;
        }

        protected abstract Task ExecuteInternalAsync();
    }
}
