/*
 * Plain data holder that pairs a job key string with its JobState and a free-text Info message,
 * and is filled by deserialization.
 */
using System.Diagnostics.CodeAnalysis;
using UiPath.Core.Enums;

namespace UiPath.Core.Model
{
    [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global", Justification = "Used for deserialization")]
    public class JobStatus
    {
        public JobState JobState { get; set; }

        public string JobKey { get; set; }

        public string Info { get; set; }
    }
}
