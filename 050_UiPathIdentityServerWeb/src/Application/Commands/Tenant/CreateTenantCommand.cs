using System.ComponentModel.DataAnnotations;

namespace UiPath.IdentityServer.Web.Application.Commands.Tenant
{
    /// <summary>
    /// The representation of the body of the request used to create a tenant resource
    /// </summary>
    public class CreateTenantCommand
    {
        /// <summary>
        /// The tenant name
        /// </summary>
        [Required]
        public string Name { get; set; } 

        /// <summary>
        /// The tenant partition identifier
        /// </summary>
        /// <example>c6d24d15-cc4b-4e13-951a-d67e08ba6e30</example>
        public System.Guid? GlobalId { get; set; }

        /// <summary>
        /// Indicate whether the tenant is active or not
        /// </summary>
        /// <example>true</example>
        public bool IsActive { get; set; }

        /// <summary>
        /// Indicate whether basic auth is enabled
        /// </summary>
        /// <example>true</example>
        public bool EnableBasicAuth { get; set; }
    }
}
