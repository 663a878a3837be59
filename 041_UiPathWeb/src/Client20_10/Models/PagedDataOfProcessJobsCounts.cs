namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public partial class PagedDataOfProcessJobsCounts
    {
        /// <summary>
        /// Initializes a new instance of the PagedDataOfProcessJobsCounts class.
        /// </summary>
        public PagedDataOfProcessJobsCounts()
        {
          // Data and Total start null until set.
          CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the PagedDataOfProcessJobsCounts class.
        /// </summary>
        public PagedDataOfProcessJobsCounts(IList<ProcessJobsCounts> data = default(IList<ProcessJobsCounts>), long? total = default(long?))
        {
            // Total counts all matching rows, so it can exceed the rows held in Data.
            Data = data;
            Total = total;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        [JsonProperty(PropertyName = "data")]
        public IList<ProcessJobsCounts> Data { get; set; }

        /// <summary>
        /// Nullable so an absent total is not read as an empty result.
        /// </summary>
        [JsonProperty(PropertyName = "total")]
        public long? Total { get; set; }

    }
}
