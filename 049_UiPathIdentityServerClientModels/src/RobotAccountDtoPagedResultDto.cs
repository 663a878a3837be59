namespace UiPath.IdentityServer.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// 
    /// </summary>
    public partial class RobotAccountDtoPagedResultDto
    {
        /// <summary>
        /// Initializes a new instance of the RobotAccountDtoPagedResultDto
        /// class.
        /// </summary>
        public RobotAccountDtoPagedResultDto()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the RobotAccountDtoPagedResultDto
        /// class.
        /// </summary>
        public RobotAccountDtoPagedResultDto(long? totalCount = default(long?), IList<RobotAccountDto> results = default(IList<RobotAccountDto>))
        {
            // TotalCount is separate from Results and may be larger than the number of items in
            // one page.
            TotalCount = totalCount;
            // Results is stored as given; a null list is kept null rather than replaced by an
            // empty one.
            Results = results;
            // Called last so a partial hook can set defaults on the assigned values.
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "totalCount")]
        public long? TotalCount { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "results")]
        public IList<RobotAccountDto> Results { get; set; }

    }
}
