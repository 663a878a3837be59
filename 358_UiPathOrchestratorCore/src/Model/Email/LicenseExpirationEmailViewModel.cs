using System;

namespace UiPath.Orchestrator.Core.Model.Email
{
    /// <summary>
    /// Values filled into the licence expiration e-mail; a tenant name makes it the tenant's message.
    /// </summary>
    public class LicenseExpirationEmailViewModel
    {
        public string Name { get; set; }
        public string TenantName { get; set; }
        public DateTime ExpireDate { get; set; }
    }
}
