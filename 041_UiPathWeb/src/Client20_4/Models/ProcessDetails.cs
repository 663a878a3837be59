namespace UiPath.Web.Client20_4.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Linq;

    /// <summary>
    /// Details about the process
    /// </summary>
    public partial class ProcessDetails
    {
        /// <summary>
        /// Initializes a new instance of the ProcessDetails class.
        /// </summary>
        public ProcessDetails()
        {
            // Every field is nullable and has no Validate method, so an absent value in a response
            // stays null rather than becoming 0.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the ProcessDetails class.
        /// </summary>
        /// <param name="processId">The process released id</param>
        /// <param name="packageName">Name of the package from which the
        /// process was released</param>
        /// <param name="processName">The name of the process from the
        /// package</param>
        /// <param name="fullyQualifiedName">The name of the folder within
        /// which the package was published in the Orchestrator</param>
        /// <param name="environmentName">The environment within which the
        /// process was released</param>
        /// <param name="countPending">The number of pending jobs</param>
        /// <param name="countSuspended">The number of suspended jobs</param>
        /// <param name="countResumed">The number of resumed jobs</param>
        /// <param name="countExecuting">The number of running jobs</param>
        /// <param name="countSuccessful">The number of successful jobs</param>
        /// <param name="countStopped">The number of stopped jobs</param>
        /// <param name="countErrors">The number of jobs that stopped with an
        /// error</param>
        /// <param name="averageDurationInSeconds">The average duration of all
        /// the jobs, measured in seconds</param>
        /// <param name="averagePendingTimeInSeconds">Average length of time
        /// the jobs spend in 'Pending' state, measured in seconds</param>
        public ProcessDetails(long? processId = default(long?), string packageName = default(string), string processName = default(string), string fullyQualifiedName = default(string), string environmentName = default(string), int? countPending = default(int?), int? countSuspended = default(int?), int? countResumed = default(int?), int? countExecuting = default(int?), int? countSuccessful = default(int?), int? countStopped = default(int?), int? countErrors = default(int?), int? averageDurationInSeconds = default(int?), int? averagePendingTimeInSeconds = default(int?))
        {
            // The values are stored exactly as given. The counts are not summed or cross-checked,
            // so they need not add up to any total.
            ProcessId = processId;
            PackageName = packageName;
            ProcessName = processName;
            FullyQualifiedName = fullyQualifiedName;
            EnvironmentName = environmentName;
            // The counts are separate nullable ints. When adding them, treat null as missing and
            // not as 0, otherwise the arithmetic on nullable ints yields null.
            CountPending = countPending;
            CountSuspended = countSuspended;
            CountResumed = countResumed;
            CountExecuting = countExecuting;
            CountSuccessful = countSuccessful;
            CountStopped = countStopped;
            CountErrors = countErrors;
            // The averages are whole seconds held as ints. A fractional part cannot be stored
            // here.
            AverageDurationInSeconds = averageDurationInSeconds;
            AveragePendingTimeInSeconds = averagePendingTimeInSeconds;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();



        /// <summary>
        /// Gets or sets the process released id
        /// </summary>
        [JsonProperty(PropertyName = "processId")]
        public long? ProcessId { get; set; }

        /// <summary>
        /// Gets or sets name of the package from which the process was
        /// released
        /// </summary>
        [JsonProperty(PropertyName = "packageName")]
        public string PackageName { get; set; }

        /// <summary>
        /// Gets or sets the name of the process from the package
        /// </summary>
        [JsonProperty(PropertyName = "processName")]
        public string ProcessName { get; set; }

        /// <summary>
        /// Gets or sets the name of the folder within which the package was
        /// published in the Orchestrator
        /// </summary>
        [JsonProperty(PropertyName = "fullyQualifiedName")]
        public string FullyQualifiedName { get; set; }

        /// <summary>
        /// Gets or sets the environment within which the process was released
        /// </summary>
        [JsonProperty(PropertyName = "environmentName")]
        public string EnvironmentName { get; set; }

        /// <summary>
        /// Gets or sets the number of pending jobs
        /// </summary>
        [JsonProperty(PropertyName = "countPending")]
        public int? CountPending { get; set; }

        /// <summary>
        /// Gets or sets the number of suspended jobs
        /// </summary>
        [JsonProperty(PropertyName = "countSuspended")]
        public int? CountSuspended { get; set; }

        /// <summary>
        /// Gets or sets the number of resumed jobs
        /// </summary>
        [JsonProperty(PropertyName = "countResumed")]
        public int? CountResumed { get; set; }

        /// <summary>
        /// Gets or sets the number of running jobs
        /// </summary>
        [JsonProperty(PropertyName = "countExecuting")]
        public int? CountExecuting { get; set; }

        /// <summary>
        /// Gets or sets the number of successful jobs
        /// </summary>
        [JsonProperty(PropertyName = "countSuccessful")]
        public int? CountSuccessful { get; set; }

        /// <summary>
        /// Gets or sets the number of stopped jobs
        /// </summary>
        [JsonProperty(PropertyName = "countStopped")]
        public int? CountStopped { get; set; }

        /// <summary>
        /// Gets or sets the number of jobs that stopped with an error
        /// </summary>
        [JsonProperty(PropertyName = "countErrors")]
        public int? CountErrors { get; set; }

        /// <summary>
        /// Gets or sets the average duration of all the jobs, measured in
        /// seconds
        /// </summary>
        [JsonProperty(PropertyName = "averageDurationInSeconds")]
        public int? AverageDurationInSeconds { get; set; }

        /// <summary>
        /// Gets or sets average length of time the jobs spend in 'Pending'
        /// state, measured in seconds
        /// </summary>
        [JsonProperty(PropertyName = "averagePendingTimeInSeconds")]
        public int? AveragePendingTimeInSeconds { get; set; }

    }
}
