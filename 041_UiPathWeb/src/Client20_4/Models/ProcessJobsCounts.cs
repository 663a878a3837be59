/*
 * Carries a per-process CountExecuting figure together with the process id and its process,
 * package, qualified and environment names, each mapped to a camelCase JSON key. Every property is
 * nullable and there is no validation step, so a partial payload deserializes with the absent
 * members left null.
 */
namespace UiPath.Web.Client20_4.Models
{
    public class ProcessJobsCounts
    {
        public ProcessJobsCounts()
        {
        }

        /// <summary>
        /// Arguments default to null. For example, new ProcessJobsCounts(processId: 5) leaves the
        /// four names and CountExecuting null.
        /// </summary>
        public ProcessJobsCounts(long? processId = default(long?), string processName = default(string), string packageName = default(string), string fullyQualifiedName = default(string), string environmentName = default(string), int? countExecuting = default(int?))
        {
            ProcessId = processId;
            ProcessName = processName;
            PackageName = packageName;
            FullyQualifiedName = fullyQualifiedName;
            EnvironmentName = environmentName;
            CountExecuting = countExecuting;
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "processId")]
        public long? ProcessId { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "processName")]
        public string ProcessName { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "packageName")]
        public string PackageName { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "fullyQualifiedName")]
        public string FullyQualifiedName { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "environmentName")]
        public string EnvironmentName { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "countExecuting")]
        public int? CountExecuting { get; set; }
    }
}
