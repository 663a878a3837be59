namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections.Generic;
    using RuntimeDetails = UiPath.Web.Client20_4.Models.RuntimeDetails;

    public partial class PagedDataOfRuntimeDetails
    {
        /// <summary>
        /// Initializes a new instance of the PagedDataOfRuntimeDetails class.
        /// </summary>
        public PagedDataOfRuntimeDetails()
        {
          // Data and Total start null until set.
          CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the PagedDataOfRuntimeDetails class.
        /// </summary>
        public PagedDataOfRuntimeDetails(IList<RuntimeDetails> data = default(IList<RuntimeDetails>), long? total = default(long?))
        {
            // Total may be larger than the rows held in Data for a paged result.
            Data = data;
            Total = total;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        [JsonProperty(PropertyName = "data")]
        public IList<RuntimeDetails> Data { get; set; }

        /// <summary>
        /// Nullable so an absent total is not mistaken for zero.
        /// </summary>
        [JsonProperty(PropertyName = "total")]
        public long? Total { get; set; }

    }
}
