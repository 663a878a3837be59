/*
 * Holds one row of per-process job statistics. It includes names for the process, its package and
 * its environment, counts of jobs in each state, and average durations in seconds. There is no
 * validation, and every member is nullable, so a key missing from the JSON leaves its property
 * null rather than zero. Json.NET maps the camelCase keys given in the JsonProperty attributes to
 * the PascalCase properties. The full constructor assigns each optional argument and then calls
 * the partial CustomInit hook.
 */
namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    public partial class ProcessDetails
    {
        /// <summary>
        /// Initializes a new instance of the ProcessDetails class.
        /// </summary>
        public ProcessDetails()
        {
          // Json.NET uses this constructor when reading JSON, then fills only the properties whose
          // keys are present.
          CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the ProcessDetails class.
        /// </summary>
        public ProcessDetails(long? processId = default(long?), string packageName = default(string), string processName = default(string), string fullyQualifiedName = default(string), string environmentName = default(string), int? countPending = default(int?), int? countSuspended = default(int?), int? countResumed = default(int?), int? countExecuting = default(int?), int? countSuccessful = default(int?), int? countStopped = default(int?), int? countErrors = default(int?), int? averageDurationInSeconds = default(int?), int? averagePendingTimeInSeconds = default(int?))
        {
            ProcessId = processId;
            PackageName = packageName;
            ProcessName = processName;
            FullyQualifiedName = fullyQualifiedName;
            EnvironmentName = environmentName;
            // The seven count arguments follow a fixed order: Pending, Suspended, Resumed,
            // Executing, Successful, Stopped, Errors. Positional callers must keep that order;
            // named arguments avoid mixing them up.
            CountPending = countPending;
            CountSuspended = countSuspended;
            CountResumed = countResumed;
            CountExecuting = countExecuting;
            CountSuccessful = countSuccessful;
            CountStopped = countStopped;
            CountErrors = countErrors;
            AverageDurationInSeconds = averageDurationInSeconds;
            AveragePendingTimeInSeconds = averagePendingTimeInSeconds;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        [JsonProperty(PropertyName = "processId")]
        public long? ProcessId { get; set; }

        [JsonProperty(PropertyName = "packageName")]
        public string PackageName { get; set; }

        [JsonProperty(PropertyName = "processName")]
        public string ProcessName { get; set; }

        [JsonProperty(PropertyName = "fullyQualifiedName")]
        public string FullyQualifiedName { get; set; }

        [JsonProperty(PropertyName = "environmentName")]
        public string EnvironmentName { get; set; }

        [JsonProperty(PropertyName = "countPending")]
        public int? CountPending { get; set; }

        [JsonProperty(PropertyName = "countSuspended")]
        public int? CountSuspended { get; set; }

        [JsonProperty(PropertyName = "countResumed")]
        public int? CountResumed { get; set; }

        [JsonProperty(PropertyName = "countExecuting")]
        public int? CountExecuting { get; set; }

        [JsonProperty(PropertyName = "countSuccessful")]
        public int? CountSuccessful { get; set; }

        [JsonProperty(PropertyName = "countStopped")]
        public int? CountStopped { get; set; }

        [JsonProperty(PropertyName = "countErrors")]
        public int? CountErrors { get; set; }

        /// <summary>
        /// Both averages are whole seconds held as int?, so a value of 90 means one and a half
        /// minutes, and fractions of a second cannot be held.
        /// </summary>
        [JsonProperty(PropertyName = "averageDurationInSeconds")]
        public int? AverageDurationInSeconds { get; set; }

        [JsonProperty(PropertyName = "averagePendingTimeInSeconds")]
        public int? AveragePendingTimeInSeconds { get; set; }

    }
}
