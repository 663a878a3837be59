/*
 * Fixed name and id of the entity clean-up schedule. CoreBackgroundTasksSetup passes this id as
 * ScheduleWellKnownId.
 */
namespace UiPath.TestManagementHub.TestManagement.BackgroundTasks;

public static class WellKnownBackgroundTaskSchedules
{
    public const string EntityCleanUpTaskScheduleName = "EntityCleanUpTaskSchedule";
    public static readonly Guid EntityCleanUpTaskScheduleId = Guid.Parse("ae4fd2f7-bb85-4de5-9963-6561d81ff123");
}
