/*
 * Carries sorting, paging, search and filter settings for Newtonsoft.Json serialization, plus a
 * Validate method that range-checks the numeric members. It also provides string converters for
 * its two enum types. The constructor only stores arguments and calls the CustomInit hook and
 * never calls Validate, so a caller must invoke Validate before relying on PageSize, PageNo,
 * TenantId or TimeFrameMinutes being in range. The extension classes map each enum member to text
 * equal to its name and back, and return null for anything outside the listed members.
 */
namespace UiPath.Web.Client20_4.Models {
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections.Generic;
    using System.Runtime;

    public partial class QueueSlaMonitoringSortingPaginationFilter
    {
        /// <summary>
        /// Initializes a new instance of the QueueSlaMonitoringSortingPaginationFilter class.
        /// </summary>
        public QueueSlaMonitoringSortingPaginationFilter()
        {
          // Used by Newtonsoft.Json when deserializing. TenantId and OrganizationUnitIds have
          // private setters, but their JsonProperty attributes still let Newtonsoft.Json fill them
          // from JSON.
          CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the QueueSlaMonitoringSortingPaginationFilter class.
        /// </summary>
        public QueueSlaMonitoringSortingPaginationFilter(QueueSlaMonitoringSortingPaginationFilterOrderBy? orderBy = default(QueueSlaMonitoringSortingPaginationFilterOrderBy?), QueueSlaMonitoringSortingPaginationFilterDirection? direction = default(QueueSlaMonitoringSortingPaginationFilterDirection?), string searchParam = default(string), int? pageSize = default(int?), int? pageNo = default(int?), int? tenantId = default(int?), IList<long?> organizationUnitIds = default(IList<long?>), int? timeFrameMinutes = default(int?), IList<long?> entityIds = default(IList<long?>))
        {
            // Arguments are stored without checks, so out-of-range values such as pageSize: 5000
            // are accepted here and rejected only later, by Validate.
            OrderBy = orderBy;
            Direction = direction;
            SearchParam = searchParam;
            PageSize = pageSize;
            PageNo = pageNo;
            // Outside code can set TenantId and OrganizationUnitIds only here or through
            // deserialization, because their setters are private. The list keeps the caller's
            // reference.
            TenantId = tenantId;
            OrganizationUnitIds = organizationUnitIds;
            TimeFrameMinutes = timeFrameMinutes;
            EntityIds = entityIds;
            // CustomInit runs after every value is stored. A body supplied elsewhere could change
            // those values, and Validate would then check the changed ones.
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "orderBy")]
        public QueueSlaMonitoringSortingPaginationFilterOrderBy? OrderBy { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "direction")]
        public QueueSlaMonitoringSortingPaginationFilterDirection? Direction { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "searchParam")]
        public string SearchParam { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "pageSize")]
        public int? PageSize { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "pageNo")]
        public int? PageNo { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        public int? TenantId { get; private set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "organizationUnitIds")]
        public IList<long?> OrganizationUnitIds { get; private set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "timeFrameMinutes")]
        public int? TimeFrameMinutes { get; set; }

        /// <summary>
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
            // Comparing a null int? with a number gives false, so each check passes when its
            // property is null; only present values are range-checked. Checks run in order and the
            // first failure throws, so with PageSize 2000 and PageNo 0 only the PageSize maximum
            // of 1000 is reported.
            if (PageSize > 1000)
            {
                throw new ValidationException(ValidationRules.InclusiveMaximum, "PageSize", 1000);
            }
            // PageSize must lie in 1..1000 inclusive: 1000 passes, while 0 fails here with
            // InclusiveMinimum and limit 1.
            if (PageSize < 1)
            {
                throw new ValidationException(ValidationRules.InclusiveMinimum, "PageSize", 1);
            }
            if (PageNo > int.MaxValue)
            {
                throw new ValidationException(ValidationRules.InclusiveMaximum, "PageNo", int.MaxValue);
            }
            if (PageNo < 1)
            {
                throw new ValidationException(ValidationRules.InclusiveMinimum, "PageNo", 1);
            }
            if (TenantId > int.MaxValue)
            {
                throw new ValidationException(ValidationRules.InclusiveMaximum, "TenantId", int.MaxValue);
            }
            if (TenantId < 1)
            {
                throw new ValidationException(ValidationRules.InclusiveMinimum, "TenantId", 1);
            }
            // TimeFrameMinutes must lie in 1..1440 inclusive: 1440 passes, while 1441 throws
            // InclusiveMaximum with limit 1440.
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
    internal static partial class QueueSlaMonitoringSortingPaginationFilterDirectionEnumExtension
    {
        internal static string ToSerializedValue(this QueueSlaMonitoringSortingPaginationFilterDirection? value)
        {
            // A null input returns null. Otherwise the value is unwrapped and handed to the
            // non-nullable overload below.
            return value == null ? null : ((QueueSlaMonitoringSortingPaginationFilterDirection)value).ToSerializedValue();
        }

        internal static string ToSerializedValue(this QueueSlaMonitoringSortingPaginationFilterDirection value)
        {
            switch( value )
            {
                case QueueSlaMonitoringSortingPaginationFilterDirection.Asc:
                    return "Asc";
                case QueueSlaMonitoringSortingPaginationFilterDirection.Desc:
                    return "Desc";
            }
            // Reached only for a value that is neither Asc nor Desc, such as an integer cast to
            // the enum, which yields null instead of throwing.
            return null;
        }

        internal static QueueSlaMonitoringSortingPaginationFilterDirection? ParseQueueSlaMonitoringSortingPaginationFilterDirection(this string value)
        {
            // Matching is exact and case-sensitive: "Asc" parses, while "asc" or " Asc" returns
            // null, and a null string matches no case and also returns null.
            switch( value )
            {
                case "Asc":
                    return QueueSlaMonitoringSortingPaginationFilterDirection.Asc;
                case "Desc":
                    return QueueSlaMonitoringSortingPaginationFilterDirection.Desc;
            }
            return null;
        }
    }
    internal static partial class QueueSlaMonitoringSortingPaginationFilterOrderByEnumExtension
    {
        internal static string ToSerializedValue(this QueueSlaMonitoringSortingPaginationFilterOrderBy? value)
        {
            return value == null ? null : ((QueueSlaMonitoringSortingPaginationFilterOrderBy)value).ToSerializedValue();
        }

        /// <summary>
        /// Produces exactly the strings that the parse method below accepts, so serializing a
        /// member and parsing the result gives back that member.
        /// </summary>
        internal static string ToSerializedValue(this QueueSlaMonitoringSortingPaginationFilterOrderBy value)
        {
            switch( value )
            {
                case QueueSlaMonitoringSortingPaginationFilterOrderBy.QueueId:
                    return "QueueId";
                case QueueSlaMonitoringSortingPaginationFilterOrderBy.QueueName:
                    return "QueueName";
            }
            return null;
        }

        internal static QueueSlaMonitoringSortingPaginationFilterOrderBy? ParseQueueSlaMonitoringSortingPaginationFilterOrderBy(this string value)
        {
            switch( value )
            {
                case "QueueId":
                    return QueueSlaMonitoringSortingPaginationFilterOrderBy.QueueId;
                case "QueueName":
                    return QueueSlaMonitoringSortingPaginationFilterOrderBy.QueueName;
            }
            // Unknown text, including other column names, yields null rather than an exception, so
            // callers must handle a null result.
            return null;
        }
    }
}
