namespace UiPath.Web.Client20_4.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public partial class PagedDataScheduledJobsCounts
    {
        /// <summary>
        /// Initializes a new instance of the PagedDataScheduledJobsCounts
        /// class.
        /// </summary>
        public PagedDataScheduledJobsCounts()
        {
            // A paged result of scheduled job counts. Data and Total may each be null.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the PagedDataScheduledJobsCounts
        /// class.
        /// </summary>
        public PagedDataScheduledJobsCounts(System.Collections.Generic.IList<ScheduledJobsCounts> data = default(System.Collections.Generic.IList<ScheduledJobsCounts>), long? total = default(long?))
        {
            // The values are stored as given. Total is not checked against Data.Count.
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
        public System.Collections.Generic.IList<ScheduledJobsCounts> Data { get; set; }

        /// <summary>
        /// Gets or sets the Total value.
        /// </summary>
        [JsonProperty(PropertyName = "total")]
        public long? Total { get; set; }

    }
}
