using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;

namespace UiPath.IdentityServer.Client.Models
{
    /// <summary>
    /// Settings the login page needs: which options to show, which external providers to list, and
    /// links and labels.
    /// </summary>
    public class LoginModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LoginModel"/> class.
        /// </summary>
        public LoginModel()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LoginModel"/> class.
        /// </summary>
        public LoginModel(bool? allowRememberLogin = default(bool?), bool? enableBasicAuth = default(bool?), IList<ExternalIdentityProviderModel> externalIdentityProviders = default(IList<ExternalIdentityProviderModel>), string clientName = default(string), string applicationTitle = default(string), string partitionName = default(string), int? cookieExpireMinutes = default(int?), string externalLogoutUrl = default(string), string termsAndConditionsUrl = default(string), string loginLayout = default(string), string orchestratorUrl = default(string), string applicationEnvironmentName = default(string))
        {
            // AllowRememberLogin and EnableBasicAuth are nullable, so an unset flag is sent as
            // null, not false.
            AllowRememberLogin = allowRememberLogin;
            EnableBasicAuth = enableBasicAuth;
            // The provider list is stored as given, not copied; null and empty lists are both
            // allowed.
            ExternalIdentityProviders = externalIdentityProviders;
            ClientName = clientName;
            ApplicationTitle = applicationTitle;
            PartitionName = partitionName;
            // Minutes as a nullable integer; no range is enforced here, so zero or negative values
            // pass through.
            CookieExpireMinutes = cookieExpireMinutes;
            // The URLs are plain strings and are not validated as URIs by this type.
            ExternalLogoutUrl = externalLogoutUrl;
            TermsAndConditionsUrl = termsAndConditionsUrl;
            // LoginLayout is free text; the names that are valid are not defined here.
            LoginLayout = loginLayout;
            OrchestratorUrl = orchestratorUrl;
            ApplicationEnvironmentName = applicationEnvironmentName;
        }

        /// <summary>
        /// Gets or sets the 'Allow remember login' flag to determine whether to show the remember me checkbox or not.
        /// </summary>
        [JsonProperty(PropertyName = "allowRememberLogin")]
        public bool? AllowRememberLogin { get; set; }
        /// <summary>
        /// Gets or sets 'Enable basic auth' flag to determine whether to show the basic authentication option or not.
        /// </summary>
        [JsonProperty(PropertyName = "enableBasicAuth")]
        public bool? EnableBasicAuth { get; set; }
        /// <summary>
        /// Gets or sets list of External Identity Providers.
        /// </summary>
        [JsonProperty(PropertyName = "externalIdentityProviders")]
        public IList<ExternalIdentityProviderModel> ExternalIdentityProviders { get; set; }
        /// <summary>
        /// Gets or sets the name of the client which is logging in.
        /// </summary>
        [JsonProperty(PropertyName = "clientName")]
        public string ClientName { get; set; }
        /// <summary>
        /// Gets or sets the application title.
        /// </summary>
        [JsonProperty(PropertyName = "applicationTitle")]
        public string ApplicationTitle { get; set; }
        /// <summary>
        /// Gets or sets the name of the partition which is logging in.
        /// </summary>
        [JsonProperty(PropertyName = "partitionName")]
        public string PartitionName { get; set; }
        /// <summary>
        /// Gets or sets the number of minutes after which the cookie used for login has to expire.
        /// </summary>
        [JsonProperty(PropertyName = "cookieExpireMinutes")]
        public int? CookieExpireMinutes { get; set; }
        /// <summary>
        /// Gets or sets the url used for redirection after logging out the user from an external identity provider.
        /// </summary>
        [JsonProperty(PropertyName = "externalLogoutUrl")]
        public string ExternalLogoutUrl { get; set; }
        /// <summary>
        /// Gets or sets the terms and conditions url.
        /// </summary>
        [JsonProperty(PropertyName = "termsAndConditionsUrl")]
        public string TermsAndConditionsUrl { get; set; }
        /// <summary>
        /// Gets or sets the login layout.
        /// </summary>
        [JsonProperty(PropertyName = "loginLayout")]
        public string LoginLayout { get; set; }
        /// <summary>
        /// Gets or sets the orchestrator url.
        /// </summary>
        [JsonProperty(PropertyName = "orchestratorUrl")]
        public string OrchestratorUrl { get; set; }
        /// <summary>
        /// Gets or sets the application environment name.
        /// </summary>
        [JsonProperty(PropertyName = "applicationEnvironmentName")]
        public string ApplicationEnvironmentName { get; set; }
    }
}
