namespace UiPath.Web.Client20_4.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    /// <summary>
    /// Represents the breakdown for the number of processed items of a
    /// queue.
    /// </summary>
    public partial class ProcessedItemsCounts
    {
        /// <summary>
        /// Initializes a new instance of the ProcessedItemsCounts class.
        /// </summary>
        public ProcessedItemsCounts()
        {
            // The three counts can each be null independently. No total is kept, so callers must
            // add them up themselves.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the ProcessedItemsCounts class.
        /// </summary>
        /// <param name="countSuccessful">Represents the number of successfully
        /// processed queue items.</param>
        /// <param name="countBusinessExceptions">Represents the number of
        /// queue items that have been processed and resulted in a business
        /// logic exception.</param>
        /// <param name="countApplicationExceptions">Represents the number of
        /// queue items that have been processed and resulted in an application
        /// exception.</param>
        public ProcessedItemsCounts(int? countSuccessful = default(int?), int? countBusinessExceptions = default(int?), int? countApplicationExceptions = default(int?))
        {
            // The values are stored as given. The counts are not checked against each other or
            // against any queue size.
            CountSuccessful = countSuccessful;
            CountBusinessExceptions = countBusinessExceptions;
            CountApplicationExceptions = countApplicationExceptions;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();



        /// <summary>
        /// Gets or sets represents the number of successfully processed queue
        /// items.
        /// </summary>
        [JsonProperty(PropertyName = "countSuccessful")]
        public int? CountSuccessful { get; set; }

        /// <summary>
        /// Gets or sets represents the number of queue items that have been
        /// processed and resulted in a business logic exception.
        /// </summary>
        [JsonProperty(PropertyName = "countBusinessExceptions")]
        public int? CountBusinessExceptions { get; set; }

        /// <summary>
        /// Gets or sets represents the number of queue items that have been
        /// processed and resulted in an application exception.
        /// </summary>
        [JsonProperty(PropertyName = "countApplicationExceptions")]
        public int? CountApplicationExceptions { get; set; }

    }
}
