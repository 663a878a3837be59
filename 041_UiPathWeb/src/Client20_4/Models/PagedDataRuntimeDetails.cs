namespace UiPath.Web.Client20_4.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public partial class PagedDataRuntimeDetails
    {
        /// <summary>
        /// Initializes a new instance of the PagedDataRuntimeDetails class.
        /// </summary>
        public PagedDataRuntimeDetails()
        {
            // A paged result of runtime details. Data and Total may each be null.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the PagedDataRuntimeDetails class.
        /// </summary>
        public PagedDataRuntimeDetails(System.Collections.Generic.IList<RuntimeDetails> data = default(System.Collections.Generic.IList<RuntimeDetails>), long? total = default(long?))
        {
            // The values are stored as given. Nothing ties Total to the length of Data.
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
        public System.Collections.Generic.IList<RuntimeDetails> Data { get; set; }

        /// <summary>
        /// Gets or sets the Total value.
        /// </summary>
        [JsonProperty(PropertyName = "total")]
        public long? Total { get; set; }

    }
}
