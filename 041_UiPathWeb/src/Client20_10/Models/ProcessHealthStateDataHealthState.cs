namespace UiPath.Web.Client20_10.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines values for ProcessHealthStateDataHealthState; the members are those its serialization extension names.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ProcessHealthStateDataHealthState
    {
        [EnumMember(Value = "NotExecuted")]
        NotExecuted,
        [EnumMember(Value = "ExecutedSuccessfully")]
        ExecutedSuccessfully,
        [EnumMember(Value = "Executing")]
        Executing,
        [EnumMember(Value = "HasPendingJobsWithNoAvailableRobots")]
        HasPendingJobsWithNoAvailableRobots,
        [EnumMember(Value = "ExecutedWithErrors")]
        ExecutedWithErrors,
        [EnumMember(Value = "HasSuspendedJobs")]
        HasSuspendedJobs
    }
}
