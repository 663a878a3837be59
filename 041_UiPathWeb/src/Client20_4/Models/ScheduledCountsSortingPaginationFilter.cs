/*
 * Carries the sorting, paging and filtering options for a query that returns per-process scheduled
 * counts. Json.NET serializes it under camelCase names. Callers fill it through the constructor or
 * the public setters, then call Validate, which throws on the first option outside its allowed
 * range. Every option is nullable, so an option left unset is skipped by the range checks.
 */
using System.Collections.Generic;
using System.Net.Http;
using Microsoft.Rest;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UiPath.Web.Client20_4.Models
{
    public class ScheduledCountsSortingPaginationFilter
    {
        /// <summary>
        /// Initializes a new instance of the ScheduledCountsSortingPaginationFilter
        /// class.
        /// </summary>
        public ScheduledCountsSortingPaginationFilter()
        {
        }

        /// <summary>
        /// Initializes a new instance of the ScheduledCountsSortingPaginationFilter
        /// class.
        /// </summary>
        public ScheduledCountsSortingPaginationFilter(ScheduledCountsSortingPaginationFilterOrderBy? orderBy = default(ScheduledCountsSortingPaginationFilterOrderBy?), ScheduledCountsSortingPaginationFilterDirection? direction = default(ScheduledCountsSortingPaginationFilterDirection?), string searchParam = default(string), int? pageSize = default(int?), int? pageNo = default(int?), int? tenantId = default(int?), IList<long?> organizationUnitIds = default(IList<long?>), int? timeFrameMinutes = default(int?), IList<long?> entityIds = default(IList<long?>))
        {
            // Each argument is stored as given, including null lists. Nothing is copied or checked
            // here, so a range error surfaces only when Validate runs.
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

        /// <summary>
        /// OrderBy and Direction together decide the sort. Both are enums whose EnumMember values
        /// give their text forms.
        /// </summary>
        [JsonProperty(PropertyName = "orderBy")]
        public ScheduledCountsSortingPaginationFilterOrderBy? OrderBy { get; set; }

        [JsonProperty(PropertyName = "direction")]
        public ScheduledCountsSortingPaginationFilterDirection? Direction { get; set; }

        [JsonProperty(PropertyName = "searchParam")]
        public string SearchParam { get; set; }

        [JsonProperty(PropertyName = "pageSize")]
        public int? PageSize { get; set; }

        [JsonProperty(PropertyName = "pageNo")]
        public int? PageNo { get; set; }

        /// <summary>
        /// TenantId and OrganizationUnitIds have private setters, so code outside the class can
        /// supply them only through the constructor.
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        public int? TenantId { get; private set; }

        [JsonProperty(PropertyName = "organizationUnitIds")]
        public IList<long?> OrganizationUnitIds { get; private set; }

        [JsonProperty(PropertyName = "timeFrameMinutes")]
        public int? TimeFrameMinutes { get; set; }

        [JsonProperty(PropertyName = "entityIds")]
        public IList<long?> EntityIds { get; set; }

        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="Rest.ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
            // Comparisons on int? are lifted: when PageSize is null, both the upper and the lower
            // test are false, so a null page size passes. A value of 0 fails the minimum test and
            // throws with the bound 1, and 1001 throws with the bound 1000.
            if (this.PageSize > 1000)
            {
                throw new ValidationException(ValidationRules.InclusiveMaximum, "PageSize", 1000);
            }
            if (this.PageSize < 1)
            {
                throw new ValidationException(ValidationRules.InclusiveMinimum, "PageSize", 1);
            }
            if (this.PageNo > int.MaxValue)
            {
                throw new ValidationException(ValidationRules.InclusiveMaximum, "PageNo", int.MaxValue);
            }
            // PageNo, and TenantId below, must be at least 1. The checks run in source order, so a
            // filter with both PageSize 0 and PageNo 0 reports only PageSize.
            if (this.PageNo < 1)
            {
                throw new ValidationException(ValidationRules.InclusiveMinimum, "PageNo", 1);
            }
            if (this.TenantId > int.MaxValue)
            {
                throw new ValidationException(ValidationRules.InclusiveMaximum, "TenantId", int.MaxValue);
            }
            if (this.TenantId < 1)
            {
                throw new ValidationException(ValidationRules.InclusiveMinimum, "TenantId", 1);
            }
            // TimeFrameMinutes must lie between 1 and 1440. Both bounds are inclusive, so 1440
            // itself passes.
            if (this.TimeFrameMinutes > 1440)
            {
                throw new ValidationException(ValidationRules.InclusiveMaximum, "TimeFrameMinutes", 1440);
            }
            if (this.TimeFrameMinutes < 1)
            {
                throw new ValidationException(ValidationRules.InclusiveMinimum, "TimeFrameMinutes", 1);
            }
        }
    }
}
