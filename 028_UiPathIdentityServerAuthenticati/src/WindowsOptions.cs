using Microsoft.AspNetCore.Authentication;

namespace UiPath.IdentityServer.Authentication.Windows
{
    /// <summary>
    /// Remote options plus the format that protects the challenge state passed through the query
    /// string.
    /// </summary>
    public class WindowsOptions : RemoteAuthenticationOptions
    {
        /// <summary>
        /// Gets or sets the <see cref="ISecureDataFormat{TData}"/> used to protect the authentication properties.
        /// </summary>
        public ISecureDataFormat<AuthenticationProperties> StateDataFormat { get; set; }
    }
}
