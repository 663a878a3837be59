/*
 * Scheduler table names and the "nss" schema name. It also holds fixed identifier strings for one
 * general schedule and four email digest schedules: 10 minutes, 30 minutes, 12 hours and 24 hours.
 * The protected constructor blocks direct instantiation.
 */
using System.Diagnostics.CodeAnalysis;

namespace Notification.Common.Domain.Constants;

[ExcludeFromCodeCoverage]
public class SchedulerConstants
{
    public const string BackgroundTasks = "BackgroundTasks";
    public const string BackgroundTaskSchedules = "BackgroundTaskSchedules";
    public const string Schema = "nss";
    public const string SCHEDULE_ID = "A923FCAF-A17A-4187-BC96-DD467E2A5336";
    public const string EMAIL_SCHEDULE_ID_30mins = "B123FCAF-A17A-4187-BC96-DD467E2A5336";
    public const string EMAIL_SCHEDULE_ID_10mins = "b6a3834b-99b4-46aa-bb9b-a5bf409eaf0c";
    public const string EMAIL_SCHEDULE_ID_12hrs = "9fc8b298-a8d4-4778-9af2-50d7e1b19c05";
    public const string EMAIL_SCHEDULE_ID_24hrs = "78a0f589-e442-45ec-becd-b3cb4c4fbf44";

    protected SchedulerConstants()
    {
    }
}
