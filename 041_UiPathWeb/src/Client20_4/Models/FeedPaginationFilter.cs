/*
 * Holds the query for one page of a feed: optional lower and upper bounds by timestamp and by id,
 * a page size, a tenant, lists of organization unit and entity ids, and a look-back window in
 * minutes. Values come in through the constructor or the settable properties. Validate checks each
 * numeric bound in turn and throws a ValidationException at the first one broken, and a null value
 * is never rejected.
 */
namespace UiPath.Web.Client20_4.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;

    public class FeedPaginationFilter
    {
        /// <summary>
        /// Initializes a new instance of the FeedPaginationFilter class.
        /// </summary>
        public FeedPaginationFilter() { }

        /// <summary>
        /// Initializes a new instance of the FeedPaginationFilter class.
        /// </summary>
        public FeedPaginationFilter(System.DateTime? afterTimeStamp = default(System.DateTime?), long? afterId = default(long?), System.DateTime? beforeTimeStamp = default(System.DateTime?), long? beforeId = default(long?), int? limit = default(int?), int? tenantId = default(int?), System.Collections.Generic.IList<long?> organizationUnitIds = default(System.Collections.Generic.IList<long?>), int? timeFrameMinutes = default(int?), System.Collections.Generic.IList<long?> entityIds = default(System.Collections.Generic.IList<long?>))
        {
            AfterTimeStamp = afterTimeStamp;
            AfterId = afterId;
            BeforeTimeStamp = beforeTimeStamp;
            BeforeId = beforeId;
            Limit = limit;
            TenantId = tenantId;
            OrganizationUnitIds = organizationUnitIds;
            TimeFrameMinutes = timeFrameMinutes;
            EntityIds = entityIds;
        }
        [JsonProperty(PropertyName = "afterTimeStamp")]
        public System.DateTime? AfterTimeStamp { get; set; }

        [JsonProperty(PropertyName = "afterId")]
        public long? AfterId { get; set; }

        [JsonProperty(PropertyName = "beforeTimeStamp")]
        public System.DateTime? BeforeTimeStamp { get; set; }

        [JsonProperty(PropertyName = "beforeId")]
        public long? BeforeId { get; set; }

        [JsonProperty(PropertyName = "limit")]
        public int? Limit { get; set; }

        /// <summary>
        /// TenantId and OrganizationUnitIds have private setters, so outside code can supply them
        /// only through the constructor; Json.NET can still fill them on deserialization because
        /// they carry JsonProperty.
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        public int? TenantId { get; private set; }

        [JsonProperty(PropertyName = "organizationUnitIds")]
        public System.Collections.Generic.IList<long?> OrganizationUnitIds { get; private set; }

        [JsonProperty(PropertyName = "timeFrameMinutes")]
        public int? TimeFrameMinutes { get; set; }

        [JsonProperty(PropertyName = "entityIds")]
        public System.Collections.Generic.IList<long?> EntityIds { get; set; }
        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
            // Comparisons on nullable values are lifted: a null compares false and passes, so only
            // values that are set get range-checked; AfterId = 0 throws here, while AfterId = 1
            // passes.
            if (AfterId < 1)
            {
                throw new ValidationException(ValidationRules.InclusiveMinimum, "AfterId", 1);
            }
            if (BeforeId < 1)
            {
                throw new ValidationException(ValidationRules.InclusiveMinimum, "BeforeId", 1);
            }
            // Limit must lie in 1..1000 inclusive: 1000 passes, 1001 fails this maximum check, and
            // 0 fails the minimum check that follows.
            if (Limit > 1000)
            {
                throw new ValidationException(ValidationRules.InclusiveMaximum, "Limit", 1000);
            }
            if (Limit < 1)
            {
                throw new ValidationException(ValidationRules.InclusiveMinimum, "Limit", 1);
            }
            if (TenantId > int.MaxValue)
            {
                throw new ValidationException(ValidationRules.InclusiveMaximum, "TenantId", 2147483647);
            }
            if (TenantId < 1)
            {
                throw new ValidationException(ValidationRules.InclusiveMinimum, "TenantId", 1);
            }
            // TimeFrameMinutes is bounded to 1..1440, and 1440 is the number of minutes in a day
            // (24 × 60).
            if (TimeFrameMinutes > 1440)
            {
                throw new ValidationException(ValidationRules.InclusiveMaximum, "TimeFrameMinutes", 1440);
            }
            if (TimeFrameMinutes < 1)
            {
                throw new ValidationException(ValidationRules.InclusiveMinimum, "TimeFrameMinutes", 1);
            }
        }
    }
}
