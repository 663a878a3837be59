namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections;
    using System.Collections.Generic;

        public partial class TenantsDecommissionTenantsParameters
        {
            /// <summary>
            /// Initializes a new instance of the
            /// TenantsDecommissionTenantsParameters class.
            /// </summary>
            public TenantsDecommissionTenantsParameters()
            {
            }

            /// <summary>
            /// Initializes a new instance of the
            /// TenantsDecommissionTenantsParameters class.
            /// </summary>
            public TenantsDecommissionTenantsParameters(IList<string> tenantKeys = default(IList<string>))
            {
                // There is no Validate method, so nothing in this class stops a null or empty key
                // list.
                TenantKeys = tenantKeys;
            }

            [JsonProperty(PropertyName = "tenantKeys")]
            public IList<string> TenantKeys { get; set; }

        }
}
