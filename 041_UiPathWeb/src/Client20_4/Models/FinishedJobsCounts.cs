namespace UiPath.Web.Client20_4.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// Counts of finished jobs by outcome: successful, error and stopped.
    /// </summary>
    public class FinishedJobsCounts
    {
        /// <summary>
        /// Initializes a new instance of the FinishedJobsCounts class.
        /// </summary>
        public FinishedJobsCounts() { }

        /// <summary>
        /// Initializes a new instance of the FinishedJobsCounts class.
        /// </summary>
        public FinishedJobsCounts(int? countSuccessful = default(int?), int? countErrors = default(int?), int? countStopped = default(int?))
        {
            CountSuccessful = countSuccessful;
            CountErrors = countErrors;
            CountStopped = countStopped;
        }
        [JsonProperty(PropertyName = "countSuccessful")]
        public int? CountSuccessful { get; set; }

        [JsonProperty(PropertyName = "countErrors")]
        public int? CountErrors { get; set; }

        [JsonProperty(PropertyName = "countStopped")]
        public int? CountStopped { get; set; }

    }
}
