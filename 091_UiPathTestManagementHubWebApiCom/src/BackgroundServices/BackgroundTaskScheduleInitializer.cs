/*
 * Makes sure one cron schedule for a background task handler exists and matches its configured
 * properties. InitializeAsync builds the expected cron configuration, opens a new unit of work and
 * takes a named lock. Under the lock it either creates the schedule under its well-known id, or
 * rewrites the schedule's name, serialized arguments and configuration when any of them differ.
 * Lock contention and all other exceptions are logged rather than rethrown, so a failed attempt
 * does not propagate to the caller.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Schedules;
using UiPath.Scheduler.Core.Schedules.Cron;
using UiPath.Scheduler.Core.Serialization;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Common.Synchronization;
using UiPath.TestManagementHub.WebApiCommon.Extensions;
using UiPath.TestManagementHub.WebApiCommon.Service;


namespace UiPath.TestManagementHub.WebApiCommon.BackgroundServices;

/// <summary>
/// Generic over the handler that the schedule runs, its argument type, and the scheduler's task and
/// schedule record types. The properties object supplies everything specific to one schedule.
/// </summary>
public class BackgroundTaskScheduleInitializer<THandler, TArgs, TTask, TSchedule> : IBackgroundTaskInitializer
    where THandler : class, IBackgroundTaskHandler
    where TArgs : class, new()
    where TTask : class, IBackgroundTaskInfo, new()
    where TSchedule : class, IScheduleInfo, new()
{
    private readonly IBackgroundTaskScheduleService<TTask, TSchedule> _scheduleService;
    private readonly ISynchronizerFactory _synchronizerFactory;
    private readonly IServiceUtilities<BackgroundTaskScheduleInitializer<THandler, TArgs, TTask, TSchedule>> _serviceUtilities;

    public BackgroundTaskScheduleInitializer(
        IBackgroundTaskScheduleService<TTask, TSchedule> scheduleService,
        ISynchronizerFactory synchronizerFactory,
        IServiceUtilities<BackgroundTaskScheduleInitializer<THandler, TArgs, TTask, TSchedule>> serviceUtilities,
        BackgroundTaskScheduleInitializerProperties<TArgs> properties)
    {
        _scheduleService = scheduleService;
        _synchronizerFactory = synchronizerFactory;
        _serviceUtilities = serviceUtilities;
        Properties = properties;
    }

    public BackgroundTaskScheduleInitializerProperties<TArgs> Properties { get; }


    public async Task InitializeAsync(CancellationToken ct)
    {   
        _serviceUtilities.Logger.LogInformation("Initializing {PropertiesScheduleWellKnownName}", Properties.ScheduleWellKnownName);
        // MaxRetries is fixed here rather than taken from Properties; Timeout comes from
        // TaskExecutionTimeoutInMinutes, or ten minutes when that is not set.
        var expectedConfiguration = new CronScheduleConfig()
        {
            CronExpression = Properties.ScheduleCronExpression,
            MaxRetries = 0,
            Timeout = TimeSpan.FromMinutes(Properties.TaskExecutionTimeoutInMinutes > 0 ? Properties.TaskExecutionTimeoutInMinutes : 10)

        };
        
        // The unit of work is created before the lock and completed inside the callback, so the
        // read and the create or update belong to one transaction. If the callback throws,
        // CompleteAsync is never reached.
        try
        {
            using var uow = _serviceUtilities.UnitOfWorkProvider.Create(Scheduler.Core.Transactions.TransactionOption.RequiresNew);
            // The lock is keyed by schedule name, so instances initializing the same schedule wait
            // on each other up to the 500 ms timeout given below. A LockAcquireException is only
            // logged at trace level.
            var synchronizer = _synchronizerFactory.GetSynchronizer(Properties.ScheduleWellKnownName);
            await synchronizer.LockAsync(async cancellationToken =>
            {
                // Existence is checked by the same well-known id that a new schedule receives, so
                // a rerun finds the schedule instead of creating a second one.
                var schedule = await _scheduleService.GetAsync(Properties.ScheduleWellKnownId, ct: cancellationToken);
                if (schedule == null)
                {
                    _serviceUtilities.Logger.LogInformation("Creating schedule {PropertiesScheduleWellKnownName}", Properties.ScheduleWellKnownName);
                    await _scheduleService.CreateAsync<THandler>(
                        args: Properties.ScheduleArgs,
                        options: new CronScheduleOptions()
                        {
                            Id = Properties.ScheduleWellKnownId,
                            Name = Properties.ScheduleWellKnownName,
                            Configuration = expectedConfiguration
                        },
                        ct: cancellationToken);
                }
                else
                {
                    _serviceUtilities.Logger.LogTrace("Schedule present {PropertiesScheduleWellKnownName}", Properties.ScheduleWellKnownName);
                    // The schedule is written only when something differs, so a restart with
                    // unchanged settings issues no update.
                    if (HasScheduleMetaDataChanged(schedule, expectedConfiguration))
                    {
                        _serviceUtilities.Logger.LogInformation("Updating schedule {PropertiesScheduleWellKnownName}", Properties.ScheduleWellKnownName);
                        // Arguments and configuration are stored serialized, which is the same
                        // form that HasScheduleMetaDataChanged compares against.
                        var serializedScheduleArgs = SerializationHelper.Serialize(Properties.ScheduleArgs);
                        schedule.Name = Properties.ScheduleWellKnownName;
                        schedule.Arguments = serializedScheduleArgs;
                        schedule.Configuration = SerializationHelper.Serialize(expectedConfiguration);
                        await _scheduleService.UpdateAsync(schedule, cancellationToken);
                    }
                }

                await uow.CompleteAsync(cancellationToken);
            }, timeOutMs: 500);
        }
        catch (LockAcquireException ex)
        {
            _serviceUtilities.Logger.LogTrace(ex,
                "Could not obtain lock for schedule {PropertiesScheduleWellKnownName}", Properties.ScheduleWellKnownName);
        }
        catch (Exception ex)
        {
            _serviceUtilities.Logger.LogError(ex, "Error while initializing {PropertiesScheduleWellKnownName}", Properties.ScheduleWellKnownName);
        }
    }


    /// <summary>
    /// Reports a change when the stored name differs, when the serialized arguments differ as exact
    /// strings, or when HasChanges finds a difference in the deserialized cron configuration. Any
    /// difference in the serialized argument text therefore counts as a change.
    /// </summary>
    private bool HasScheduleMetaDataChanged(IScheduleInfo currentSchedule,
        CronScheduleConfig expectedConfiguration)
    {
        var expectedArgs = SerializationHelper.Serialize(Properties.ScheduleArgs);
        var currentConfiguration = SerializationHelper.Deserialize<CronScheduleConfig>(currentSchedule.Configuration);
        return currentSchedule.Name != Properties.ScheduleWellKnownName ||
               currentSchedule.Arguments != expectedArgs ||
               currentConfiguration.HasChanges(expectedConfiguration);
    }
}

/// <summary>
/// Per-schedule settings supplied to the initializer. A TaskExecutionTimeoutInMinutes of zero or
/// less falls back to a ten-minute timeout.
/// </summary>
public class BackgroundTaskScheduleInitializerProperties<TArgs> where TArgs : class, new()
{
    public Guid ScheduleWellKnownId { get; set; }

    public string ScheduleWellKnownName { get; set; }

    public string ScheduleCronExpression { get; set; }

    public TArgs ScheduleArgs { get; set; }

    public int TaskExecutionTimeoutInMinutes { get; set; }
}
