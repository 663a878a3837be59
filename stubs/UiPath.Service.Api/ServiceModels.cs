// Stand-in for the robot service's API models (not served here): the description of a value that the
// robot evaluated at a break, as the studio shows it. The robot fills it; nothing here does.
namespace UiPath.Service.Api.Service.Models
{
    public class ObjectDescription
    {
        /// <summary>The value as text.</summary>
        public string Value { get; set; }

        /// <summary>The value's type, by its full name.</summary>
        public string TypeName { get; set; }

        public string TypeShortName { get; set; }
    }
}

namespace UiPath.Service.Api.Profiler
{
    /// <summary>How a job's run is profiled (the robot service reads it; the studio only passes it on).</summary>
    public class JobProfilingOptions
    {
    }
}
