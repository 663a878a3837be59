/*
 * View model for the login page, combining client and tenant details with the external identity
 * providers on offer.
 */
using System.Collections.Generic;

namespace UiPath.IdentityServer.Web.Models
{
    public class LoginModel
    {
        /// <summary>
        /// Both flags stay enabled unless set otherwise.
        /// </summary>
        public bool AllowRememberLogin { get; set; } = true;
        public bool EnableBasicAuth { get; set; } = true;

        /// <summary>
        /// Starts as an empty list, so it is not null by default.
        /// </summary>
        public ICollection<ExternalIdentityProviderModel> ExternalIdentityProviders { get; set; }
            = new List<ExternalIdentityProviderModel>();

        public string ClientName { get; set; }
        public string ApplicationTitle { get; set; }
        public string TenantName { get; set; }
        public int CookieExpireMinutes { get; set; }
        public string ExternalLogoutUrl { get; set; }
        public string TermsAndConditionsUrl { get; set; }
        public string LoginLayout { get; set; }

        public string OrchestratorUrl { get; set; }
    }
}
