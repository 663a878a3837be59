namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System;

        public partial class TenantsFinishTenantMoveParameters
        {
            /// <summary>
            /// Initializes a new instance of the
            /// TenantsFinishTenantMoveParameters class.
            /// </summary>
            public TenantsFinishTenantMoveParameters()
            {
            }

            /// <summary>
            /// Initializes a new instance of the
            /// TenantsFinishTenantMoveParameters class.
            /// </summary>
            public TenantsFinishTenantMoveParameters(System.Guid operationId, bool isSuccessful)
            {
                // Both values are non-nullable, so an unset OperationId is Guid.Empty and an unset
                // IsSuccessful is false.
                OperationId = operationId;
                IsSuccessful = isSuccessful;
            }

            [JsonProperty(PropertyName = "operationId")]
            public System.Guid OperationId { get; set; }

            /// <summary>
            /// Validate checks nothing, because neither property can be null.
            /// </summary>
            [JsonProperty(PropertyName = "isSuccessful")]
            public bool IsSuccessful { get; set; }

            /// <summary>
            /// Validate the object.
            /// </summary>
            /// <exception cref="ValidationException">
            /// Thrown if validation fails
            /// </exception>
            public virtual void Validate()
            {
            }
        }
}
