/*
 * Carries the filter values for a process monitoring request: environment, subfolder flag, tenant,
 * organization unit ids, a time window in minutes and entity ids. TenantId and OrganizationUnitIds
 * have private setters, so outside the class only the full constructor supplies them. Validate
 * applies range rules to EnvironmentId, TenantId and TimeFrameMinutes and throws a
 * ValidationException on the first rule broken.
 */
namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public partial class ProcessesMonitoringFilters
    {
        /// <summary>
        /// Initializes a new instance of the ProcessesMonitoringFilters class.
        /// </summary>
        public ProcessesMonitoringFilters()
        {
          CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the ProcessesMonitoringFilters class.
        /// </summary>
        public ProcessesMonitoringFilters(long? environmentId = default(long?), bool? includeSubfolders = default(bool?), int? tenantId = default(int?), IList<long?> organizationUnitIds = default(IList<long?>), int? timeFrameMinutes = default(int?), IList<long?> entityIds = default(IList<long?>))
        {
            EnvironmentId = environmentId;
            IncludeSubfolders = includeSubfolders;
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

        [JsonProperty(PropertyName = "environmentId")]
        public long? EnvironmentId { get; set; }

        [JsonProperty(PropertyName = "includeSubfolders")]
        public bool? IncludeSubfolders { get; set; }

        [JsonProperty(PropertyName = "tenantId")]
        public int? TenantId { get; private set; }

        [JsonProperty(PropertyName = "organizationUnitIds")]
        public IList<long?> OrganizationUnitIds { get; private set; }

        [JsonProperty(PropertyName = "timeFrameMinutes")]
        public int? TimeFrameMinutes { get; set; }

        /// <summary>
        /// Validate does not check EntityIds or OrganizationUnitIds, so empty, null or
        /// null-containing lists pass through.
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
            // A comparison with a null nullable value is false, so a null EnvironmentId passes;
            // only values of 0 or below throw.
            if (EnvironmentId < 1)
            {
                throw new ValidationException(ValidationRules.InclusiveMinimum, "EnvironmentId", 1);
            }
            if (TenantId > int.MaxValue)
            {
                throw new ValidationException(ValidationRules.InclusiveMaximum, "TenantId", int.MaxValue);
            }
            // A TenantId of 0 or less throws InclusiveMinimum with bound 1; null passes.
            if (TenantId < 1)
            {
                throw new ValidationException(ValidationRules.InclusiveMinimum, "TenantId", 1);
            }
            // The window runs from 1 to 1440 minutes, which is one day. For example, 1440 passes,
            // 1441 throws InclusiveMaximum and 0 throws InclusiveMinimum. A null value leaves the
            // window unchecked.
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
