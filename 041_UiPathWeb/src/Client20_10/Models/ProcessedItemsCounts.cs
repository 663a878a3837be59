namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    public partial class ProcessedItemsCounts
    {
        /// <summary>
        /// Initializes a new instance of the ProcessedItemsCounts class.
        /// </summary>
        public ProcessedItemsCounts()
        {
          // All counts start null until set.
          CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the ProcessedItemsCounts class.
        /// </summary>
        public ProcessedItemsCounts(int? countSuccessful = default(int?), int? countBusinessExceptions = default(int?), int? countApplicationExceptions = default(int?))
        {
            // The three counts are stored separately; no total is derived here.
            CountSuccessful = countSuccessful;
            CountBusinessExceptions = countBusinessExceptions;
            CountApplicationExceptions = countApplicationExceptions;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        [JsonProperty(PropertyName = "countSuccessful")]
        public int? CountSuccessful { get; set; }

        [JsonProperty(PropertyName = "countBusinessExceptions")]
        public int? CountBusinessExceptions { get; set; }

        [JsonProperty(PropertyName = "countApplicationExceptions")]
        public int? CountApplicationExceptions { get; set; }

    }
}
