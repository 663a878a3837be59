using System.Runtime;
using global::Newtonsoft.Json;
using global::Newtonsoft.Json.Converters;


namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Represents runtime information.
    /// </summary>
    public partial class RuntimeInfo
    {
        /// <summary>
        /// Initializes a new instance of the RuntimeInfo class.
        /// </summary>
        public RuntimeInfo() { }

        /// <summary>
        /// Initializes a new instance of the RuntimeInfo class.
        /// </summary>
        public RuntimeInfo(RuntimeType runtimeType, int pendingJobs, int runningJobs, int runtimesPerMachine, int availableLicenses)
        {
            // All five values are required here; the counts are plain ints, so omitted fields read
            // as zero.
            RuntimeType = runtimeType;
            PendingJobs = pendingJobs;
            RunningJobs = runningJobs;
            RuntimesPerMachine = runtimesPerMachine;
            // AvailableLicenses, like the other counts, has no range check, so negative numbers
            // pass through unchanged.
            AvailableLicenses = availableLicenses;
        }

        /// <summary>
        /// RuntimeType determines for what license type is the runtime. Options
        /// include feasible runtime license: Unattended, NonProduction,
        /// Headless - for Studio portal, AllAssistedTypes - for Attended
        /// </summary>
        [JsonProperty(PropertyName = "RuntimeType")]
        public RuntimeType RuntimeType { get; set; }

        /// <summary>
        /// PendingJobs count
        /// </summary>
        [JsonProperty(PropertyName = "PendingJobs")]
        public int PendingJobs { get; set; }

        /// <summary>
        /// Running Jobs count
        /// </summary>
        [JsonProperty(PropertyName = "RunningJobs")]
        public int RunningJobs { get; set; }

        /// <summary>
        /// Runtimes Per Machine count
        /// </summary>
        [JsonProperty(PropertyName = "RuntimesPerMachine")]
        public int RuntimesPerMachine { get; set; }

        /// <summary>
        /// Available Licenses count
        /// </summary>
        [JsonProperty(PropertyName = "AvailableLicenses")]
        public int AvailableLicenses { get; set; }
    }
}
