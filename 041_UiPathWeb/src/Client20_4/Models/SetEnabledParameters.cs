using System.Collections.Generic;
using System.Net.Http;
using Microsoft.Rest;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UiPath.Web.Client20_4.Models
{
    /// <summary>
    /// Request body applying one enabled flag to every listed schedule.
    /// </summary>
    public class SetEnabledParameters
    {
        /// <summary>
        /// Initializes a new instance of the SetEnabledParameters class.
        /// </summary>
        public SetEnabledParameters()
        {
        }

        /// <summary>
        /// Initializes a new instance of the SetEnabledParameters class.
        /// </summary>
        public SetEnabledParameters(IList<long?> scheduleIds, bool enabled)
        {
            ScheduleIds = scheduleIds;
            Enabled = enabled;
        }

        [JsonProperty(PropertyName = "scheduleIds")]
        public IList<long?> ScheduleIds { get; set; }

        [JsonProperty(PropertyName = "enabled")]
        public bool Enabled { get; set; }

        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="Rest.ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
            // Only a null list is rejected. An empty list or null entries pass, and Enabled, being
            // a bool, defaults to false when unset.
            if (ScheduleIds == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "ScheduleIds");
            }
        }
    }
}
