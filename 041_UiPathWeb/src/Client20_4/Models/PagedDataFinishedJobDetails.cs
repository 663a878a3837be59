namespace UiPath.Web.Client20_4.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public partial class PagedDataFinishedJobDetails
    {
        /// <summary>
        /// Initializes a new instance of the PagedDataFinishedJobDetails
        /// class.
        /// </summary>
        public PagedDataFinishedJobDetails()
        {
            // The Data and Total pair describes one page. Total is nullable and may be missing
            // even when Data is present.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the PagedDataFinishedJobDetails
        /// class.
        /// </summary>
        public PagedDataFinishedJobDetails(System.Collections.Generic.IList<FinishedJobDetails> data = default(System.Collections.Generic.IList<FinishedJobDetails>), long? total = default(long?))
        {
            // Total is kept separately from Data, so it may exceed Data.Count when the page holds
            // only part of the results.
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
        public System.Collections.Generic.IList<FinishedJobDetails> Data { get; set; }

        /// <summary>
        /// Gets or sets the Total value.
        /// </summary>
        [JsonProperty(PropertyName = "total")]
        public long? Total { get; set; }

    }
}
