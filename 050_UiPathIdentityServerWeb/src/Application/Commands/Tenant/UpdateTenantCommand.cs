using System.ComponentModel.DataAnnotations;

namespace UiPath.IdentityServer.Web.Application.Commands.Tenant
{
    /// <summary>
    /// The representation of the body of the request used to partially update a client resource
    /// </summary>
    public class UpdateTenantCommand
    {
        /// <summary>
        /// The tenant active state
        /// </summary>
        /// <example>false</example>
        public bool IsActive { get; set; }

        /// <summary>
        /// Indicate whether basic auth is enabled
        /// </summary>
        /// <example>false</example>
        public bool EnableBasicAuth { get; set; }
    }
}
