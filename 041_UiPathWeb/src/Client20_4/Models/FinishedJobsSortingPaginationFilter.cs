/*
 * Holds a sorted, paged query over finished jobs: a sort column and direction, a search text, a
 * page size and page number, a tenant, lists of organization unit and entity ids, and a look-back
 * window in minutes. The two enum fields use the types that the OrderBy and Direction extension
 * classes convert to and from text. Validate runs the numeric range checks in a fixed order and
 * throws a ValidationException at the first failure, while null fields pass unchecked.
 */
namespace UiPath.Web.Client20_4.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public class FinishedJobsSortingPaginationFilter
    {
        /// <summary>
        /// Initializes a new instance of the FinishedJobsSortingPaginationFilter
        /// class.
        /// </summary>
        public FinishedJobsSortingPaginationFilter() { }

        /// <summary>
        /// Initializes a new instance of the FinishedJobsSortingPaginationFilter
        /// class.
        /// </summary>
        public FinishedJobsSortingPaginationFilter(FinishedJobsSortingPaginationFilterOrderBy? orderBy = default(FinishedJobsSortingPaginationFilterOrderBy?), FinishedJobsSortingPaginationFilterDirection? direction = default(FinishedJobsSortingPaginationFilterDirection?), string searchParam = default(string), int? pageSize = default(int?), int? pageNo = default(int?), int? tenantId = default(int?), System.Collections.Generic.IList<long?> organizationUnitIds = default(System.Collections.Generic.IList<long?>), int? timeFrameMinutes = default(int?), System.Collections.Generic.IList<long?> entityIds = default(System.Collections.Generic.IList<long?>))
        {
            // Every argument defaults to null, so calling this constructor with no arguments
            // leaves the same state as the parameterless constructor.
            OrderBy = orderBy;
            Direction = direction;
            SearchParam = searchParam;
            PageSize = pageSize;
            PageNo = pageNo;
            TenantId = tenantId;
            OrganizationUnitIds = organizationUnitIds;
            TimeFrameMinutes = timeFrameMinutes;
            EntityIds = entityIds;
        }
        [JsonProperty(PropertyName = "orderBy")]
        public FinishedJobsSortingPaginationFilterOrderBy? OrderBy { get; set; }

        [JsonProperty(PropertyName = "direction")]
        public FinishedJobsSortingPaginationFilterDirection? Direction { get; set; }

        [JsonProperty(PropertyName = "searchParam")]
        public string SearchParam { get; set; }

        [JsonProperty(PropertyName = "pageSize")]
        public int? PageSize { get; set; }

        [JsonProperty(PropertyName = "pageNo")]
        public int? PageNo { get; set; }

        /// <summary>
        /// TenantId and OrganizationUnitIds can be assigned only by the constructor or by Json.NET
        /// deserialization, because their setters are private.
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
            // PageSize must be in 1..1000; a null PageSize skips both checks because lifted
            // comparisons with null are false, so 0 throws but null does not.
            if (PageSize > 1000)
            {
                throw new ValidationException(ValidationRules.InclusiveMaximum, "PageSize", 1000);
            }
            if (PageSize < 1)
            {
                throw new ValidationException(ValidationRules.InclusiveMinimum, "PageSize", 1);
            }
            if (PageNo > int.MaxValue)
            {
                throw new ValidationException(ValidationRules.InclusiveMaximum, "PageNo", 2147483647);
            }
            // PageNo = 0 throws InclusiveMinimum here, and 1 is the lowest page number accepted.
            if (PageNo < 1)
            {
                throw new ValidationException(ValidationRules.InclusiveMinimum, "PageNo", 1);
            }
            if (TenantId > int.MaxValue)
            {
                throw new ValidationException(ValidationRules.InclusiveMaximum, "TenantId", 2147483647);
            }
            // The checks run in source order, so a filter with PageSize = 0 and TenantId = 0
            // reports only the PageSize error.
            if (TenantId < 1)
            {
                throw new ValidationException(ValidationRules.InclusiveMinimum, "TenantId", 1);
            }
            // TimeFrameMinutes allows 1 to 1440 inclusive, the number of minutes in one day; 1441
            // throws InclusiveMaximum.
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
