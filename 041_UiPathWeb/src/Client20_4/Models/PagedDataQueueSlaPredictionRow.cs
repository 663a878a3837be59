namespace UiPath.Web.Client20_4.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public partial class PagedDataQueueSlaPredictionRow
    {
        /// <summary>
        /// Initializes a new instance of the PagedDataQueueSlaPredictionRow
        /// class.
        /// </summary>
        public PagedDataQueueSlaPredictionRow()
        {
            // A paged result of SLA prediction rows. Data and Total may each be null.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the PagedDataQueueSlaPredictionRow
        /// class.
        /// </summary>
        public PagedDataQueueSlaPredictionRow(System.Collections.Generic.IList<QueueSlaPredictionRow> data = default(System.Collections.Generic.IList<QueueSlaPredictionRow>), long? total = default(long?))
        {
            // The values are stored as given. Total can differ from Data.Count, for example on a
            // partial page.
            Data = data;
            Total = total;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();



        /// <summary>
        /// Gets or sets the Data value.
        /// </summary>
        [JsonProperty(PropertyName = "data")]
        public System.Collections.Generic.IList<QueueSlaPredictionRow> Data { get; set; }

        /// <summary>
        /// Gets or sets the Total value.
        /// </summary>
        [JsonProperty(PropertyName = "total")]
        public long? Total { get; set; }

    }
}
