namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public partial class PagedDataOfQueueDetailsRow
    {
        /// <summary>
        /// Initializes a new instance of the PagedDataOfQueueDetailsRow class.
        /// </summary>
        public PagedDataOfQueueDetailsRow()
        {
          // Data and Total start null until set.
          CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the PagedDataOfQueueDetailsRow class.
        /// </summary>
        public PagedDataOfQueueDetailsRow(IList<QueueDetailsRow> data = default(IList<QueueDetailsRow>), long? total = default(long?))
        {
            // Total may be larger than Data.Count when the list is paged.
            Data = data;
            Total = total;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        [JsonProperty(PropertyName = "data")]
        public IList<QueueDetailsRow> Data { get; set; }

        /// <summary>
        /// A missing "total" key leaves this null rather than zero.
        /// </summary>
        [JsonProperty(PropertyName = "total")]
        public long? Total { get; set; }

    }
}
