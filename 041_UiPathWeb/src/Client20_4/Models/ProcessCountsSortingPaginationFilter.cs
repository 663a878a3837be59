namespace UiPath.Web.Client20_4.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Defines an optional filter for the sorting and pagination setup
    /// </summary>
    public partial class ProcessCountsSortingPaginationFilter
    {
        /// <summary>
        /// Initializes a new instance of the
        /// ProcessCountsSortingPaginationFilter class.
        /// </summary>
        public ProcessCountsSortingPaginationFilter()
        {
            // With every field null, Validate passes, because comparisons with a null nullable int
            // are false.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the
        /// ProcessCountsSortingPaginationFilter class.
        /// </summary>
        /// <param name="direction">Gets or sets the sorting direction.
        /// </param>
        /// <param name="searchParam">Gets or sets the search parameter, max
        /// length 500 characteres</param>
        /// <param name="pageSize">Gets or sets the size of a page.</param>
        /// <param name="pageNo">Gets or sets the index of the page, starting
        /// with 1.</param>
        /// <param name="tenantId">Gets or sets the tenant id will be computed
        /// from the authentication token. If provided it will only be used in
        /// logging.</param>
        /// <param name="organizationUnitIds">Gets or sets the organization
        /// unit ids, will be computed from the extended token. If provided it
        /// will only be used in logging, and if empty would mean all.
        /// Maximum limit is 100.</param>
        /// <param name="timeFrameMinutes">Gets or sets the timeframe in
        /// minutes constraining all the jobs. Maximum 1440 (1 day).</param>
        /// <param name="entityIds">Gets or sets a list of entity Ids (released
        /// process ids) to filter on. If empty filtering will be skipped.
        /// Maximum limit is 100.</param>
        public ProcessCountsSortingPaginationFilter(ProcessCountsSortingPaginationFilterOrderBy? orderBy = default(ProcessCountsSortingPaginationFilterOrderBy?), ProcessCountsSortingPaginationFilterDirection? direction = default(ProcessCountsSortingPaginationFilterDirection?), string searchParam = default(string), int? pageSize = default(int?), int? pageNo = default(int?), int? tenantId = default(int?), IList<long?> organizationUnitIds = default(IList<long?>), int? timeFrameMinutes = default(int?), IList<long?> entityIds = default(IList<long?>))
        {
            // TenantId and OrganizationUnitIds have private setters, so this constructor is the
            // only way for callers to set them.
            OrderBy = orderBy;
            Direction = direction;
            SearchParam = searchParam;
            PageSize = pageSize;
            PageNo = pageNo;
            TenantId = tenantId;
            OrganizationUnitIds = organizationUnitIds;
            TimeFrameMinutes = timeFrameMinutes;
            EntityIds = entityIds;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();



        /// <summary>
        /// Gets or sets the order by.
        /// </summary>
        [JsonProperty(PropertyName = "orderBy")]
        public ProcessCountsSortingPaginationFilterOrderBy? OrderBy { get; set; }

        /// <summary>
        /// Gets or sets the sorting direction. Possible values include:
        /// 'Asc', 'Desc'
        /// </summary>
        [JsonProperty(PropertyName = "direction")]
        public ProcessCountsSortingPaginationFilterDirection? Direction { get; set; }

        /// <summary>
        /// Gets or sets the search parameter, max length 500 characteres
        /// </summary>
        [JsonProperty(PropertyName = "searchParam")]
        public string SearchParam { get; set; }

        /// <summary>
        /// Gets or sets the size of a page.
        /// </summary>
        [JsonProperty(PropertyName = "pageSize")]
        public int? PageSize { get; set; }

        /// <summary>
        /// Gets or sets the index of the page, starting with 1.
        /// </summary>
        [JsonProperty(PropertyName = "pageNo")]
        public int? PageNo { get; set; }

        /// <summary>
        /// Gets or sets the tenant id will be computed from the
        /// authentication token. If provided it will only be used in logging.
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        public int? TenantId { get; private set; }

        /// <summary>
        /// Gets or sets the organization unit ids, will be computed from the
        /// extended token. If provided it will only be used in logging, and if
        /// empty would mean all. Maximum limit is 100.
        /// </summary>
        [JsonProperty(PropertyName = "organizationUnitIds")]
        public IList<long?> OrganizationUnitIds { get; private set; }

        /// <summary>
        /// Gets or sets the timeframe in minutes constraining all the jobs.
        /// Maximum 1440 (1 day).
        /// </summary>
        [JsonProperty(PropertyName = "timeFrameMinutes")]
        public int? TimeFrameMinutes { get; set; }

        /// <summary>
        /// Gets or sets a list of entity Ids (released process ids) to filter
        /// on. If empty filtering will be skipped. Maximum limit is 100.
        /// </summary>
        [JsonProperty(PropertyName = "entityIds")]
        public IList<long?> EntityIds { get; set; }

        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
            // When PageSize is null, both comparisons are false and no check throws. When set, it
            // must be between 1 and 1000 inclusive.
            if (PageSize > 1000)
            {
                throw new ValidationException(ValidationRules.InclusiveMaximum, "PageSize", 1000);
            }
            if (PageSize < 1)
            {
                throw new ValidationException(ValidationRules.InclusiveMinimum, "PageSize", 1);
            }
            // An int can never exceed int.MaxValue, so only the lower bound of 1 has any effect
            // for PageNo.
            if (PageNo > int.MaxValue)
            {
                throw new ValidationException(ValidationRules.InclusiveMaximum, "PageNo", int.MaxValue);
            }
            if (PageNo < 1)
            {
                throw new ValidationException(ValidationRules.InclusiveMinimum, "PageNo", 1);
            }
            // For TenantId, too, only the lower bound can fail. A value of 0 or below throws when
            // it is set.
            if (TenantId > int.MaxValue)
            {
                throw new ValidationException(ValidationRules.InclusiveMaximum, "TenantId", int.MaxValue);
            }
            if (TenantId < 1)
            {
                throw new ValidationException(ValidationRules.InclusiveMinimum, "TenantId", 1);
            }
            // The range is 1 to 1440 minutes inclusive, and 1440 equals 24 × 60. A value of 0
            // throws, while null skips both checks.
            if (TimeFrameMinutes > 1440)
            {
                throw new ValidationException(ValidationRules.InclusiveMaximum, "TimeFrameMinutes", 1440);
            }
            // No check here limits how many items OrganizationUnitIds or EntityIds hold.
            if (TimeFrameMinutes < 1)
            {
                throw new ValidationException(ValidationRules.InclusiveMinimum, "TimeFrameMinutes", 1);
            }
        }
    }
    /// <summary>
    /// Maps the sort direction to and from "Asc" and "Desc". The match is exact and case-sensitive.
    /// </summary>
    internal static class ProcessCountsSortingPaginationFilterDirectionEnumExtension
    {
        internal static string ToSerializedValue(this ProcessCountsSortingPaginationFilterDirection? value)
        {
            // Null gives a null string.
            return value == null ? null : value.Value.ToSerializedValue();
        }

        internal static string ToSerializedValue(this ProcessCountsSortingPaginationFilterDirection value)
        {
            switch( value )
            {
                case ProcessCountsSortingPaginationFilterDirection.Asc:
                    return "Asc";
                case ProcessCountsSortingPaginationFilterDirection.Desc:
                    return "Desc";
            }
            // Values that are not listed give null.
            return null;
        }

        internal static ProcessCountsSortingPaginationFilterDirection? ParseProcessCountsSortingPaginationFilterDirection(this string value)
        {
            switch( value )
            {
                case "Asc":
                    return ProcessCountsSortingPaginationFilterDirection.Asc;
                case "Desc":
                    return ProcessCountsSortingPaginationFilterDirection.Desc;
            }
            // Unknown text, including "Ascending", parses to null.
            return null;
        }
    }
    /// <summary>
    /// Maps the sort column to and from its wire names. Each name is spelled the same as its enum
    /// member.
    /// </summary>
    internal static class ProcessCountsSortingPaginationFilterOrderByEnumExtension
    {
        internal static string ToSerializedValue(this ProcessCountsSortingPaginationFilterOrderBy? value)
        {
            // A null sort column gives a null string.
            return value == null ? null : value.Value.ToSerializedValue();
        }

        internal static string ToSerializedValue(this ProcessCountsSortingPaginationFilterOrderBy value)
        {
            switch( value )
            {
                case ProcessCountsSortingPaginationFilterOrderBy.ProcessId:
                    return "ProcessId";
                case ProcessCountsSortingPaginationFilterOrderBy.PackageName:
                    return "PackageName";
                case ProcessCountsSortingPaginationFilterOrderBy.ProcessName:
                    return "ProcessName";
                case ProcessCountsSortingPaginationFilterOrderBy.EnvironmentName:
                    return "EnvironmentName";
                case ProcessCountsSortingPaginationFilterOrderBy.CountExecuting:
                    return "CountExecuting";
            }
            // Any value outside the five listed members serializes to null.
            return null;
        }

        internal static ProcessCountsSortingPaginationFilterOrderBy? ParseProcessCountsSortingPaginationFilterOrderBy(this string value)
        {
            switch( value )
            {
                case "ProcessId":
                    return ProcessCountsSortingPaginationFilterOrderBy.ProcessId;
                case "PackageName":
                    return ProcessCountsSortingPaginationFilterOrderBy.PackageName;
                case "ProcessName":
                    return ProcessCountsSortingPaginationFilterOrderBy.ProcessName;
                case "EnvironmentName":
                    return ProcessCountsSortingPaginationFilterOrderBy.EnvironmentName;
                case "CountExecuting":
                    return ProcessCountsSortingPaginationFilterOrderBy.CountExecuting;
            }
            // Unmatched text, including a different letter case, parses to null.
            return null;
        }
    }
}
