/*
 * Holds one row of scheduled counts: a process given by its id and names, its environment, and the
 * number scheduled in CountScheduled. Json.NET maps each property to the camelCase name in its
 * attribute. No member is required, and the class has no Validate method.
 */
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UiPath.Web.Client20_4.Models
{
    public class ScheduledJobsCounts
    {
        /// <summary>
        /// Initializes a new instance of the ScheduledJobsCounts class.
        /// </summary>
        public ScheduledJobsCounts()
        {
        }

        /// <summary>
        /// Initializes a new instance of the ScheduledJobsCounts class.
        /// </summary>
        public ScheduledJobsCounts(long? processId = default(long?), string processName = default(string), string packageName = default(string), string fullyQualifiedName = default(string), string environmentName = default(string), int? countScheduled = default(int?))
        {
            // All six values are stored exactly as passed, and any argument left out stays null.
            ProcessId = processId;
            ProcessName = processName;
            PackageName = packageName;
            FullyQualifiedName = fullyQualifiedName;
            EnvironmentName = environmentName;
            CountScheduled = countScheduled;
        }

        [JsonProperty(PropertyName = "processId")]
        public long? ProcessId { get; set; }

        [JsonProperty(PropertyName = "processName")]
        public string ProcessName { get; set; }

        [JsonProperty(PropertyName = "packageName")]
        public string PackageName { get; set; }

        [JsonProperty(PropertyName = "fullyQualifiedName")]
        public string FullyQualifiedName { get; set; }

        [JsonProperty(PropertyName = "environmentName")]
        public string EnvironmentName { get; set; }

        /// <summary>
        /// The count is nullable, so a missing count reads as null rather than 0.
        /// </summary>
        [JsonProperty(PropertyName = "countScheduled")]
        public int? CountScheduled { get; set; }
    }
}
