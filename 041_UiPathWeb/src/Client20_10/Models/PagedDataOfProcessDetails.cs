namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public partial class PagedDataOfProcessDetails
    {
        /// <summary>
        /// Initializes a new instance of the PagedDataOfProcessDetails class.
        /// </summary>
        public PagedDataOfProcessDetails()
        {
          // Data and Total start null until set.
          CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the PagedDataOfProcessDetails class.
        /// </summary>
        public PagedDataOfProcessDetails(IList<ProcessDetails> data = default(IList<ProcessDetails>), long? total = default(long?))
        {
            // Total may exceed the number of rows in Data when only one page is returned.
            Data = data;
            Total = total;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        [JsonProperty(PropertyName = "data")]
        public IList<ProcessDetails> Data { get; set; }

        /// <summary>
        /// A missing "total" key leaves this null rather than zero.
        /// </summary>
        [JsonProperty(PropertyName = "total")]
        public long? Total { get; set; }

    }
}
