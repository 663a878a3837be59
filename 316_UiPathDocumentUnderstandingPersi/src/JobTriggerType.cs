using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
namespace UiPath.DocumentUnderstanding.Persistence
{
    /// <summary>
    /// Defines values for JobTriggerType.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum JobTriggerType
    {
        /// <summary>
        /// None is the first member, so it is the default value of this enum.
        /// </summary>
        None,
        QueueItem,
        Job,
        Task,
        Timer,
        /// <summary>The job waits for an item (such as an action) to be completed.</summary>
        Wait
    }
}
