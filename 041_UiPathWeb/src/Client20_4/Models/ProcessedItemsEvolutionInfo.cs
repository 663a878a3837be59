namespace UiPath.Web.Client20_4.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System;

    /// <summary>
    /// Represents the breakdown for the number of items processed in a
    /// time point.
    /// </summary>
    public partial class ProcessedItemsEvolutionInfo
    {
        /// <summary>
        /// Initializes a new instance of the ProcessedItemsEvolutionInfo
        /// class.
        /// </summary>
        public ProcessedItemsEvolutionInfo()
        {
            // One point in a time series. Every field is nullable, so a missing count stays null.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the ProcessedItemsEvolutionInfo
        /// class.
        /// </summary>
        /// <param name="countSuccessful">Represents the number of successfully
        /// processed queue items.</param>
        /// <param name="countBusinessExceptions">Represents the number of
        /// queue items that have been processed and resulted in a business
        /// logic exception.</param>
        /// <param name="countApplicationExceptions">Represents the number of
        /// queue items that have been processed and resulted in an application
        /// exception.</param>
        /// <param name="countAbandoned">Represents the number of queue items
        /// that are in progress but have not been updated for a very long time
        /// and are considered to have been abandoned, as they probably have
        /// not been completed due to runtime issues.</param>
        public ProcessedItemsEvolutionInfo(DateTime? pointInTime = default(DateTime?), int? countSuccessful = default(int?), int? countBusinessExceptions = default(int?), int? countApplicationExceptions = default(int?), int? countAbandoned = default(int?))
        {
            // PointInTime is stored exactly as given. Its Kind is not normalized here, even though
            // the property comment says the time is in UTC.
            PointInTime = pointInTime;
            CountSuccessful = countSuccessful;
            CountBusinessExceptions = countBusinessExceptions;
            CountApplicationExceptions = countApplicationExceptions;
            // CountAbandoned exists only on this class, not on ProcessedItemsCounts, so the two
            // cannot be mapped one to one.
            CountAbandoned = countAbandoned;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();



        /// <summary>
        /// Gets or sets point in time for the measured data, whether historic
        /// or future (e.g. latest data points / forecasted data) - A
        /// date-time, represented fully in UTC
        /// </summary>
        [JsonProperty(PropertyName = "pointInTime")]
        public DateTime? PointInTime { get; set; }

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

        /// <summary>
        /// Gets or sets represents the number of queue items that are in
        /// progress but have not been updated for a very long time and are
        /// considered to have been abandoned, as they probably have not been
        /// completed due to runtime issues.
        /// </summary>
        [JsonProperty(PropertyName = "countAbandoned")]
        public int? CountAbandoned { get; set; }

    }
}
