/*
 * Gives the numbers of processed items at one point in time, split into successful, business
 * exception, application exception and abandoned counts. Every member is nullable and there is no
 * validation, so a missing JSON key leaves null rather than zero. The full constructor assigns its
 * arguments and then calls the partial CustomInit hook.
 */
namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System;

    public partial class ProcessedItemsEvolutionInfo
    {
        /// <summary>
        /// Initializes a new instance of the ProcessedItemsEvolutionInfo class.
        /// </summary>
        public ProcessedItemsEvolutionInfo()
        {
          CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the ProcessedItemsEvolutionInfo class.
        /// </summary>
        public ProcessedItemsEvolutionInfo(DateTime? pointInTime = default(DateTime?), int? countSuccessful = default(int?), int? countBusinessExceptions = default(int?), int? countApplicationExceptions = default(int?), int? countAbandoned = default(int?))
        {
            PointInTime = pointInTime;
            CountSuccessful = countSuccessful;
            CountBusinessExceptions = countBusinessExceptions;
            CountApplicationExceptions = countApplicationExceptions;
            CountAbandoned = countAbandoned;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// Marks the time the counts belong to. It is nullable, so a record may arrive without one.
        /// </summary>
        [JsonProperty(PropertyName = "pointInTime")]
        public DateTime? PointInTime { get; set; }

        [JsonProperty(PropertyName = "countSuccessful")]
        public int? CountSuccessful { get; set; }

        [JsonProperty(PropertyName = "countBusinessExceptions")]
        public int? CountBusinessExceptions { get; set; }

        [JsonProperty(PropertyName = "countApplicationExceptions")]
        public int? CountApplicationExceptions { get; set; }

        /// <summary>
        /// ProcessedItemsCounts has no CountAbandoned member; it carries only the other three
        /// counts.
        /// </summary>
        [JsonProperty(PropertyName = "countAbandoned")]
        public int? CountAbandoned { get; set; }

    }
}
