/*
 * Holds the cron schedule and timeout for an entity clean-up task, serialized with Newtonsoft.Json
 * so that settings at their defaults are left out.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Common.Configurations;

public class ScheduleConfiguration
{
    /// <summary>
    /// The fields in the stated order are second 50, minute 0 and hour 0/1 (from hour 0, every
    /// hour), so it fires at 00:00:50, 01:00:50 and so on.
    /// </summary>
    private const string EntityCleanUpTaskCronExpressionDefaultValue = "50 0 0/1 ? * * *"; //Every 1 hour (Format: "s m h D M W Y")
    private const int TaskExecutionTimeoutInMinutesDefaultValue = 15;

    [DefaultValue(EntityCleanUpTaskCronExpressionDefaultValue)]
    [JsonProperty("EntityCleanUpTaskCronExpression", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public string EntityCleanUpTaskCronExpression { get; set; } = EntityCleanUpTaskCronExpressionDefaultValue; //Every 1 hour (Format: "s m h D M W Y")
    
    [DefaultValue(TaskExecutionTimeoutInMinutesDefaultValue)]
    [JsonProperty("TaskExecutionTimeoutInMinutes", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public int TaskExecutionTimeoutInMinutes { get; set; } = TaskExecutionTimeoutInMinutesDefaultValue;
    
    /// <summary>
    /// The cron check is an exact string match, so an equivalent expression written differently
    /// counts as overridden.
    /// </summary>
    public bool IsEmptyOrDefault() => EntityCleanUpTaskCronExpression    == EntityCleanUpTaskCronExpressionDefaultValue &&
                                      TaskExecutionTimeoutInMinutes == TaskExecutionTimeoutInMinutesDefaultValue;
}
