/*
 * Carries the filter settings for a process-monitoring query, serialized with camelCase keys, and
 * range-checks them in Validate. TenantId and OrganizationUnitIds have private setters, so outside
 * the class they are set only by the constructor or by Newtonsoft during deserialization. The
 * other four properties can be set freely. The constructor never calls Validate, so it has to be
 * called separately.
 */
namespace UiPath.Web.Client20_4.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections;
    using System.Collections.Generic;

    public class ProcessesMonitoringFilters
    {
        public ProcessesMonitoringFilters()
        {
        }

        public ProcessesMonitoringFilters(long? environmentId = default(long?), bool? includeSubfolders = default(bool?), int? tenantId = default(int?), IList<long?> organizationUnitIds = default(IList<long?>), int? timeFrameMinutes = default(int?), IList<long?> entityIds = default(IList<long?>))
        {
            EnvironmentId = environmentId;
            IncludeSubfolders = includeSubfolders;
            TenantId = tenantId;
            // Both id lists are stored by reference, not copied, so the caller's later edits show
            // through.
            OrganizationUnitIds = organizationUnitIds;
            TimeFrameMinutes = timeFrameMinutes;
            EntityIds = entityIds;
        }

        [JsonProperty(PropertyName = "environmentId")]
        public long? EnvironmentId { get; set; }

        [JsonProperty(PropertyName = "includeSubfolders")]
        public bool? IncludeSubfolders { get; set; }

        [JsonProperty(PropertyName = "tenantId")]
        public int? TenantId { get; private set; }

        [JsonProperty(PropertyName = "organizationUnitIds")]
        public IList<long?> OrganizationUnitIds { get; private set; }

        /// <summary>
        /// Limited by Validate to 1 through 1440 when set.
        /// </summary>
        [JsonProperty(PropertyName = "timeFrameMinutes")]
        public int? TimeFrameMinutes { get; set; }

        [JsonProperty(PropertyName = "entityIds")]
        public IList<long?> EntityIds { get; set; }

        /// <summary>
        /// Each check is a lifted comparison on a nullable, so a null property passes every bound
        /// and only set values are tested. Checks run in the order EnvironmentId, TenantId,
        /// TimeFrameMinutes, and the first violation throws.
        /// </summary>
        public virtual void Validate()
        {
            // EnvironmentId has a lower bound of 1 and no upper bound.
            if (this.EnvironmentId < 1)
            {
                throw new ValidationException(ValidationRules.InclusiveMinimum, "EnvironmentId", 1);
            }
            if (this.TenantId > int.MaxValue)
            {
                throw new ValidationException(ValidationRules.InclusiveMaximum, "TenantId", int.MaxValue);
            }
            if (this.TenantId < 1)
            {
                throw new ValidationException(ValidationRules.InclusiveMinimum, "TenantId", 1);
            }
            // For example, 1440 passes, 1441 throws InclusiveMaximum here, and 0 throws
            // InclusiveMinimum from the next check.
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
