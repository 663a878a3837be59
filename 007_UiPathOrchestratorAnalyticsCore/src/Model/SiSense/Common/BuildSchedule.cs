using System.Diagnostics.CodeAnalysis;

namespace UiPath.Orchestrator.Analytics.Core.Model.SiSense.Common
{
    /// <summary>
    /// Represents the datasets build schedule
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class BuildSchedule
    {
        /// <summary>
        /// Gets or sets the build schedule type
        /// </summary>
        /// <value>
        /// The type
        /// </value>
        [Newtonsoft.Json.JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the day
        /// </summary>
        /// <value>
        /// The day
        /// </value>
        [Newtonsoft.Json.JsonProperty("day", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Day { get; set; }

        /// <summary>
        /// Gets or sets the hour
        /// </summary>
        /// <value>
        /// The hour
        /// </value>
        [Newtonsoft.Json.JsonProperty("hour", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Hour { get; set; }

        /// <summary>
        /// Gets or sets the minute
        /// </summary>
        /// <value>
        /// The minute
        /// </value>
        [Newtonsoft.Json.JsonProperty("minute", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Minute { get; set; }

        /// <summary>
        /// Gets or sets the second
        /// </summary>
        /// <value>
        /// The second
        /// </value>
        [Newtonsoft.Json.JsonProperty("second", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Second { get; set; }
    }
}
