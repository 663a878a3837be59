using System.Collections.Generic;
using System.Net.Http;
using Microsoft.Rest;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UiPath.Web.Client20_4.Models
{
    /// <summary>
    /// Request body applying one active flag to every listed tenant.
    /// </summary>
    public class SetActiveParameters
    {
        /// <summary>
        /// Initializes a new instance of the SetActiveParameters class.
        /// </summary>
        public SetActiveParameters()
        {
        }

        /// <summary>
        /// Initializes a new instance of the SetActiveParameters class.
        /// </summary>
        public SetActiveParameters(IList<int?> tenantIds, bool active)
        {
            TenantIds = tenantIds;
            Active = active;
        }

        [JsonProperty(PropertyName = "tenantIds")]
        public IList<int?> TenantIds { get; set; }

        [JsonProperty(PropertyName = "active")]
        public bool Active { get; set; }

        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="Rest.ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
            // Only a null list is rejected. An empty list, or one holding null ids, passes, and
            // Active, being a bool, defaults to false when unset.
            if (TenantIds == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "TenantIds");
            }
        }
    }
}
