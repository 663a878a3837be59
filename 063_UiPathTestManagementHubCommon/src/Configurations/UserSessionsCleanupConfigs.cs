/*
 * Settings for cleaning up user sessions, read through Newtonsoft; each property starts at its
 * constant default, so a key missing from JSON keeps it.
 */
namespace UiPath.TestManagementHub.Common.Configurations;

using System.ComponentModel;
using Newtonsoft.Json;

public class UserSessionsCleanupConfigs
{
    private const int ScheduleIntervalDefaultValue = 43200;

    private const int RetentionPeriodDefaultValue = 30;

    private const int DeleteBatchSizeDefaultValue = 1000;

    /// <summary>
    /// DefaultValue sets what Ignore compares against on writing: a property equal to its default
    /// is left out, so ScheduleInterval 43200 is omitted and 100 is written.
    /// </summary>
    [JsonProperty("ScheduleInterval", DefaultValueHandling = DefaultValueHandling.Ignore)]
    [DefaultValue(ScheduleIntervalDefaultValue)]
    public int ScheduleInterval { get; set; } = ScheduleIntervalDefaultValue;

    /// <summary>
    /// The default here is true, not false: Enabled true is omitted from output while false is
    /// written.
    /// </summary>
    [JsonProperty("Enabled", DefaultValueHandling = DefaultValueHandling.Ignore)]
    [DefaultValue(true)]
    public bool Enabled { get; set; } = true;

    [JsonProperty("RetentionPeriod", DefaultValueHandling = DefaultValueHandling.Ignore)]
    [DefaultValue(RetentionPeriodDefaultValue)]
    public int RetentionPeriod { get; set; } = RetentionPeriodDefaultValue;

    [JsonProperty("DeleteBatchSize", DefaultValueHandling = DefaultValueHandling.Ignore)]
    [DefaultValue(DeleteBatchSizeDefaultValue)]
    public int DeleteBatchSize { get; set; } = DeleteBatchSizeDefaultValue;
}
