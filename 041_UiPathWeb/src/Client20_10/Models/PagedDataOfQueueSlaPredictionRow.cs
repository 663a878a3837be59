namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections.Generic;
    using QueueSlaPredictionRow = UiPath.Web.Client20_4.Models.QueueSlaPredictionRow;

    public partial class PagedDataOfQueueSlaPredictionRow
    {
        /// <summary>
        /// Initializes a new instance of the PagedDataOfQueueSlaPredictionRow class.
        /// </summary>
        public PagedDataOfQueueSlaPredictionRow()
        {
          // Data and Total start null until set by the caller or the deserializer.
          CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the PagedDataOfQueueSlaPredictionRow class.
        /// </summary>
        public PagedDataOfQueueSlaPredictionRow(IList<QueueSlaPredictionRow> data = default(IList<QueueSlaPredictionRow>), long? total = default(long?))
        {
            // Total can exceed the rows in Data when only one page is returned.
            Data = data;
            Total = total;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        [JsonProperty(PropertyName = "data")]
        public IList<QueueSlaPredictionRow> Data { get; set; }

        /// <summary>
        /// Nullable so an absent total stays null instead of zero.
        /// </summary>
        [JsonProperty(PropertyName = "total")]
        public long? Total { get; set; }

    }
}
