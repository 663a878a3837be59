namespace UiPath.IdentityServer.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public partial class AuditQueryRecordDtoPagedResult
    {
        /// <summary>
        /// Initializes a new instance of the AuditQueryRecordDtoPagedResult class.
        /// </summary>
        public AuditQueryRecordDtoPagedResult()
        {
            // Defaults added in another part of the partial class apply here too.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the AuditQueryRecordDtoPagedResult class.
        /// </summary>
        public AuditQueryRecordDtoPagedResult(long? totalCount = default(long?), IList<AuditQueryRecordDto> results = default(IList<AuditQueryRecordDto>))
        {
            // TotalCount and Results are independent values. This model never checks that
            // TotalCount matches Results.Count; for example, TotalCount 120 with 20 Results is
            // accepted as is.
            TotalCount = totalCount;
            Results = results;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// long? holds counts above int.MaxValue, and null when the service omits the count.
        /// </summary>
        [JsonProperty(PropertyName = "totalCount")]
        public long? TotalCount { get; set; }

        /// <summary>
        /// Null when absent from the JSON, so check it before enumerating.
        /// </summary>
        [JsonProperty(PropertyName = "results")]
        public IList<AuditQueryRecordDto> Results { get; set; }

    }
}
