namespace UiPath.Web.Client20_4.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public partial class PagedDataQueueDetailsRow
    {
        /// <summary>
        /// Initializes a new instance of the PagedDataQueueDetailsRow class.
        /// </summary>
        public PagedDataQueueDetailsRow()
        {
            // A paged result of queue detail rows. Data and Total may each be null.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the PagedDataQueueDetailsRow class.
        /// </summary>
        public PagedDataQueueDetailsRow(System.Collections.Generic.IList<QueueDetailsRow> data = default(System.Collections.Generic.IList<QueueDetailsRow>), long? total = default(long?))
        {
            // The values are stored as given. Total is not checked against the size of Data.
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
        public System.Collections.Generic.IList<QueueDetailsRow> Data { get; set; }

        /// <summary>
        /// Gets or sets the Total value.
        /// </summary>
        [JsonProperty(PropertyName = "total")]
        public long? Total { get; set; }

    }
}
