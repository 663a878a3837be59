namespace UiPath.Web.Client20_4.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public partial class PagedDataProcessJobsCounts
    {
        /// <summary>
        /// Initializes a new instance of the PagedDataProcessJobsCounts class.
        /// </summary>
        public PagedDataProcessJobsCounts()
        {
            // A paged result of job counts. Data and Total can each be null.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the PagedDataProcessJobsCounts class.
        /// </summary>
        public PagedDataProcessJobsCounts(System.Collections.Generic.IList<ProcessJobsCounts> data = default(System.Collections.Generic.IList<ProcessJobsCounts>), long? total = default(long?))
        {
            // The values are stored as given. Total is not derived from Data.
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
        public System.Collections.Generic.IList<ProcessJobsCounts> Data { get; set; }

        /// <summary>
        /// Gets or sets the Total value.
        /// </summary>
        [JsonProperty(PropertyName = "total")]
        public long? Total { get; set; }

    }
}
