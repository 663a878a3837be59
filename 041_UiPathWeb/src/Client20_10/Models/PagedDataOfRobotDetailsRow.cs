namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public partial class PagedDataOfRobotDetailsRow
    {
        /// <summary>
        /// Initializes a new instance of the PagedDataOfRobotDetailsRow class.
        /// </summary>
        public PagedDataOfRobotDetailsRow()
        {
          // Data and Total start null until set.
          CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the PagedDataOfRobotDetailsRow class.
        /// </summary>
        public PagedDataOfRobotDetailsRow(IList<RobotDetailsRow> data = default(IList<RobotDetailsRow>), long? total = default(long?))
        {
            // Total may exceed Data.Count when only one page is held.
            Data = data;
            Total = total;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        [JsonProperty(PropertyName = "data")]
        public IList<RobotDetailsRow> Data { get; set; }

        /// <summary>
        /// A missing "total" key leaves this null rather than zero.
        /// </summary>
        [JsonProperty(PropertyName = "total")]
        public long? Total { get; set; }

    }
}
