/*
 * Closes the scheduler's ScheduleInfo over a nullable Guid and adds nothing else.
 */
using UiPath.Scheduler.Core.Schedules.Model;
using System;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.BackgroundTasks;

public class CoreBackgroundSchedule : ScheduleInfo<Guid?>
{
}
