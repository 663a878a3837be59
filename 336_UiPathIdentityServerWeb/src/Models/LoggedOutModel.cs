namespace UiPath.IdentityServer.Web.Models
{
    /// <summary>
    /// Holds what the page after sign-out needs, including an optional iframe URL that ends the
    /// session at clients.
    /// </summary>
    public class LoggedOutModel
    {
        /// <summary>
        /// Gets or sets the post logout redirect URI.
        /// </summary>
        /// <value>
        /// The post logout redirect URI.
        /// </value>
        public string PostLogoutRedirectUri { get; set; }

        /// <summary>
        /// Gets or sets the sign out iframe URL.
        /// </summary>
        /// <value>The sign out iframe URL.</value>
        public string SignOutIframeUrl { get; set; }

        public string ClientName { get; set; }
    }
}
