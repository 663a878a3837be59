namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public partial class PagedDataOfFinishedJobDetails
    {
        /// <summary>
        /// Initializes a new instance of the PagedDataOfFinishedJobDetails class.
        /// </summary>
        public PagedDataOfFinishedJobDetails()
        {
          // Data and Total start null until set.
          CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the PagedDataOfFinishedJobDetails class.
        /// </summary>
        public PagedDataOfFinishedJobDetails(IList<FinishedJobDetails> data = default(IList<FinishedJobDetails>), long? total = default(long?))
        {
            // Total is the overall count reported with the page, so it can be larger than
            // Data.Count.
            Data = data;
            Total = total;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        [JsonProperty(PropertyName = "data")]
        public IList<FinishedJobDetails> Data { get; set; }

        /// <summary>
        /// Nullable long so a missing total stays null instead of reading as zero.
        /// </summary>
        [JsonProperty(PropertyName = "total")]
        public long? Total { get; set; }

    }
}
