using UiPath.IdentityServer.Web.Models.Input;

namespace UiPath.IdentityServer.Web.Models
{
    /// <summary>
    /// Inherits LogoutId from the input model, so the page can post the same identifier back.
    /// </summary>
    public class LogoutModel : LogoutInputModel
    {
        /// <summary>
        /// Defaults to true; a builder must clear it explicitly to skip the confirmation prompt.
        /// </summary>
        public bool ShowLogoutPrompt { get; set; } = true;

        /// <summary>
        /// Gets or sets the post logout redirect URI.
        /// </summary>
        /// <value>
        /// The post logout redirect URI.
        /// </value>
        public string PostLogoutRedirectUri { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether external logout should be triggered.
        /// </summary>
        /// <value>
        /// <c>true</c> if external logout should be triggered; otherwise, <c>false</c>.
        /// </value>
        public bool TriggerExternalSignout { get; set; }

        /// <summary>
        /// Name of the identity provider for signout use.
        /// </summary>
        public string ExternalAuthenticationScheme { get; set; }

        /// <summary>
        /// Client id used for authentication.
        /// </summary>
        public string ExternalAuthenticationClientId { get; set; }

        /// <summary>
        /// Client secret used for authentication.
        /// </summary>
        public string ExternalAuthenticationClientSecret { get; set; }

        /// <summary>
        /// The authority url for authentication.
        /// </summary>
        public string ExternalAuthenticationAuthority { get; set; }

        /// <summary>
        /// Logout Url for signout.
        /// </summary>
        public string ExternalAuthenticationLogoutUrl { get; set; }
    }
}
