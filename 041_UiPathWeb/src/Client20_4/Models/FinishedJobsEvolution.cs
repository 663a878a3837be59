/*
 * Holds one point of a finished-jobs time series: a timestamp and, for that moment, the counts of
 * successful, errored and stopped jobs, serialized with camelCase JSON names.
 */
namespace UiPath.Web.Client20_4.Models
{
    using Newtonsoft.Json;
    using System;

    public class FinishedJobsEvolution
    {
        /// <summary>
        /// Initializes a new instance of the FinishedJobsEvolution class.
        /// </summary>
        public FinishedJobsEvolution() { }

        /// <summary>
        /// Initializes a new instance of the FinishedJobsEvolution class.
        /// </summary>
        public FinishedJobsEvolution(System.DateTime? pointInTime = default(System.DateTime?), int? countSuccessful = default(int?), int? countErrors = default(int?), int? countStopped = default(int?))
        {
            // All four values are nullable and unvalidated, so an absent count arrives as null
            // rather than zero; no total is kept, so code that sums the three counts must handle
            // null.
            PointInTime = pointInTime;
            CountSuccessful = countSuccessful;
            CountErrors = countErrors;
            CountStopped = countStopped;
        }
        [JsonProperty(PropertyName = "pointInTime")]
        public System.DateTime? PointInTime { get; set; }

        [JsonProperty(PropertyName = "countSuccessful")]
        public int? CountSuccessful { get; set; }

        [JsonProperty(PropertyName = "countErrors")]
        public int? CountErrors { get; set; }

        [JsonProperty(PropertyName = "countStopped")]
        public int? CountStopped { get; set; }

    }
}
