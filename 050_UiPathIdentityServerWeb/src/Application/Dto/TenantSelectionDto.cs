using System;

namespace UiPath.IdentityServer.Web.Application.Dto
{
    /// <summary>
    /// Minimal tenant data shown when a user chooses a tenant.
    /// </summary>
    public class TenantSelectionDto
    {
        /// <summary>
        /// The tenant name
        /// </summary>
        /// <example>Test Tenant 1</example>
        public string Name { get; set; }

        /// <summary>
        /// The tenant partition identifier
        /// </summary>
        /// <example>c6d24d15-cc4b-4e13-951a-d67e08ba6e30</example>
        public Guid GlobalId { get; set; }
    }
}
