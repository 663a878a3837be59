namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections;
    using System.Collections.Generic;

        public partial class TenantSetActiveRequest
        {
            /// <summary>
            /// Initializes a new instance of the TenantSetActiveRequest class.
            /// </summary>
            public TenantSetActiveRequest()
            {
            }

            /// <summary>
            /// Initializes a new instance of the TenantSetActiveRequest class.
            /// </summary>
            public TenantSetActiveRequest(bool? active = default(bool?), System.Collections.Generic.IList<int?> tenantIds = default(System.Collections.Generic.IList<int?>))
            {
                // Active is nullable, so an unset value is neither true nor false. Tenant ids are
                // nullable ints here, while the task and schedule id lists use longs.
                Active = active;
                TenantIds = tenantIds;
            }

            [JsonProperty(PropertyName = "active")]
            public bool? Active { get; set; }

            [JsonProperty(PropertyName = "tenantIds")]
            public System.Collections.Generic.IList<int?> TenantIds { get; set; }
        }
}
