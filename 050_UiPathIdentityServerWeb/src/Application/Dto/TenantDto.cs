namespace UiPath.IdentityServer.Web.Application.Dto
{
    /// <summary>
    /// A tenant entity
    /// </summary>
    public class TenantDto
    {
        /// <summary>
        /// The tenant id
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// The tenant name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The tenant partition identifier
        /// </summary>
        /// <example>c6d24d15-cc4b-4e13-951a-d67e08ba6e30</example>
        public System.Guid GlobalId { get; set; }

        /// <summary>
        /// The indicator whether the basic auth is enabled
        /// </summary>
        /// <example>true</example>
        public bool EnableBasicAuth { get; set; }

        /// <summary>
        /// The indicator whether a tenant is active or not
        /// </summary>
        public bool IsActive { get; set; }
    }
}
