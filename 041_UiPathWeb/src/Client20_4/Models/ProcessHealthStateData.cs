/*
 * Carries one process's health snapshot as a JSON model and converts its health-state enum to and
 * from the exact strings used on the wire. Newtonsoft attributes bind each property to a camelCase
 * key. In the extension class, ToSerializedValue turns each of the six handled members into a
 * string spelled exactly like the member. ParseProcessHealthStateDataHealthState turns those same
 * strings back into members, so the two methods form a round trip and anything unmatched becomes
 * null.
 */
namespace UiPath.Web.Client20_4.Models
{
    public class ProcessHealthStateData
    {
        public ProcessHealthStateData()
        {
        }

        /// <summary>
        /// Every argument is optional, so any subset can be passed by name; omitted ones stay null,
        /// the same as with the parameterless constructor.
        /// </summary>
        public ProcessHealthStateData(long? entityId = default(long?), string processName = default(string), string fullyQualifiedName = default(string), ProcessHealthStateDataHealthState? healthState = default(ProcessHealthStateDataHealthState?))
        {
            EntityId = entityId;
            ProcessName = processName;
            FullyQualifiedName = fullyQualifiedName;
            HealthState = healthState;
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "entityId")]
        public long? EntityId { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "processName")]
        public string ProcessName { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "fullyQualifiedName")]
        public string FullyQualifiedName { get; set; }

        /// <summary>
        /// Declared nullable, so a missing or null healthState key deserializes to null instead of
        /// failing.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "healthState")]
        public ProcessHealthStateDataHealthState? HealthState { get; set; }
    }
    internal static class ProcessHealthStateDataHealthStateEnumExtension
    {
        internal static string ToSerializedValue(this ProcessHealthStateDataHealthState? value)
        {
            // A null input returns null at once, before .Value is read; reading .Value on an empty
            // nullable would throw InvalidOperationException.
            return value == null ? null : value.Value.ToSerializedValue();
        }

        internal static string ToSerializedValue(this ProcessHealthStateDataHealthState value)
        {
            switch (value)
            {
                case ProcessHealthStateDataHealthState.NotExecuted:
                    return "NotExecuted";
                case ProcessHealthStateDataHealthState.ExecutedSuccessfully:
                    return "ExecutedSuccessfully";
                case ProcessHealthStateDataHealthState.Executing:
                    return "Executing";
                case ProcessHealthStateDataHealthState.HasPendingJobsWithNoAvailableRobots:
                    return "HasPendingJobsWithNoAvailableRobots";
                case ProcessHealthStateDataHealthState.ExecutedWithErrors:
                    return "ExecutedWithErrors";
                case ProcessHealthStateDataHealthState.HasSuspendedJobs:
                    return "HasSuspendedJobs";
            }
            // Only a value outside the six cases, such as an integer cast to the enum, reaches
            // this line and yields null.
            return null;
        }

        /// <summary>
        /// Matching is exact and case-sensitive. "Executing" parses, while "executing" or a null
        /// string matches no case and returns null.
        /// </summary>
        internal static ProcessHealthStateDataHealthState? ParseProcessHealthStateDataHealthState(this string value)
        {
            switch (value)
            {
                case "NotExecuted":
                    return ProcessHealthStateDataHealthState.NotExecuted;
                case "ExecutedSuccessfully":
                    return ProcessHealthStateDataHealthState.ExecutedSuccessfully;
                case "Executing":
                    return ProcessHealthStateDataHealthState.Executing;
                case "HasPendingJobsWithNoAvailableRobots":
                    return ProcessHealthStateDataHealthState.HasPendingJobsWithNoAvailableRobots;
                case "ExecutedWithErrors":
                    return ProcessHealthStateDataHealthState.ExecutedWithErrors;
                case "HasSuspendedJobs":
                    return ProcessHealthStateDataHealthState.HasSuspendedJobs;
            }
            return null;
        }
    }
}
