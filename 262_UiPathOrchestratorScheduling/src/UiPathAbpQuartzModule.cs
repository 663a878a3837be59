/*
 * Wires Quartz into the ABP module lifecycle. PreInitialize registers the Quartz configuration
 * singleton and points Quartz logging at a resolved provider. Initialize registers this assembly's
 * types and default scheduling services. PostInitialize attaches listeners and the job factory to
 * the schedulers, runs the optional callback, and only then starts the recurring job manager. The
 * dedicated-scheduler setting decides whether the system scheduler also gets listeners and whether
 * the system jobs manager is started.
 */
using Abp;
using Abp.BackgroundJobs;
using Abp.Configuration.Startup;
using Abp.Dependency;
using Abp.Modules;
using Abp.Quartz;
using Abp.Threading;
using Abp.Threading.BackgroundWorkers;
using Castle.MicroKernel.Registration;
using Quartz;
using Quartz.Logging;
using Quartz.Spi;
using System;
using System.Reflection;
using UiPath.Orchestrator.Core;
using UiPath.Orchestrator.Core.BackgroundWorkers;
using UiPath.Orchestrator.Core.Interfaces;
using UiPath.Orchestrator.Core.Scheduling;
using UiPath.Orchestrator.Core.Settings;
using UiPath.Orchestrator.Core.Validation;
using UiPath.Orchestrator.Scheduling.Configuration;
using UiPath.Orchestrator.Scheduling.Jobs;
using UiPath.Orchestrator.Scheduling.Manager;
using UiPath.Orchestrator.Scheduling.Validators;

namespace UiPath.Orchestrator.Scheduling
{
    [DependsOn(typeof(AbpKernelModule), typeof(UiPathCoreModule))]
    public class UiPathAbpQuartzModule : UiAbpModule
    {
        /// <summary>
        /// This will be called one time, after every Orchestrator module has been initialized
        /// </summary>
        public Action OnPostInitialize { get; set; }

        public override void PreInitialize()
        {
            // Singleton, so every consumer shares one configuration object and the scheduler it
            // exposes.
            IocManager.Register<IUiPathAbpQuartzConfiguration, UiPathAbpQuartzConfiguration>(DependencyLifeStyle.Singleton);

            ConfigureQuartzLogging();
        }

        public override void Initialize()
        {
            IocManager.RegisterAssemblyByConvention(Assembly.GetExecutingAssembly());

            // RegisterIfNot leaves any implementation already registered for these services in
            // place, so these act only as defaults.
            IocManager.RegisterIfNot<IJobListener, AbpQuartzJobListener>();
            IocManager.RegisterIfNot<QuartzBackgroundJob, QuartzBackgroundJob>();
            IocManager.RegisterIfNot<ISystemJobsManager, QuartzSystemJobsManager>();
            IocManager.RegisterIfNot<IQuartzCalendarManager, QuartzCalendarManager>();
            IocManager.RegisterIfNot<ICronExpressionValidator, CronExpressionValidator>();

            // Replaces ABP's job store with a null store and makes one QuartzRecurringJobManager
            // singleton the default for three interfaces, so background, scheduled and recurring
            // jobs all resolve to the same instance.
            IocManager.IocContainer.Register(
                Component
                    .For<IBackgroundJobStore>()
                    .ImplementedBy<Abp.BackgroundJobs.NullBackgroundJobStore>()
                    .IsDefault()
                    .LifestyleSingleton(),

                Component
                    .For<IBackgroundJobManager>()
                    .Forward<IQuartzScheduleJobManager>()
                    .Forward<IRecurringJobManager>()
                    .ImplementedBy<QuartzRecurringJobManager>()
                    .Named(nameof(QuartzRecurringJobManager))
                    .IsDefault()
                    .LifestyleSingleton());
        }

        public override void PostInitialize()
        {
            // Listeners and the job factory must be attached before the recurring manager is
            // started below.
            ConfigureQuartzListeners();
            // The callback runs after listener setup but before any manager is started.
            OnPostInitialize?.Invoke();

            ConfigureQuartzAsRecurringJobManager();
        }

        private void ConfigureQuartzLogging()
        {
            try
            {
                // Reflection calls Quartz's non-public static resolver; if the method is not
                // found, the null-conditional skips the invoke and logging stays unchanged.
                var resolveMethod = typeof(LogProvider).GetMethod("ResolveLogProvider", BindingFlags.Static | BindingFlags.NonPublic);
                var logProvider = (ILogProvider)resolveMethod?.Invoke(null, null);
                if (logProvider != null)
                {
                    LogProvider.SetCurrentLogProvider(logProvider);
                }
            }
            catch (Exception ex)
            {
                // A failure is only logged, so module startup continues with Quartz's default
                // logging.
                Logger.Error($"Failed to explicitly set the logger in Quartz.", ex);
            }
        }

        private void ConfigureQuartzAsRecurringJobManager()
        {
            // With job execution disabled, neither manager is started.
            if (!Configuration.BackgroundJobs.IsJobExecutionEnabled)
            {
                return;
            }

            using (var scope = IocManager.CreateScope())
            {
                IRecurringJobManager recurringJobManager = scope.Resolve<IRecurringJobManager>();

                // This is important to synchronously call otherwise triggers will be badly scheduled at app start 
                AsyncHelper.RunSync(() => ((IExplicitBackgroundWorker)recurringJobManager).ExplicitStartAsync());

                // Without a dedicated system scheduler, the system jobs manager is never started
                // or handed to the worker manager.
                if (!SettingsProvider.SystemJobsUseDedicatedScheduler())
                {
                    return;
                }

                var workManager = scope.Resolve<IBackgroundWorkerManager>();
                ISystemJobsManager systemJobManager = scope.Resolve<ISystemJobsManager>();

                // This is important to synchronously call otherwise triggers will be badly scheduled at app start 
                AsyncHelper.RunSync(() => ((IExplicitBackgroundWorker)systemJobManager).ExplicitStartAsync());

                // Add system job manager to the background worker manager so it will be stopped automatically
                // when the app is shutting down
                workManager.Add(systemJobManager);
            }
        }

        private void ConfigureQuartzListeners()
        {
            var scheduler = Configuration.Modules.AbpQuartz().Scheduler;
            var systemScheduler = Configuration.Modules.AbpQuartz().SystemScheduler;

            using (var scope = IocManager.CreateScope())
            {
                // An IJobFactory registered in the container takes precedence; otherwise an
                // AbpQuartzJobFactory built on the IoC manager creates job instances.
                var jobFactory = scope.IsRegistered<IJobFactory>()
                    ? scope.Resolve<IJobFactory>()
                    : new AbpQuartzJobFactory(IocManager);

                // These same listener instances are added to both schedulers when the dedicated
                // one is enabled.
                var jobListener = scope.Resolve<IJobListener>();
                var triggerListener = scope.Resolve<ITriggerListener>();
                var schedulerListener = scope.Resolve<ISchedulerListener>();

                scheduler.ListenerManager.AddJobListener(jobListener);
                scheduler.ListenerManager.AddTriggerListener(triggerListener);
                scheduler.ListenerManager.AddSchedulerListener(schedulerListener);

                scheduler.JobFactory = jobFactory;

                if (!SettingsProvider.SystemJobsUseDedicatedScheduler())
                {
                    return;
                }

                systemScheduler.ListenerManager.AddJobListener(jobListener);
                systemScheduler.ListenerManager.AddTriggerListener(triggerListener);
                systemScheduler.ListenerManager.AddSchedulerListener(schedulerListener);

                systemScheduler.JobFactory = jobFactory;
            }
        }
    }
}
