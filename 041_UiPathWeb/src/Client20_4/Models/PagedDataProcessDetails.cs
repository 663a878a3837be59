namespace UiPath.Web.Client20_4.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public partial class PagedDataProcessDetails
    {
        /// <summary>
        /// Initializes a new instance of the PagedDataProcessDetails class.
        /// </summary>
        public PagedDataProcessDetails()
        {
            // A paged result. Data may be null, and Total is the nullable count kept beside it.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the PagedDataProcessDetails class.
        /// </summary>
        public PagedDataProcessDetails(System.Collections.Generic.IList<ProcessDetails> data = default(System.Collections.Generic.IList<ProcessDetails>), long? total = default(long?))
        {
            // The values are stored as given. Nothing checks Total against Data.Count.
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
        public System.Collections.Generic.IList<ProcessDetails> Data { get; set; }

        /// <summary>
        /// Gets or sets the Total value.
        /// </summary>
        [JsonProperty(PropertyName = "total")]
        public long? Total { get; set; }

    }
}
