using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;

namespace UiPath.IdentityServer.Client.Models
{
    /// <summary>
    /// One page of partitions; TotalCount is the total across all pages, not the number of Results
    /// on this page.
    /// </summary>
    public class PartitionDtoPagedResultDto
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PartitionDtoPagedResultDto"/> class.
        /// </summary>
        public PartitionDtoPagedResultDto()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PartitionDtoPagedResultDto"/> class.
        /// </summary>
        public PartitionDtoPagedResultDto(long? totalCount = default(long?), IList<PartitionDto> results = default(IList<PartitionDto>))
        {
            // TotalCount may be null, and Results may hold fewer items than TotalCount.
            TotalCount = totalCount;
            Results = results;
        }

        [JsonProperty(PropertyName = "totalCount")]
        public long? TotalCount { get; set; }

        [JsonProperty(PropertyName = "results")]
        public IList<PartitionDto> Results { get; set; }

    }
}
