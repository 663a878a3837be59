/*
 * Carries the parameters that start a tenant move: an operation id, a role of type
 * StartTenantMoveParametersRole, a flag to reuse the tenant, and an optional TenantDto. Validation
 * covers only the nested tenant and only when one is present.
 */
namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System;

        public partial class TenantsStartTenantMoveParameters
        {
            /// <summary>
            /// Initializes a new instance of the
            /// TenantsStartTenantMoveParameters class.
            /// </summary>
            public TenantsStartTenantMoveParameters()
            {
            }

            /// <summary>
            /// Initializes a new instance of the
            /// TenantsStartTenantMoveParameters class.
            /// </summary>
            public TenantsStartTenantMoveParameters(System.Guid operationId, StartTenantMoveParametersRole role, bool reuseTenant, TenantDto tenant = default(TenantDto))
            {
                // Tenant is optional and defaults to null. OperationId, Role and ReuseTenant are
                // value types, so they always hold a value.
                Tenant = tenant;
                OperationId = operationId;
                Role = role;
                ReuseTenant = reuseTenant;
            }

            [JsonProperty(PropertyName = "tenant")]
            public TenantDto Tenant { get; set; }

            [JsonProperty(PropertyName = "operationId")]
            public System.Guid OperationId { get; set; }

            [JsonProperty(PropertyName = "role")]
            public StartTenantMoveParametersRole Role { get; set; }

            [JsonProperty(PropertyName = "reuseTenant")]
            public bool ReuseTenant { get; set; }

            /// <summary>
            /// Validate the object.
            /// </summary>
            /// <exception cref="ValidationException">
            /// Thrown if validation fails
            /// </exception>
            public virtual void Validate()
            {
                // A null Tenant passes without any check. A present Tenant must pass its own
                // Validate, and any ValidationException from it reaches the caller.
                if (Tenant != null)
                {
                    Tenant.Validate();
                }
            }
        }
}
