/*
 * Listens for Quartz trigger misfires. Triggers whose job group is DEFAULT belong to process
 * schedules and are handled on a background task. In a unit of work, the schedule whose
 * ExternalJobKey equals the trigger's job name is loaded. The misfire is then logged, a
 * schedule-failed webhook is raised and an alert is published. Misfires in any other group, such
 * as the system jobs set up by QuartzSystemJobsManager, are only logged. TriggerMisfired returns a
 * completed task at once.
 */
using Abp.Dependency;
using Abp.Domain.Uow;
using Castle.Core.Logging;
using Quartz;
using Quartz.Listener;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Orchestrator.Core.Alerts.Model;
using UiPath.Orchestrator.Core.Extensions.Queryable;
using UiPath.Orchestrator.Core.Model;
using UiPath.Orchestrator.Core.Services;
using UiPath.Orchestrator.Core.Services.Alerts;
using UiPath.Orchestrator.Core.Webhooks;
using UiPath.Orchestrator.Resources.Server;

namespace UiPath.Orchestrator.Scheduling.Listeners
{
    public class TriggerListener : TriggerListenerSupport, ITransientDependency
    {
        private const string Default = "DEFAULT";

        private readonly IUnitOfWorkManager _unitOfWorkManager;
        private readonly Lazy<ProcessSchedulesManager> _processSchedulesManager; // avoid circular dependencies
        private readonly Lazy<AlertsManager> _alertsManager;
        private readonly Lazy<ITypedWebhookEvents> _webhookEvents;
        private readonly ILogger _logger;

        /// <summary>
        /// Passed to FindAll so the schedule comes back with these related entities. The handler
        /// reads schedule.Release.Name when it builds the alert.
        /// </summary>
        private static readonly string[] ScheduleExpands = new[]
        {
            nameof(UiProcessSchedule.Release),
            nameof(UiProcessSchedule.ExecutorRobots)
        };

        public TriggerListener(IUnitOfWorkManager unitOfWorkManager, 
            Lazy<ProcessSchedulesManager> processSchedulesManager,
            Lazy<AlertsManager> alertsManager,
            Lazy<ITypedWebhookEvents> webhookEvents,
            ILogger logger)
        {
            _unitOfWorkManager = unitOfWorkManager;
            _processSchedulesManager = processSchedulesManager;
            _alertsManager = alertsManager;
            _webhookEvents = webhookEvents;
            _logger = logger;
        }

        /// <summary>
        /// Quartz identifies registered listeners by this name.
        /// </summary>
        public override string Name => @"Orchestrator trigger listener";

        public override Task TriggerMisfired(ITrigger trigger, CancellationToken cancellationToken = default)
        {
            if(trigger.JobKey.Group == Default)
            {
                FireAndForget(
                    () => HandleTriggerMisfiredAsync(trigger)
                );
            }
            else
            {
                // For system jobs the trigger description is the job type's name, set in
                // SetupSystemJobsAsync.
                _logger.ErrorFormat(Resource.SystemTriggerMisfired, trigger.Description, trigger.JobKey.Name);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// The unit of work is completed whether or not a schedule matched, so a trigger with no
        /// schedule simply ends without an alert.
        /// </summary>
        private async Task HandleTriggerMisfiredAsync(ITrigger trigger)
        {
            using (var uow = _unitOfWorkManager.Begin())
            {
                var jobGroup = trigger.JobKey.Group;
                var jobKey = trigger.JobKey.Name;

                var schedule = await GetScheduleAsync(trigger);
                if (schedule != null)
                {
                    // log misfired schedule
                    _logger.ErrorFormat(Resource.StartProcessTriggerMisfired, trigger.Description, schedule.Name, jobKey);
                    _webhookEvents.Value.TriggerScheduleFailedEvent(schedule, "Trigger misfired");

                    // create error notification for misfired schedules
                    var errorNotificationData = new BackgroundJobNotificationData()
                    {
                        ExternalJobId = $"{jobGroup}_{jobKey}",
                        ScheduleId = schedule.Id,
                        ScheduleName = schedule.Name,
                        ReleaseName = schedule.Release.Name
                    };
                    // The notification's external id joins group and job name, so group DEFAULT
                    // and job abc give DEFAULT_abc. The alert goes to the schedule's tenant and
                    // organization unit.
                    await _alertsManager.Value.PublishAsync(errorNotificationData, schedule.TenantId, schedule.OrganizationUnitId);
                }

                await uow.CompleteAsync();
            }
        }

        private Task<UiProcessSchedule> GetScheduleAsync(ITrigger trigger)
        {
            return
                _processSchedulesManager
                    .Value.FindAll(ScheduleExpands)
                    .FirstOrDefaultAsync(s => s.ExternalJobKey == trigger.JobKey.Name);
        }

        /// <summary>
        /// Starts the work with Task.Run without awaiting it, so Quartz's thread returns at once.
        /// Any exception is logged, and a failure of the logging itself is swallowed so nothing
        /// escapes the background task.
        /// </summary>
        private void FireAndForget(Func<Task> task)
        {
            Task.Run(async () =>
            {
                try
                {
                    await task();
                }
                catch (Exception ex)
                {
                    try
                    {
                        _logger.Error("An error occurred handling TriggerMisfired event", ex);
                    }
                    catch
                    {
                    }
                }
            });
        }
    }
}
