namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public partial class PagedDataOfScheduledJobsCounts
    {
        /// <summary>
        /// Initializes a new instance of the PagedDataOfScheduledJobsCounts class.
        /// </summary>
        public PagedDataOfScheduledJobsCounts()
        {
          // Data and Total start null until set.
          CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the PagedDataOfScheduledJobsCounts class.
        /// </summary>
        public PagedDataOfScheduledJobsCounts(IList<ScheduledJobsCounts> data = default(IList<ScheduledJobsCounts>), long? total = default(long?))
        {
            // Total counts all matching rows, so it can exceed Data.Count.
            Data = data;
            Total = total;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        [JsonProperty(PropertyName = "data")]
        public IList<ScheduledJobsCounts> Data { get; set; }

        /// <summary>
        /// A missing "total" key leaves this null rather than zero.
        /// </summary>
        [JsonProperty(PropertyName = "total")]
        public long? Total { get; set; }

    }
}
